/*
 * Makes a mission condition that is met once the concrete poured into a set of construction-kit
 * elements reaches a progress threshold. In the editor, objects are added by drag and drop. For
 * each object, parallel lists keep its prefab path, local position and rotation, material path,
 * GUID and whether it belongs to the final stage. At runtime, initCondition either rebuilds the
 * objects from those lists, or, while a load action is still assigned, collects them as they are
 * registered as mission object connections. Once every GUID has an object, checkConcreteInit hands
 * the elements to a per-condition WbConcreteLogicParent, and checkCondition then polls that
 * parent's progress. endCondition and onEndSubMission show the final geometry or tear down the
 * logic parent and spawned objects, depending on the operation.
 */
using System.Collections.Generic;
using UnityEngine;

[Description("Player has to pour concrete.", "")]
public class WbConditionConcrete : WbMissionCondition
{
    #region Variables
    [NotSerializedInMission]
    [MissionEditorFieldName("Concrete Objects"), ListDeleteAction("deleteObject"), DragAndDropAction("changeObject"),
     Description("Objects that are used for concrete filling.", ""), SelectAll("selectAll"), ListDeleteAllAction("deleteAll"),
     ListAddDragDropAction("addObjects")]
    public List<GameObject> loadedObjects = new List<GameObject>();
    [NotSerializedInMission, HideInMissionEditorInspector]
    public List<WbConstructionKitElement> cElements = new List<WbConstructionKitElement>();
    [HideInMissionEditorInspector]
    public List<string> prefabNames = new List<string>();
    [HideInMissionEditorInspector]
    public List<Vector3> positions = new List<Vector3>();
    [HideInMissionEditorInspector]
    public List<Quaternion> rotations = new List<Quaternion>();
    [HideInMissionEditorInspector]
    public List<bool> includedInFinalStage = new List<bool>();
    [HideInMissionEditorInspector]
    public List<string> materials = new List<string>();
    [HideInMissionEditorInspector]
    public List<string> uIDs = new List<string>();
    [MissionEditorSlider(0f, 1f, 0f, 100f, "%"), MissionEditorFieldName("Min Progress to reach")]
    public float minProgressToReach = 1f;
    [NotSerializedInMission, HideInMissionEditorInspector]
    public WbActionLoadObject loadAction;
    [ShowIfTrue("checkStepA"), MissionEditorFieldName("Min Progress Step A"), MissionEditorSlider(0f, 1f, 0f, 100f, "%")]
    public float minProgressToReachStepA = -1;
    [MissionEditorFieldName("Is Drilling Pipe")]
    public bool isDrillingPipe = false;
    [HideInMissionEditorInspector, MissionEditorFieldName("Is Bridge Element")]
    public bool isBridgeElement = false;
    [HideInMissionEditorInspector]
    public float currentProgress = 0;
    [MissionEditorFieldName("Activate Step A")]
    public bool activateStepA = false;
    /// <summary>
    /// Latched flag that never resets during a run; onStore saves it and onRestore reads it back.
    /// </summary>
    bool levelAReached = false;

    [MissionEditorFieldName("Activate Step B")]
    public bool activateStepB = false;

    [HideInMissionEditorInspector]
    public bool isInitialized = false;
    private bool levelBReached = false;
    [ShowIfTrue("checkStepB"), MissionEditorFieldName("Min Progress Step B"), MissionEditorSlider(0f, 1f, 0f, 100f, "%")]
    public float minProgressToReachStepB = -1;
    
    [HideInMissionEditorInspector]
    public WbConcreteLogicParent concreteLogicParent;
    private int checkCount = 0;
    /// <summary>
    /// Set by checkConcreteInit once the logic parent has its targets; until then checkCondition
    /// returns false.
    /// </summary>
    private bool initilized = false;
    /// <summary>
    /// Call counter that throttles onEditorUpdate so the refresh runs on one call out of every 201.
    /// </summary>
    private int doEditorCount = 0;
    #endregion Variables

    #region Functions

