using UnityEngine;
using System;

//Helper to handle undos
public class WbMissionEditorUndoHelper : MonoBehaviour {

	public static string lastRecordedAction = string.Empty;

	public static void recordObject(UnityEngine.Object obj, string recordName)
	{
		lastRecordedAction = recordName;
#if UNITY_EDITOR
		UnityEditor.Undo.RecordObject(obj, recordName);
#endif
	}

	public static void setTransformParent(Transform transform, Transform newParent, string recordName = "Set Parent")
	{
		lastRecordedAction = recordName;
#if UNITY_EDITOR
		UnityEditor.Undo.SetTransformParent(transform, newParent, recordName);
#else
		transform.parent = newParent;
#endif
	}

	public static void registerCreatedObjectUndo(UnityEngine.Object obj, string recordName)
	{
		lastRecordedAction = recordName;
#if UNITY_EDITOR
		UnityEditor.Undo.RegisterCreatedObjectUndo(obj, recordName);
#endif
	}

}
