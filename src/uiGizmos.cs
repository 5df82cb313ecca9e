using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The on-screen gizmo control that GizmosManager shows in transform mode; a press off the 3D
/// handles goes to it.
/// </summary>
public class uiGizmos : MonoBehaviour
{
    public Button button;
    public bool holding;

    public void down()
    {
        holding = true;
    }

    public void up()
    {
        holding = false;
    }
}
