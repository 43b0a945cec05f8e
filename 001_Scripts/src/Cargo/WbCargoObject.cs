/*
 * Describes one piece of cargo: its type, transport type and buy location, which hook
 * subcategories may take it, its trigger colliders and snap point, bulk fill values, and links to
 * the vehicle, trailer or cargo frame it belongs to. It has two identifiers. CargoID is the public
 * cargoId, and WbLocation compares it with the ids in cargo location events. CargoGUID wraps a
 * private string that starts empty, and WbLocation uses it to key its delayed-check entries.
 * isCompatible is the only logic here; it decides whether a given hook subcategory can take the
 * object.
 */
using UnityEngine;
using System.Collections.Generic;

public class WbCargoObject : MonoBehaviour
{
    public WbCargoObjectType cargoObjectType = WbCargoObjectType.Undefined;
    public WbCargoTransportType transportType = WbCargoTransportType.Undefined;
    public WbLocationType buyLocation = WbLocationType.Undefined;
    [HideInInspector]
    public string prefabPath = string.Empty;

    public Vector3 centerOfMass;
    public Transform snapPoint;
    public FixedJoint fixedJoint;
    public List<WbVehicleFunctionSubCategory> compatibleHooks = new List<WbVehicleFunctionSubCategory>();

    private List<Collider> rigidColliders = new List<Collider>();

    /// <summary>
    /// Read and written only through CargoGUID; it stays empty until something sets it.
    /// </summary>
    private string cargoObjectUID = string.Empty;
    private IWbCargoArea owningCargoArea;
    private WbCargoFrame cargoFrame;
    public WbCargoFrame childCargoFrame;

    public GameObject groupCollider;
    public BoxCollider cargoTrigger;
    public BoxCollider hookTrigger;

    public Vector3 drillStartPosition = Vector3.zero;
    public Vector3 concreteFlowPosition = Vector3.zero;

    private GameObject helperObject;

    private Material indicatorMaterialActive;
    private Material indicatorMaterialInactive;
    public Vector3 indicatorOffset = Vector3.zero;
    private GameObject indicatorObject;
    private bool indicatorInit = false;

    public WbCargoConnectionPoints connectionPoints;

    public string cargoId;
    public bool isCombined = false;
    public bool skipStore = false;
    public bool ignoreLoading = false;

    private WbMissionCondition relatedCondition;

    public bool isReset = false;
    private bool connected = false;
    private bool fixated = false;
    private bool onFork = false;
    private bool onLoading = false;
    public bool isLocal = false;
    public bool isDrilled = false;

    public WbVehicle owningVehicle = null;
    public WbTrailer owningTrailer = null;

    private Vector3 resetPositionOffset;
    private Quaternion resetRotationOffset;
    private bool resetRigidbody = false;

    private WbTrailer parentTrailer = null;

    public WbCargoBulkType bulkType = WbCargoBulkType.None;
    public float fillState = 0;
    public float fillAmount = 0f;
    private float dragFactor = 1f;

    private Transform _transform;
    private Rigidbody _rigidbody;

    public WbDLCContent isContentOfDLC = WbDLCContent.None;

    private bool objectsCached = false;

    private bool initialized = false;

    private Vector3 testBoxSize;
    private Vector3 testPoint;

    public bool hasSpecialCollider = false;

    public bool isSymmetrical = false;

    private Vector3 colNormal = Vector3.zero;

    public bool ignoreRotationOnSetObject = false;


    /// <summary>
    /// CargoID and CargoGUID are two separate strings, and setting one does not change the other.
    /// </summary>
    public string CargoID
    {
        get { return cargoId; }
        set { cargoId = value; }
    }

    public string CargoGUID
    {
        get { return cargoObjectUID; }
        set { cargoObjectUID = value; }
    }

    /// <summary>
    /// The Any subcategory matches every object; any other subcategory matches only if it is listed
    /// in compatibleHooks. For example, if compatibleHooks holds one subcategory, asking for that
    /// one returns true and asking for any other except Any returns false. An empty list matches
    /// Any and nothing else.
    /// </summary>
    public bool isCompatible(WbVehicleFunctionSubCategory hookSubCategory)
    {
        return hookSubCategory == WbVehicleFunctionSubCategory.Any || compatibleHooks.Contains(hookSubCategory);
    }    
}
