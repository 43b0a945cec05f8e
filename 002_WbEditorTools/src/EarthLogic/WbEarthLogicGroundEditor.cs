using UnityEditor;
using UnityEngine;

/// <summary>
/// An inspector script that provides a button to jump back to parent
/// </summary>
[CustomEditor(typeof(WbEarthLogicGround))]
public class WbEarthLogicGroundEditor : Editor
{
	private WbEarthLogicGround editorTarget;

	public void OnEnable()
	{
		editorTarget = (WbEarthLogicGround)target;
	}

	public override void OnInspectorGUI()
	{
		if (GUILayout.Button("^ Go to parent^"))
		{
			// Needs parent to be assigned; selecting it switches the inspector to the parent
			// object.
			Selection.activeGameObject = editorTarget.parent.gameObject;
		}
		
		WbEditorSplitter.Splitter(Color.yellow, 2f);

		base.OnInspectorGUI();
	}
}
