using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// WbConditionRolling
/// </summary>
[Description("Player has to roll defined area.", "")]
public class WbConditionRolling : WbMissionCondition {


	#region data

	/// <summary>
	/// The minimun progress to reach
	/// </summary>
	[MissionEditorSlider(0, 1, 0, 100, "%")]
	[MissionEditorFieldName("Min Progress to reach")]
	public float minProgressToReach = 0.9f;
	/// <summary>
	/// The min progress to reach step A.
	/// </summary>
	[ShowIfTrue("checkStepA")]
	[MissionEditorSlider(0, 1, 0, 100, "%")]
	[MissionEditorFieldName("Min Progress Step A")]
	public float minProgressToReachStepA = -1f;
	/// <summary>
	/// This shows a 'Continue Rolling?' dialog after the percentage set below
	/// </summary>
	[Description("This shows a 'Continue Rolling?' dialog after the percentage set below", "")]
	[MissionEditorFieldName("Activate Step A")]
	public bool activateStepA;
	/// <summary>
	/// The level a reached.
	/// </summary>
	private bool levelAReached;
	/// <summary>
	/// The min progress to reach step B.
	/// </summary>
	[MissionEditorFieldName("Min Progress Step B")]
	[ShowIfTrue("checkStepB")]
	[MissionEditorSlider(0, 1, 0, 100, "%")]
	public float minProgressToReachStepB = -1f;
	/// <summary>
	/// This shows another 'Continue Digging?' dialog after the percentage set below
	/// </summary>
	[Description("This shows another 'Continue Digging?' dialog after the percentage set below", "")]
	[MissionEditorFieldName("Activate Step B")]
	public bool activateStepB;
	/// <summary>
	/// The level b reached.
	/// </summary>
	private bool levelBReached;
	/// <summary>
	/// The restore polygon.
	/// </summary>
	[NotSerializedInMission]
	[HideInMissionEditorInspector]
	public bool restorePolygon = false;
	/// <summary>
	/// The current progress.
	/// </summary>
	[HideInMissionEditorInspector]
	public float currentProgress = 0;
	/// <summary>
	/// The earth logic parent.
	/// </summary>
	[HideInMissionEditorInspector]
	public WbEarthLogicParent earthLogicParent = null;
	/// <summary>
	/// The check count.
	/// </summary>
	private int checkCount = 0;
	/// <summary>
	/// The start position.
	/// </summary>
	[HideInMissionEditorInspector]
	public float[] startPosition = null;
	/// <summary>
	/// The start position set.
	/// </summary>
	[HideInMissionEditorInspector]
	public bool[] startPositionSet = null;
	/// <summary>
	/// The target compression.
	/// </summary>
	[HideInMissionEditorInspector]
	public bool[] targetCompression = null;
	/// <summary>
	/// The target compression set.
	/// </summary>
	[HideInMissionEditorInspector]
	public bool[] targetCompressionSet = null;
	/// <summary>
	/// The mark point indices.
	/// </summary>
	[HideInMissionEditorInspector]
	public List<int> markPointIndices = new List<int>();
	/// <summary>
	/// The update start position.
	/// </summary>
	[HideInMissionEditorInspector]
	[NotSerializedInMission]
	public bool updateStartPosition;
	/// <summary>
	/// The update target compression.
	/// </summary>
	[HideInMissionEditorInspector]
	[NotSerializedInMission]
	public bool updateTargetCompression;
	/// <summary>
	/// The set target compression to terrain.
	/// </summary>
	[HideInMissionEditorInspector]
	[NotSerializedInMission]
	public bool setTargetCompressionToTerrain;
	/// <summary>
	/// The set target on condition.
	/// </summary>
	[MissionEditorFieldName("Set Target Compression on End of Condition")]
	public bool setTargetOnCondition;
	/// <summary>
	/// The is initialized.
	/// </summary>
	[HideInMissionEditorInspector]
	public bool isInitialized;
	/// <summary>
	/// The marker.
	/// </summary>
	private GameObject[] marker = null;
	/// <summary>
	/// The is area marked.
	/// </summary>
	private bool isAreaMarked = false;
	/// <summary>
	/// The alternative earth logic parent.
	/// </summary>
	[WbMissionEditorOnly]
	[NotSerializedInMission]
	public WbEarthLogicParent alternativeEarthLogicParent = null;
	/// <summary>
	/// The use alternative earth logic parent.
	/// </summary>
	[HideInMissionEditorInspector]
	public bool useAlternativeEarthLogicParent;
	/// <summary>
	/// The alternative earth logic parent path.
	/// </summary>
	[HideInMissionEditorInspector]
	public string alternativeEarthLogicParentPath = string.Empty;
	/// <summary>
	/// The alternative earth logic parent position.
	/// </summary>
	[HideInMissionEditorInspector]
	public Vector3 alternativeEarthLogicParentPosition = Vector3.zero;
	/// <summary>
	/// The alternative earth logic parent rotation.
	/// </summary>
	[HideInMissionEditorInspector]
	public Quaternion alternativeEarthLogicParentRotation = Quaternion.identity;
	/// <summary>
	/// The delete alternative on.
	/// </summary>
	[ShowOnlyEnumValues(true, "OnConditionEnd", "OnSubMissionEnd", "OnMissionEnd")]
	[ShowIfTrue("showAlternative")]
	public WbMissionObjectLifespan deleteAlternativeOn = WbMissionObjectLifespan.OnConditionEnd;
	/// <summary>
	/// The tc set to digging terrain.
	/// </summary>
	private bool tcSetToDiggingTerrain = false;
	#endregion

