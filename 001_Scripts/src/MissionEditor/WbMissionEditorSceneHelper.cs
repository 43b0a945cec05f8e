/*
 * Sets up a mission scene: initSceneHelper initialises the cargo, position and optional location
 * managers, lights the directional light only when no WbSceneManager exists, and unless wbEditor
 * is set hides the helper and managers in inspector and hierarchy.
 */
using UnityEngine;
using UnityEditor;

public class WbMissionEditorSceneHelper : MonoBehaviour
{
	public WbCargoManager cargoManager;
	public WbPositionManager positionManager; 
	public WbLocationManager locationMananger; 
	public Light directionalLight;

	public void initSceneHelper(bool wbEditor = false)
	{
		this.cargoManager.editorInit();
		this.positionManager.Awake();
		// Only the location manager is checked for null; the other two must be assigned.
		if (this.locationMananger != null) {
			this.locationMananger.Awake();
		}

		if(GameObject.FindObjectOfType<WbSceneManager>() != null) {
			this.directionalLight.enabled = false;
		} else {
			this.directionalLight.enabled = true;
		}
		
		if(!wbEditor){
			gameObject.hideFlags |= HideFlags.HideInInspector;
			cargoManager.gameObject.hideFlags |= HideFlags.HideInHierarchy | HideFlags.NotEditable;
			positionManager.gameObject.hideFlags |= HideFlags.HideInHierarchy | HideFlags.NotEditable;
			if (locationMananger != null) {
				locationMananger.gameObject.hideFlags |= HideFlags.HideInHierarchy | HideFlags.NotEditable;
			}
		}

	}
}
