/*
 * Serializable data: the hovered slot's pickup plus flags for hovering, dragging and whether it
 * can be combined.
 */
using System;
using UnityEngine;

[Serializable]
public struct OnNonEmptySlotHoveredBody
{
    [SerializeField] public PickupComponent hoveredSlotPickup;
    [SerializeField] public bool isHovered;
    [SerializeField] public bool isCurrentlyDragging;
    [SerializeField] public bool isCombineable;
}
