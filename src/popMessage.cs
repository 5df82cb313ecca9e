/*
 * Shows short stacked messages built from a prefab under a canvas, tinted by severity. The prefab
 * and canvas come from scene fields copied into statics in Start, so the static show does nothing
 * until then. Each call removes earlier copies of the same text, moves the rest further down and
 * places the new one at the start position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class popMessage : MonoBehaviour {

	
	private static GameObject popMessagePrefabS;
	private static GameObject CanvasS;
	public GameObject Canvas;
	public GameObject popMessagePrefab;
	/// <summary>
	/// Live messages in creation order. An entry goes null once its message destroys itself, and it
	/// is pruned on the next show.
	/// </summary>
	public static List<GameObject> pms = new List<GameObject>();
	public enum type {
		normal,alert,error
	}

	void Start () {
		popMessagePrefabS = popMessagePrefab;
		CanvasS = Canvas;
	}

	public static void show (string message,popMessage.type? type_=null) {
		
		if (popMessagePrefabS == null) { return; }

		Vector2 pos = new Vector2 (0, -145);
		Vector2 offset = new Vector2 (500, 70);

		//remove messages that equal current message
		for (int i = 0; i < pms.Count; i++) {
			//avoid error if destroyed
			if (pms [i] == null) {
				// After RemoveAt the next item moves into index i, so i steps back to check it.
				pms.RemoveAt (i);
				i--;
				continue;
			}
			popMessageInstance other = pms [i].GetComponent<popMessageInstance> ();
			if (message == other.message) {
				Destroy (pms [i].gameObject);
				pms.RemoveAt (i);
				i--;
			}
		}

		//adjust pms positions
		for (int i = 0; i < pms.Count; i++) {
			if (pms [i]) {
				pms [i].transform.GetChild (0).gameObject.SetActive (i == 0);
				// With two older messages, index 0 goes to y = −145 − 2×70 = −285 and index 1 to
				// −215, while the new one sits at −145.
				pms [i].GetComponent<RectTransform> ().anchoredPosition = pos - new Vector2 (0, (pms.Count - i) * offset.y);
			}
		}

		//create pop message
		GameObject pm = Instantiate (popMessagePrefabS);
		pm.transform.GetChild(2).GetComponent<Text>().text = message;
		pm.GetComponent<popMessageInstance>().message = message;
		Image bodyImage = pm.transform.GetChild (1).GetComponent<Image>();
		
		// No type gives grey, error gives (130,24,24), alert (130,130,24) and normal (24,130,24).
		bodyImage.color = type_ == null ? new Color32(150, 150, 150, 255) :
			new Color32((byte)((type_ == popMessage.type.error || type_ == popMessage.type.alert)? 130 : 24),
				(byte)((type_ == popMessage.type.alert || type_ == popMessage.type.normal)? 130 : 24), 24, 255);
		
		pm.GetComponent<RectTransform> ().anchoredPosition = pos;
		pm.transform.SetParent (CanvasS.transform, false);
		pms.Add (pm);
	}
}
