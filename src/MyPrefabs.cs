/*
 * Exposes the canvas and its scaler through the static dis, which stays null until Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyPrefabs : MonoBehaviour
{

    public static MyPrefabs dis;
    
    public GameObject Canvas;

    public CanvasScaler CanvasScaler;

    void Start()
    {
        dis = GetComponent<MyPrefabs>();
    }

   
}
