// Stand-in for the outline-highlight component (the global Outline): a component whose enabled flag
// turns the highlight on and off, with the colour and rendering layer that src/ reads and writes.
// It draws nothing.
using UnityEngine;

/// <summary>
/// Highlights its object with an outline while enabled.
/// </summary>
public class Outline : MonoBehaviour
{
    /// <summary>
    /// The outline's colour.
    /// </summary>
    public Color color;

    /// <summary>
    /// The rendering layer that the outline is drawn for; its value tells what kind of object is
    /// outlined.
    /// </summary>
    public RenderingLayerMask RenderingLayer;
}
