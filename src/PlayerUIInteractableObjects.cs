/*
 * Owns the single interaction prompt: one text field, the interact button, the placement indicator
 * and a not-allowed cross. Takedown, cover, TV and locker prompts are flags set through the Show
 * methods; UpdateUnifiedPrompt merges them and picks one by fixed priority. Pickups and draggables
 * instead write the text directly through OnPickupInView and OnInteractableInView. currentType
 * records which kind is on screen so the two paths don't erase each other: when no flag prompt
 * remains, a pickup's text stays in place.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerUIInteractableObjects : MonoBehaviour
{
    private const string inventoryFullMessage = "инвентарь заполнен";
    private const string coverMessage = "прислониться";
    private const string takedownMessage = "добить";
    private const string lockerMessage = "ввести код";

    public Image interactButton;
    public Image canBePlacedButton;
    public Image redCrossNotAllowed;
    public Sprite canBePlacedSprite;
    public Sprite notCanBePlacedSprite;
    public TextMeshProUGUI textMesh;

    private bool _isShowingCoverPrompt;
    private bool _isShowingLockerPrompt;
    private bool _isShowingTakedownPrompt;
    /// <summary>
    /// Last TV prompt request; it is compared by value, so repeated identical calls do nothing.
    /// </summary>
    private TvInfo _tvPrompt;

    /// <summary>
    /// Kind of prompt currently on screen, written both by the view callbacks and by
    /// UpdateUnifiedPrompt.
    /// </summary>
    private ActivePromptType currentType;

    enum ActivePromptType
    {
        None,
        Cover,
        Takedown,
        Tv,
        Pickup,
        Locker
    }

    /// <summary>
    /// Positional record, so != compares the show flag, the button flag and the text by value.
    /// </summary>
    private record TvInfo(bool showTv, bool showTvButton, string text);
    
    public void Start()
    {
        interactButton.enabled = false;
        canBePlacedButton.enabled = false;

        _isShowingCoverPrompt = false;
        _isShowingLockerPrompt = false;
        _isShowingTakedownPrompt = false;
        _tvPrompt = new (false, false, "");
    }

    public void OnPickupInView(string pickupName, bool isInventoryHaveEmptySlot)
    {
        // The cross is cleared on every call and set again only for a full inventory.
        redCrossNotAllowed.enabled = false;

        // A null name means no pickup is in view; the text is cleared only when no flag-based
        // prompt owns it.
        if (pickupName == null)
        {
            if (GetActivePromptType() == ActivePromptType.None)
            {
                currentType = ActivePromptType.None;
                textMesh.text = string.Empty;
            }
            return;
        }

        currentType = ActivePromptType.Pickup;

        // When the inventory is full, the full message and the cross replace the item name.
        if (!(isInventoryHaveEmptySlot) && pickupName != null)
        {
            textMesh.text = inventoryFullMessage;
            redCrossNotAllowed.enabled = true;
            return;
        }
        textMesh.text = pickupName ?? string.Empty;
    }

    public void OnInteractableInView(GameObject interactable)
    {
        if (interactable == null) return;

        // AI targets only mark the type; the button and text come from ShowTakedownPrompt.
        if (interactable.gameObject.tag == "AI")
        {
            currentType = ActivePromptType.Takedown;
            return;
        }

        InteractableComponent component = interactable.GetComponent<InteractableComponent>();
        if (component == null) return;

        component.InteractableInView();

        // For a TV, button visibility is controlled by the TV prompt's showTvButton instead.
        if (component.type != InteractableType.Tv)
        {
            interactButton.enabled = true;
        }

        // Draggable and Pickup both map to Pickup, which keeps UpdateUnifiedPrompt from clearing
        // their text; any other type leaves currentType as it was.
        switch (component.type)
        {
            case InteractableType.Draggable:
                currentType = ActivePromptType.Pickup;
                break;
            case InteractableType.Pickup:
                currentType = ActivePromptType.Pickup;
                break;
            case InteractableType.Tv:
                currentType = ActivePromptType.Tv;
                break;
            case InteractableType.Locker:
                currentType = ActivePromptType.Locker;
                break;
        }
    }

    public void OnInteractableExit(GameObject interactable)
    {
        if (interactable == null) return;

        currentType = ActivePromptType.None;

        // For AI the button belongs to the takedown prompt, so it is not hidden here.
        if (interactable.gameObject.tag == "AI")
        {
            return;
        }

        interactButton.enabled = false;

        InteractableComponent component = interactable.GetComponent<InteractableComponent>();
        if (component != null) component.InteractableDisappeared();
    }

    public void OnIsAttachedChanged(GameObject draggingObj, bool newIsAttached)
    {
        // Both buttons show while an object is attached; detaching hides both.
        interactButton.enabled = newIsAttached;
        canBePlacedButton.enabled = newIsAttached;
    }

    public void OnCanBePlacedChanged(GameObject draggingObj, bool newCanBePlaced)
    {
        interactButton.enabled = true;
        if (newCanBePlaced)
        {
            canBePlacedButton.sprite = canBePlacedSprite;
        }
        else
        {
            canBePlacedButton.sprite = notCanBePlacedSprite;
        }
    }

    // -----------------------------------------

    public void ShowCoverPrompt(bool show)
    {
        // Each Show method refreshes only on a real change, so callers can report the same state
        // every frame.
        bool changed = _isShowingCoverPrompt != show;
        _isShowingCoverPrompt = show;
        if (changed) UpdateUnifiedPrompt();
    }

    public void ShowLockerPrompt(bool show)
    {
        bool changed = _isShowingLockerPrompt != show;
        _isShowingLockerPrompt = show;
        if (changed) UpdateUnifiedPrompt();
    }

    public void ShowTakedownPrompt(bool show)
    {
        bool changed = _isShowingTakedownPrompt != show;
        _isShowingTakedownPrompt = show;
        if (changed) UpdateUnifiedPrompt();
    }
    
    public void ShowTvPrompt(bool show, string message = "", bool showButton = true)
    {
        TvInfo newInfo = new (show, showButton, message);
        // A change to any field, even only the message, triggers a refresh.
        if(_tvPrompt != newInfo)
        {
            _tvPrompt = newInfo;
            UpdateUnifiedPrompt();
        }
    }

    // -----------------------------------------

    private void UpdateUnifiedPrompt()
    {
        ActivePromptType newType = GetActivePromptType();

        switch (newType)
        {
            case ActivePromptType.None:
                // When no flag prompt is left but a pickup is shown, its text and button stay and
                // currentType is left untouched.
                if(currentType == ActivePromptType.Pickup)
                {
                    return;
                }
                interactButton.enabled = false;
                textMesh.text = string.Empty;
                // Clears any stored TV text and button flag along with the prompt.
                _tvPrompt = new (false, false, "");
                break;
            case ActivePromptType.Takedown:
                interactButton.enabled = true;
                textMesh.text = takedownMessage;
                break;
            case ActivePromptType.Cover:
                interactButton.enabled = true;
                textMesh.text = coverMessage;
                break;
            case ActivePromptType.Tv:
                interactButton.enabled = _tvPrompt.showTvButton;
                textMesh.text = _tvPrompt.text;
                break;
            case ActivePromptType.Locker:
                interactButton.enabled = true;
                textMesh.text = lockerMessage;
                break;
        }

        currentType = newType;
    }

    private ActivePromptType GetActivePromptType()
    {
        // Priority order is takedown, cover, TV, locker; for example, with cover and locker both
        // on, the cover text is shown.
        if (_isShowingTakedownPrompt) return ActivePromptType.Takedown;
        if (_isShowingCoverPrompt) return ActivePromptType.Cover;
        if (_tvPrompt.showTv) return ActivePromptType.Tv;
        if (_isShowingLockerPrompt) return ActivePromptType.Locker;
        return ActivePromptType.None;
    }
}
