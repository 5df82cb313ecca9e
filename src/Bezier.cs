using UnityEngine;

/// <summary>
/// A curve component that Manager, Sculpter and SetVerticesJob hold a reference to; they call none of its members.
/// </summary>
public class Bezier : MonoBehaviour
{
}
