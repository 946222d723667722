using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerUICrosshair : MonoBehaviour
{
    public Image crosshair;
    public TextMeshProUGUI stunText;
    public ItemUseController itemUseController;

    private bool shouldShowStunText = false; // Флаг для отслеживания, нужно ли показывать текст

    public void Update()
    {
        crosshair.enabled = itemUseController.IsDestroyableInView || itemUseController.IsStunnableVisionaryInView;

        // Обновляем текст, если есть stunText; without a crosshair no stunnable target is in view,
        // so the text is cleared.
        if (stunText != null)
        {
            // The stun text is wanted only for a stunnable target with a positive stun duration.
            bool newShouldShowStunText = itemUseController.IsStunnableVisionaryInView && itemUseController.CurrentStunDuration > 0;

            // Отображаем текст только если флаг изменился
            if (newShouldShowStunText != shouldShowStunText)
            {
                if (!stunText.gameObject.activeSelf)
                    stunText.gameObject.SetActive(true);

                stunText.text = newShouldShowStunText ? $"Оглушить на {itemUseController.CurrentStunDuration:F1} сек" : "";
                shouldShowStunText = newShouldShowStunText;
            }
        }
    }
}