	/// <summary>
	/// Inits the condition.
	/// </summary>
	public override void initCondition() {
		// isInitialized is saved with the mission, so a restored condition that already ran skips
		// reloading terrain data.
		if(isInitialized) return;

		// The site's terrain is taken only when none is assigned yet.
		if(mission.connectedSite != null && earthLogicParent == null && mission.connectedSite.earthLogicParent != null)
			earthLogicParent = mission.connectedSite.earthLogicParent;
		// The alternative replaces the site's terrain. If loading returns null, the earlier value
		// is kept.
		if(useAlternativeEarthLogicParent && alternativeEarthLogicParentPath != string.Empty)
			earthLogicParent = loadAlternativeEarthLogicParent(alternativeEarthLogicParentPath, alternativeEarthLogicParentPosition, alternativeEarthLogicParentRotation) ?? earthLogicParent;

		if(earthLogicParent != null) {
			// Target heights load only when start positions were captured in the editor.
			// Compression is always loaded.
			if(startPosition != null && startPosition.Length > 0) {
				StartCoroutine(earthLogicParent.loadTargetHeights(startPosition, true, startPositionSet, false, null, false, false));
			}
			StartCoroutine(earthLogicParent.loadTargetCompression(targetCompression, targetCompressionSet, null));
		}
		if(earthLogicParent == null)
			Debug.LogError("Digging Terrain for Condition not found.");

		isInitialized = true;
	}

	/// <summary>
	/// Remotes the init condition.
	/// </summary>
	public override void remoteInitCondition() {
		initCondition();
		StartCoroutine(waitForAreaMarker());
	}

	/// <summary>
	/// Checks the condition.
	/// </summary>
	/// <returns></returns>
	public override bool checkCondition() {
		// While the terrain is missing or not initialized, progress is not updated and the
		// condition stays unmet.
		if(earthLogicParent == null || !earthLogicParent.isInitialized) return false;
		currentProgress = earthLogicParent.getRollingProgress();
		ConditionProgress = currentProgress;
		// The |= makes both step flags latch: once reached, they stay true even if progress drops
		// later.
		levelAReached |= activateStepA && currentProgress >= minProgressToReachStepA;
		levelBReached |= activateStepB && currentProgress >= minProgressToReachStepB;
		// For example, with the default minimum of 0.9, a progress of 0.9 completes the condition.
		return currentProgress >= minProgressToReach;
	}


	/// <summary>
	/// Ends the condition.
	/// </summary>
	/// <param name="operation">Operation.</param>
	public override void endCondition(WbMissionOperation operation) {
		// A restart leaves the terrain, markers and alternative terrain untouched.
		if(operation == WbMissionOperation.Restart) return;

		// The alternative is destroyed only while it is a child of this condition's transform. A
		// terrain parented elsewhere is left alone.
		if(useAlternativeEarthLogicParent && deleteAlternativeOn == WbMissionObjectLifespan.OnConditionEnd && earthLogicParent != null && earthLogicParent.transform.parent == transform)
			Destroy(earthLogicParent.gameObject);

		// This falls back to the site's terrain when none was assigned.
		if(earthLogicParent == null && mission.connectedSite != null && mission.connectedSite.earthLogicParent != null)
			earthLogicParent = mission.connectedSite.earthLogicParent;

		// Target compression is applied here only when the editor option is set. onEndSubMission
		// applies it regardless.
		if(setTargetOnCondition && earthLogicParent != null) 
			StartCoroutine(earthLogicParent.setToTargetCompression(targetCompression, targetCompressionSet));

		// Markers exist only after setAreaMarker ran, so the loop never touches a null array.
		if(isAreaMarked) {
			for (int i = 0; i < marker.Length; i++) {
				Destroy(marker[i]);
			}
			isAreaMarked = false;
			marker = null;
		}
	}

