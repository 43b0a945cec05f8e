/*
 * Places combined cargo objects as mission targets. In the editor, selected cargo objects are
 * merged into WbCombinedCargoObject entries whose scene previews sit in loadedObjects at the same
 * index. At runtime initCondition spawns each entry at a source location and builds a trigger box
 * at the editor-set position, adding one alreadySet flag per trigger. checkCondition completes
 * once every flag is true. generatedCargoObjects, loadedObjects and uIDs are index-aligned, so
 * adds and deletes must touch them together. Editor updates and onEditorSave write scene positions
 * back into the entries, and the end hooks remove cargo according to objectLifespan.
 */
using UnityEngine;
using System.Collections.Generic;

[Description("Player has to set the defined objects to the point where they are located in the editor.", "")]
[MissionEditorSceneGUI("OnSceneGUI")]
[ConditionDescriptionPlaceHolderCount(4)]
[HotkeyAction("groupObjects")]
public class WbConditionSetObject : WbMissionCondition {
    //
    // This condition permits the player to reach the goal of a mission successfully by selecting objects which are located
    // within the editor and pressing ctrl+alt+g, a new combined cargo object is created.
    // To do this, switch to the WbMissionEditor and select the generated cargo objects views in the SceneView.
    //
#region MemberVars

    [Description("Select Object in SceneView and Click into SceneView.\nThan press Ctrl+Alt+G to mark Object as GeneratedCargoObject.", "")][MissionEditorFieldName("Combined Cargo Objects")]
    [ConditionDescriptionPlaceHolder(0)][ListAddEmptyAction("addEmpty")][ListDeleteAction("deleteObject")][ListDeleteAllAction("deleteAll")]
    public List<WbCombinedCargoObject> generatedCargoObjects = new List<WbCombinedCargoObject>();

    /// <summary>
    /// When true, removeObjects never destroys the connected cargo, and showLifespan hides the
    /// lifespan field.
    /// </summary>
    [MissionEditorFieldName("Is Drilling Pipe")]
    [Description("Whether this is a drilling pipe for a drilling rig.", "")]
    public bool isDrillingPipe = false;

    /// <summary>
    /// Compared against the lifespan passed by each end hook; only the hook with the matching value
    /// destroys the connected cargo.
    /// </summary>
    [ShowOnlyEnumValues(true, new string[]{"OnMissionEnd", "OnConditionEnd", "OnSubMissionEnd"})]
    [Description("By default, objects of set object condition are removed after end of mission. Here you can choose to delete the objects after the condition ends or after the submission ends.", "")]
    [ShowIfTrue("showLifespan")][MissionEditorFieldName("Object Lifespan")]
    public WbMissionObjectLifespan objectLifespan = WbMissionObjectLifespan.OnMissionEnd;

    /// <summary>
    /// Hide leaves the source out of descriptions, Auto takes the first entry's buy location type,
    /// and Custom uses the two fields below.
    /// </summary>
    [ConditionDescriptionPlaceHolder(1)][MissionEditorFieldName("Cargo Source Behaviour")]
    public WbMissionConditionCargoSource cargoSource = WbMissionConditionCargoSource.Hide;

    /// <summary>
    /// Read only when cargoSource is Custom; in initCondition's location search a matching name
    /// wins, and the type is used only while the name is Undefined.
    /// </summary>
    [ShowIfTrue("cargoSourceSelection")]
    [ConditionDescriptionPlaceHolder(2)]
    [MissionEditorFieldName("Cargo Source Location Name")]
    public WbLocationName cargoSourceLocationName = WbLocationName.Undefined;

    [ShowIfTrue("cargoSourceSelection")][MissionEditorFieldName("Cargo Source Location Type")]
    [ConditionDescriptionPlaceHolder(3)]
    public WbLocationType cargoSourceLocationType = WbLocationType.Undefined;

