using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.Rendering;
using geometry3Sharp;
using UnityEngine.UI;
using UnityEngine.Purchasing.Security;
using static Sculpter;
using System.IO.Compression;

/// <summary>
/// Declares no members, so this component adds no behaviour to its object.
/// </summary>
public class Sculpt : MonoBehaviour
{
}
