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
        // Вычисляем shouldShowCrosshair только в методе Update
        bool shouldShowCrosshair = itemUseController.IsDestroyableInView || itemUseController.IsStunnableVisionaryInView;
        crosshair.enabled = shouldShowCrosshair;

        // Обновляем текст только если есть stunText и прицел отображается
        if (stunText != null && shouldShowCrosshair)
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