	/// <summary>
	/// Waits for area marker.
	/// </summary>
	/// <returns>The for area marker.</returns>
	private IEnumerator waitForAreaMarker() {
		// Requires earthLogicParent to be non-null. The marker waits until the terrain is
		// initialized and not blocked.
		while(!earthLogicParent.isInitialized || earthLogicParent.isBlocked) {
			yield return null;
		}
		if(!isAreaMarked) setAreaMarker();
	}

	/// <summary>
	/// Remotes the end condition.
	/// </summary>
	/// <param name="operation">Operation.</param>
	public override void remoteEndCondition(WbMissionOperation operation) {
		endCondition(operation);
	}


	/// <summary>
	/// Raises the end sub mission event.
	/// </summary>
	/// <param name="operation">Operation.</param>
	public override void onEndSubMission(WbMissionOperation operation) {
		if(useAlternativeEarthLogicParent && deleteAlternativeOn == WbMissionObjectLifespan.OnSubMissionEnd && earthLogicParent != null && earthLogicParent.transform.parent == transform)
			Destroy(earthLogicParent.gameObject);

		// Every end except a restart applies the target compression.
		if(operation != WbMissionOperation.Restart) {
			// complete digging terrain
			if(earthLogicParent != null)
				StartCoroutine(earthLogicParent.setToTargetCompression(targetCompression, targetCompressionSet));
		}
	}


	/// <summary>
	/// Remotes the end sub mission.
	/// </summary>
	/// <param name="operation">Operation.</param>
	public override void remoteOnEndSubMission(WbMissionOperation operation) {
		onEndSubMission(operation);
	}


	/// <summary>
	/// Raises the end mission event.
	/// </summary>
	/// <param name="operation">Operation.</param>
	public override void onEndMission(WbMissionOperation operation) {
		if(useAlternativeEarthLogicParent && deleteAlternativeOn == WbMissionObjectLifespan.OnMissionEnd && earthLogicParent != null && earthLogicParent.transform.parent == transform)
			Destroy(earthLogicParent.gameObject);
	}


	/// <summary>
	/// Remotes the end mission.
	/// </summary>
	/// <param name="operation">Operation.</param>
	public override void remoteOnEndMission(WbMissionOperation operation) {
		onEndMission(operation);
	}


	/// <summary>
	/// Gets the description.
	/// </summary>
	/// <returns>The description.</returns>
	public override string getDescription() {
		return WbTextManager.getText("rollingDescription", false);
	}

	/// <summary>
	/// Gets the data description.
	/// </summary>
	/// <returns>The data description.</returns>
	/// <param name="placeholder">Placeholder.</param>
	public static string getDataDescription(List<string> placeholder) {
		return WbTextManager.getText("rollingDescription", false);
	}

	/// <summary>
	/// Sets the area marker.
	/// </summary>
	public void setAreaMarker() {

	}

	/// <summary>
	/// Raises the restore event.
	/// </summary>
	public override void onRestore() {
		base.onRestore();
		// Active conditions reload their terrain. Triggered ones with an alternative terrain in an
		// active sub-mission reload too, so the alternative exists again for the
		// end-of-sub-mission and end-of-mission handling.
		if(state == WbMissionConditionState.Active) {
			initCondition();
		} else {
			if(useAlternativeEarthLogicParent && subMission.state == WbMissionState.Active && state == WbMissionConditionState.Triggerd) {
				initCondition();
			}
		}
		// These keys must match those written in onStore.
		levelAReached = getParameter<bool>("levelAReached");
		levelBReached = getParameter<bool>("levelBReached");
	}


	/// <summary>
	/// Raises the store event.
	/// </summary>
	public override void onStore() {
		base.onStore();
		addParameter("levelAReached", levelAReached);
		addParameter("levelBReached", levelBReached);
	}

	/// <summary>
	/// Inits the on editor mission create.
	/// </summary>
	public override void initOnEditorMissionCreate() {
		initOnEditorAddCondition();
	}

	/// <summary>
	/// Inits the on editor add condition.
	/// </summary>
	public override void initOnEditorAddCondition() {
		// The mission's terrain is the editor default. The flag makes the next onEditorUpdate push
		// the stored compression onto it.
		earthLogicParent = mission.earthLogicParent;
		setTargetCompressionToTerrain = true;
	}

