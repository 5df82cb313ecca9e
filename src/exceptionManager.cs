/*
 * Shows a generic error popup whenever an error or exception is logged; the object survives scene
 * loads, so the log hook stays registered for the whole run.
 */
using UnityEngine;

public class exceptionManager : MonoBehaviour {
	void Awake () {
		Application.logMessageReceived += HandleException;
		DontDestroyOnLoad (gameObject);
	}
	
	void HandleException(string condition, string stackTrace, LogType type)
	{
        if (type == LogType.Exception || type == LogType.Error)
        {
           popMessage.show("Error, something went wrong.",popMessage.type.error);
        }
	}
}
