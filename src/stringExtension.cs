using System.Globalization;
using UnityEngine;

public static class stringExtension  {

	//"x,y,z" as Save_Load writes it, with '.' for decimals
	public static Vector3 StringToVector3 (this string text, char separator) {
		string[] parts = text.Split (separator);
		return new Vector3 (float.Parse (parts[0], CultureInfo.InvariantCulture), float.Parse (parts[1], CultureInfo.InvariantCulture), float.Parse (parts[2], CultureInfo.InvariantCulture));
	}

	//"r,g,b,a" as Save_Load writes it, with '.' for decimals
	public static Color StringToColor (this string text, char separator) {
		string[] parts = text.Split (separator);
		return new Color (float.Parse (parts[0], CultureInfo.InvariantCulture), float.Parse (parts[1], CultureInfo.InvariantCulture), float.Parse (parts[2], CultureInfo.InvariantCulture), float.Parse (parts[3], CultureInfo.InvariantCulture));
	}

}
