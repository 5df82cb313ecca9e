/*
 * Component whose only member is an empty Start.
 */
using UnityEngine;

public class Pen : MonoBehaviour
{
    void Start()
    {
        
    }
}
