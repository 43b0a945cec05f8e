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

	public static bool fitsInFrame(Vector3 size, WbCargoFrameType frameType)
	{
		Vector3 zero = Vector3.zero;
		switch (frameType)
		{
		case WbCargoFrameType.Walls:
			zero.x = 0.35f;
			zero.y = 2.85f;
			zero.z = 5.1f;
			break;
		}
		if (size.x > zero.x || size.y > zero.y || size.z > zero.z)
		{
			return false;
		}
		return true;
	}

	public static bool fitsInTrailer(Vector3 size)
	{
		Vector3 zero = Vector3.zero;
		zero.x = 2.1f;
		zero.y = 2.85f;
		zero.z = 12.2f;
		if (size.x > zero.x || size.y > zero.y || size.z > zero.z)
		{
			return false;
		}
		return true;
	}

	public static List<int> getFrameIndices(List<WbCombinedCargoObject> cObjects, WbCargoFrameType frameType, bool setIndices = true)
	{
		int[] array = new int[cObjects.Count];
		List<WbCargoFrame> list = new List<WbCargoFrame>();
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
		GameObject original = Resources.Load(path) as GameObject;
		if (original == null)
		{
			Debug.LogError("Frame not found! - " + path);
			return null;
		}
		int num = 0;
		bool flag = false;
		foreach (WbCombinedCargoObject cObject in cObjects)
		{
			flag = false;
			foreach (WbCargoFrame item in list)
			{
				if (item.spawnArea.getFreeSpawnPosition(cObject.boundsSize, cObject.boundsCenter, true) != null)
				{
					array[num] = list.IndexOf(item);
					if (setIndices)
					{
						cObject.frameGroupIndex = list.IndexOf(item);
					}
					flag = true;
					break;
				}
			}
			if (flag)
			{
				num++;
				continue;
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(original, new Vector3(100 + 10 * list.Count, 200f, 0f), Quaternion.identity) as GameObject;
			WbCargoFrame component = gameObject.GetComponentInChildren<WbCargoFrame>();
			gameObject.transform.parent = instance.editorParent;
			gameObject.transform.localScale = Vector3.one;
			list.Add(component);
			if (component.spawnArea.getFreeSpawnPosition(cObject.boundsSize, cObject.boundsCenter, true) != null)
			{
				array[num] = list.IndexOf(component);
				if (setIndices)
				{
					cObject.frameGroupIndex = list.IndexOf(component);
				}
			}
			else
			{
				Debug.LogError("Couldn't get free position in empty frame! Something is wrong! - " + path);
			}
			num++;
		}
		foreach (WbCargoFrame item2 in list)
		{
			UnityEngine.Object.DestroyImmediate(item2.transform.parent.gameObject);
		}
		return array.ToList();
	}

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

	public static List<int> getTrailerIndices(List<WbCombinedCargoObject> cObjects, string trailerName, bool setIndices = true)
	{
		int[] array = new int[cObjects.Count];
		List<WbCargoLoadingComponent> list = new List<WbCargoLoadingComponent>();
		List<GameObject> list2 = new List<GameObject>();
		trailerName = "WbVehicles/" + trailerName;
		GameObject original = Resources.Load(trailerName) as GameObject;
		if (original == null)
		{
			Debug.LogError("Trailer not found! - " + trailerName);
			return null;
		}
		int num = 0;
		bool flag = false;
		foreach (WbCombinedCargoObject cObject in cObjects)
		{
			flag = false;
			foreach (WbCargoLoadingComponent item in list)
			{
				if (item.spawnArea.getFreeSpawnPosition(cObject.boundsSize, cObject.boundsCenter, 3.4f, 3.2f, true) != null)
				{
					array[num] = list.IndexOf(item);
					if (setIndices)
					{
						cObject.frameGroupIndex = list.IndexOf(item);
					}
					flag = true;
					break;
				}
			}
			if (flag)
			{
				num++;
				continue;
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(original, new Vector3(100 + 10 * list.Count, 200f, 0f), Quaternion.identity) as GameObject;
			WbCargoLoadingComponent component = gameObject.GetComponentInChildren<WbCargoLoadingComponent>();
			gameObject.transform.parent = instance.editorParent;
			gameObject.transform.localScale = Vector3.one;
			list2.Add(gameObject);
			list.Add(component);
			if (component.spawnArea.getFreeSpawnPosition(cObject.boundsSize, cObject.boundsCenter, 3.4f, 3.2f, true) != null)
			{
				array[num] = list.IndexOf(component);
				if (setIndices)
				{
					cObject.frameGroupIndex = list.IndexOf(component);
				}
			}
			else
			{
				Debug.LogError("Couldn't get free position in empty frame! Something is wrong! - " + trailerName);
			}
			num++;
		}
		foreach (GameObject item2 in list2)
		{
			UnityEngine.Object.DestroyImmediate(item2);
		}
		return array.ToList();
	}
}
