/*
 * Exposes the scene's light statically through the instance set in Awake; storing and restoring do
 * nothing.
 */
using UnityEngine;

public class WbSceneManager : WbRestorableObject
{
	public static WbSceneManager instance;

	public Light sceneLight;

	public static Light SceneLight => instance.sceneLight;

	private void Awake()
	{
		instance = this;
	}

	public override void onRestore()
	{
	}

	public override void onStore()
	{
	}
}
