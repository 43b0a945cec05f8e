/*
 * Manages a construction site object that shows one of three state prefabs (pre, construction,
 * final) as a child of its own transform, loaded by resource path. setState records the state and
 * swaps the child via loadStatePrefab, which first removes whichever state objects exist. Crane
 * area markers are built lazily from stored local poses and then only toggled. onStore and
 * onRestore save and reapply the state, the connected mission id and crane visibility through the
 * parameter methods of the restorable base.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class WbConstructionSite : WbRestorableObject
{
	public WbBuildingType buildingType;

	public WbConstructionSiteSize size;

	public WbConstructionSiteState state;

	public string preStatePrefabPath = string.Empty;

	public string constructionStatePrefabPath = string.Empty;

	public string finalStatePrefabPath = string.Empty;

	[HideInInspector]
	public Vector3 position;

	[HideInInspector]
	public Vector3 rotation;

	public Vector3 locationTriggerOffset = Vector3.zero;

	public GameObject preState;

	public GameObject constructionState;

	public GameObject finalState;

	public GameObject finalStageMesh;

	public Color diggingTerrainEdgeColor = Color.black;

	[HideInInspector]
	public bool setupTrafficBlocker;

	public string connectedMissionId;

	public WbLocation location;

	public WbEarthLogicParent earthLogicParent;

	public WbEarthLogicPreCalculation precalculation;

	public bool roadBlockedByMe;

	public bool diggingTerrainInitialized;

	public bool overrideLocationSize;

	public Vector3 overrideSize = new Vector3(0f, 100f, 0f);

	public bool useFinalStateColliderOverride;

	public Vector3 finalStateColliderOverrideSize = new Vector3(20f, 20f, 20f);

	public Vector3 finalStateColliderOverrideCenter = new Vector3(0f, 10f, 0f);

	public List<Vector3> trafficBlocker = new List<Vector3>();

	[HideInInspector]
	public bool setupNavMeshBlocker;

	public List<Bounds> navMeshBlockBounds = new List<Bounds>();

	[HideInInspector]
	public List<MeshRenderer> navMeshBlockerEditorHelpers = new List<MeshRenderer>();

	public float sidewalkDistance = -1f;

	[HideInInspector]
	public bool setupParkingSpaces;

	public List<Vector3> parkingSpaceLocalPositions = new List<Vector3>();

	[HideInInspector]
	public List<Quaternion> parkingSpaceLocalRotations = new List<Quaternion>();

	[HideInInspector]
	public List<GameObject> parkingSpaceEditorHelpers = new List<GameObject>();

	public bool needsParkingSpaces = true;

	public bool needsCraneAreas = true;

	public bool needsTrafficBlockers = true;

	public bool needsNavMeshBlocker = true;

	public List<Vector2> siteBoundsPos = new List<Vector2>();

	[HideInInspector]
	public bool showBounds;

	public bool craneAreasVisible;

	[HideInInspector]
	public int craneAreaRadius = 5;

	[HideInInspector]
	public bool setupCraneAreas;

	private string craneObjectPath = "CraneArea";

	public List<Vector3> craneLocalPositions = new List<Vector3>();

	[HideInInspector]
	public List<Quaternion> craneLocalRotations = new List<Quaternion>();

	public List<WbCraneArea> loadedCraneAreas = new List<WbCraneArea>();

	public void init()
	{
		// Caches the world position and Euler angles into the hidden fields; later moves of the
		// transform are not reflected until this runs again.
		position = base.transform.position;
		rotation = base.transform.eulerAngles;
	}

	public void registerSite()
	{
		// A site without an id gets one from its GameObject name, e.g. "SiteA" becomes
		// "SiteA_resId".
		if (restorableObjectId == string.Empty)
		{
			restorableObjectId = base.gameObject.name + "_resId";
		}
		// Only when registerObject returns false is the serialized state applied here.
		if (!registerObject(false))
		{
			setState(state);
		}
	}

	public void setState(WbConstructionSiteState state, int missionIndex = -1)
	{
		this.state = state;
		// The editor flag is true outside play mode.
		loadStatePrefab(state, !Application.isPlaying);
	}

	public bool loadStatePrefab(WbConstructionSiteState state, bool isEditor = false)
	{
		// Clearing first keeps at most one state object as a child at a time, even when loading
		// then fails.
		removeAllStatePrefabs();
		// Any state other than Pre or Construction falls through to the final prefab path.
		string path = state == WbConstructionSiteState.Pre ? preStatePrefabPath : (state == WbConstructionSiteState.Construction ? constructionStatePrefabPath : finalStatePrefabPath);
		GameObject prefab = Resources.Load(path) as GameObject;
		if (prefab == null)
		{
			// On a missing prefab the site is left with no state object and all three references
			// null.
			return false;
		}
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		// The instance is centred and unrotated on the site so every state prefab shares the
		// site's pose.
		go.transform.parent = base.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		if (state == WbConstructionSiteState.Pre)
		{
			preState = go;
		}
		else if (state == WbConstructionSiteState.Construction)
		{
			constructionState = go;
		}
		else
		{
			finalState = go;
		}
		return true;
	}

	public void removeAllStatePrefabs()
	{
		if (preState != null)
		{
			// Destroy is deferred to the end of the frame and not usable in edit mode, so edit
			// mode uses DestroyImmediate.
			if (Application.isPlaying)
			{
				UnityEngine.Object.Destroy(preState);
			}
			else
			{
				UnityEngine.Object.DestroyImmediate(preState);
			}
			// Nulling the reference lets later checks such as setFinalStage see that no state
			// object is loaded.
			preState = null;
		}
		if (constructionState != null)
		{
			if (Application.isPlaying)
			{
				UnityEngine.Object.Destroy(constructionState);
			}
			else
			{
				UnityEngine.Object.DestroyImmediate(constructionState);
			}
			constructionState = null;
		}
		if (finalState != null)
		{
			if (Application.isPlaying)
			{
				UnityEngine.Object.Destroy(finalState);
			}
			else
			{
				UnityEngine.Object.DestroyImmediate(finalState);
			}
			finalState = null;
		}
	}

	private void unLoadState(GameObject go)
	{
		UnityEngine.Object.Destroy(go);
	}

	public void setFinalStage(GameObject finalStage)
	{
		if (finalState == null)
		{
			// Loads the final prefab on demand; if that load fails, finalState stays null and the
			// error branch below runs.
			setState(WbConstructionSiteState.Final);
		}
		if (finalState != null)
		{
			finalStageMesh = finalStage;
			Transform transform = finalStageMesh.transform;
			// The given object is reparented under the final state and placed at its origin.
			transform.parent = finalState.transform;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		}
		else
		{
			UnityEngine.Debug.LogError("Could not load Final Stage.");
		}
	}

	public void enableCraneAreas(bool show)
	{
		craneAreasVisible = show;
		// Markers are instantiated only while none are loaded; later calls just toggle the
		// existing ones.
		if (show && loadedCraneAreas.Count == 0)
		{
			GameObject prefab = Resources.Load(craneObjectPath) as GameObject;
			// Rotations are read by the same index as positions, so craneLocalRotations needs at
			// least as many entries as craneLocalPositions.
			for (int i = 0; i < craneLocalPositions.Count; i++)
			{
				GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
				go.transform.parent = base.transform;
				go.transform.localPosition = craneLocalPositions[i];
				go.transform.localRotation = craneLocalRotations[i];
				loadedCraneAreas.Add(go.GetComponent<WbCraneArea>());
			}
		}
		foreach (WbCraneArea craneArea in loadedCraneAreas)
		{
			craneArea.gameObject.SetActive(show);
		}
	}

	public override void onRestore()
	{
		if (hasParameter("connectedMissionId"))
		{
			connectedMissionId = getParameter<string>("connectedMissionId");
		}
		// State is restored after the mission id, and setState reloads the matching prefab.
		setState(getParameter<WbConstructionSiteState>("state"));
		enableCraneAreas(getParameter<bool>("craneAreasVisible"));
	}

	public override void onStore()
	{
		// Pre is not written to storage.
		if (state != WbConstructionSiteState.Pre)
		{
			addParameter("state", state);
		}
		// Only a mission id differing from the empty string is stored, and onRestore reads it back
		// only when present.
		if (connectedMissionId != string.Empty)
		{
			addParameter("connectedMissionId", connectedMissionId);
		}
		if (craneAreasVisible)
		{
			addParameter("craneAreasVisible", true);
		}
	}
}