    /// <summary>
    /// The three current fields lock the list to one cargo type, buy location type and transport
    /// type; they go back to Undefined when the list becomes empty.
    /// </summary>
    [HideInMissionEditorInspector]
    private WbCargoObjectType currentCargoType = WbCargoObjectType.Undefined;
    [HideInMissionEditorInspector]
    private WbLocationType currentLocationType = WbLocationType.Undefined;
    [HideInMissionEditorInspector]
    private WbCargoTransportType currentCargoTransportType = WbCargoTransportType.Undefined;

    /// <summary>
    /// One trigger per entry, created in initCondition and destroyed in endCondition.
    /// </summary>
    [HideInMissionEditorInspector]
    public List<WbConditionSetObjectTrigger> trigger = new List<WbConditionSetObjectTrigger>();

    /// <summary>
    /// Index i belongs to trigger i; it is not serialized, so initCondition rebuilds it.
    /// </summary>
    [NotSerializedInMission][HideInMissionEditorInspector]
    public List<bool> alreadySet = new List<bool>();

    /// <summary>
    /// GUID strings aligned with generatedCargoObjects; initCondition reads uIDs[i] for every
    /// entry, so there must be at least as many IDs as entries.
    /// </summary>
    [HideInMissionEditorInspector]
    public List<string> uIDs = new List<string>();

    [HideInMissionEditorInspector]
    public List<bool> includedInFinalStage = new List<bool>();

    [HideInMissionEditorInspector]
    public List<string> drillingIds = new List<string>();

    [HideInMissionEditorInspector]
    public List<WbCargoObject> drillingObjects = new List<WbCargoObject>();

    /// <summary>
    /// Static materials shared by every instance and created lazily by createIndicatorMaterial.
    /// </summary>
    public static Material indicatorMaterial;

    public static Material activeIndicatorMaterial;

    public static Material targetIndicatorMaterial;

    /// <summary>
    /// Scene objects for the entries, in the same order as generatedCargoObjects: editor previews,
    /// or the cargo spawned by initCondition at runtime.
    /// </summary>
    [HideInMissionEditorInspector][NotSerializedInMission]
    public List<GameObject> loadedObjects = new List<GameObject>();

    /// <summary>
    /// Holds the location found for the last entry, because each pass of initCondition's loop
    /// overwrites it.
    /// </summary>
    [HideInMissionEditorInspector]
    public WbLocation location = null;
    /// <summary>
    /// Guards initCondition so that a second call spawns nothing.
    /// </summary>
    [HideInMissionEditorInspector]
    public bool isInitialized = false;
#endregion

    /// <summary>
    /// Each material is created only while its static slot is null, so repeated calls reuse the
    /// existing materials.
    /// </summary>
    public void createIndicatorMaterial() {
        if(indicatorMaterial == null) {
            indicatorMaterial = new Material(Shader.Find("Lux/Transparent/Bumped Specular"));
            indicatorMaterial.color = new Color(0.9f, 0.75f, 0.03f, 0.2f);
        }
        if(activeIndicatorMaterial == null) {
            activeIndicatorMaterial = new Material(Shader.Find("Lux/Transparent/Bumped Specular"));
            activeIndicatorMaterial.color = new Color(0.03f, 0.9f, 0.1f, 0.1f);
        }
        if(targetIndicatorMaterial == null) {
            targetIndicatorMaterial = new Material(Shader.Find("Lux/Transparent/Bumped Specular"));
            targetIndicatorMaterial.color = new Color(1.0f, 0.0f, 0.0f, 0.2f);
        }
    }

    #region implemented abstract members of WbMissionCondition

