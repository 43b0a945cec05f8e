/*
 * Tests whether a box footprint can be placed at a pose by sweeping a thin kinematic test box
 * straight down onto it from above, using one reusable test object created on first use. Every
 * overload forwards to the full checkPosition. Overloads without explicit values start the sweep
 * at the box height plus heightOffset and sweep the box height plus distanceOffset. When the spot
 * is free and blockIfFree is set, a temporary collider is left at the spot for the rest of the
 * frame.
 */
using System.Collections;
using UnityEngine;

public class WbPositionManager : MonoBehaviour
{
	private static Vector3 localPoint = Vector3.zero;

	private static Vector3 rotatedPoint = Vector3.zero;

	public static WbPositionManager instance;

	public float heightOffset = 0.5f;

	public float distanceOffset = 0.25f;

	private GameObject testObject;

	private Transform testObjectTransform;

	private BoxCollider testObjectCollider;

	private Rigidbody testObjectRigidbody;

	private bool testObjectInitialized;

	public void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Built lazily under this manager and reused by every check; kinematic with gravity off, so it
	/// never moves on its own.
	/// </summary>
	private void createTestObject()
	{
		testObject = new GameObject("SweepTest");
		testObjectTransform = testObject.transform;
		testObjectCollider = testObject.GetOrAddComponent<BoxCollider>();
		testObjectRigidbody = testObject.GetOrAddComponent<Rigidbody>();
		testObjectRigidbody.useGravity = false;
		testObjectRigidbody.isKinematic = true;
		testObjectTransform.parent = base.transform;
		testObjectInitialized = true;
	}

	public bool checkPosition(Transform transform, BoxCollider testCollider, bool blockIfFree = true, WbLayer layer = WbLayer.Default, WbLayer blockLayer = WbLayer.Default)
	{
		return checkPosition(transform.position, transform.rotation, testCollider.size, testCollider.center, testCollider.size.y + heightOffset, testCollider.size.y + distanceOffset, blockIfFree, layer, blockLayer);
	}

	public bool checkPosition(Transform transform, Vector3 testSize, Vector3 testCenter, bool blockIfFree = true, WbLayer layer = WbLayer.Default, WbLayer blockLayer = WbLayer.Default)
	{
		return checkPosition(transform.position, transform.rotation, testSize, testCenter, testSize.y + heightOffset, testSize.y + distanceOffset, blockIfFree, layer, blockLayer);
	}

	public bool checkPosition(Transform transform, Vector3 testSize, Vector3 testCenter, float testStartHeight, float testDistance, bool blockIfFree = true, WbLayer layer = WbLayer.Default, WbLayer blockLayer = WbLayer.Default)
	{
		return checkPosition(transform.position, transform.rotation, testSize, testCenter, testStartHeight, testDistance, blockIfFree, layer, blockLayer);
	}

	public bool checkPosition(Vector3 position, Quaternion rotation, BoxCollider testCollider, bool blockIfFree = true, WbLayer layer = WbLayer.Default, WbLayer blockLayer = WbLayer.Default)
	{
		return checkPosition(position, rotation, testCollider.size, testCollider.center, testCollider.size.y + heightOffset, testCollider.size.y + distanceOffset, blockIfFree, layer, blockLayer);
	}

	public bool checkPosition(Vector3 position, Quaternion rotation, Vector3 testSize, Vector3 testCenter, bool blockIfFree = true, WbLayer layer = WbLayer.Default, WbLayer blockLayer = WbLayer.Default)
	{
		return checkPosition(position, rotation, testSize, testCenter, testSize.y + heightOffset, testSize.y + distanceOffset, blockIfFree, layer, blockLayer);
	}

	public bool checkPosition(Vector3 position, Quaternion rotation, BoxCollider testCollider, float testStartHeight, float testDistance, bool blockIfFree = true, WbLayer layer = WbLayer.Default, WbLayer blockLayer = WbLayer.Default)
	{
		return checkPosition(position, rotation, testCollider.size, testCollider.center, testStartHeight, testDistance, blockIfFree, layer, blockLayer);
	}

	/// <summary>
	/// With the default offsets and a box 2 high, the test box starts 2.5 above position and sweeps
	/// 2.25 down. Since the box is 0.2 thick with its base at its pivot, it covers heights from
	/// 0.25 to 2.7, and anything in that range inside the footprint counts as a hit, while a
	/// surface exactly at position does not.
	/// </summary>
	public bool checkPosition(Vector3 position, Quaternion rotation, Vector3 testSize, Vector3 testCenter, float testStartHeight, float testDistance, bool blockIfFree, WbLayer layer, WbLayer blockLayer = WbLayer.Default)
	{
		if (!testObjectInitialized)
		{
			createTestObject();
		}
		testObject.layer = (int)layer;
		// Active only during the sweep and switched off on both exits, so it takes no part in
		// physics between checks.
		testObject.SetActive(value: true);
		testObjectTransform.position = position;
		testObjectTransform.rotation = rotation;
		testObjectTransform.position += testObjectTransform.up * testStartHeight;
		testObjectCollider.size = new Vector3(testSize.x, 0.2f, testSize.z);
		testObjectCollider.center = new Vector3(testCenter.x, 0.1f, testCenter.z);
		// Any hit means the spot is occupied, and the method returns false without placing a
		// block.
		if (testObjectRigidbody.SweepTest(-testObjectTransform.up, out var _, testDistance))
		{
			testObject.SetActive(value: false);
			return false;
		}
		testObject.SetActive(value: false);
		if (blockIfFree)
		{
			GameObject blockGo = new GameObject("BlockObjectC");
			blockGo.transform.position = position;
			blockGo.transform.rotation = rotation;
			blockGo.layer = (int)blockLayer;
			// The block is 1 unit tall above position, with the same footprint, on blockLayer.
			BoxCollider boxCollider = blockGo.AddComponent<BoxCollider>();
			boxCollider.size = new Vector3(testSize.x, 1f, testSize.z);
			boxCollider.center = new Vector3(testCenter.x, 0.5f, testCenter.z);
			// Destroy can't be called in edit mode, so there a coroutine removes the block at the
			// end of the frame.
			if (!Application.isPlaying && Application.isEditor)
			{
				WbEditorCoroutine.start(destroyBockObject(blockGo));
			}
			else
			{
				UnityEngine.Object.Destroy(blockGo);
			}
		}
		return true;
	}

	public IEnumerator destroyBockObject(GameObject go)
	{
		yield return new WaitForEndOfFrame();
		// Unity's null test is also true for an object already destroyed elsewhere.
		if (go != null)
		{
			UnityEngine.Object.DestroyImmediate(go);
		}
	}
}