    #region MissionCondition
    /// <summary>
    /// Runtime setup: creates the logic parent, gathers the objects through one of two paths, and
    /// initializes the logic once all objects are present.
    /// </summary>
    public override void initCondition()
    {
        if (isInitialized)
            return;

        if (subMission.state == WbMissionState.Done || subMission.state == WbMissionState.Aborted)
        {
            // already done. Do nothing.
            return;
        }

        // A new logic parent is created on each uninitialized call; its restorableObjectId
        // combines the mission id and conditionId so saved state can be matched to it.
        GameObject gameObject = new GameObject("ConcreteParent");
        concreteLogicParent = gameObject.AddComponent<WbConcreteLogicParent>();
        concreteLogicParent.restorableObjectId = mission.restorableObjectId + "_" + conditionId + "_concreteParent";
        concreteLogicParent.associatedCondition = this;

        if (loadAction != null)
        {
            // Objects that are registered later arrive through objectLoaded, which completes
            // initialization once the last expected GUID shows up.
            WbEventManager.subscribeEvent("missionObjectConnectionAdded", objectLoaded);
            // Collects any objects that are already registered, so that objects which arrived
            // before the subscription are not missed.
            foreach (string id in uIDs)
            {
                GameObject obj = mission.getObjectConnection(id);

                if (obj != null)
                {
                    loadedObjects.AddIfNotContained(obj);
                    cElements.AddIfNotContained(obj.GetComponent<WbConstructionKitElement>());
                }
            }

            // Succeeds only if every GUID was already found; otherwise objectLoaded retries later.
            checkConcreteInit();
        }

        // On the load-action path isInitialized stays false, so a later call runs this setup
        // again.
        if (loadAction != null)
            return;

        // If any prefab fails to load, loadedObjects ends up shorter than uIDs, checkConcreteInit
        // does not initialize, and checkCondition keeps returning false.
        loadObjects();
        checkConcreteInit();
        isInitialized = true;
    }

    public override void remoteInitCondition()
    {
        return;
    }

    /// <summary>
    /// Rebuilds loadedObjects and cElements from the stored lists; it needs every parallel list to
    /// have at least prefabNames.Count entries.
    /// </summary>
    public void loadObjects(WbConstructionKitState stateToSet = WbConstructionKitState.Concrete)
    {
        loadedObjects.Clear();
        cElements.Clear();
        for (int i = 0; i < prefabNames.Count; i++)
        {
            // Final-stage objects are looked up by GUID, and all others are spawned from their
            // prefab path.
            GameObject go = includedInFinalStage[i] ? mission.getObjectConnection(uIDs[i]) : WbMissionPrefabHelper.instantiatePrefab(prefabNames[i]);
            // A missing object is logged and skipped, which leaves that index without an object.
            if (go == null)
            {
                Debug.LogError("Object with path '" + prefabNames[i] + "' could not be found!");
                continue;
            }
            if (!includedInFinalStage[i])
            {
                // Example: a stored position of (0,1,0) under an unrotated condition at (10,0,5)
                // places the object at world (10,1,5).
                go.transform.position = transform.TransformPoint(positions[i]);
                go.transform.rotation = transform.rotation * rotations[i];
                // Registers the spawned object under its GUID so other mission parts can find it.
                mission.addObjectConnection(uIDs[i], go);
            }
            WbConstructionKitElement element = go.GetComponent<WbConstructionKitElement>();
            element.setState(stateToSet);
            if (materials[i].Length > 0)
                element.setConstructionMaterial((Material)Resources.Load(materials[i], typeof(Material)));
            loadedObjects.Add(go);
            cElements.Add(element);
        }
    }

    /// <summary>
    /// Returns false until checkConcreteInit has run, and otherwise reads the current progress from
    /// the logic parent.
    /// </summary>
    public override bool checkCondition()
    {
        if (!initilized)
            return false;
        currentProgress = concreteLogicParent.getProgress();
        ConditionProgress = currentProgress;
        // The |= latches the step flags; with a step A threshold of 0.5, a reading of 0.55 sets
        // levelAReached, and it stays set even if progress later reads lower.
        levelAReached |= activateStepA && currentProgress >= minProgressToReachStepA;
        levelBReached |= activateStepB && currentProgress >= minProgressToReachStepB;
        // Example: with minProgressToReach at 0.8, a progress of 0.79 returns false and 0.8
        // returns true.
        return currentProgress >= minProgressToReach;
    }

