/*
 * Sizes cargo against fixed frame and trailer limits, and works out how a list of combined cargo
 * objects splits across frames or trailers. getFrameIndices and getTrailerIndices pack first-fit:
 * each object goes into the first already spawned frame or trailer that reports a free spawn
 * position for it, and a new prefab copy is spawned only when none does. The copies are parented
 * under the child that editorInit creates, so editorInit must run first to set the static instance
 * and its editorParent. The copies are destroyed again before the index list is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

public class WbCargoManager : WbRestorableObject
{
	public const string WALLFRAME_ID = "Wallframe";
	public const string CONCRETE_BUCKET_ID = "ConcreteBucket01";
	public const string DRILLING_PIPE_DRILLHEAD_ID = "LB28_RotaryDrillingPipe_3m_DrillHead";
	public const string DRILLING_PIPE_ID = "LB28_RotaryDrillingPipe_3m";
	public const string CRAWLER_CARRIAGE_ID = "LR1300_Cargo_Carriage";
	public const string CRAWLER_TREAD_LEFT_ID = "LR1300_Cargo_Tread_L";
	public const string CRAWLER_TREAD_RIGHT_ID = "LR1300_Cargo_Tread_R";
	public static Vector3 crawlerCarriagePosition = new Vector3(1111f, 37.5f, 1218.5f);
	public static Vector3 crawlerCarriageRotation = Vector3.zero;
	public static Vector3 crawlerTreadLeftPosition = new Vector3(1114.75f, 37.5f, 1218.25f);
	public static Vector3 crawlerTreadLeftRotation = Vector3.zero;
	public static Vector3 crawlerTreadRightPosition = new Vector3(1117.75f, 37.5f, 1218.75f);
	public static Vector3 crawlerTreadRightRotation = Vector3.zero;
	public static Vector3 crawlerCarriageOffset = new Vector3(-2.44f, 0.1f, 0f);
	public static Vector3 crawlerTreadLeftOffset = new Vector3(1.06f, 0.1f, 0f);
	public static Vector3 crawlerTreadRightOffset = new Vector3(3.45f, 0.1f, 0f);
	public static Vector3 crawlerCargoCheckPos = new Vector3(1113.75f, 40.5f, 1218.5f);
	public static Vector3 crawlerCargoCheckCenter = new Vector3(10f, 6f, 16f);
	public float DRILLING_PIPE_DRILLHEAD_DEPTH = 2.5f;
	public float DRILLING_PIPE_DEPTH = 2.5f;
	public static WbCargoManager instance;
	public WbCargoObject crawlerCarriage;
	public WbCargoObject crawlerTreadLeft;
	public WbCargoObject crawlerTreadRight;
	public bool isInitialized;
	public Dictionary<string, WbCombinedCargoObject> combinedCargoObjects = new Dictionary<string, WbCombinedCargoObject>();
	public Dictionary<string, WbCargoObject> guidToCargoObject = new Dictionary<string, WbCargoObject>();
	public List<WbCargoObject> cargoList;
	public Transform cargoParent;
	public List<string> subscripedCombinedCargoObjects = new List<string>();
	public List<Vector3> subscripedCombinedCargoPositions = new List<Vector3>();
	public List<Quaternion> subscripedCombinedCargoRotations = new List<Quaternion>();
	private Transform editorParent;
	public Material indicatorMaterialActive;
	public Material indicatorMaterialInactive;

	public void editorInit()
	{
		instance = this;
		// Reuses an existing CargoParent child, so repeated calls don't pile up duplicate parents.
		editorParent = base.transform.FindChild("CargoParent");
		if (editorParent == null)
		{
			editorParent = new GameObject("CargoParent").transform;
			editorParent.parent = base.transform;
		}
	}

	public static bool fitsInFrame(Collider col, WbCargoFrameType frameType)
	{
		return fitsInFrame(col.bounds.size, frameType);
	}

	public static bool fitsInFrame(Bounds bounds, WbCargoFrameType frameType)
	{
		return fitsInFrame(bounds.size, frameType);
	}

	/// <summary>
	/// Each axis must be at or under the frame's limit, because the test is strictly greater-than;
	/// for example (0.3, 2.85, 5.0) fits Walls but (0.36, 2.0, 4.0) fails on x. Any frame type
	/// other than Walls keeps a zero limit, so only a zero-size box passes.
	/// </summary>
	public static bool fitsInFrame(Vector3 size, WbCargoFrameType frameType)
	{
		Vector3 maxSize = Vector3.zero;
		switch (frameType)
		{
		case WbCargoFrameType.Walls:
			maxSize.x = 0.35f;
			maxSize.y = 2.85f;
			maxSize.z = 5.1f;
			break;
		}
		if (size.x > maxSize.x || size.y > maxSize.y || size.z > maxSize.z)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Same per-axis check against one fixed trailer limit; values equal to the limit still fit.
	/// </summary>
	public static bool fitsInTrailer(Vector3 size)
	{
		Vector3 maxSize = Vector3.zero;
		maxSize.x = 2.1f;
		maxSize.y = 2.85f;
		maxSize.z = 12.2f;
		if (size.x > maxSize.x || size.y > maxSize.y || size.z > maxSize.z)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns one frame index per input object, in input order, or null when the frame prefab
	/// can't be loaded. Indices count the frames spawned during this call, so three objects where
	/// only the third no longer fits give [0, 0, 1]. With setIndices the index is also written to
	/// each object's frameGroupIndex.
	/// </summary>
	public static List<int> getFrameIndices(List<WbCombinedCargoObject> cObjects, WbCargoFrameType frameType, bool setIndices = true)
	{
		int[] frameIndices = new int[cObjects.Count];
		List<WbCargoFrame> frames = new List<WbCargoFrame>();
		string path;
		switch (frameType)
		{
		case WbCargoFrameType.Walls:
			path = "Cargo/WallFrame";
			break;
		default:
			path = "Undefined";
			break;
		}
		GameObject framePrefab = Resources.Load(path) as GameObject;
		if (framePrefab == null)
		{
			Debug.LogError("Frame not found! - " + path);
			return null;
		}
		int objectIndex = 0;
		bool placed = false;
		foreach (WbCombinedCargoObject cObject in cObjects)
		{
			placed = false;
			foreach (WbCargoFrame frame in frames)
			{
				// Frames are tried in spawn order, so earlier frames are filled first.
				if (frame.spawnArea.getFreeSpawnPosition(cObject.boundsSize, cObject.boundsCenter, true) != null)
				{
					frameIndices[objectIndex] = frames.IndexOf(frame);
					if (setIndices)
					{
						cObject.frameGroupIndex = frames.IndexOf(frame);
					}
					placed = true;
					break;
				}
			}
			if (placed)
			{
				objectIndex++;
				continue;
			}
			// Each new frame is spawned 10 units further along x than the one before, at a height
			// of 200.
			GameObject frameObject = UnityEngine.Object.Instantiate(framePrefab, new Vector3(100 + 10 * frames.Count, 200f, 0f), Quaternion.identity) as GameObject;
			WbCargoFrame newFrame = frameObject.GetComponentInChildren<WbCargoFrame>();
			frameObject.transform.parent = instance.editorParent;
			frameObject.transform.localScale = Vector3.one;
			frames.Add(newFrame);
			if (newFrame.spawnArea.getFreeSpawnPosition(cObject.boundsSize, cObject.boundsCenter, true) != null)
			{
				// The new frame is last in the list, so its index equals frames.Count - 1. If even
				// this empty frame has no room, the slot keeps the array default of 0 and
				// frameGroupIndex is left unchanged.
				frameIndices[objectIndex] = frames.IndexOf(newFrame);
				if (setIndices)
				{
					cObject.frameGroupIndex = frames.IndexOf(newFrame);
				}
			}
			else
			{
				Debug.LogError("Couldn't get free position in empty frame! Something is wrong! - " + path);
			}
			objectIndex++;
		}
		foreach (WbCargoFrame frame in frames)
		{
			// Destroys the parent object of each frame component immediately, so the temporary
			// frames are gone on return, also outside play mode.
			UnityEngine.Object.DestroyImmediate(frame.transform.parent.gameObject);
		}
		return frameIndices.ToList();
	}

	/// <summary>
	/// Wall maps to Walls, and Undefined and SteelRoof map to None; every other type logs a warning
	/// and yields Undefined.
	/// </summary>
	public static WbCargoFrameType getFrameType(WbCargoObjectType objectType)
	{
		if (objectType == WbCargoObjectType.Wall)
		{
			return WbCargoFrameType.Walls;
		}
		if (objectType == WbCargoObjectType.Undefined)
		{
			return WbCargoFrameType.None;
		}
		if (objectType == WbCargoObjectType.SteelRoof)
		{
			return WbCargoFrameType.None;
		}
		Debug.LogWarning("No FrameType defined for this CargoType!");
		return WbCargoFrameType.Undefined;
	}

	/// <summary>
	/// Same first-fit packing as getFrameIndices, but into copies of the trailer prefab loaded from
	/// WbVehicles/ plus trailerName, each tested through its WbCargoLoadingComponent. Returns null
	/// when the prefab is missing.
	/// </summary>
	public static List<int> getTrailerIndices(List<WbCombinedCargoObject> cObjects, string trailerName, bool setIndices = true)
	{
		int[] trailerIndices = new int[cObjects.Count];
		List<WbCargoLoadingComponent> loadingComponents = new List<WbCargoLoadingComponent>();
		List<GameObject> trailerObjects = new List<GameObject>();
		trailerName = "WbVehicles/" + trailerName;
		GameObject trailerPrefab = Resources.Load(trailerName) as GameObject;
		if (trailerPrefab == null)
		{
			Debug.LogError("Trailer not found! - " + trailerName);
			return null;
		}
		int objectIndex = 0;
		bool placed = false;
		foreach (WbCombinedCargoObject cObject in cObjects)
		{
			placed = false;
			foreach (WbCargoLoadingComponent loadingComponent in loadingComponents)
			{
				if (loadingComponent.spawnArea.getFreeSpawnPosition(cObject.boundsSize, cObject.boundsCenter, 3.4f, 3.2f, true) != null)
				{
					trailerIndices[objectIndex] = loadingComponents.IndexOf(loadingComponent);
					if (setIndices)
					{
						cObject.frameGroupIndex = loadingComponents.IndexOf(loadingComponent);
					}
					placed = true;
					break;
				}
			}
			if (placed)
			{
				objectIndex++;
				continue;
			}
			GameObject trailerObject = UnityEngine.Object.Instantiate(trailerPrefab, new Vector3(100 + 10 * loadingComponents.Count, 200f, 0f), Quaternion.identity) as GameObject;
			WbCargoLoadingComponent newLoadingComponent = trailerObject.GetComponentInChildren<WbCargoLoadingComponent>();
			trailerObject.transform.parent = instance.editorParent;
			trailerObject.transform.localScale = Vector3.one;
			trailerObjects.Add(trailerObject);
			loadingComponents.Add(newLoadingComponent);
			if (newLoadingComponent.spawnArea.getFreeSpawnPosition(cObject.boundsSize, cObject.boundsCenter, 3.4f, 3.2f, true) != null)
			{
				trailerIndices[objectIndex] = loadingComponents.IndexOf(newLoadingComponent);
				if (setIndices)
				{
					cObject.frameGroupIndex = loadingComponents.IndexOf(newLoadingComponent);
				}
			}
			else
			{
				Debug.LogError("Couldn't get free position in empty frame! Something is wrong! - " + trailerName);
			}
			objectIndex++;
		}
		// Here the spawned trailer roots kept in trailerObjects are destroyed directly, not the
		// components' parents.
		foreach (GameObject trailerObject in trailerObjects)
		{
			UnityEngine.Object.DestroyImmediate(trailerObject);
		}
		return trailerIndices.ToList();
	}
}
