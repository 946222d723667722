/*
 * Moves this slot between two preset local positions: positionOnScreen at Start and on entering
 * screen mode, positionInInventory on entering inventory mode.
 */
using CommonAbstractions;
using Stateless;
using UnityEngine;

public class PlayerUIFirstRowSlot : MonoBehaviour, IStateChangeHandler<UIMode, UIModeTrigger>
{
    // settable by editor/prefab
    public Vector3 positionOnScreen;
    public Vector3 positionInInventory;

    private RectTransform rectTransform;

    public void Start()
    {
        // Must run before any state change, since both setters use rectTransform.
        rectTransform = GetComponent<RectTransform>();
        SetPositionOnScreen();
    }

    public void HandleStateChange(StateMachine<UIMode, UIModeTrigger>.Transition transition)
    {
        switch (transition.Destination)
        {
            case UIMode.Screen:
                SetPositionOnScreen();
                break;
            case UIMode.Inventory:
                SetPositionInInventory();
                break;
        }
    }

    private void SetPositionOnScreen()
    {
        rectTransform.localPosition = positionOnScreen;
    }

    private void SetPositionInInventory()
    {
        rectTransform.localPosition = positionInInventory;
    }
}
