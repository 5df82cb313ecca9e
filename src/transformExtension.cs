using UnityEngine;

public static class transformExtension  {

	//moves the transform by vector, in its parent's space
	public static void addVector (this Transform transform, Vector3 vector) {
		transform.localPosition += vector;
	}

}