    public override void endCondition(WbMissionOperation operation)
    {
        // Bridge elements lose their logic parent on every operation, before the
        // operation-specific branches below run.
        if(isBridgeElement && concreteLogicParent != null)
        {
            concreteLogicParent.unregisterObject();
            Destroy(concreteLogicParent.gameObject);
        }

        // On Finish, the combined final mesh is shown and the combined surround is destroyed.
        if (operation == WbMissionOperation.Finish)
        {
            if (concreteLogicParent != null && concreteLogicParent.combinedFinal != null)
            {
                if (concreteLogicParent.combinedFinal != null)
                    concreteLogicParent.combinedFinal.SetActive(true);

                if (concreteLogicParent.combiendSurround != null)
                    Destroy(concreteLogicParent.combiendSurround);
            }

            // Elements are switched to their final state one by one only when there are fewer than
            // five; with five or more, this branch leaves their state alone.
            if (cElements.Count < 5)
            {
                foreach (WbConstructionKitElement cElement in cElements)
                {
                    cElement.setState(WbConstructionKitState.ConstructionFinal);
                }
            }
        }
        else if (operation == WbMissionOperation.Abort)
        {
            // Abort does the same cleanup as Finish, but only when objects were actually loaded.
            if (loadedObjects.Count > 0)
            {
                if (cElements.Count < 5)
                {
                    foreach (WbConstructionKitElement cElement in cElements)
                    {
                        cElement.setState(WbConstructionKitState.ConstructionFinal);
                    }
                }

                if (concreteLogicParent != null)
                {
                    if (concreteLogicParent.combinedFinal != null)
                    {
                        concreteLogicParent.combinedFinal.SetActive(true);
                    }

                    if (concreteLogicParent.combiendSurround != null)
                        Destroy(concreteLogicParent.combiendSurround);
                }
            }

        }
        else if (operation == WbMissionOperation.Restart)
        {
            // Restart removes the logic parent and destroys every loaded object, including
            // final-stage objects that were fetched by GUID, so that initCondition can rebuild
            // everything.
            if (concreteLogicParent != null)
            {
                concreteLogicParent.unregisterObject();
                Destroy(concreteLogicParent.gameObject);
                concreteLogicParent = null;
            }
            if (loadedObjects != null && loadedObjects.Count > 0)
            {
                for (int i = 0; i < loadedObjects.Count; ++i)
                {
                    Destroy(loadedObjects[i]);
                }
                loadedObjects.Clear();
                cElements.Clear();
            }
        }
    }

    public override void remoteEndCondition(WbMissionOperation operation)
    {
        // Remote clients run the same end logic as the local side.
        endCondition(operation);
    }

    /// <summary>
    /// Destroys the logic parent for any operation; on Restart it also clears both init flags so
    /// the next initCondition starts over.
    /// </summary>
    public override void onEndSubMission(WbMissionOperation operation)
    {
        if (concreteLogicParent != null)
        {
            concreteLogicParent.unregisterObject();
            Destroy(concreteLogicParent.gameObject);
            concreteLogicParent = null;
        }
        if (operation == WbMissionOperation.Restart)
            isInitialized = initilized = false;
    }

    public override void remoteOnEndSubMission(WbMissionOperation operation)
    {
        onEndSubMission(operation);
    }

    public override string getDescription()
    {
        return WbTextManager.getText("concreteDescription", false);
    }

    /// <summary>
    /// The placeholder values are ignored; this returns the same text as getDescription.
    /// </summary>
    public static string getDataDescription(List<string> placeholder)
    {
        return WbTextManager.getText("concreteDescription", false);
    }

    /// <summary>
    /// Handler for missionObjectConnectionAdded; events for GUIDs that are not in uIDs are ignored.
    /// </summary>
    public void objectLoaded(WbEventParameter parameter)
    {
        string guid = parameter.getValue<string>("guid");
        if (uIDs.Contains(guid))
        {

            GameObject go = parameter.getValue<GameObject>("gameObject");
                if (go != null)
            {
                // AddIfNotContained keeps repeated events from adding the same object twice.
                loadedObjects.AddIfNotContained(go);
                cElements.AddIfNotContained(go.GetComponent<WbConstructionKitElement>());

                // Example: with three expected GUIDs, the event for the third one triggers
                // checkConcreteInit.
                if (loadedObjects.Count == uIDs.Count)
                {
                    checkConcreteInit();
                }
            }
        }
    }

    /// <summary>
    /// Re-runs initCondition for an active condition, then restores the step flags.
    /// </summary>
    public override void onRestore()
    {
        base.onRestore();

        if (state == WbMissionConditionState.Active)
        {
            // there is no start event for the condition to be inited, so call init if the condition is still active...
            initCondition();
        }

        levelAReached = getParameter<bool>("levelAReached");
        levelBReached = getParameter<bool>("levelBReached");
    }

