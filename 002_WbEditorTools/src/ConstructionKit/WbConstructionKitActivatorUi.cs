using UnityEditor;
using UnityEngine;

/// <summary>
/// A custom unity editor extension for the <see cref="WbConstructionKitActivator"/>
/// </summary>
[CustomEditor(typeof(WbConstructionKitActivator))]
public class WbConstructionKitActivatorUi : Editor
{
	/// <summary>
	/// Creates buttons for every stage that load its stage when clicked
	/// Then with given seperator continues to render everything else in the inspeactor
	/// </summary>
	public override void OnInspectorGUI()
	{
		// get the target that has been clicked
		WbConstructionKitActivator target = (WbConstructionKitActivator)this.target;
		
		// keep track of the stage we're currently handling
		// so we can name a stage button "final" if it is the last stage
		int stageCounter = 0;
		foreach (GameObject stage in target.stages)
		{
			// With three stages the buttons read "Stage 1", "Stage 2" and "Final"; a single stage
			// shows only "Final".
			string name = stageCounter == target.stages.Count - 1 ? "Final" : "Stage " + (stageCounter + 1);
			if (GUILayout.Button(name))
			{
				// The counter is the zero-based list position, so it must only be incremented
				// after this call.
				target.loadStage(stageCounter);
			}

			// increment stage counter
			stageCounter += 1;
		}
		
		// add seperator
		EditorGUILayout.Space();
		EditorGUILayout.Separator();
		EditorGUILayout.Space();
		
		// draw everything else
		DrawDefaultInspector();
	}
}
