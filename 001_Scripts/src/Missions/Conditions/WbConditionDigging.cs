/*
 * Ties mission completion to digging progress on an earth-logic terrain. initCondition resolves
 * the terrain: its own field, then the site's terrain, then a prefab loaded from a stored
 * resources path. It then starts a coroutine that loads the stored target heights and mark
 * indices. checkCondition polls the terrain's progress, latches the optional step A and step B
 * thresholds, and completes at the minimum progress. When the condition ends, the terrain can be
 * set to its target heights, and an alternative terrain parented here can be destroyed at the
 * chosen lifespan. In the editor, one-shot flags in onEditorUpdate copy target heights and the
 * polygon between the condition and the terrain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Description("Player has to dig the defined area.", "")]
public class WbConditionDigging : WbMissionCondition
{
    [HideInMissionEditorInspector]
    public WbEarthLogicParent earthLogicParent;
    [Description("This shows a 'Continue Digging?' dialog after the percentage set below", "")]
    [MissionEditorFieldName("Activate Step A")]
    public bool activateStepA;

    /// <summary>
    /// Latched by checkCondition and saved by onStore, so a step that has been reached stays
    /// reached across restores.
    /// </summary>
    private bool levelAReached = false;

    [MissionEditorFieldName("Activate Step B")]
    [Description("This shows another 'Continue Digging?' dialog after the percentage set below", "")]
    public bool activateStepB;

    private bool levelBReached = false;

    [Description("Whether this can be done with a small excavator", "")]
    [MissionEditorFieldName("Small Excavator Possible")]
    public bool smallExcavatorPossible;

    [Description("Whether this is for drilling", "")]
    [ConditionDescriptionPlaceHolder(0)]
    [MissionEditorFieldName("Is Drilling Condition")]
    public bool isDrillingCondition;
    [MissionEditorFieldName("Set Object Drilling")]
    [Description("Set Object Condition of drilling", "")]
    [DragAndDropAction("addDrillingSetObjectCondition")]
    [ShowIfTrue("showDrillingSetObject")]
    [NotSerializedInMission]
    public WbConditionSetObject drillingSetObjectCondition;
    [HideInMissionEditorInspector]
    public string drillingSetObjectConditionId;

    private WbCargoObject drillingPipe;

    [HideInMissionEditorInspector]
    public float drillingEndDepth = 0;


    [HideInMissionEditorInspector]
    [NotSerializedInMission]
    public GameObject drillingMarker;

    private float drillingMarkerDepth;

    /// <summary>
    /// Holds the last progress value read from the terrain, kept in 0..1 like the thresholds.
    /// </summary>
    [HideInMissionEditorInspector]
    public float currentProgress = 0;
    private int checkCount;

    /// <summary>
    /// Holds one target height and one has-target flag per terrain vertex, in the order of
    /// EarthVertices. Both arrays are filled by pullTargetHeights and must stay the same length as
    /// the terrain's vertex list.
    /// </summary>
    [HideInMissionEditorInspector]
    [HideInInspector]
    public float[] targetHeights;
    [HideInInspector]
    [HideInMissionEditorInspector]
    public bool[] targetHeightsSet;
    /// <summary>
    /// One-shot editor flags, read and cleared in onEditorUpdate.
    /// </summary>
    [HideInMissionEditorInspector]
    public bool pullTargetHeights;
    [HideInMissionEditorInspector]
    public bool setTargetHeightsToTerrain;
    [MissionEditorFieldName("Set Target Height on fulfilled")]
    [Description("Set Digging Terrain to TargetHeights when Condition is done", "")]
    public bool setTargetOnConditionFullfiled;

    [Description("Set TargetHeights On End of Condition", "")]
    [MissionEditorFieldName("Set Target Height on End of Condition")]
    public bool setTargetOnCondition = true;

    [Description("Set TargetHeights of Digging Terrain on Start of Condition (Condition is accomplish directly)", "")]
    [MissionEditorFieldName("Set Target Heights on Start of Condition")]
    [WbMissionEditorOnly]
    public bool setTargetHeightOnStart;

    [HideInMissionEditorInspector]
    [NotSerializedInMission]
    public bool restorePolygon;

    /// <summary>
    /// Serialized guard so that initCondition loads the target heights only once per instance, even
    /// when onRestore calls it again.
    /// </summary>
    [HideInMissionEditorInspector]
    public bool isInitialized;

    GameObject[] marker;
    bool isAreaMarked;
    private Vector3 centerroid = Vector3.zero;
    private Bounds bound;

    [MissionEditorSlider(0, 1, 0, 100, "%")]
    [MissionEditorFieldName("Min Progress to reach")]
    public float minProgressToReach = .9f;
    [MissionEditorFieldName("Min Progress Step A")]
    [MissionEditorSlider(0, 1, 0, 100, "%")]
    [ShowIfTrue("checkStepA")]
    public float minProgressToReachStepA = -1;
    [MissionEditorFieldName("Min Progress Step B")]
    [MissionEditorSlider(0, 1, 0, 100, "%")]
    [ShowIfTrue("checkStepB")]
    public float minProgressToReachStepB = -1;

    private Vector3 drillingStartPosition = Vector3.zero;
    
    /// <summary>
    /// Holds the vertex indices that outline the dig area, copied to and from the terrain's
    /// markPointIndices.
    /// </summary>
    [HideInMissionEditorInspector]
    public List<int> markPointIndices = new List<int>();

    [NotSerializedInMission]
    [WbMissionEditorOnly]
    public WbEarthLogicParent alternativeEarthLogicParent;
    [HideInMissionEditorInspector]
    public bool useAlternativeEarthLogicParent;
    /// <summary>
    /// Holds the resources path and local pose used to load the alternative terrain at run time,
    /// since the direct reference is not saved with the mission.
    /// </summary>
    [HideInMissionEditorInspector]
    public string alternativeEarthLogicParentPath = string.Empty;
    [HideInMissionEditorInspector]
    public Vector3 alternativeEarthLogicParentPosition = Vector3.zero;
    [HideInMissionEditorInspector]
    public Quaternion alternativeEarthLogicParentRotation = Quaternion.identity;
    [ShowOnlyEnumValues(true, new string[] { "OnConditionEnd", "OnSubMissionEnd", "OnMissionEnd" })]
    [ShowIfTrue("showAlternative")]
    public WbMissionObjectLifespan deleteAlternativeOn = WbMissionObjectLifespan.OnConditionEnd;

    List<int> drillingIndices = new List<int>();
    bool alreadySetToTarget = false;
    bool drillingTargetHeightsSet = false;
    float drillingDepth;
    bool drillDeeperToLowerPipeMessageShown;
    bool drillingPipeNeedsToBeLowerdMessageShown = false;
    bool settingDrillingDepth;

    public WbConditionDigging()
    {
    }

    /// <summary>
    /// A condition that applies its heights at start finishes with no player work, so it is hidden
    /// from the overview and the objective list.
    /// </summary>
    public override bool ShowInMissionOverviewOverride
    {
        get
        {
            return !setTargetHeightOnStart;
        }
    }

    public override bool ShowInMissionObjectiveOverride
    {
        get
        {
            return !setTargetHeightOnStart;
        }
    }

    public override void initCondition()
    {
        if (isInitialized)
            return;
        // Resolution order: the terrain set on the condition, then the connected site's terrain. A
        // loaded alternative replaces either one but falls back to it when loading returns null.
        if (earthLogicParent == null && mission.connectedSite != null)
            earthLogicParent = mission.connectedSite.earthLogicParent;
        if (useAlternativeEarthLogicParent && alternativeEarthLogicParentPath != string.Empty)
            earthLogicParent = loadAlternativeEarthLogicParent(alternativeEarthLogicParentPath, alternativeEarthLogicParentPosition, alternativeEarthLogicParentRotation) ?? earthLogicParent;
        if (earthLogicParent != null)
        {
            // Gives the terrain its own copy of the indices, so later changes on either side do
            // not affect the other.
            earthLogicParent.markPointIndices = new List<int>(markPointIndices);
            StartCoroutine(earthLogicParent.loadTargetHeights(targetHeights, setTargetHeightOnStart, targetHeightsSet, false, earthLogicParent.restoreDiggingProgress));
        }
        else
        {
            Debug.LogError("Digging Terrain for Condition not found.");
        }
        isInitialized = true;
    }

    public override bool checkCondition()
    {
        // Returns false until the terrain exists and has finished initializing, so progress is
        // never read from a terrain that is half loaded.
        if (earthLogicParent == null || !earthLogicParent.isInitialized)
            return false;
        currentProgress = earthLogicParent.DiggingProgress;
        ConditionProgress = currentProgress;
        // The |= keeps a step true once it has been passed, even if progress later drops.
        levelAReached |= activateStepA && currentProgress >= minProgressToReachStepA;
        levelBReached |= activateStepB && currentProgress >= minProgressToReachStepB;
        return currentProgress >= minProgressToReach;
    }

    public override void endCondition(WbMissionOperation operation)
    {
        // A restart leaves the terrain untouched. Otherwise, setTargetOnCondition applies the
        // target heights on any end, while setTargetOnConditionFullfiled applies them only when
        // the condition finishes.
        if (operation == WbMissionOperation.Restart || earthLogicParent == null)
            return;
        if (setTargetOnCondition || (setTargetOnConditionFullfiled && operation == WbMissionOperation.Finish))
            StartCoroutine(earthLogicParent.setToTargetPosition(targetHeights, targetHeightsSet));
        deleteAlternative(WbMissionObjectLifespan.OnConditionEnd);
    }

    public override void onEndSubMission(WbMissionOperation operation)
    {
        deleteAlternative(WbMissionObjectLifespan.OnSubMissionEnd);
    }

    public override void onEndMission(WbMissionOperation operation)
    {
        deleteAlternative(WbMissionObjectLifespan.OnMissionEnd);
    }

    void deleteAlternative(WbMissionObjectLifespan lifespan)
    {
        // Destroys only an alternative terrain that is still a child of this condition, as
        // onEditorUpdate sets up, and only at the matching lifespan.
        if (useAlternativeEarthLogicParent && deleteAlternativeOn == lifespan && earthLogicParent != null && earthLogicParent.transform.parent == transform)
            Destroy(earthLogicParent.gameObject);
    }

    public override void onRestore()
    {
        base.onRestore();
        // Besides an active condition, a triggered condition with an alternative terrain in an
        // active sub-mission also calls initCondition, so the loaded terrain is present.
        if (state == WbMissionConditionState.Active || (useAlternativeEarthLogicParent && subMission.state == WbMissionState.Active && state == WbMissionConditionState.Triggerd))
            initCondition();
        // Reads the step flags saved under the same keys that onStore writes.
        levelAReached = getParameter<bool>("levelAReached");
        levelBReached = getParameter<bool>("levelBReached");
    }

    public override void onStore()
    {
        base.onStore();
        addParameter("levelAReached", levelAReached);
        addParameter("levelBReached", levelBReached);
    }

    public override string getDescription()
    {
        if (!isDrillingCondition)
        {
            return WbTextManager.getText("diggingDescription");
        }

        return WbTextManager.getText("drillingDescription");
    }

    public static string getDataDescription(List<string> placeholder)
    {
        bool isDrilling = false;
        // Slot 0 holds the drilling flag. A missing or empty slot falls back to the digging text.
        if (placeholder.Count > 0 && !string.IsNullOrEmpty(placeholder[0]))
        {
            isDrilling = (bool)WbUtility.getValue(placeholder[0], typeof(bool));
        }

        if (!isDrilling)
        {
            return WbTextManager.getText("diggingDescription");
        }

        return WbTextManager.getText("drillingDescription");
    }

    public override void initOnEditorMissionCreate()
    {
        initOnEditorAddCondition();
    }

    public override void initOnEditorAddCondition()
    {
        // Starts from the mission's terrain and queues a load of its target heights on the next
        // editor update.
        earthLogicParent = mission.earthLogicParent;
        setTargetHeightsToTerrain = true;
    }

    public override void onEditorUpdate()
    {
        // Dropping a terrain into the alternative field adopts it: it is parented here, its local
        // pose and resources path are stored, and the field is cleared so this runs only once.
        if (alternativeEarthLogicParent != null)
        {
            earthLogicParent = alternativeEarthLogicParent;
            useAlternativeEarthLogicParent = true;
            alternativeEarthLogicParent.transform.parent = transform;
            alternativeEarthLogicParentPosition = alternativeEarthLogicParent.transform.localPosition;
            alternativeEarthLogicParentRotation = alternativeEarthLogicParent.transform.localRotation;
            alternativeEarthLogicParentPath = WbEditorToolsPrefabHelper.getResourcesPath(alternativeEarthLogicParent, false, true);
            alternativeEarthLogicParent = null;
            Debug.Log("Alternative Digging Terrain added.");
        }
        if (pullTargetHeights)
        {
            if (earthLogicParent != null)
            {
                markPointIndices = new List<int>(earthLogicParent.markPointIndices);
                // Sizes both arrays to the terrain's vertex count and fills them in vertex order.
                targetHeights = new float[earthLogicParent.EarthVertices.Count];
                targetHeightsSet = new bool[earthLogicParent.EarthVertices.Count];
                int index = 0;
                foreach (WbEarthLogicVertex ev in earthLogicParent.EarthVertices)
                {
                    targetHeights[index] = ev.targetHeight;
                    targetHeightsSet[index] = ev.targetHeightSet;
                    ++index;
                }
            }
            pullTargetHeights = false;
        }
        if (restorePolygon)
        {
            if (earthLogicParent != null)
            {
                // Assigns the condition's list itself, not a copy, then rebuilds the polygon from
                // the vertex positions at those indices.
                earthLogicParent.markPointIndices = markPointIndices;
                earthLogicParent.polyPoints.Clear();
                foreach (int index in earthLogicParent.markPointIndices)
                {
                    earthLogicParent.polyPoints.Add(earthLogicParent.EarthVertices[index].worldPosition);
                }

            }
            restorePolygon = false;
        }
        if (setTargetHeightsToTerrain)
        {
            if (earthLogicParent != null)
            {
                // Pushes the stored target heights onto the terrain without applying them at
                // start.
                base.StartCoroutine(earthLogicParent.loadTargetHeights(targetHeights, false, targetHeightsSet));
            }
            setTargetHeightsToTerrain = false;
        }
    }

    public override void updateRequiredVehicleFuntions()
    {
        // When heights are set at start, no vehicle is needed and the working height is 0.
        // Otherwise, drilling needs a drilling vehicle, and digging needs an excavator of rank 1
        // or rank 2 depending on smallExcavatorPossible.
        if (!setTargetHeightOnStart)
        {
            if (!isDrillingCondition)
            {
                requiredVehicleFunctionCategory = WbVehicleFunctionCategory.Excavator;
                if (smallExcavatorPossible)
                {
                    requiredVehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Excavator_Rank1;
                }
                else
                {
                    requiredVehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Excavator_Rank2;
                }
            }
            else
            {
                requiredVehicleFunctionCategory = WbVehicleFunctionCategory.Drilling;
                requiredVehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Any;
            }
        }
        else
        {
            requiredVehicleFunctionCategory = WbVehicleFunctionCategory.None;
            requiredVehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Any;
            workingHeight = 0;
        }
    }

    public override void onEditorSave()
    {
        if (this.drillingSetObjectCondition != null)
        {
            // The reference is not serialized with the mission, so only its id is kept on save.
            this.drillingSetObjectConditionId = this.drillingSetObjectCondition.conditionId;
        }
        updateRequiredVehicleFuntions();
    }

    public void addDrillingSetObjectCondition(object go, int index, bool saveUndo = true)
    {
        object drag = WbMissionEditorHelper.getDragAndDropGenerics("ConnectedObject");
        if (drag == null)
        {
            return;
        }
        // Accepts a dragged object only when its exact type is WbConditionSetObject and it is not
        // this condition.
        if (drag.GetType() == typeof(WbConditionSetObject) && drag != this)
        {
            this.drillingSetObjectCondition = (WbConditionSetObject)drag;
        }
    }

    public bool showAlternative()
    {
        return useAlternativeEarthLogicParent;
    }

    public bool showDrillingSetObject()
    {
        return isDrillingCondition;
    }

    public bool checkStepA()
    {
        return activateStepA;
    }

    public bool checkStepB()
    {
        return activateStepB;
    }
}
