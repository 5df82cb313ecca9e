using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A drop-down menu of Items; picking item i runs Events[i].
/// </summary>
public class UI_ListBox_menu : MonoBehaviour
{
    public class MyEvent : UnityEvent { }
    public string[] Items = new string[0];
    public MyEvent[] Events = new MyEvent[0];

    public void select(int index)
    {
        if (index >= 0 && index < Events.Length && Events[index] != null)
            Events[index].Invoke();
    }
}
