/*
 * Declares an empty MonoBehaviour component with no fields or behavior.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using static Sculpter;
using System.IO.Compression;

public class Sculpt : MonoBehaviour
{
}