    public override void initCondition() {
        if(isInitialized) {
            return;
        }
        // Each entry gets its own location search, spawned cargo and trigger, all keyed by index
        // i.
        for(int i = 0; i < generatedCargoObjects.Count; i++) {
            WbCombinedCargoObject cargoObject = generatedCargoObjects[i];
            // Without a Custom source the name is Undefined, so the search matches on the entry's
            // own buy location type.
            WbLocationName sourceName = cargoSourceSelection() ? cargoSourceLocationName : WbLocationName.Undefined;
            WbLocationType sourceType = cargoSourceSelection() ? cargoSourceLocationType : cargoObject.buyLocationType;
            // Find returns the first location whose name matches, or whose type matches when no
            // name is set; it returns null if none does.
            location = new List<WbLocation>(WbLocationManager.locations.Values).Find(l => l.locationName == sourceName || (sourceName == WbLocationName.Undefined && l.locationType == sourceType));
            // The spawn point is this transform when no location matched, the location's cargo
            // spaces in round robin when it has any (entry 5 with 3 spaces uses space 2), or else
            // the location's own transform.
            Transform source = location == null ? transform : (location.cargoSpaces.Count > 0 ? location.cargoSpaces[i % location.cargoSpaces.Count] : location.transform);
            WbCargoObject loaded = WbCargoCombine.instantiateGeneratedCargoObject(cargoObject, source);
            // makeCompatible and onEditorSave fill in missing IDs so that uIDs[i] exists here.
            loaded.CargoGUID = uIDs[i];
            addConnectedCargoObject(loaded);
            loadedObjects.Add(loaded.gameObject);

            // The trigger is a child of this condition, so cargoObject.position acts as a local
            // offset, matching the InverseTransformPoint conversion used in the editor sync.
            GameObject triggerObject = new GameObject("SetObjectTrigger" + i);
            triggerObject.transform.parent = transform;
            triggerObject.transform.localPosition = cargoObject.position;
            triggerObject.transform.rotation = transform.rotation * cargoObject.rotation;
            // The box uses the entry's stored bounds, so the target area matches the combined
            // object's size and offset.
            BoxCollider box = triggerObject.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = cargoObject.boundsCenter;
            box.size = cargoObject.boundsSize;
            WbConditionSetObjectTrigger setTrigger = triggerObject.AddComponent<WbConditionSetObjectTrigger>();
            setTrigger.condition = this;
            setTrigger.generatedCargoObject = cargoObject;
            setTrigger.cargoId = loaded.CargoID;
            setTrigger.initalIndex = i;
            trigger.Add(setTrigger);
            // Each flag starts unset, and alreadySet[i] pairs with trigger i.
            alreadySet.Add(false);
        }
        isInitialized = true;
    }

    public override bool checkCondition() {
        // Progress is the share of set flags, for example 2 of 3 gives about 0.667. With no flags
        // it reports 1, and Contains(false) is false, so an empty list completes at once.
        ConditionProgress = alreadySet.Count > 0 ? (float)alreadySet.FindAll(set => set).Count / alreadySet.Count : 1f;
        return !alreadySet.Contains(false);
    }

    /// <summary>
    /// The trigger objects are destroyed before the list is cleared, then cargo with the
    /// OnConditionEnd lifespan is removed.
    /// </summary>
    public override void endCondition(WbMissionOperation operation) {
        foreach(WbConditionSetObjectTrigger setTrigger in trigger) {
            Destroy(setTrigger.gameObject);
        }
        trigger.Clear();
        removeObjects(WbMissionObjectLifespan.OnConditionEnd);
    }

    public override void onEndSubMission(WbMissionOperation operation) {
        removeObjects(WbMissionObjectLifespan.OnSubMissionEnd);
    }

    public override void onEndMission(WbMissionOperation operation) {
        removeObjects(WbMissionObjectLifespan.OnMissionEnd);
    }

    /// <summary>
    /// Each end hook passes its own lifespan, so at most the matching hook destroys the cargo, and
    /// never for a drilling pipe.
    /// </summary>
    void removeObjects(WbMissionObjectLifespan lifespan) {
        if(objectLifespan == lifespan && !isDrillingPipe) {
            destroyConnectedCargoObjects();
        }
    }

