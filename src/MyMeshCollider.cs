/*
 * Turns the MeshCollider off for one frame and back on, at Start and on every later enable, so
 * Unity adds it again with its current mesh.
 */
using UnityEngine;
using System.Collections;

public class MyMeshCollider : MonoBehaviour {
    MeshCollider MeshCollider;
    bool first;
	// Use this for initialization
	void Start () {
        recalculateCollider();
    }

    void OnEnable() {
        // The first OnEnable comes before Start, which already recalculates, so it is skipped.
        if (!first) {
            first = true; return;
        }
        recalculateCollider();
    }

    public void recalculateCollider() {
        // A coroutine cannot start on an inactive object.
        if (gameObject.activeInHierarchy)
            StartCoroutine(dd());
    }

    IEnumerator dd() {
        if (!gameObject.activeInHierarchy)yield break;
        if (MeshCollider == null) {
            MeshCollider = GetComponent<MeshCollider>();
        }
        MeshCollider.enabled = false;
        yield return 0;
        MeshCollider.enabled = true;
        
    }
}