	/// <summary>
	/// Raises the editor update event.
	/// </summary>
	public override void onEditorUpdate() {

		// Assigning an alternative terrain reparents it under this condition and records its local
		// pose and resource path, so it can be reloaded at runtime. The field is then cleared, so
		// this runs once.
		if(alternativeEarthLogicParent != null) {
			earthLogicParent = alternativeEarthLogicParent;
			useAlternativeEarthLogicParent = true;

			alternativeEarthLogicParent.transform.parent = transform;
			alternativeEarthLogicParentPosition = alternativeEarthLogicParent.transform.localPosition;
			alternativeEarthLogicParentRotation = alternativeEarthLogicParent.transform.localRotation;
			alternativeEarthLogicParentPath = WbEditorToolsPrefabHelper.getResourcesPath(alternativeEarthLogicParent, false, true);

			alternativeEarthLogicParent = null;
			Debug.Log("Alternative Digging Terrain added.");
		}

		// updateStartPosition, updateTargetCompression, setTargetCompressionToTerrain and
		// restorePolygon act as one-shot editor actions: each runs once and resets itself.
		if(updateStartPosition) {
			if(earthLogicParent != null) {
				// The arrays are sized to the vertex count, and entries line up with EarthVertices
				// in enumeration order.
				startPosition = new float[earthLogicParent.EarthVertices.Count];
				startPositionSet = new bool[earthLogicParent.EarthVertices.Count];
				int i = 0;
				foreach( WbEarthLogicVertex vertex in  earthLogicParent.EarthVertices) {
					startPosition[i] = vertex.targetHeight;
					startPositionSet[i] = vertex.targetHeightSet;
					i++;
				}
			}
			updateStartPosition = false;
		}

		if(updateTargetCompression) {
			if(earthLogicParent != null) {
				// The mark point indices are copied, so later edits to the terrain do not change
				// the stored polygon.
				markPointIndices = new List<int>(earthLogicParent.markPointIndices);
				targetCompression = new bool[earthLogicParent.EarthVertices.Count];
				targetCompressionSet = new bool[earthLogicParent.EarthVertices.Count];

				int i = 0;
				foreach( WbEarthLogicVertex vertex in  earthLogicParent.EarthVertices) {
					targetCompression[i] = vertex.targetCompression;
					targetCompressionSet[i] = vertex.targetCompressionSet;
					i++;
				}
			}
			updateTargetCompression = false;
		}

		if(setTargetCompressionToTerrain) {
			if(earthLogicParent != null) {
				StartCoroutine(earthLogicParent.loadTargetCompression(targetCompression, targetCompressionSet, null));
			}
			setTargetCompressionToTerrain = false;
		}


		if(restorePolygon) {
			if(earthLogicParent != null) {
				earthLogicParent.markPointIndices = new List<int>(markPointIndices);
				earthLogicParent.polyPoints.Clear();
				// Every stored index must be valid for the current EarthVertices.
				foreach(int i in earthLogicParent.markPointIndices) {
					earthLogicParent.polyPoints.Add(earthLogicParent.EarthVertices[i].worldPosition);
				}
			}
			restorePolygon = false;
		}
	}

	/// <summary>
	/// Updates the required vehicle funtions.
	/// </summary>
	public override void updateRequiredVehicleFuntions() {
		// Rolling always requires a roller of any subcategory.
		requiredVehicleFunctionCategory = WbVehicleFunctionCategory.Roller;
		requiredVehicleFunctionSubCategory = WbVehicleFunctionSubCategory.Any;
	}

	/// <summary>
	/// Raises the editor save event.
	/// </summary>
	public override void onEditorSave() {
		updateRequiredVehicleFuntions();
	}

	/// <summary>
	/// Shows the alternative.
	/// </summary>
	/// <returns><c>true</c>, if alternative was shown, <c>false</c> otherwise.</returns>
	public bool showAlternative() {
		return useAlternativeEarthLogicParent;
	}

	/// <summary>
	/// Checks the step a.
	/// </summary>
	/// <returns><c>true</c>, if step a was checked, <c>false</c> otherwise.</returns>
	public bool checkStepA() {
		return activateStepA;
	}

	/// <summary>
	/// Checks the step b.
	/// </summary>
	/// <returns><c>true</c>, if step b was checked, <c>false</c> otherwise.</returns>
	public bool checkStepB() {
		return activateStepB;
	}
}
