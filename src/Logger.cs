/*
 * Forwards a message to Unity's console only in development builds, so release builds log nothing.
 */
using UnityEngine;

public class Logger {
	
	public static void Log(object args) {
		if(Debug.isDebugBuild) {
			Debug.Log(args);
		}
	}
}
