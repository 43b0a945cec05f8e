/*
 * Removes mission-connected objects, listed by unique id, from the scene in three cases: when the
 * action runs, when its submission ends, and on restore if it had already ended. In the editor,
 * objects dropped on the list are stored both as object references and as ids at matching
 * positions, and are flagged to be ignored in the final stage. A periodic editor update drops
 * destroyed entries and refreshes the stored ids.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Action of Missions to delete objects that were loaded with a LoadObject action
/// </summary>
[Description("Delete an object that is loaded with the a LoadObject Action", "")]
public class WbActionDeleteObject : WbMissionAction
{
	/// <summary>
	/// The objects that should be deleted
	/// </summary>
    [ListAddDragDropAction("addObjects")]
    [ListDeleteAction("deleteObject")]
    [ListDeleteAllAction("deleteAll")]
    [NotSerializedInMission]
    public List<GameObject> loadedObjects = new List<GameObject>();

	/// <summary>
	/// The unique ids of the objects that should be deleted
	/// </summary>
	[HideInMissionEditorInspector]
    public List<string> uIDs = new List<string>();

	
	public WbActionDeleteObject() : base()
	{
	}
	
	public override bool doAction()
	{
		foreach (string uID in uIDs)
		{
			GameObject go = mission.getObjectConnection(uID);
			// Ids with no connected object are skipped, so repeated runs only affect objects that
			// are still connected.
			if (go != null)
			{
				mission.removeObjectConnection(uID, go);
				Destroy(go);
			}
		}
		return true;
	}
	
	public override void onEndSubMission(WbMissionOperation operation = WbMissionOperation.Finish)
	{
		doAction();
	}
	
	public override void onRestore()
	{
		base.onRestore();
		
		if (state == WbMissionActionState.Ended)
		{
			doAction();
		}
	}
	
	public void addObjects(Object[] objects)
    { 
        List<WbConstructionKitElement> allElements = WbMissionPrefabHelper.getConstructionKitElements(objects);
        foreach (WbConstructionKitElement foreachLoopElement in allElements)
        {
			GameObject go = foreachLoopElement.gameObject;
            // Objects already in the list are skipped, so dropping the same object twice adds only
            // one entry.
            if (loadedObjects.Contains(go) == true)
            {
            }
            else
            {
				WbMissionEditorUndoHelper.recordObject(this, "Add Object");
				uIDs.Add(WbMissionPrefabHelper.gameObjectToGUID(go));
				loadedObjects.Add(go);
				WbMissionPrefabHelper.ignoreInFinalStage(go);
            }           
        }
    }
    
    public void changeObject(GameObject go, int index, bool saveUndo = true)
    {        
        if (loadedObjects.Count > index)
        {
			uIDs[index] = WbMissionPrefabHelper.gameObjectToGUID(go);
			loadedObjects[index] = go;
			WbMissionPrefabHelper.ignoreInFinalStage(go);
        }
    }
	
    public void deleteObject(int index)
    {
		WbMissionEditorUndoHelper.recordObject(this, "Removed Object");
        if (loadedObjects.Count > index)
        {
			WbMissionPrefabHelper.dontIgnoreInFinalStage(loadedObjects[index]);
            loadedObjects.RemoveAt(index);
			uIDs.RemoveAt(index);
        }
    }
	
    public void deleteAll()
    {
        loadedObjects.Clear();
		uIDs.Clear();
    }

    private int doEditorCount = 0;
    
    /// <summary>
    /// The body runs on every 201st call: the counter climbs from 0 to 200 and is reset there.
    /// During an undo/redo validation the method returns before the reset, so the check is retried
    /// on the next call.
    /// </summary>
    public override void onEditorUpdate()
    {
        if (doEditorCount == 200)
        {
			if (Event.current.type == EventType.ValidateCommand)
			{
			    switch (Event.current.commandName)
			    {
			        case "UndoRedoPerformed":
			            return;
			    }			
			}
			
			// The index only advances when nothing is removed, because deleteObject shifts the
			// following entries down by one place.
			for (int i = 0; i < loadedObjects.Count;) 
			{
				GameObject go = loadedObjects[i];
				if (go == null)
				{
					deleteObject(i);
				}
				else
				{
					changeObject(go, i, false);
					++i;
				}
			}

            doEditorCount = 0;
        }
        else
        {
            ++doEditorCount;
        }
    }
}
