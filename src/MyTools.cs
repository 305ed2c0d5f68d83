/*
 * Logs a message wrapped in Unity rich-text tags so it shows yellow in the console.
 */
using UnityEngine;

public static class MyTools
{
	public static void Easy2SeeLogWhatYouWant2See(string logMessage)
	{
		Debug.Log("<color=yellow>" + logMessage + "</color>");
	}
}