    public override void onStore()
    {
        base.onStore();

        addParameter("levelAReached", levelAReached);
        addParameter("levelBReached", levelBReached);
    }

    #endregion MissionCondition

    #region callbacks

    /// <summary>
    /// Editor drag-and-drop handler that validates the dropped objects and appends each accepted
    /// one to every parallel list.
    /// </summary>
    public void addObjects(Object[] objects)
    {
        Object[] newObjects = objects;
        // A single dropped object without a construction-kit component is treated as a combined
        // piece, and its direct children become the candidates.
        if (objects.Length == 1)
        {
            GameObject go = (GameObject)objects[0];
            if (go.GetComponent<WbConstructionKitElement>() == null) //Combined Piece
            {
                newObjects = new Object[go.transform.childCount];
                for (int i = 0; i < go.transform.childCount; ++i)
                {
                    newObjects[i] = go.transform.GetChild(i).gameObject;
                }
            }
        }

        foreach (var obj in newObjects)
        {
            // If any candidate is not at its prefab location in the project, the whole drop is
            // rejected before any list changes.
            bool isContained = WbMissionPrefabHelper.checkPrefabContained((GameObject)obj);
            if (!isContained)
            {
                Debug.LogError("Some Objects you try to add are not on there place in the project. Please don't move objects to other folders!");
                return;
            }
        }

        List<WbConstructionKitElement> elements = WbMissionPrefabHelper.getConstructionKitElements(objects);
        bool addGo = true;
        bool foundDoubleObject = false;

        foreach (var element in elements)
        {
            // Elements without a concretePlaneElement are skipped and reported in the summary log
            // below.
            if (element.concretePlaneElement == null)
            {
                addGo = false;
                continue; //Don't add elements without the ConcretePlaneElement script to the ConcreteCondition
            }
            element.setState(WbConstructionKitState.Construction);
            GameObject go = element.gameObject;
            if (loadedObjects.Contains(go))
            {
                foundDoubleObject = true;
                //Don't add same object twice
                continue;
            }
            string path = WbMissionPrefabHelper.getPrefabPath(go);
            // Objects with no prefab path are skipped without a message.
            if (path.Length > 0)
            {
                Transform transf = go.transform;
                // The undo record is taken before the lists change, so one undo reverts the whole
                // entry.
                WbMissionEditorUndoHelper.recordObject(this, "Add Object");
                prefabNames.Add(path);
                positions.Add(transform.InverseTransformPoint(transf.position));

                rotations.Add(transf.localRotation);

                bool isFinal = WbMissionPrefabHelper.isInFinalStage(go);
                // Only non-final objects are reparented under the condition, so they move with it;
                // final-stage objects keep their parent.
                if (!isFinal)
                    WbMissionEditorUndoHelper.setTransformParent(transf, transform);
                uIDs.Add(WbMissionPrefabHelper.gameObjectToGUID(go, true));
                includedInFinalStage.Add(isFinal);
                loadedObjects.Add(go);
                cElements.Add(element);

                string material = "";
                // The material comes from the object's own renderer, or else from the
                // constructionState's MeshRenderer; it stays empty if neither exists.
                Renderer r = go.renderer;
                if (r != null)
                {
                    material = WbMissionPrefabHelper.getMaterialPath(r);
                }
                else
                {
                    r = element.constructionState.GetComponent<MeshRenderer>();
                    if (r != null)
                    {
                        material = WbMissionPrefabHelper.getMaterialPath(r);
                    }
                }
                materials.Add(material);
            }

        }

        if (!addGo)
        {
            Debug.Log("Not all objects were added. Maybe you try to load objects that are not supposed to be filled with concrete.");
        }

        if(foundDoubleObject)
        {
            Debug.Log("Not all objects were added because they are already contained.");
        }

        return;
    }

