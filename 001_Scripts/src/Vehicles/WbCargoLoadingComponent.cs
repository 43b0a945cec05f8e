/*
 * Vehicle component for a box-shaped loading area that extends backward from fixpointRoot; it
 * keeps lists of the cargo and vehicles it holds or has fixed, along with fixation flags.
 * createFixpoints runs once and builds evenly spaced rows of points along both long sides, with a
 * hidden rope for each row and a disabled chain for each point, all as LineRenderers under
 * fixpointRoot. findClosetFixpoint then picks among such points by world distance. OnDrawGizmos
 * previews the same box and point grid in the editor, using the same size and step fields.
 */
using UnityEngine;
using System.Collections.Generic;


public class WbCargoLoadingComponent:WbVehicleComponent
{
	public WbSpawnArea spawnArea;
    private bool cargoFixated = false;
    private bool vehiclesFixated = false;
    private bool initialized = false;
    public bool canLoadVehicles = false;

    private bool isOnVehicleExtension;


    public bool canLoadCargo = true;
    /// <summary>
    /// Box size in metres; stepsLength and stepsHeight divide length and height into equal steps
    /// and must be above zero, because a zero divisor yields an infinite or NaN step instead of an
    /// exception.
    /// </summary>
    public float loadingHeight = 3f;
    public float loadingLength = 3f;
    public float loadingWidth = 2f;
    public int stepsHeight = 10;
    public int stepsLength = 5;
	private float yOffsetToRaycastHit = 0.03f;

    public bool drawGizmos;

    #region FIXPOINT
    public float ropeWidth = 0.06f;
    public Color ropeColor = Color.white;
    public Transform fixpointRoot;
    private bool fixpointsInit;
    Color gizmoColor = new Color(0.98f, 0.53f, 0.09f, 0.5f);
    Vector3[] startPoints;
    Vector3[] endPoints;
    /// <summary>
    /// Filled by createFixpoints: indices 0 to stepsLength are the x = 0 side, and the rest are the
    /// x = loadingWidth side, in the same row order.
    /// </summary>
    public Vector3[] vehicleFixPoints;
    LineRenderer[] ropes;
    LineRenderer[] chains;

    public Material ropeMaterial;
    public Material chainMaterial;
    public float forceFactor = 1.0f;

    #endregion

    private BoxCollider cargoLoadingTrigger;
    private WbCargoObject testCargoObject;
    private WbVehicle testVehicleObject;
    private WbVehicle ignoreVehicle;
    /// <summary>
    /// Step sizes, recomputed by createFixpoints and by OnDrawGizmos before each use.
    /// </summary>
    private float lengthDistance;
    private float heightDistance;
    private float inputValue;
    private int fixpointIndex;
    private string returnString = string.Empty;
    private List<Transform> wheelFixpoints = new List<Transform>();

    public bool canBeFixed
    {
        get { return true; }
    }

    List<WbCargoObject> cargoObjects = new List<WbCargoObject>();
    List<WbCargoObject> fixatedCargos = new List<WbCargoObject>();
    List<WbVehicle> vehicleObjects = new List<WbVehicle>();
    public List<WbVehicle> fixatedVehicles = new List<WbVehicle>();


    #region INTERFACE
    /// <summary>
    /// Returns the live list, so changes made by callers alter this component's cargo state
    /// directly.
    /// </summary>
    public List<WbCargoObject> CargoObjects
    {
        get
        {
            return cargoObjects;
        }
    }

    public List<WbVehicle> VehicleObjects
    {
        get
        {
            return vehicleObjects;
        }
    }

    public List<WbCargoObject> FixatedObjects
    {
        get
        {
            return fixatedCargos;
        }
    }

    public bool CargoFixated
    {

        get
        {
            return cargoFixated;
        }

        set
        {
            cargoFixated = value;
            if (!isVehicle)
            {
            }
        }
    }

