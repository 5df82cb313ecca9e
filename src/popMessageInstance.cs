/*
 * Fades a message in, holds it for a reading time based on its word count, fades it out and
 * destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class popMessageInstance : MonoBehaviour {
	
	public string message;	
	private float wait;
	public CanvasGroup cg;

	// Use this for initialization
	void Start () {
		cg.alpha = 0;
		float wpm = 130f; //words per minute
		float numWords = message.Split(' ').Length;
		// At 130 words per minute, a 13-word message is held for 6 seconds.
		wait = numWords / (wpm/60);
		StartCoroutine (slide ());
	}

	IEnumerator slide() {
		//fade in
		float speed = 0.02f;
		float steps = 6;
		// Seven steps of 0.02 s take alpha through 0, 1/6 … 1.
		for (int x = 0; x <= steps; x++) {
			cg.alpha = x / steps;
			yield return new WaitForSeconds (speed);
		}
		//wait then fade out
		yield return new WaitForSeconds (wait);
		for (int x = 0; x <= steps; x++) {
			cg.alpha = 1f - (x / steps);
			yield return new WaitForSeconds (speed);
		}
		Destroy(gameObject);
	}
}
