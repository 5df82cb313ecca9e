/*
 * Extensions: refrech deactivates then reactivates a GameObject and returns it; Map rescales
 * linearly, so Map(5,0,10,0,100) gives 50.
 */
using UnityEngine;

public static class ObjectsMethodes
{
    public static GameObject refrech(this GameObject obj)
    {
        obj.SetActive(false);
        obj.SetActive(true);
        return obj;
    }

    public static float Map(float x, float in_min, float in_max, float out_min, float out_max)
    {
        return (x - in_min) * (out_max - out_min) / (in_max - in_min) + out_min;
    }
}