    /// <summary>
    /// Builds the text from the first entry only: its type name when it has several prefabs,
    /// otherwise its single prefab name. The count fills the first slot, and an empty list gives an
    /// empty string.
    /// </summary>
    public override string getDescription() {
        int objectCount = generatedCargoObjects.Count;
        if (objectCount > 0) {
            string cargo;
            if (generatedCargoObjects[0].prefabNames.Count > 1) {
                cargo = WbTextManager.getText(generatedCargoObjects[0].cargoObjectType.ToString(), false);
            }
            else {
                cargo = WbTextManager.getText(generatedCargoObjects[0].firstPrefabName, false);
            }

            string resultText = string.Empty;
            bool checkCargoSource = false;

            WbLocationType locationType = generatedCargoObjects[0].buyLocationType;

            if (cargoSource == WbMissionConditionCargoSource.Hide) {
                resultText = WbTextManager.getText("setObjectDescriptionWithoutSource", false);
                checkCargoSource = false;
            }
            else {
                checkCargoSource = true;
                resultText = WbTextManager.getText("setObjectDescription", false);
                // Auto writes the first entry's buy location type into this condition's own source
                // fields, so calling this method changes them.
                if (cargoSource == WbMissionConditionCargoSource.Auto) {
                    cargoSourceLocationName = WbLocationName.Undefined;
                    cargoSourceLocationType = locationType;
                }
            }

            // Hide formats with two arguments; the other modes add the source description as a
            // third.
            if(!checkCargoSource) {
                return string.Format(resultText, objectCount.ToString(), cargo);
            }
            else {
              string sourceDescription = WbLocationManager.getFromLocationDescription(cargoSourceLocationName, cargoSourceLocationType);
              return string.Format(resultText, objectCount.ToString(), cargo, sourceDescription);
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Mirrors getDescription but reads its values from placeholder strings in the
    /// ConditionDescriptionPlaceHolder order: 0 the entries, 1 the source mode, 2 the location
    /// name, 3 the location type. Here Auto overrides only local copies.
    /// </summary>
    public static string getDataDescription(List<string> placeholder) {
        List<WbCombinedCargoObject> generatedCargoObjects = (List<WbCombinedCargoObject>)WbUtility.getValue(placeholder[0], typeof(List<WbCombinedCargoObject>));
        int objectCount = generatedCargoObjects.Count;
        if(objectCount > 0) {
            string cargo;
            if(generatedCargoObjects[0].prefabNames.Count > 1) {
                cargo = WbTextManager.getText(generatedCargoObjects[0].cargoObjectType.ToString(), false);
            }
            else {
                cargo = WbTextManager.getText(generatedCargoObjects[0].firstPrefabName, false);
            }

            string resultText = string.Empty;
            bool checkCargoSource = false;
            WbMissionConditionCargoSource cargoSource = (WbMissionConditionCargoSource)WbUtility.getValue(placeholder[1], typeof(WbMissionConditionCargoSource));
            WbLocationName cargoSourceLocationName = (WbLocationName)WbUtility.getValue(placeholder[2], typeof(WbLocationName));
            WbLocationType cargoSourceLocationType = (WbLocationType)WbUtility.getValue(placeholder[3], typeof(WbLocationType));

            WbLocationType locationType = generatedCargoObjects[0].buyLocationType;

            if (cargoSource == WbMissionConditionCargoSource.Hide) {
                resultText = WbTextManager.getText("setObjectDescriptionWithoutSource", false);
                checkCargoSource = false;
            }
            else {
                checkCargoSource = true;
                resultText = WbTextManager.getText("setObjectDescription", false);
                if (cargoSource == WbMissionConditionCargoSource.Auto) {
                    cargoSourceLocationName = WbLocationName.Undefined;
                    cargoSourceLocationType = locationType;
                }
            }

            if(!checkCargoSource) {
                return string.Format(resultText, objectCount.ToString(), cargo);
            }
            else {
              string sourceDescription = WbLocationManager.getFromLocationDescription(cargoSourceLocationName, cargoSourceLocationType);
              return string.Format(resultText, objectCount.ToString(), cargo, sourceDescription);
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Builds a combined entry from the current editor selection.
    /// </summary>
    public void addEmpty() {
        addCombinedCargoObject(WbMissionEditorHelper.getSelectObjects());
    }

    public void changeObject(GameObject go, int index, bool saveUndo = true) {
    }

    /// <summary>
    /// An index out of range skips the removal, but the locks are still reset if the list is empty.
    /// </summary>
    public void deleteObject(int index) {
        if(generatedCargoObjects.Count > index && loadedObjects.Count > index) {
            WbMissionEditorUndoHelper.recordObject(this, "Delete Object");

            // Detaching turns the combined object back into separate scene objects, which are
            // selected before the combined preview is destroyed.
            List<GameObject> newSelection = WbCargoCombine.detachGeneratedCargoObject(generatedCargoObjects[index], loadedObjects[index], loadedObjects[index].transform.parent);
            WbMissionEditorHelper.selectObjects(newSelection);
            DestroyImmediate(loadedObjects[index]);
            loadedObjects.RemoveAt(index);
            generatedCargoObjects.RemoveAt(index);

            // Removal shifts the later entries, so frame or trailer indices are recomputed for the
            // remaining list.
            if(currentCargoTransportType == WbCargoTransportType.TrailerFrame) {
                WbCargoManager.getFrameIndices(generatedCargoObjects, WbCargoManager.getFrameType(currentCargoType), true);
            }
            else if(currentCargoTransportType == WbCargoTransportType.Trailer) {
                WbCargoManager.getTrailerIndices(generatedCargoObjects, "wbTrailer", true);
            }

            // The ID at the same index is removed to keep uIDs aligned with the entries.
            if(uIDs.Count > index) {
                uIDs.RemoveAt(index);
            }
        }

        if(generatedCargoObjects.Count == 0) {
            currentLocationType = WbLocationType.Undefined; 
            currentCargoTransportType = WbCargoTransportType.Undefined;
            currentCargoType = WbCargoObjectType.Undefined;
        }
    }

    public void deleteAll() {
        WbMissionEditorUndoHelper.recordObject(this, "Delete All Objects");
        // i stays at 0 because each deleteObject call removes the first element while both lists
        // are non-empty, so the loop ends when either list runs out.
        for (int i = 0; i < loadedObjects.Count && i < generatedCargoObjects.Count; ) {
            deleteObject(i);
        }

        currentLocationType = WbLocationType.Undefined;
        currentCargoTransportType = WbCargoTransportType.Undefined;
        currentCargoType = WbCargoObjectType.Undefined;
    }

    /// <summary>
    /// Only selected objects that carry a WbCargoObject are used, each one once; if there are none,
    /// nothing happens.
    /// </summary>
    public void addCombinedCargoObject(GameObject[] selectedObjects, int index = -1) {
        List<GameObject> usedObjects = new List<GameObject>();
        foreach (GameObject selectedObject in selectedObjects) {
            if (selectedObject.GetComponent<WbCargoObject>() != null) {
                usedObjects.AddIfNotContained(selectedObject);
            }
        }

        if (usedObjects.Count > 0) {
            Transform parentTransform = usedObjects[0].transform.parent;

            // A null result from combining stops the method before any lock or list changes.
            WbCombinedCargoObject cargoObject = WbCargoCombine.getGeneratedCargoObject(usedObjects.ToArray(), this.transform);
            if(cargoObject == null) {
                return;
            }

            #region object check and restrictions
            // The first entry sets the cargo type lock, and a later entry of another type is
            // rejected with a log. The reset inside runs only while the list is still empty.
            if(currentCargoType == WbCargoObjectType.Undefined) {
                currentCargoType = cargoObject.cargoObjectType;
            }
            else if(cargoObject.cargoObjectType != currentCargoType) {
                if(generatedCargoObjects.Count == 0) {
                  currentLocationType = WbLocationType.Undefined;
                  currentCargoTransportType = WbCargoTransportType.Undefined;
                  currentCargoType = WbCargoObjectType.Undefined; 
                }

                Debug.Log("There are Combined Cargo Objects of other type in the list. This is not possible. Please use another Set Object Condition.");
                return;
            }

            // An undefined buy location type is still accepted and becomes the lock after the
            // error is logged.
            if(currentLocationType == WbLocationType.Undefined) {
                if (cargoObject.buyLocationType == WbLocationType.Undefined) {
                    Debug.LogError("Object has no valid Buy Location Type. Therefore the player can't buy this object!");
                }
                currentLocationType = cargoObject.buyLocationType;
            }
            else if(cargoObject.buyLocationType != currentLocationType) {
                if(generatedCargoObjects.Count == 0) {
                  currentLocationType = WbLocationType.Undefined;
                  currentCargoTransportType = WbCargoTransportType.Undefined;
                  currentCargoType = WbCargoObjectType.Undefined; 
                }

                Debug.Log("There are Combined Cargo Objects with other buy location type in the list. This is not possible. Please use another Set Object Condition.");
                return;
            }

            if(currentCargoTransportType == WbCargoTransportType.Undefined) {
                currentCargoTransportType = cargoObject.transportType;
            }
            else if(cargoObject.transportType != currentCargoTransportType) {
                if(generatedCargoObjects.Count == 0) {
                  currentLocationType = WbLocationType.Undefined;
                  currentCargoTransportType = WbCargoTransportType.Undefined;
                  currentCargoType = WbCargoObjectType.Undefined; 
                }

                Debug.Log("There are Combined Cargo Objects of other transport type in the list. This is not possible. Please use another Set Object Condition.");
                return;
            }
            #endregion

            // The preview is placed at the combined object's stored pose and made not editable
            // before the source objects are destroyed.
            WbCargoObject generatedCargoObject = WbCargoCombine.instantiateGeneratedCargoObject(cargoObject, false);
            generatedCargoObject.gameObject.transform.position = cargoObject.position;
            generatedCargoObject.gameObject.transform.rotation = cargoObject.rotation;
            generatedCargoObject.hideFlags = HideFlags.NotEditable;
            loadedObjects.Add(generatedCargoObject.gameObject);

            for(int i = 0; i < usedObjects.Count; i++) {
                DestroyImmediate(usedObjects[i]);
            }
            usedObjects.Clear();

            // The parent was read from the first used object before it was destroyed, so the
            // preview keeps that place in the hierarchy.
            generatedCargoObject.transform.parent = parentTransform;
            WbMissionEditorHelper.selectObject(generatedCargoObject.gameObject);

            generatedCargoObjects.Add(cargoObject);
            // Each new entry gets a fresh "gen_" GUID at the same index.
            uIDs.Add("gen_" + System.Guid.NewGuid().ToString());
            // An explicit index sets frameGroupIndex directly; otherwise frame or trailer indices
            // are recomputed across the whole list.
            if(index >= 0) {
                cargoObject.frameGroupIndex = index;
            }
            else if(cargoObject.transportType == WbCargoTransportType.TrailerFrame) {
                WbCargoManager.getFrameIndices(generatedCargoObjects, WbCargoManager.getFrameType(currentCargoType), true);
            }
            else if(cargoObject.transportType == WbCargoTransportType.Trailer) {
                WbCargoManager.getTrailerIndices(generatedCargoObjects, "wbTrailer", true);
            }

            Debug.Log("Combined Cargo Object created and added.");
        }
    }

    /// <summary>
    /// Hotkey handler named in the HotkeyAction attribute; it needs G, left Ctrl and left Alt held
    /// together.
    /// </summary>
    public void groupObjects(List<KeyCode> pressedKeys, GameObject[] selectedObjects) {
        if(pressedKeys.Contains(KeyCode.G) && pressedKeys.Contains(KeyCode.LeftControl) && pressedKeys.Contains(KeyCode.LeftAlt)) {
            addCombinedCargoObject(selectedObjects);
        }
    }

    /// <summary>
    /// The index stays at 0 because each RemoveAt shifts the list, so every preview is destroyed
    /// before the list is replaced.
    /// </summary>
    public override void initOnEditorMissionCreate () {
        if(loadedObjects != null && loadedObjects.Count > 0) {
            for(int i = 0; i < loadedObjects.Count; ) {
                DestroyImmediate(loadedObjects[i]);
                loadedObjects.RemoveAt(i);
            }
        }
        loadedObjects = new List<GameObject>();
    }

    /// <summary>
    /// Draws each preview's list index above it, raised by half the entry's bounds height; the
    /// index advances only when both the object and its entry are non-null.
    /// </summary>
    public void OnSceneGUI() {
        int index = 0;
        foreach (GameObject loadedObject in loadedObjects) {
            if(loadedObject != null && generatedCargoObjects[index] != null) {
                WbDebugDraw.Text(index.ToString(), loadedObject.transform.position + new Vector3(0.0f, generatedCargoObjects[index].boundsSize.y * 0.5f, 0.0f));
                index += 1;
            }
        }
    }

    /// <summary>
    /// Throttle counter: the sync in onEditorUpdate runs once every 201 calls, counting 0 to 199
    /// and then acting at 200.
    /// </summary>
    int doEditorCount = 0;
    public override void onEditorUpdate () {
        if (this.doEditorCount == 200) {
            // A validate event for an undo or redo returns early without resetting the counter.
            if (Event.current.type == EventType.ValidateCommand) {
                switch (Event.current.commandName) {
      	            case "UndoRedoPerformed":
      	                return;
                }
            }

            if (!this.isActiveInEditor) {
                return;
            }

            // Writes scene edits back into each entry: connection points, position relative to
            // this condition, and rotation from the start object's transform; loadedObjects needs
            // an element for each entry.
            int count = 0;
            foreach (WbCombinedCargoObject cargoObject in generatedCargoObjects) {
                if(loadedObjects[count] != null) {
                    WbCargoObject sceneOb = loadedObjects[count].GetComponent<WbCargoObject>();
                    if(sceneOb != null && sceneOb.connectionPoints != null) {
                        cargoObject.connectionPoints = sceneOb.connectionPoints.connectionPoints;
                    }

                    cargoObject.position = this.transform.InverseTransformPoint(loadedObjects[count].transform.position);
                    if(cargoObject.startObjectTransform != null) {
                      cargoObject.rotation = this.transform.rotation * cargoObject.startObjectTransform.rotation;
                    }
                }
                count += 1;
            }
            this.doEditorCount = 0;
        }
        else {
            this.doEditorCount += 1;
        }
    }

    /// <summary>
    /// Shows or hides every loaded object together with the condition's activation.
    /// </summary>
    public override void onActivate(bool enabled) {
        if(!enabled) {
            for(int i = 0; i < loadedObjects.Count; i++) {
                loadedObjects[i].SetActive(false);
            }
        }
        else {
            for(int i = 0; i < loadedObjects.Count; i++) {
                loadedObjects[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Trailer and frame entries use the factory price, single-prefab entries the per-cargo price,
    /// and other entries add nothing.
    /// </summary>
    public override int getPriceSum(ref int cargo, ref int bulk) {
        int price = 0;
        foreach (WbCombinedCargoObject cargoObject in generatedCargoObjects) {
            if (cargoObject.transportType == WbCargoTransportType.Trailer || cargoObject.transportType == WbCargoTransportType.TrailerFrame) {
                price += WbLocationManager.getFactoryObjectPrice(cargoObject);
            }
            else if (cargoObject.prefabNames.Count == 1) {
                price += WbLocationManager.getPriceForCargoID(cargoObject.firstPrefabName);
            }
        }
        // cargo receives only this condition's own sum; child conditions update cargo and bulk
        // through their own calls, and their totals are added to the return value.
        cargo += price;
        foreach (WbMissionCondition childCondition in this.childConditions) {
            price += childCondition.getPriceSum(ref cargo, ref bulk);
        }
        return price;
    }

    /// <summary>
    /// Pads uIDs with new GUIDs until it matches the entry count, for example 2 IDs and 5 entries
    /// adds 3; extra IDs are kept.
    /// </summary>
    public void makeCompatible() {
        if(uIDs.Count < generatedCargoObjects.Count) {
            for (int i = uIDs.Count; i < generatedCargoObjects.Count; i++) {
                uIDs.Add("gen_" + System.Guid.NewGuid().ToString());
            }
        }
    }

    /// <summary>
    /// Named in ShowIfTrue, so the source name and type fields appear only for a Custom source.
    /// </summary>
    public bool cargoSourceSelection() {
        return cargoSource == WbMissionConditionCargoSource.Custom;
    }

    public bool showLifespan() {
        return !isDrillingPipe;
    }

    #endregion

    /// <summary>
    /// A hook rank stays true only if every entry lists it, and the ranks are tried in the order 2,
    /// 3, 4. With no entries all stay true, so rank 2 is chosen.
    /// </summary>
    public override void updateRequiredVehicleFuntions () {
        bool rank2 = true;
        bool rank3 = true;
        bool rank4 = true;
        float workingHeight = 0.0f;
        int index = 0;
        foreach (WbCombinedCargoObject cargoObject in this.generatedCargoObjects) {
            if (!cargoObject.compatibleHooks.Contains(WbVehicleFunctionSubCategory.Hook_Rank2)) {
                rank2 = false;
            }
            if (!cargoObject.compatibleHooks.Contains(WbVehicleFunctionSubCategory.Hook_Rank3)) {
                rank3 = false;
            }
            if (!cargoObject.compatibleHooks.Contains(WbVehicleFunctionSubCategory.Hook_Rank4)) {
                rank4 = false;
            }

            // Same write-back as onEditorUpdate, so positions are current before the working
            // height is taken.
            if(loadedObjects[index] != null) {
                WbCargoObject sceneOb = loadedObjects[index].GetComponent<WbCargoObject>();
                if(sceneOb != null && sceneOb.connectionPoints != null) {
                    cargoObject.connectionPoints = sceneOb.connectionPoints.connectionPoints;
                }

                cargoObject.position = this.transform.InverseTransformPoint(loadedObjects[index].transform.position);
                if(cargoObject.startObjectTransform != null) {
                  cargoObject.rotation = this.transform.rotation * cargoObject.startObjectTransform.rotation;
                }
            }
            // The height starts at 0, so entries below this condition's origin never lower it; y
            // values of -1 and 2.5 give 2.5.
            workingHeight = Mathf.Max(workingHeight, cargoObject.position.y);

            index += 1;
        }

        this.requiredVehicleFunctionCategory = WbVehicleFunctionCategory.Hook;
        if (rank2) {
            this.requiredVehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Hook_Rank2;
        }
        else if (rank3) {
            this.requiredVehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Hook_Rank3;
        }
        else if (rank4) {
            this.requiredVehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Hook_Rank4;
        }
        else {
            Debug.LogError("Can't find right hook type! Maybe there are object wich have no hook type in comon!");
        }

        this.workingHeight = workingHeight;
    }

    /// <summary>
    /// Refreshes the vehicle requirements, and only when no IDs exist yet creates one ID per entry.
    /// </summary>
    public override void onEditorSave() {
        this.updateRequiredVehicleFuntions();
        if(uIDs.Count == 0) {
            for(int i = 0; i < generatedCargoObjects.Count; i++) {
                uIDs.Add("gen_" + System.Guid.NewGuid().ToString());
            }
        }
    }
}
