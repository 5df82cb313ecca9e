/*
 * Switches a mesh to 32-bit indices when supported and marks it dynamic.
 */
using UnityEngine;

public static class meshExtension  {

	//enable 32bit indexformat
	public static void setIndex (this Mesh mesh) {
		if (SystemInfo.supports32bitsIndexBuffer) {
			mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
		}
		mesh.MarkDynamic ();
	}

}
