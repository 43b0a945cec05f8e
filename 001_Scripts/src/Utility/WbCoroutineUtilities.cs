/*
 * Coroutine that yields every frame until the given real time passes, ignoring Time.timeScale.
 */
using System.Collections;
using UnityEngine;

public class WbCoroutineUtilities:MonoBehaviour
{
	public static IEnumerator WaitForRealSeconds(float time){
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + time)
		{
			yield return null;
		}
	}
}