    /// <summary>
    /// Always CargoLoading, which separates this area from a cargo frame.
    /// </summary>
    public WbCargoAreaType CargoAreaType
    {
        get { return WbCargoAreaType.CargoLoading; }
    }

    /// <summary>
    /// Both owners come from the vehicle and trailer fields of the base component.
    /// </summary>
    public WbVehicle OwningVehicle
    {
        get { return vehicle; }
    }

    public WbTrailer OwningTrailer
    {
        get { return trailer; }
    }

    public List<WbVehicle> FixedVehicles
    {
        get
        {
            return fixatedVehicles;
        }
    }
    #endregion

    public void initComponent()
    {
    }

    public void fixedUpdateComponent()
    {

    }

    public void initCargoArea()
    {

    }

	public void toggleFixateCargo(){
	}

	public bool fixateVehicles(bool fixate, bool doWheelCheck, bool remote)
	{
        return true;
    }

    private void createFixpoints()
    {
        // Without a root there is nothing to parent the renderers to and no space to place the
        // points in.
        if (fixpointRoot == null) return;

        #region FIXPOINTS
        // fixpointsInit makes the build run once, so later calls do not create a second set of
        // GameObjects.
        if (!fixpointsInit)
        {

            // There are stepsLength + 1 rows so that both ends of the length get a rope.
            ropes = new LineRenderer[stepsLength + 1];

            startPoints = new Vector3[stepsLength + 1];
            endPoints = new Vector3[stepsLength + 1];

            vehicleFixPoints = new Vector3[endPoints.Length + startPoints.Length];

            // Example with the defaults: 3 / 5 gives 0.6, so the rows sit at z = 0, -0.6, and so
            // on to -3.0.
            lengthDistance = loadingLength / stepsLength;
            heightDistance = loadingHeight / stepsHeight;

            for (int i = 0; i <= stepsLength; i++)
            {

                startPoints[i] = new Vector3(0, 0, -i * lengthDistance);
                // Each row spans the width, starting at x = 0 and ending at x = loadingWidth (2 by
                // default), both at y = 0.
                endPoints[i] = new Vector3(loadingWidth, 0, -i * lengthDistance);

                GameObject obj = new GameObject("FixRope" + i);
                obj.transform.SetParentAndReset(fixpointRoot);

                ropes[i] = obj.AddComponent<LineRenderer>();
                ropes[i].useWorldSpace = false;
                ropes[i].castShadows = false;
                ropes[i].receiveShadows = false;

                ropes[i].material = ropeMaterial;
                ropes[i].SetWidth(ropeWidth, ropeWidth);
                ropes[i].SetColors(ropeColor, ropeColor);
                // Ropes start with no vertices, so nothing is drawn for them yet.
                ropes[i].SetVertexCount(0);
            }

            // Start side first, then end side: with 6 rows this gives indices 0 to 5 and 6 to 11
            // out of 12.
            startPoints.CopyTo(vehicleFixPoints, 0);
            endPoints.CopyTo(vehicleFixPoints, startPoints.Length);


            #region CHAIN
            chains = new LineRenderer[vehicleFixPoints.Length];

            // Chains fall back to the rope material when none is assigned.
            if (chainMaterial == null) chainMaterial = ropeMaterial;

            for (int i = 0; i < chains.Length; i++)
            {

                GameObject obj = new GameObject("VehicleFixPoints_" + i);
                obj.transform.SetParentAndReset(fixpointRoot);

                chains[i] = obj.AddComponent<LineRenderer>();
                chains[i].useWorldSpace = false;
                chains[i].castShadows = false;
                chains[i].receiveShadows = false;

                chains[i].material = chainMaterial;
                chains[i].SetWidth(ropeWidth, ropeWidth);
                chains[i].SetColors(ropeColor, ropeColor);
                // Each chain has two vertices; only the first is pinned to its fix point here, and
                // the chain starts disabled.
                chains[i].SetVertexCount(2);

                chains[i].SetPosition(0, vehicleFixPoints[i]);
                chains[i].enabled = false;
            }
            #endregion

            fixpointsInit = true;

        }

        #endregion
    }