    public void selectAll()
    {
        WbMissionEditorHelper.selectObjects(loadedObjects);
    }
    /// <summary>
    /// Overwrites slot index from go; it is called both for drag and drop and, with saveUndo false,
    /// for every periodic refresh in onEditorUpdate.
    /// </summary>
    public void changeObject(GameObject go, int index, bool saveUndo = true)
    {
        if (prefabNames.Count > index)
        {
            // If includedInFinalStage does not match prefabNames in length, it is rebuilt with
            // false for every entry before the slot is written.
            if (includedInFinalStage == null || includedInFinalStage.Count != prefabNames.Count)
            {
                includedInFinalStage = new List<bool>();
                for(int i = 0; i < prefabNames.Count; ++i)
                {
                    includedInFinalStage.Add(false);
                }
            }

            string path = WbMissionPrefabHelper.getPrefabPath(go);
            if (path.Length > 0)
            {
                Transform transf = go.transform;

                if (saveUndo)
                    WbMissionEditorUndoHelper.recordObject(this, "Change Object");

                bool isFinal = WbMissionPrefabHelper.isInFinalStage(go);

                // Reparenting happens only when undo is recorded, so the periodic refresh never
                // moves objects.
                if (!isFinal && saveUndo)
                    WbMissionEditorUndoHelper.setTransformParent(transf, transform);

                uIDs[index] = WbMissionPrefabHelper.gameObjectToGUID(go, true);
                loadedObjects[index] = go;
                includedInFinalStage[index] = WbMissionPrefabHelper.isInFinalStage(go);
                prefabNames[index] = path;
                positions[index] = transform.InverseTransformPoint(transf.position);

                rotations[index] = transf.localRotation;

                string material = "";
                Renderer r = go.renderer;
                if (r != null)
                {
                    material = WbMissionPrefabHelper.getMaterialPath(r);
                }
                else
                {
                    // Fallback to the children that are not named "Final"; because the loop does
                    // not stop early, the last such child with a renderer supplies the material.
                    foreach (Transform t in transf)
                    {
                        if (t.gameObject.name != "Final")
                        {
                            r = t.gameObject.renderer;
                            if (r != null)
                            {
                                material = WbMissionPrefabHelper.getMaterialPath(r);
                            }
                        }
                    }
                }
                materials[index] = material;
            }
        }
    }

    /// <summary>
    /// Empties all eight lists without an undo record.
    /// </summary>
    public void deleteAll()
    {
        loadedObjects.Clear();
        cElements.Clear();
        prefabNames.Clear();
        positions.Clear();
        rotations.Clear();
        materials.Clear();
        uIDs.Clear();
        includedInFinalStage.Clear();
    }

    /// <summary>
    /// Removes one index from all eight lists; the bounds check covers only prefabNames, positions
    /// and rotations.
    /// </summary>
    public void deleteObject(int index)
    {
        WbMissionEditorUndoHelper.recordObject(this, "Removed Object");
        if (prefabNames.Count > index && positions.Count > index && rotations.Count > index)
        {
            loadedObjects.RemoveAt(index);
            prefabNames.RemoveAt(index);
            positions.RemoveAt(index);
            rotations.RemoveAt(index);
            materials.RemoveAt(index);
            cElements.RemoveAt(index);
            uIDs.RemoveAt(index);
            includedInFinalStage.RemoveAt(index);

        }
    }
    #endregion callbacks

    #region helper
    /// <summary>
    /// Runs at most once per init cycle, and only when every GUID has an object; it then gives the
    /// logic parent its targets and parents it under this condition.
    /// </summary>
    public void checkConcreteInit()
    {
        if (!initilized)
        {
            if (loadedObjects.Count == uIDs.Count)
            {
                concreteLogicParent.targets = cElements;
                concreteLogicParent.init(transform, isDrillingPipe, isBridgeElement);
                concreteLogicParent.transform.parent = transform;
                initilized = true;
            }
        }
    }
    #endregion helper
    #endregion Functions

    #region Editor Only Functions

    #region MissionCondition
    /// <summary>
    /// Editor migration that copies the load action's lists into this condition, removes the action
    /// from every condition's actions list, and destroys it.
    /// </summary>
    public override void initOnEditor()
    {
        if (loadAction != null)
        {
            deleteAll();
            for (int i = 0; i < loadAction.loadedObjects.Count; ++i)
            {
                loadedObjects.Add(loadAction.loadedObjects[i]);
                prefabNames.Add(loadAction.prefabNames[i]);
                positions.Add(loadAction.positions[i]);
                rotations.Add(loadAction.rotations[i]);
                materials.Add(loadAction.materials[i]);
                cElements.Add(loadAction.loadedObjects[i].GetComponent<WbConstructionKitElement>());
                uIDs.Add(loadAction.uIDs[i]);
                includedInFinalStage.Add(loadAction.includedInFinalStage[i]);
            }

            WbMissionCondition[] conditions = FindObjectsOfType<WbMissionCondition>();
            foreach (WbMissionCondition condition in conditions)
            {
                if (condition.actions.Contains(loadAction))
                {
                    condition.actions.Remove(loadAction);
                }
            }

            Debug.Log("Compatibility: Moved all Objects from Action to ConcreteCondition.");
            DestroyImmediate(loadAction);
            loadAction = null;
        }
    }

