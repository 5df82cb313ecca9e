using UnityEngine;

/// <summary>
/// The in-app purchase component that Preferences holds a reference to; it calls none of its members.
/// </summary>
public class IAPmanager : MonoBehaviour
{
}
