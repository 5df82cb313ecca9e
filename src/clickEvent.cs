using UnityEngine;

/// <summary>
/// Marks a panel whose click handling DragHeader switches on and off.
/// </summary>
public class clickEvent : MonoBehaviour
{
    public bool work = true;
}