    public void tieCargo(bool fixIt)
    {
    }

	/// <summary>
	/// Scans linearly for the point nearest target.position, converting each point from
	/// fixpointRoot's local space to world space; the strict &lt; keeps the first of equally near
	/// points. An empty array leaves -1, which is logged and turned into 0. Example: with default
	/// steps, a target beside row 2 on the loadingWidth side of vehicleFixPoints gives 6 + 2 = 8.
	/// </summary>
	public int findClosetFixpoint(Vector3[] fixPoints, Transform target){
		int fixPointStart = -1;
		float distance = Mathf.Infinity;

		for (int k = 0; k < fixPoints.Length; k++)
		{

			float dist = Vector3.Distance(fixpointRoot.TransformPoint(fixPoints[k]),target.position);
			if (dist < distance)
			{
				distance = dist;
				fixPointStart = k;
			}

		}
		if (fixPointStart == -1)
		{
			UnityEngine.Debug.Log("Something went wrong");
			fixPointStart = 0;
		}

		return fixPointStart;
	}

    public void tieVehicles(bool fixIt)
    {
    }


    /// <summary>
    /// Fixate or Release a cargo
    /// </summary>
    /// <param name="fixate"> on off</param>
    public void fixateCargo(bool fixate, bool showMessage = true, Vector3 playerPos = default(Vector3))
    {
      
    }

    public void addCargoObject(WbCargoObject cargo)
    {
    }

    public void removeCargoObject(WbCargoObject cargo)
    {
    }

    #region ADDITIONAL FUNCTIONS
    /// <summary>
    /// Ignores the event parameter and calls the base registerObject with false.
    /// </summary>
    public void onCargoManangerInit(WbEventParameter p)
    {
        registerObject(false);
    }

    public void updateVehicleOnLoading(WbVehicle vehicle, int ownerID, bool parent)
    {
    }

    public void addVehicle(WbVehicle v)
    {
    }

    public void removeVehicle(WbVehicle v)
    {
    }

    private void OnTriggerStay(Collider other)
    {

    }

    private void OnTriggerExit(Collider other)
    {

    }

    private void OnDrawGizmos()
    {
        // Editor preview only, skipped while playing, when drawGizmos is off or when there is no
        // root.
        if (!drawGizmos) return;
        if (Application.isPlaying) return;
        if (fixpointRoot == null) return;

        lengthDistance = loadingLength / stepsLength;
        heightDistance = loadingHeight / stepsHeight;

        
        Gizmos.color = gizmoColor;

        // The box is placed by adding to the root's world position, so it stays aligned to world
        // axes; it matches points measured through TransformPoint only while fixpointRoot is
        // unrotated and unscaled.
        Gizmos.DrawWireCube(fixpointRoot.position + new Vector3(loadingWidth * 0.5f, loadingHeight * 0.5f, -loadingLength * 0.5f), new Vector3(loadingWidth, loadingHeight, loadingLength));

        // Draws a grid of (stepsLength + 1) x (stepsHeight + 1) spheres on each long side, which
        // is 6 x 11 = 66 per side with the defaults.
        for (int i = 0; i <= stepsLength; i++)
        {
            for (int k = 0; k <= stepsHeight; k++)
            {

                Gizmos.DrawWireSphere(fixpointRoot.position + new Vector3(0, k * heightDistance, i * -lengthDistance), 0.1f);
                Gizmos.DrawWireSphere(fixpointRoot.position + new Vector3(loadingWidth, k * heightDistance, i * -lengthDistance), 0.1f);

            }
        }

    }
    #endregion

    #region RESTORABLEOBJECT
    public override void onStore()
    {

    }
    public override void onRestore()
    {

    }
    #endregion
}