    public override void onEditorUpdate()
    {
        // Runs the refresh on the 201st call after the last reset; every other call only
        // increments the counter.
        if (doEditorCount == 200)
        {

            //Don't update on undo or redo they restore scale and rotation in the inspector wich causes getting
            //the wrong local rotation and scale.
            if (Event.current.type == EventType.ValidateCommand)
            {
                switch (Event.current.commandName)
                {
                    case "UndoRedoPerformed":
                        return;
                }
            }

            // A while loop is used because deleteObject shifts later entries down; for [A, null,
            // B], A is refreshed, the null entry is removed, and B moves to index 1 and is
            // refreshed next.
            int i = 0;
            while (i < loadedObjects.Count)
            {
                //Get the gameObject at this index
                GameObject go = loadedObjects[i];

                // check if the object has been destroyed
                if (go == null)
                {
                    deleteObject(i);
                }
                else
                {
                    changeObject(go, i, false);
                    i++;
                }
            }
            doEditorCount = 0;
        }
        else
        {
            doEditorCount++;
        }
    }

    static Dictionary<string, int> bd;

    /// <summary>
    /// Requires a concrete pump of any subcategory, and sets workingHeight to the highest element's
    /// y in the mission's local space, never below 0.
    /// </summary>
    public override void updateRequiredVehicleFuntions()
    {

        requiredVehicleFunctionCategory = WbVehicleFunctionCategory.ConcretePump;
        requiredVehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Any;

        float height = 0;
        foreach (var element in cElements)
        {
            Transform transf = element.gameObject.transform;

            float missionHeight = mission.transform.InverseTransformPoint(transf.position).y;
            // Example: elements at local y 2.5 and 7 give 7; if all elements are below the mission
            // origin, the result stays 0.
            height = Mathf.Max(height, missionHeight);

        }

        workingHeight = height;
    }

    /// <summary>
    /// Logs elements that lack a concretePlaneElement, then rebuilds materials in cElements order
    /// from the current renderers.
    /// </summary>
    public override void onEditorSave()
    {
        updateRequiredVehicleFuntions();

        /*
         Can happen, if in an older version of the MissionEditor a condConcrete was added in where
         the loaded objects did not have a ConcretPlaneElement
        */
        bool missingElement = false;
        foreach (var element in cElements)
        {
            if (element.concretePlaneElement == null)
            {
                missingElement = true;
            }
        }

        if (missingElement)
        {
            Debug.LogError("Some Elements of Concrete Condition with Id '" + conditionId + "' doesn't contain an ConcretePlaneElement. This is a compatibility problem. Please delete all Elements and add them again.");
        }

        materials.Clear();
        foreach (var element in cElements)
        {
            GameObject go = element.gameObject;
            Transform transf = go.transform;
            string material = string.Empty;
            Renderer r = go.renderer;
            if (r != null)
            {
                material = WbMissionPrefabHelper.getMaterialPath(r);
            }
            else
            {
                if(element != null)
                {
                    //Get material from constructionState
                    if (element.constructionState != null)
                    {
                        r = element.constructionState.GetComponent<Renderer>();
                        if (r != null)
                        {
                            material = WbMissionPrefabHelper.getMaterialPath(r);
                        }
                    }
                }
                else
                {
                    foreach (Transform t in transf)
                    {
                        if (t.gameObject.name != "Final")
                        {
                            r = t.gameObject.renderer;
                            if (r != null)
                            {
                                material = WbMissionPrefabHelper.getMaterialPath(r);
                            }
                        }
                    }
                }
            }
            materials.Add(material);
        }
    }

    #endregion MissionCondition

    #region loading Condition
    /// <summary>
    /// Used by ShowIfTrue so the step A threshold field is shown only when step A is active.
    /// </summary>
    public bool checkStepA()
    {
        return activateStepA;
    }

    /// <summary>
    /// Used by ShowIfTrue so the step B threshold field is shown only when step B is active.
    /// </summary>
    public bool checkStepB()
    {
        return activateStepB;
    }
    #endregion loading Condition
    #endregion Editor Only Functions

}
