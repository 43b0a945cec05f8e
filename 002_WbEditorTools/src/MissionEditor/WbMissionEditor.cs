using System;
using UnityEngine;
using System.Collections;
using UnityEditor;
using System.Collections.Generic;

/// <summary>
/// Runs an IEnumerator in the editor by calling MoveNext once per EditorApplication.update. Yielded
/// values are never inspected, so every yield waits exactly one editor tick.
/// </summary>
public class WbEditorCoroutine
{
    // <summary>
    // Utility function to start a coroutine in the editor.
    // </summary>
    // <example>WbEditorCoroutine.start(FunctionThatReturnsIEnumerator())</example>
	IEnumerator coroutine;


	private WbEditorCoroutine(IEnumerator coroutine)
	{

		// <summary>
		// Construct a WbEditorCoroutine, but does not start until start() method is called.
		// </summary>
		this.coroutine = coroutine;
	}

	public static WbEditorCoroutine start(IEnumerator coroutine)
	{

// <summary>
		// Constructs and starts a WbEditorCoroutine.
		// </summary>
		WbEditorCoroutine i = new WbEditorCoroutine(coroutine);
		// The first step runs on the next editor update, not during this call.
		i.start();
		return i;
	}

	private void start()
	{
		EditorApplication.update += update;
	}

	private void stop()
	{
		EditorApplication.update -= update;
	}

	private void update()
	{
		// Once the enumerator is exhausted it unsubscribes, so update is no longer called.
		if(!coroutine.MoveNext()) {
			stop();
		}
	}
}






//Mod Exporter Stuff

public enum WbModExporterWindowModType { Mission, Vehicle, Undefined }

public enum WbPublishFileProgressType { Publish_New_Mod = 1, Update_Existing_Mod = 2 }
public enum WbPublishFileResult { Undefined, Running, Success, Error }


// MISSION EDITOR Stuff

public enum WbMissionEditorNodeAction { Delete, AddCondition, AddAction, SelectNode, SelectConnected, SetToDone }
public enum WbMissionEditorNodeType { Submission, Condition, Action, FinalStage }





// Earth Logic tool
public enum WbEarthLogicNewToolMode { Setup, Tools }
public enum WbEarthLogicToolMode { Setup, Edit, Debug }

public enum WbEarthLogicEditTool { Polygon, Circle, Smooth, Paint}
