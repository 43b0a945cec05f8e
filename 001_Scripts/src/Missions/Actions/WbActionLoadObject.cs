/*
 * Places a set of construction kit objects. Each entry is a prefab path, position, rotation,
 * scale, material path, unique id and final-stage flag, held in parallel lists that share one
 * index. When the action runs, final-stage entries reuse the object already connected to the
 * mission under their id, and the rest are instantiated and positioned. Every object then gets its
 * construction state and material and is announced through an event. The end hooks destroy the
 * objects if configured, restore rebuilds them, and the editor methods fill the lists and keep
 * them in step.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Action of Missions to set objects to defined positions.
/// </summary>
[Description("Sets Objects to defined positions.", "")]
public class WbActionLoadObject : WbMissionAction
{
	/// <summary>
	/// The objects that are loaded by this action
	/// </summary>
    [ListDeleteAction("deleteObject")]
    [ListDeleteAllAction("deleteAll")]
    [SelectAll("selectAll")]
    [DragAndDropAction("changeObject")]
    [ListAddDragDropAction("addObjects")]
	[MissionEditorFieldName("Objects")]
    [ListAddEmptyAction("addEmpty")]
    [NotSerializedInMission]
    public List<GameObject> loadedObjects = new List<GameObject>();
	
    /// <summary>
    /// Resource path of each entry's prefab. Its count sets how many entries the action has, and
    /// every list below is indexed the same way.
    /// </summary>
    [HideInMissionEditorInspector]
	public List<string> prefabNames = new List<string>();

	/// <summary>
	/// Delete Objects after end of mission.
	/// </summary>
	[Description("Delete Objects after end of mission.", "")]
	[MissionEditorFieldName("Delete After Mission End")]
	public bool deleteAfterMission = true;
	
	/// <summary>
	/// Delete Objects after end of submission.
	/// </summary>
	[Description("Delete Objects after end of submission.", "")]
	[MissionEditorFieldName("Delete After Submission End")]
	public bool deleteAfterSubmission = false;
	
	/// <summary>
	/// Load Objects in finalized state.
	/// </summary>
	[Description("Load Objects in finalized state.", "")]
	[MissionEditorFieldName("Load Finalized")]
	public bool loadFinalized = false;
		
	/// <summary>
	/// Sets whether the loaded objects can be moved by the player.
	/// This is only possible for objects that are transportable.
	/// </summary>
	[Description("Sets whether the loaded objects can be moved by the player.\nThis is only possible for objects that are transportable.", "")]
	[MissionEditorFieldName("Is Static")]
	public bool isStatic = true;

	/// <summary>
	/// Should the objects be positioned in world space (instead of local/ construction site space)?
	/// </summary>
	[MissionEditorFieldName("Use World Position")]
	public bool useWorldPositon = false;
		
	/// <summary>
	/// Holds either world-space values or values relative to this action's transform, depending on
	/// useWorldPositon when they were captured.
	/// </summary>
	[HideInMissionEditorInspector]
	public List<Vector3> positions = new List<Vector3>();
		
	[HideInMissionEditorInspector]
	public List<Quaternion> rotations = new List<Quaternion>();	

    /// <summary>
    /// Captured from the object's lossyScale and applied as localScale when loading.
    /// </summary>
    [HideInMissionEditorInspector]
	public List<Vector3> scale = new List<Vector3>();

	/// <summary>
	/// True for entries that already exist in the final stage of the scene. Those objects are
	/// looked up by id instead of being instantiated, and their transform is left untouched.
	/// </summary>
	[HideInMissionEditorInspector]
	public List<bool> includedInFinalStage = new List<bool>();

	/// <summary>
	/// Resource path of a material to apply on load; an empty string keeps the prefab's own
	/// material.
	/// </summary>
	[HideInMissionEditorInspector]
	public List<string> materials = new List<string>();
	
	[HideInMissionEditorInspector]
	public List<string> uIDs = new List<string>();

    private bool subscribed = false;

	public WbActionLoadObject() : base()
	{
	}
	
	public override bool doAction()
	{
		loadedObjects.Clear();
		for (int i = 0; i < prefabNames.Count; i++)
		{
			GameObject go = includedInFinalStage[i] ? mission.getObjectConnection(uIDs[i]) : WbMissionPrefabHelper.instantiatePrefab(prefabNames[i]);
			// A missing object still gets a null slot, so later indices stay aligned with
			// prefabNames and uIDs.
			loadedObjects.Add(go);
			if (go == null)
			{
				Debug.LogError("Object with path '" + prefabNames[i] + "' could not be found!");
				continue;
			}
			if (includedInFinalStage[i] == false)
			{
				// Example with useWorldPositon false: a stored position (0, 0, 5), on an action
				// whose transform sits at (10, 0, 0) unrotated and unscaled, lands at (10, 0, 5).
				// The rotation is composed with the action's rotation in the same way.
				go.transform.position = useWorldPositon ? positions[i] : transform.TransformPoint(positions[i]);
				go.transform.rotation = useWorldPositon ? rotations[i] : transform.rotation * rotations[i];
				go.transform.localScale = scale[i];
				// Only freshly instantiated objects are registered under their id; final-stage
				// objects were found through that connection already.
				mission.addObjectConnection(uIDs[i], go);
			}
			processObject(i);
		}
		return true;
	}
	
	public override void endAction(WbMissionOperation operation)
    {
		if (operation == WbMissionOperation.Abort)
		{
			if (deleteAfterSubmission == false)
			{
                // On abort, an action that had not ended, in a submission that was chosen, loads
                // its objects unless they would be deleted at submission end anyway. When this
                // submission is the mission's last one, nothing is loaded.
                if (state != WbMissionActionState.Ended && subMission.state != WbMissionState.NotChoosen)
                {
                    if (mission.subMissions[mission.subMissions.Count-1] == subMission)
                    {
                        return;
                    }
                    doAction();
                }
			}
		}
	}

    public override void remoteEndAction(WbMissionOperation operation)
    {
        endAction(operation);
    }

    public void objectInstantiated(WbEventParameter p)
    {
        // Skips only when the action has ended and its objects are meant to be deleted with the
        // submission.
        if (state != WbMissionActionState.Ended || deleteAfterSubmission == false)
        {
            string uid = p.getValue<string>("connectionID");
            GameObject go = p.getValue<GameObject>("gameObject");

            // The connection id from the event picks the entry. Ids this action does not hold are
            // ignored, and for duplicate ids IndexOf takes the first.
            if (uIDs.Contains(uid))
            {
                int index = uIDs.IndexOf(uid);
                loadedObjects[index] = go;
                processObject(index);
            }
        }
    }

    public void processObject(int index)
    {
        if (loadedObjects.Count <= index)
        {
            Debug.LogError("Object to process not found!");
            return;
        }

        GameObject currentGameObject = loadedObjects[index];
        if (currentGameObject == null)
        {
            Debug.LogError("Object to process is null!");
            return;
        }

        WbConstructionKitElement constructionElem = currentGameObject.GetComponent<WbConstructionKitElement>();

        // Finalized loading prefers the ConstructionFinal state when the element has one and falls
        // back to Final; otherwise the object shows its Construction state.
        if (loadFinalized == true)
        {
            if (constructionElem.constructionFinalState != null)
            {
                constructionElem.setState(WbConstructionKitState.ConstructionFinal);
            }
            else
            {
                constructionElem.setState(WbConstructionKitState.Final);
            }
        }
        else
        {
            constructionElem.setState(WbConstructionKitState.Construction);
        }

        Material newMaterial = null;
        if (materials[index].Length > 0)
        {
            newMaterial = (Material)Resources.Load(materials[index], typeof(Material));
        }

        // A material goes to the construction state's renderer, or to its first child MeshRenderer
        // if that object has none. Without a construction state, only prefabs whose path contains
        // PrimitiveProps get the material, and it goes on the final state instead.
        if (newMaterial != null)
        {
            if (constructionElem.constructionState != null)
            {
                Renderer rend = constructionElem.constructionState.renderer;
                if (rend != null)
                {
                    rend.sharedMaterial = newMaterial;
                }
                else
                {
                    MeshRenderer meshRend = constructionElem.constructionState.GetComponentInChildren<MeshRenderer>();
                    if (meshRend != null)
                    {
                        meshRend.sharedMaterial = newMaterial;
                    }
                }
            }
            else if (prefabNames[index].Contains("PrimitiveProps") == true)
            {
                if (constructionElem.finalState != null)
                {
                    Renderer rend = constructionElem.finalState.renderer;
                    if (rend != null)
                    {
                        rend.sharedMaterial = newMaterial;
                    }
                    else
                    {
                        MeshRenderer meshRend = constructionElem.finalState.GetComponentInChildren<MeshRenderer>();
                        if (meshRend != null)
                        {
                            meshRend.sharedMaterial = newMaterial;
                        }
                    }
                }
            }
        }

        WbEventParameter eventParameter = new WbEventParameter();
        eventParameter.addParameter("gameObject", currentGameObject);
        eventParameter.addParameter("guid", uIDs[index]);
	    // Each processed object is announced with its id under missionObjectConnectionAdded.
	    WbEventManager.fireEvent("missionObjectConnectionAdded", eventParameter);
        fadeInObject(constructionElem);
    }

    public override void onEndSubMission(WbMissionOperation operation)
    {
        if (deleteAfterSubmission == true)
        {
            // Destroys every loaded object; the list keeps its entries until doAction or an editor
            // rebuild replaces them.
            loadedObjects.ForEach(Destroy);
        }
    }

    public override void remoteOnEndSubMission(WbMissionOperation operation)
    {
        onEndSubMission(operation);
    }

    public override void onEndMission(WbMissionOperation operation)
    {
        if (deleteAfterMission == true)
        {
            loadedObjects.ForEach(Destroy);
        }
    }

    public override void remoteOnEndMission(WbMissionOperation operation)
    {
        onEndMission(operation);
    }
	
	public override void onRestore()
	{
		base.onRestore();

		if (state == WbMissionActionState.Ended)
		{
            // Restoring an ended action depends on its submission. While the submission is active,
            // static objects are reloaded through doAction. Movable ones are taken from the cargo
            // manager, at once if it is ready or else when its init event fires. For a finished or
            // aborted submission, only static objects that are not deleted with the submission are
            // reloaded.
            if (subMission.state == WbMissionState.Active)
            {
		        if (isStatic == true)
		        {
			        doAction();
		        }
                else
                {
                    if (WbCargoManager.instance.isInitialized)
                    {
                        onCargoManangerInit(null);
                    }
                    else
                    {
                        WbEventManager.subscribeEvent("cargoManangerInit", new WbEventManager.WbOnEventTrigger(onCargoManangerInit));    
                    }                  
                }
            }
            else if ((subMission.state == WbMissionState.Done) || (subMission.state == WbMissionState.Aborted))
            {
                if ((deleteAfterSubmission == false) && (isStatic == true))
                {
                    doAction();
                }
            }
		}
    }

	public void onCargoManangerInit(WbEventParameter p)
    {
        // Objects are appended and connected only for ids the cargo manager knows. Unknown ids are
        // skipped, so the list can end up shorter than prefabNames.
        for (int i = 0; i < uIDs.Count; i++)
        {
            if (WbCargoManager.instance.guidToCargoObject.ContainsKey(uIDs[i]) == true)
            {
                GameObject foundObject = WbCargoManager.instance.guidToCargoObject[uIDs[i]].gameObject;
                loadedObjects.Add(foundObject);
                mission.addObjectConnection(uIDs[i], foundObject);
            }
        }
    }

    public void fadeInObject(WbConstructionKitElement element)
    {
        Renderer r = null;
        // Picks the renderer of the state processObject just activated: the construction state, or
        // the construction-final state when loading finalized.
        if (loadFinalized == false)
        {
            if (element.constructionState != null)
            {
                r = element.constructionState.renderer;
            }
        }
        else
        {
            if (element.constructionFinalState != null)
            {
                r = element.constructionFinalState.renderer;
            }
        }
        
	    if (r != null)
    	{
    		Material m = r.material;
    	}
    }

    public void addEmpty()
    {
		WbMissionEditorUndoHelper.recordObject(this, "Add Empty Entry");
        // One default value goes into every parallel list, so all of them keep the same length.
        prefabNames.Add(string.Empty);
        positions.Add(Vector3.zero);
        scale.Add(Vector3.one);
        rotations.Add(Quaternion.identity);
		materials.Add(string.Empty);
		loadedObjects.Add(null);
		includedInFinalStage.Add(false);
		uIDs.Add(string.Empty);
    }
	
	public void addObjects(Object[] objects)
    {
		Object[] possibleParents = objects;
		// A single dropped object that is not itself a construction kit element is treated as a
		// container, and its direct children become the candidates.
		if (objects.Length == 1)
		{
			GameObject go = (GameObject) objects[0];
			if (go.GetComponent<WbConstructionKitElement>() == null)
			{
				possibleParents = new Object[go.transform.childCount];
				for (int i = 0; i < go.transform.childCount; i ++)
				{
					possibleParents[i] = go.transform.GetChild(i).gameObject;
				}
			}
		}
		
		foreach (Object o in possibleParents)
		{
			// One candidate failing the prefab check aborts the whole drop before any entry is
			// added.
			bool contained = WbMissionPrefabHelper.checkPrefabContained((GameObject) o);
			if (contained == false)
			{
				Debug.LogError("Some Objects you try to add are not on there place in the project. Please don't move objects to other folders!");
				return;
			}
		}
		
        List<WbConstructionKitElement> allElements = WbMissionPrefabHelper.getConstructionKitElements(possibleParents);
        foreach (WbConstructionKitElement foreachLoopElement in allElements)
        {
			// Each element is switched to its Construction state before its values are captured.
			foreachLoopElement.setState(WbConstructionKitState.Construction);

			GameObject go = foreachLoopElement.gameObject;
			
            if (loadedObjects.Contains(go) == true)
            {
            }
            else
            {
				string prefabPath = WbMissionPrefabHelper.getPrefabPath(go);
				
                // Objects without a prefab path are skipped, so every stored entry has a non-empty
                // prefab path.
                if (prefabPath.Length > 0)
                {
				    Transform trans = go.transform;
					WbMissionEditorUndoHelper.recordObject(this, "Add Object");
					
                    prefabNames.Add(prefabPath);
                    // The position is captured in the space doAction later uses: world values, or
                    // converted into this action's local space.
                    positions.Add(useWorldPositon ? trans.position : transform.InverseTransformPoint(trans.position));
                    rotations.Add(useWorldPositon ? trans.rotation : trans.localRotation);
                    scale.Add(trans.lossyScale);

					bool inFinalStage = WbMissionPrefabHelper.isInFinalStage(go);
					if (inFinalStage == false)
					{
						// Objects that are not part of the final stage are moved under this
						// action's transform, with undo support.
						WbMissionEditorUndoHelper.setTransformParent(trans, transform, "Set Parent");
					}

					uIDs.Add(WbMissionPrefabHelper.gameObjectToGUID(go));
					includedInFinalStage.Add(inFinalStage);
                    loadedObjects.Add(go);

					string materialName = string.Empty;
					// The material path comes from the object's own renderer. Failing that, it
					// comes from the MeshRenderer of the final state when loading finalized, or of
					// the construction state otherwise. With none found, the entry stores an empty
					// path.
					Renderer materialHolder = go.renderer;
					if (materialHolder != null)
					{
						materialName = WbMissionPrefabHelper.getMaterialPath(materialHolder);						
					}
					else
					{
						if (loadFinalized == true)
						{
							if (foreachLoopElement.finalState != null)
							{
								materialHolder = foreachLoopElement.finalState.GetComponent<MeshRenderer>();
								if (materialHolder != null)
								{
									materialName = WbMissionPrefabHelper.getMaterialPath(materialHolder);						
								}
							}
						}
						else
						{
							if (foreachLoopElement.constructionState != null)
							{
								materialHolder = foreachLoopElement.constructionState.GetComponent<MeshRenderer>();
								if (materialHolder != null)
								{
									materialName = WbMissionPrefabHelper.getMaterialPath(materialHolder);						
								}
							}
						}
					}
					materials.Add(materialName);
                }
            }           
        }
    }
    
    public void changeObject(GameObject go, int index, bool saveUndo = true)
    {
		// Indexes at or beyond the entry count are ignored.
		if (prefabNames.Count > index)
		{
			// A missing or mismatched final-stage list is rebuilt with false for every entry
			// before it is indexed, so the writes below stay in range.
			if ((includedInFinalStage == null) || (includedInFinalStage.Count != prefabNames.Count))
			{
				includedInFinalStage = new List<bool>();
				for (int i = 0; i < prefabNames.Count; ++i)
				{
					includedInFinalStage.Add(false);
				}
			}

			string prefabPath = WbMissionPrefabHelper.getPrefabPath(go);
			if (prefabPath.Length > 0)
			{
				Transform trans = go.transform;

				if (saveUndo == true)
				{
					WbMissionEditorUndoHelper.recordObject(this, "Change Object");
				}

				bool inFinalStage = WbMissionPrefabHelper.isInFinalStage(go);
				// Reparenting happens only for undoable changes; the silent calls from
				// onEditorSave leave the hierarchy as it is.
				if ((inFinalStage == false) && (saveUndo == true))
				{
					WbMissionEditorUndoHelper.setTransformParent(trans, transform, "Set Parent");
				}

				uIDs[index] = WbMissionPrefabHelper.gameObjectToGUID(go);
				loadedObjects[index] = go;
				includedInFinalStage[index] = WbMissionPrefabHelper.isInFinalStage(go);
				prefabNames[index] = prefabPath;
				positions[index] = useWorldPositon ? trans.position : transform.InverseTransformPoint(trans.position);
				rotations[index] = useWorldPositon ? trans.rotation : trans.localRotation;
				scale[index] = trans.lossyScale;

				string materialName = string.Empty;
				Renderer materialHolder = go.renderer;
				if (materialHolder != null)
				{
					materialName = WbMissionPrefabHelper.getMaterialPath(materialHolder);						
				}
				else
				{
					WbConstructionKitElement constructionKitElement = go.GetComponent<WbConstructionKitElement>();
					if (constructionKitElement != null)
					{
						if (loadFinalized == true)
						{
							if (constructionKitElement.finalState != null)
							{
								materialHolder = constructionKitElement.finalState.GetComponent<MeshRenderer>();
								if (materialHolder != null)
								{
									materialName = WbMissionPrefabHelper.getMaterialPath(materialHolder);						
								}
							}
						}
						else
						{
							if (constructionKitElement.constructionState != null)
							{	
								materialHolder = constructionKitElement.constructionState.GetComponent<MeshRenderer>();
								if (materialHolder != null)
								{
									materialName = WbMissionPrefabHelper.getMaterialPath(materialHolder);						
								}
							}
						}
					}
				}
				materials[index] = materialName;
			}
		}
    }
	
    public void deleteObject(int index)
    {
		WbMissionEditorUndoHelper.recordObject(this, "Removed Object");
        // All eight parallel lists lose the same index, which keeps them aligned. The bounds check
        // uses prefabNames, positions and rotations.
        if ((prefabNames.Count > index) && (positions.Count > index) && (rotations.Count > index))
        {
            loadedObjects.RemoveAt(index);
			
            prefabNames.RemoveAt(index);
            positions.RemoveAt(index);
			scale.RemoveAt(index);
            rotations.RemoveAt(index);
			materials.RemoveAt(index);
			uIDs.RemoveAt(index);
			includedInFinalStage.RemoveAt(index);
        }
    }
	
    public void deleteAll()
    {
        loadedObjects.Clear();
        prefabNames.Clear();
        positions.Clear();
	    rotations.Clear();
        scale.Clear();
		materials.Clear();
		uIDs.Clear();
		includedInFinalStage.Clear();
    }

    public void selectAll()
    {
        WbMissionEditorHelper.selectObjects(loadedObjects);
    }
	
    private int doEditorCount = 0;

	public override void initOnEditor(bool loading)
    {
		// A scale list of the wrong length is replaced with one unit scale per entry, so indexing
		// it by entry stays in range.
		if (scale.Count != prefabNames.Count)
		{
			scale.Clear();
			for (int i = 0; i < prefabNames.Count; ++i)
			{
				scale.Add(Vector3.one);
			}
		}

		if (loading == true)
		{
			if ((loadedObjects != null) && (loadedObjects.Count > 0))
			{
                // When loading, previously placed objects are destroyed first: with
                // DestroyImmediate when running in the editor, with Destroy otherwise. Each is
                // removed from index zero.
                for (int i = 0; i < loadedObjects.Count; )
					{
						
                        if (Application.isEditor)
						{
							Object.DestroyImmediate(loadedObjects[i]);
						}
						else
						{
							Object.Destroy(loadedObjects[i]);
                        }
                    loadedObjects.RemoveAt(i);
				}
			}

            loadedObjects = new List<GameObject>();
			int index = 0;

			// Each entry gets exactly one slot, null if its object cannot be found, so
			// loadedObjects again matches prefabNames index for index.
			foreach (string foreachLoopPath in prefabNames)
            {
				if (includedInFinalStage[index] == true)
				{
					GameObject finalObject = WbMissionPrefabHelper.guidToGameObject(uIDs[index]);
					if (finalObject != null)
					{
						loadedObjects.Add(finalObject);
					}
					else
					{
						loadedObjects.Add(null);
					}
				}
				else
				{
	                GameObject newobj = WbMissionPrefabHelper.instantiatePrefab(foreachLoopPath);
	                if (newobj != null)
	                {
	                    Transform trans = newobj.transform;
	                    loadedObjects.Add(newobj);
	                    trans.parent = transform;
	                    trans.transform.localPosition = positions[index];
	                    trans.transform.localRotation = rotations[index];
	                    // Local values are applied first. With world positioning they are then
	                    // overwritten in world space, while the object stays parented to this
	                    // action.
	                    if (useWorldPositon)
	                    {
	                        trans.transform.position = positions[index];
	                        trans.transform.rotation = rotations[index];
	                    }
	                    trans.transform.localScale = scale[index];
	                }
	                else
	                {
	                    loadedObjects.Add(null);
	                    Debug.LogError("Object with path '" + foreachLoopPath + "' could not be found!");
	                }
				}

				++index;
            }
		}
    }

    public override void onEditorUpdate()
    {
        // Checks on every 201st call and skips undo/redo validation events without resetting the
        // counter. Entries whose object has been destroyed are removed together with their stored
        // data.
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

			for (int i = 0; i < loadedObjects.Count;) 
		    {
		        if (loadedObjects[i] == null)
                {
		            deleteObject(i);
               }
               else
               {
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

	public override void onActivate(bool enabled)
	{
		// Shows or hides every loaded object that still exists, to match the action's activation.
		if (enabled == false)
		{
			for (int i = 0; i < loadedObjects.Count; ++i)
			{
				if (loadedObjects[i] != null)
				{
					loadedObjects[i].SetActive(false);
				}
			}
		}
		else
		{
			for (int i = 0; i < loadedObjects.Count; ++i)
			{
				if (loadedObjects[i] != null)
				{
					loadedObjects[i].SetActive(true);
				}
			}
		}

	}

	public override void onEditorSave()
	{
		if (scale.Count != prefabNames.Count)
		{
			scale.Clear();
			for (int i = 0; i < prefabNames.Count; ++i)
			{
				scale.Add(Vector3.one);
			}
		}

		int index = 0;
		// Every entry is re-captured from its object's current transform and material without
		// recording undo. The loop walks a copy because changeObject writes into loadedObjects,
		// and List<T> throws if it changes during foreach.
		foreach (GameObject go in loadedObjects.ToArray())
		{
			changeObject(go, index, false);
			++index;
		}
	}
}
