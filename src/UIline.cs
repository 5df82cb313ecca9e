using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A line through Points on the UI, in canvas pixels; used for the lazy-touch trail.
/// </summary>
public class UIline : MaskableGraphic
{
    public Vector2[] Points = new Vector2[0];
}
