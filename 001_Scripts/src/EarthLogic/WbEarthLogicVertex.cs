/*
 * Models one vertex of a deformable earth mesh. It keeps the vertex's start, current world and
 * local positions, its normal and its color, and writes every height change into its
 * WbEarthLogicGround mesh arrays and the parent's change lists. Height edits go through
 * setPosition, either directly or through the recursive spreaders move, setHeightRecusivly and
 * setHeightRecusivly2. These walk the neighbors list and share a moved list, so each vertex is
 * changed once per call. Vertices linked as correspondents mirror each other's position, normal,
 * color and compression. Pooled collider objects stacked below the vertex follow its position.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Unity serializes the plain fields. The callback interface lets OnBeforeSerialize turn
/// correspondent references into indices before a save.
/// </summary>
[Serializable]
public class WbEarthLogicVertex : ISerializationCallbackReceiver {

    #region variables

    public bool isCorresponded = false; //is not modifyable because there is a main corresponded vertex to refer
    public int indexOnGround = -1;
    public int indexOnParent = -1;
    public int indexInParentCorrespondends = -1;
    public int originalIndex = -1;
    public bool hasCorrespondentes = false;
    public Vector3 localPosition = Vector3.zero; //local position (in WbEarthLogicGround nit)
    public Vector3 worldPosition = Vector3.zero; //world position
    /// <summary>
    /// Baseline for coloring, the depth limit, targetHeight and sumDistances, all of which compare
    /// worldPosition.y with it; reset moves the vertex back here.
    /// </summary>
    public Vector3 startPosition = Vector3.zero; //position at the beginning of the mission
    public Vector3 normal = Vector3.zero; //normal
    /// <summary>
    /// Set by checkEdge. move, both setHeightRecusivly variants, setPositionRecusivly and
    /// setCompressed refuse edge vertices, and setPosition refuses them unless they are
    /// corresponded.
    /// </summary>
    public bool isOnEdge = false; //is on the edge of the ground
    public bool isChanged = false; //is changed in the current second
    public bool isSended = false; //is changed vertex sended
    /// <summary>
    /// Not serialized. OnBeforeSerialize records each correspondent's indexInParentCorrespondends
    /// in correspondentsIndices, and restoreNeighborsAndCorrespondets rebuilds this list from
    /// parent.Correspondents.
    /// </summary>
    [NonSerialized]
    public List<WbEarthLogicVertex> correspondents = new List<WbEarthLogicVertex>(); //corresponded Vertices
    public List<int> correspondentsIndices = new List<int>(); //corresponded Vertices
    public List<WbEarthLogicGround> correspondentGround = new List<WbEarthLogicGround>();
    /// <summary>
    /// Not serialized either; it is rebuilt from neighborsIndices against parent.EarthVertices.
    /// Every recursive height spread, average height, neighbor normal and edge test walks this
    /// list.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public List<WbEarthLogicVertex> neighbors = new List<WbEarthLogicVertex>(); //all verties that a in the area
    /// <summary>
    /// Holds ground-local indices after getNeighborsIndicesFromGroundMesh, but indexOnParent values
    /// after saveNeighborAndCorrespondetsIndices. restoreNeighborsAndCorrespondets reads them as
    /// indices into parent.EarthVertices, so they must be in the parent-level form when a restore
    /// runs.
    /// </summary>
    public List<int> neighborsIndices = new List<int>();
    public WbEarthLogicGround ground = null;
    public bool isOnDiggingTerrain = false;
    public bool locked = false; //when locked then this vertes do not change his height
    public Color32 color = colorNoHeightChange; //color of the vertex
    public float amountBulkChange = 0; //changed bulk
    public float amountExcavatorChange = 0; //changed earth
    public float targetHeight = 0; //target height
    public bool targetHeightSet = false;
    public bool targetCompressionSet = false;
    public bool targetCompression = false;
    public bool isMissionVertex = false;
    /// <summary>
    /// Not serialized, so it is null after loading until init or restoreNeighborsAndCorrespondets
    /// sets it. setPosition and the spreaders dereference it.
    /// </summary>
    [NonSerialized]
    public WbEarthLogicParent parent = null;
    private LayerMask earthLayer;
    private LayerMask earthCollisionLayer;
    /// <summary>
    /// Edge length of each pooled collider cube and the vertical spacing between stacked
    /// manipulation colliders. setPosition also treats twice this value as the displacement that
    /// triggers a neighbor's deepest collider.
    /// </summary>
    private float colliderSize = 0.25f;
    /// <summary>
    /// Index into parent.grounds that restoreNeighborsAndCorrespondets uses to find the ground
    /// again.
    /// </summary>
    public int indexOfGround = -1;
    public int nbOfOccurrence = 0;
    public bool isMoved = false;
    public int smoothTimes = 0;
    /// <summary>
    /// setPosition and setCompressed choose among these by comparing the current height with the
    /// start height: below, above or equal.
    /// </summary>
    private static Color32 colorNoHeightChange = Color.black;
    private static Color32 colorUnderGround = new Color(1, 1, 0, 1);
    private static Color32 colorOverGround = new Color(1, 0, 0, 1);
    public static Color32 colorCompressed = new Color(1, 1, 0, 1);
    public static Color32 colorNotChanged = Color.black;

    private GameObject particleCollissionGameObject = null;
    private Transform particleCollissionTransform = null;
    private GameObject collider0GameObject = null;
    private Transform collider0Transform = null;
    private GameObject collider1GameObject = null;
    private Transform collider1Transform = null;
    private GameObject collider2GameObject = null;
    private Transform collider2Transform = null;
    private GameObject collider3GameObject = null;
    private Transform collider3Transform = null;
    private GameObject collider4GameObject = null;
    private Transform collider4Transform = null;
    public bool isCompressed = false;
    public bool left = false;
    public bool right = false;
    public bool front = false;
    public bool back = false;
    /// <summary>
    /// These scratch values are static, so every vertex shares them. Each is written and consumed
    /// within one call before any recursion starts. move and setHeightRecusivly use a local
    /// newPosition instead.
    /// </summary>
    private static Vector3 newPosition = Vector3.zero;
    private static float tmpFloat = 0f;
    private static Vector3 newNormal = Vector3.zero;

    #endregion


    #region functions

    /// <summary>
    /// Unity calls this before saving. Correspondents without a parent-level index (-1) are
    /// skipped, and each index is added through AddIfNotContained. The list is cleared again by
    /// restoreNeighborsAndCorrespondets after it has been read back.
    /// </summary>
    public void OnBeforeSerialize()
    {
        foreach (var corresponded in correspondents)
        {
            var index = corresponded.indexInParentCorrespondends;
            if (index == -1)
                continue;

            correspondentsIndices.AddIfNotContained(index);
        }
    }
    public void OnAfterDeserialize()
    {
        
    }
    /// <summary>
    /// Initializes from a parent transform rather than a ground: the world position comes from
    /// parent.transform and the normal is taken as given. ground is not assigned here, so getColor
    /// returns colorNoHeightChange unless a ground was already set. setPosition also refuses to
    /// move the vertex until a ground exists.
    /// </summary>
    public void init(int indexOfGround, WbEarthLogicParent parent, int indexOnGround, Vector3 localPosition, Vector3 normal, LayerMask earthLayer, LayerMask earthCollisionLayer)
    {
        this.indexOfGround = indexOfGround;
        this.indexOnGround = indexOnGround;
        this.localPosition = localPosition;
        this.worldPosition = parent.transform.TransformPoint(localPosition);
        this.startPosition = this.worldPosition;
        this.parent = parent;
        this.earthLayer = earthLayer;
        this.earthCollisionLayer = earthCollisionLayer;
        this.normal = normal;
        this.color = getColor();
    }
    /// <summary>
    /// Initializes from a ground: positions come from ground.toWorldPoint, and the normal is read
    /// from the ground mesh. getNormalFromGround runs before parent is assigned, which works
    /// because it only touches the ground and the correspondents.
    /// </summary>
    public void init(WbEarthLogicGround ground, int index, Vector3 localPosition, LayerMask earthLayer, LayerMask earthCollisionLayer)
    {
        this.localPosition = localPosition;
        this.ground = ground;
        this.indexOnGround = index;
        this.worldPosition = ground.toWorldPoint(localPosition);
        this.startPosition = this.worldPosition;
        this.getNormalFromGround(true);
        this.parent = ground.parent;
        this.earthLayer = earthLayer;
        this.earthCollisionLayer = earthCollisionLayer;
        this.color = getColor();
    }

    /// <summary>
    /// Recomputes worldPosition from the stored local position, e.g. after the ground has moved.
    /// startPosition, colliders and mesh data are left as they are.
    /// </summary>
    public void calculateLocalToWorldPosition ()
    {
        worldPosition = ground.toWorldPoint (localPosition);
    }

    /// <summary>
    /// Pushes this vertex by height and drags a short chain of neighbors lying along direction with
    /// it. The first vertex (sender null) moves up by height. Each later vertex moves down by
    /// height × (1 − nbOfPointsAffected / nbOfPointsToAffect) × 0.22, so the effect fades along the
    /// chain. With height 1 and nbOfPointsToAffect 4, the second vertex drops 0.165, the third 0.11
    /// and the fourth 0.055, and the chain stops there.
    /// </summary>
    public void move(float height, Vector3 direction, ref List<WbEarthLogicVertex> moved, int nbOfPointsToAffect = 1, int nbOfPointsAffected = 0, WbEarthLogicVertex sender = null)
    {
        if (!this.ground)
            return;

        if (this.isOnEdge)
            return;

        if (this.locked)
            return;

        // moved is shared by reference through the whole recursion, so a vertex reachable along
        // several neighbor paths is moved only once.
        if (moved == null)
        {
            moved = new List<WbEarthLogicVertex>();
        }

        if (moved.Contains(this))
        {
            return;

        }
        moved.Add(this);
        
        var newPosition = worldPosition + new Vector3(0, height, 0);
        if(sender != null)
        {
            var decrease = height* (1-((float)nbOfPointsAffected/nbOfPointsToAffect)) * 0.22f;
            newPosition = worldPosition + new Vector3(0, -decrease, 0);
        }
        setPosition(newPosition);


        // Only the first vertex averages neighbor normals, and only when it has correspondents;
        // chain members always read their normal from the ground mesh.
        if(sender == null)
        {
            if (this.hasCorrespondentes)
            {
                calculateNormalFromNeigbors();
            }
            else
            {
                getNormalFromGround();
            }
        }
        else
        {
            getNormalFromGround(); 
        }
        

        // With the defaults (1 and 0), this returns right after the first vertex, so no neighbor
        // moves.
        if (nbOfPointsAffected == nbOfPointsToAffect - 1)
        {
            return;
        }

        foreach (var neighbor in neighbors)
        {
            // Neighbors already adjacent to the sender, corresponded vertices and the sender
            // itself are skipped. A neighbor continues the chain only when WbMath.Vector3Math.Dot
            // over WbAxis.Y of the unit direction to it and direction exceeds 0.2.
            if (sender != null && sender.neighbors.Contains(neighbor)) continue;
            if (neighbor.isCorresponded || neighbor == sender) continue;

            // The direction is measured from this vertex's position after its own move above.
            var neigborDirection = (neighbor.worldPosition - this.worldPosition).normalized;
            var dotResult = WbMath.Vector3Math.Dot(neigborDirection, direction, WbAxis.Y);
            if (dotResult <= 0.2f) continue;

            neighbor.move(height, direction, ref moved, nbOfPointsToAffect, nbOfPointsAffected + 1, this);
        }
    }
    /// <summary>
    /// Raises or lowers a round patch with linear falloff. The first call (startVertex null) moves
    /// this vertex by the full height and makes it the centre. Each neighbor reached afterwards
    /// moves by height × (1 − d / radius), where d is the distance between its yCleared position
    /// and the centre's. A vertex with d &gt; radius ends the spread on that path. Example: radius
    /// 2, height 1 and d 0.5 give a rise of 0.75. parent.maxNbOfCycles caps the recursion depth.
    /// </summary>
    public void setHeightRecusivly2(
        float height, 
        float radius, 
        WbEarthLogicVertex startVertex = null,
        WbEarthLogicVertex sender = null, 
        List<WbEarthLogicVertex> moved = null,
        int nbOfCycles = 0,
        WbVehicleFunctionCategory vehicleFunction = default(WbVehicleFunctionCategory),
        bool smooth = true
    )
    {
        if (isOnEdge)
            return;
        if (this == startVertex)
            return;
        if (locked)
            return;
        if (moved == null)
            moved = new List<WbEarthLogicVertex>();
        if (moved.Contains(this))
            return;
        moved.Add(this);

        newPosition = worldPosition;
        if (startVertex != null)
        {
            var distance = Vector3.Distance(worldPosition.yCleared(), startVertex.worldPosition.yCleared());
            if (distance <= radius)
            {
                var percentage = 1f - distance / radius;
                newPosition = worldPosition + new Vector3(0, percentage * height, 0);
            }
            else
            {
                return;
            }
        }
        else
        {
            newPosition = worldPosition + new Vector3(0, height, 0);
            startVertex = this;
        }
        // Correspondents follow and colliders update. smooth only decides whether isMoved is set,
        // and functionCategory selects the depth limit and the earth accounting inside
        // setPosition.
        this.setPosition(newPosition,
            sender: null,
            isEditor: false,
            setTargetHeight: false,
            setCorrespondets: true,
            updateColliderIntervall: -1,
            useAverage: false,
            skipUpdateCollider: false,
            setMoved: smooth,
            functionCategory: vehicleFunction);
        
        


        if (nbOfCycles < parent.maxNbOfCycles)
        {
            for (int i = 0; i < neighbors.Count; i++)
            {
                // Unlike move, corresponded neighbors are not skipped here.
                if (sender != null && sender.neighbors.Contains(neighbors[i]))
                    continue;


                neighbors[i].setHeightRecusivly2(height, radius, startVertex, this, moved, nbOfCycles + 1, vehicleFunction, smooth);
            }
        }
    }
    /// <summary>
    /// Moves this vertex by height and, when radius &gt; 0, spreads the change to neighbors within
    /// radius of the first vertex, scaled by 1 − distance / radius. Distance here is full 3D,
    /// unlike in setHeightRecusivly2. Returns false when there is no ground, the vertex is on an
    /// edge or locked, the height is zero, the vertex is already in moved, or the recursion is
    /// deeper than 1000 (which is logged). The result of setPosition is not inspected, so true only
    /// means the move was attempted.
    /// </summary>
    public bool setHeightRecusivly(float height, int functionCount = 0, WbEarthLogicVertex sender = null, WbEarthLogicVertex firstSender = null, List<WbEarthLogicVertex> moved = null, float radius = 0f, bool setNeighborsOpposite = false)
    {
        if (!this.ground)
            return false;

        if (this.isOnEdge)
            return false;

        if (this.locked)
            return false;

        if (functionCount > 1000)
        {
            Debug.LogError("Exception");
            return false;
        }
        // functionCount is passed by value, so it counts the depth of the current path, not the
        // total number of calls.
        functionCount++;


        if(WbMath.Abs(height) > 0)
        {
            isMoved = true;
        } else
        {
            return false;
        }

        if (moved == null)
        {
            moved = new List<WbEarthLogicVertex>();
        }
        if (moved.Contains(this))
        {
            return false;
        }
        moved.Add(this);
        var newPosition = worldPosition + new Vector3(0, height, 0);
        if (firstSender != null)
        {
            var distance = Vector3.Distance(worldPosition, firstSender.worldPosition);
            if (distance <= radius)
            {
                var percentage = 1f - (distance / radius);
                newPosition = worldPosition + new Vector3(0, percentage * height, 0);
            }

        }

        setPosition(newPosition);

        // With radius 0 only this vertex moves.
        if (radius > 0)
        {
            if(firstSender == null)
            {
                firstSender = this;
            }

            foreach (var neighbor in neighbors)
            {
                if (neighbor.isCorresponded || neighbor == firstSender || neighbor == sender)
                {
                    continue;
                }
                if (sender != null && sender.neighbors.Contains(neighbor))
                {
                    continue;
                }

                if (moved.Contains(neighbor))
                    continue;

                // The neighbor is tested against the first vertex before recursing, with the same
                // positions the callee will use, so the scaled branch at the top of the callee
                // always applies to it.
                var distance = Vector3.Distance(neighbor.worldPosition, firstSender.worldPosition);
                if (distance <= radius)
                {
                   // With setNeighborsOpposite the sign flips at each level: depth 0 gets +h,
                   // depth 1 −h, depth 2 +h again.
                   neighbor.setHeightRecusivly((setNeighborsOpposite) ? (-height) : ( height), functionCount, this, firstSender, moved, radius, setNeighborsOpposite);
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Returns the vertex to its start position without queuing it for sending. With setIsChanged
    /// false, setPosition removes it from parent.changedVertices and marks it sent. setPosition can
    /// still refuse (no ground, edge, locked), and the colors below are reset either way.
    /// </summary>
    public void reset()
    {
        this.setPosition(startPosition, setMoved: false, setIsChanged: false, setIsSended: false);
        this.isCompressed = false;
        // Correspondents are recolored explicitly here, and setColor on this vertex passes the
        // color to them once more.
        foreach (var correspondent in correspondents)
            correspondent.setColor(colorNotChanged, updateGround: true, setChanged: true);
        this.setColor(colorNotChanged, updateGround: true, setChanged: true);
    }
    /// <summary>
    /// Clears the stored offset. targetHeightSet stays true unless the caller asks otherwise, so
    /// setPosition keeps counting this vertex in sumDistances.
    /// </summary>
    public void resetTargetHeight(bool resetTargetHeightSet = false)
    {
        targetHeight = 0;
        if(resetTargetHeightSet)
            targetHeightSet = false;
    }
    public void setTargetCompressed()
    {
        targetCompression = true;
        targetCompressionSet = true;
    }
    public void resetTargetCompression(bool resetTargetCompressionSet = false)
    {
        targetCompression = false;
        if (resetTargetCompressionSet)
            targetCompressionSet = false;
    }
    /// <summary>
    /// Central height change. It validates the move, records earth accounting and change tracking,
    /// writes the new position and color into the ground mesh and moves the colliders. It then
    /// mirrors the position to correspondents and refreshes normals and neighbor state. Returns
    /// false, changing nothing, when there is no ground, the vertex is a non-corresponded edge
    /// vertex, it is locked, or the depth limit blocks a lowering step.
    /// </summary>
    public bool setPosition(
        Vector3 worldPosition, 
        WbEarthLogicVertex sender = null, 
        bool isEditor = false, 
        bool setTargetHeight = false, 
        bool setCorrespondets = true, 
        int updateColliderIntervall = -1, 
        bool useAverage = false,
        bool skipUpdateCollider = false,
        bool setMoved = true,
        bool setIsChanged = true,
        bool setIsSended = true,
        WbVehicleFunctionCategory functionCategory = default(WbVehicleFunctionCategory)
    )
    {

        if (!this.ground)
        {
            Debug.Log("No Ground setuped");
            return false;
        }


        if ((this.isOnEdge && !this.isCorresponded))
        {
            return false;
        }

        if (this.locked)
        {
            return false;
        }
        // A downward move is refused when the current offset from the start height is already
        // below parent.maxDepth (parent.maxDrillingDepth for Drilling). The test uses the offset
        // before the move, so one step can end past the limit and only the next lowering is
        // refused. Raising always passes this check.
        if (functionCategory != WbVehicleFunctionCategory.Drilling)
        {
            if (this.worldPosition.y - this.startPosition.y < this.parent.maxDepth && worldPosition.y < this.worldPosition.y)
            {
                return false;
            }
        } else
        {
            if (this.worldPosition.y - this.startPosition.y < this.parent.maxDrillingDepth && worldPosition.y < this.worldPosition.y)
            {
                return false;
            }
        }
        if (setMoved)
        {
            isMoved = true;
        }
        // useAverage snaps an outlier to the neighbors' mean height rather than to the edge of the
        // allowed band. With a mean of 1.0 and maxAverageChange 0.3, a request of 1.5 becomes 1.0,
        // while 1.2 is kept. With no neighbors the mean is 0/0 = NaN, both comparisons are false
        // and the request is kept.
        if (useAverage)
        {
            tmpFloat = getAverageHeight();
            if (worldPosition.y > tmpFloat + parent.maxAverageChange)
            {
                worldPosition.y = tmpFloat;
            }
            if (worldPosition.y < tmpFloat - parent.maxAverageChange)
            {
                worldPosition.y = tmpFloat;
            }
        }

        // setIsSended true here means the vertex is still to be sent: it is queued in
        // parent.changedVertices and lastChangedVertices, and isSended is cleared. Otherwise it is
        // marked as already sent; with setIsChanged false it is also removed from changedVertices.
        if (setIsChanged)
        {
            this.isChanged = true;
            if (setIsSended)
            {
                if (!parent.changedVertices.Contains(this))
                {
                    parent.changedVertices.Add(this);
                }
                parent.lastChangedVertices.AddIfNotContained(this);
                this.isSended = false;
            }
            else
            {
                this.isSended = true;
            }
        }
        else
        {
            if (parent.changedVertices.Contains(this))
            {
                parent.changedVertices.Remove(this);
            }
            this.isSended = true;
        }

        // The old offset is removed here and the new one added after the assignment, so
        // sumDistances moves by exactly the height change of a target vertex. For example, going
        // from offset −0.5 to −0.2 adds 0.3.
        if (this.targetHeightSet)
            this.parent.sumDistances -= this.worldPosition.y - this.startPosition.y;
        // Earth accounting needs the old height, so it runs before worldPosition is overwritten.
        // The change is counted in steps of 0.25 times the parent's unload value: lowering by 0.5
        // with earthUnloadValueBulk 2 adds −4 to amountBulkChange.
        if (functionCategory == WbVehicleFunctionCategory.TransportBulk)
        {
            this.amountBulkChange += ((worldPosition.y - this.worldPosition.y) / 0.25f) * parent.earthUnloadValueBulk;
        } else
        if (functionCategory == WbVehicleFunctionCategory.Excavator) {
            this.amountExcavatorChange += ((worldPosition.y - this.worldPosition.y) / 0.25f) * parent.earthUnloadValueExcavator;
        }
        this.worldPosition = worldPosition; //setup new Height
        this.localPosition = this.ground.toLocalPoint(this.worldPosition);
        if (this.targetHeightSet)
            this.parent.sumDistances += this.worldPosition.y - this.startPosition.y;

        // The color encodes the sign of the offset from the start height. It is written into the
        // ground mesh together with the new local position.
        if (this.worldPosition.y < this.startPosition.y)
        {

            this.ground.setVertex(this.indexOnGround, this.localPosition, colorUnderGround, updateColliderIntervall, true, skipUpdateCollider: skipUpdateCollider);
            this.color.r = colorUnderGround.r;
            this.color.g = colorUnderGround.g;
            this.color.b = colorUnderGround.b;
            this.color.a = colorUnderGround.a;
        }
        else if (this.worldPosition.y > this.startPosition.y)
        {

            this.ground.setVertex(this.indexOnGround, this.localPosition, colorOverGround, updateColliderIntervall, true, skipUpdateCollider: skipUpdateCollider);
            this.color.r = colorOverGround.r;
            this.color.g = colorOverGround.g;
            this.color.b = colorOverGround.b;
            this.color.a = colorOverGround.a;
        }
        else
        {
            this.ground.setVertex(this.indexOnGround, this.localPosition, colorNoHeightChange, updateColliderIntervall, true, skipUpdateCollider: skipUpdateCollider);
            this.color.r = colorNoHeightChange.r;
            this.color.g = colorNoHeightChange.g;
            this.color.b = colorNoHeightChange.b;
            this.color.a = colorNoHeightChange.a;
        }
        // At run time the colliders follow the vertex; in the editor, setTargetHeight instead
        // stores the current offset as the target.
        if (!isEditor)
        {
            this.updateManipulationColliders();

        }
        else
        {
            // targetHeightSet becomes true only after the sumDistances update above, so this first
            // edit is not yet counted there.
            if (setTargetHeight)
            {
                this.targetHeight = this.worldPosition.y - this.startPosition.y;
                this.targetHeightSet = true;
            }

        }
        // Correspondents take the same world position. setIsChanged is false, so they are not
        // queued for sending. The category is None, so they get no earth accounting and the
        // regular maxDepth test applies. The sender is skipped so the position does not bounce
        // back to it.
        if (setCorrespondets)
        {
            var count = this.correspondents.Count;
            for (int i = 0; i < count; i++)
            {
                if (sender == this.correspondents[i])
                    continue;

                this.correspondents[i].setPosition(this.worldPosition,
                    sender: this, 
                    isEditor: isEditor,
                    setTargetHeight: setTargetHeight,
                    setCorrespondets: true,
                    updateColliderIntervall: -1,
                    useAverage: false,
                    skipUpdateCollider: false,
                    setMoved: true,
                    setIsChanged: false,
                    setIsSended: true,
                    functionCategory: WbVehicleFunctionCategory.None);
            }
        }
        // Only the vertex where the change started averages neighbor normals (when it has
        // correspondents); vertices reached as correspondents read the ground normal.
        if (sender == null)
        {
            if (this.hasCorrespondentes)
            {
                calculateNormalFromNeigbors(setCorrespondets);
            }
            else
            {
                getNormalFromGround(setCorrespondets);
            }
        }
        else
        {
            this.getNormalFromGround(setCorrespondets);
        }

        int length = neighbors.Count;
        for (int i = 0; i < length; i++)
        {
            if (neighbors[i].hasCorrespondentes)
                neighbors[i].calculateNormalFromNeigbors();

            // When this vertex is more than 2 × colliderSize (0.5 by default) from its start
            // height, each neighbor whose depth-0 collider is active also gets its depth-4
            // collider through informCollision(true, 2).
            if (WbMath.Abs(startPosition.y - this.worldPosition.y) > colliderSize * 2 && neighbors[i].checkManipulationColliderEnabled())
            {
                neighbors[i].informCollision(true, 2);
            }
            // A neighbor standing more than 0.25 above this vertex is recolored colorUnderGround.
            if (neighbors[i].worldPosition.y - this.worldPosition.y > 0.25f)
            {
                neighbors[i].setColor(colorUnderGround, true, true);
            }
        }
        return true;
    }

    /// <summary>
    /// Sets the position, then walks the correspondents and passes on this vertex's position and
    /// normal. Unlike setPosition, it skips edge vertices even when they are corresponded. The
    /// starting vertex gets Vector3.up as its normal if it has correspondents, else the ground
    /// normal. A vertex reached from a sender copies the sender's normal. Only vertices that are
    /// not corresponded themselves recurse further.
    /// </summary>
    public void setPositionRecusivly(Vector3 worldPosition, WbEarthLogicVertex sender = null)
    {
        if (isOnEdge) return;
        if (locked) return;
        setPosition(worldPosition);
        // The final else belongs to the outer if (sender == null).
        if (sender == null)
            if (this.hasCorrespondentes)
                this.normal = Vector3.up;
            else
                getNormalFromGround();
        else

            setNormal(sender.normal, this);

        if (!isCorresponded)
        {
            foreach (var correspondent in this.correspondents)
            {
                if (correspondent == sender)
                {
                    continue;
                }
                correspondent.setPositionRecusivly(this.worldPosition, this);
            }
        }
    }

    /// <summary>
    /// Does nothing without a ground. isChanged is raised only when the color actually differs. The
    /// color is written into ground.Colors and pushed with updateColors, and every correspondent
    /// receives it too, each writing its own ground entry.
    /// </summary>
    public void setColor(Color32 color, bool updateGround = true, bool setChanged = true)
    {
        if (this.ground != null)
        {
            if (setChanged)
            {
                if (!this.color.Equals(color))
                    this.isChanged = true;


            }
            this.color = color;
            foreach (var correspondent in correspondents)
            {
                correspondent.setColor(color, updateGround: false, setChanged: true);
            }
            ground.Colors[indexOnGround] = color;
            ground.updateColors();
        }
    }

    /// <summary>
    /// Reads the color back from the ground mesh, so it reflects what setPosition or setColor last
    /// wrote there. Without a ground it reports colorNoHeightChange.
    /// </summary>
    public Color32 getColor()
    {
        if (this.ground != null)
        {
            return ground.Colors[indexOnGround];
        }
        else
        {
            return colorNoHeightChange;
        }
    }
    /// <summary>
    /// Replaces neighborsIndices with what WbEarthLogicMeshHelper.getNeighbors returns for this
    /// vertex's ground index. These are ground-local indices, which getNeighborsVertices then
    /// resolves.
    /// </summary>
    public void getNeighborsIndicesFromGroundMesh(int[] triangles)
    {
        neighborsIndices = WbEarthLogicMeshHelper.getNeighbors(triangles, indexOnGround);
    }

    /// <summary>
    /// Resolves the ground-local neighborsIndices into vertex references through
    /// parent.EarthVerticesOnGround for this vertex's ground. A neighbor that is a key in
    /// correspondentAssignment is replaced by its assigned vertex. Self-references are skipped, and
    /// vertices are added through AddIfNotContained, so neighbors gathered earlier are kept.
    /// </summary>
    public void getNeighborsVertices(Dictionary<WbEarthLogicVertex, WbEarthLogicVertex> correspondentAssignment)
    {
        var vertices = parent.EarthVerticesOnGround[this.ground.indexOnParent];
        var length = neighborsIndices.Count;
        for (int i = 0; i < length; i++)
        {
            var neigbhorIndex = neighborsIndices[i];
            if (neigbhorIndex == this.indexOnGround)
            {
                continue;

            }
            WbEarthLogicVertex wantedVertex = vertices[neigbhorIndex];
            if (correspondentAssignment.ContainsKey(wantedVertex))
            {
                wantedVertex = correspondentAssignment[wantedVertex];
            }
            this.neighbors.AddIfNotContained(wantedVertex);


        }

    }
    /// <summary>
    /// Merges the correspondents' neighbors into this vertex's own list. A corresponded neighbor is
    /// swapped for one of its correspondents that is not corresponded, and the scan then continues
    /// over the swapped-in vertex's correspondents. Only vertices found in parent.EarthVertices are
    /// added; IndexOf scans that whole list for each candidate. Each addition also appends the
    /// vertex's indexOnParent to neighborsIndices.
    /// </summary>
    public void addNeighborsFromCorrespondets()
    {
        foreach (var correspondent in correspondents)
        {
            var correspondentNeighbors = correspondent.neighbors;
            var length = correspondentNeighbors.Count;
            for (int i = 0; i < length; i++)
            {
                var neighbor = correspondentNeighbors[i];
                if (neighbor.isCorresponded)
                {
                    for (int j = 0; j < neighbor.correspondents.Count; j++)
                    {
                        if (!neighbor.correspondents[j].isCorresponded)
                        {
                            neighbor = neighbor.correspondents[j];
                        }
                    }
                }

                if (!this.neighbors.Contains(neighbor) && neighbor != this && parent.EarthVertices.IndexOf(neighbor) != -1)
                {
                    this.neighbors.Add(neighbor);
                    this.neighborsIndices.Add(neighbor.indexOnParent);

                }
            }

        }
    }
    /// <summary>
    /// Replaces neighbor references that are not in parent.EarthVertices with a correspondent that
    /// is; if several qualify, the last one wins. Only the references change; neighborsIndices is
    /// left untouched.
    /// </summary>
    public void correctNeighborIndices()
    {
        for (int i = 0; i < this.neighbors.Count; i++)
        {
            var neighbor = neighbors[i];
            if (parent.EarthVertices.IndexOf(neighbor) == -1)
            {
                foreach (var correspondent in neighbor.correspondents)
                {
                    if (parent.EarthVertices.IndexOf(correspondent) != -1)
                    {
                        neighbors[i] = correspondent;
                    }
                }
            }
        }
    }

    #region Normals
    /// <summary>
    /// Copies the ground mesh normal for this vertex's index and, by default, passes it on to
    /// correspondents.
    /// </summary>
    public void getNormalFromGround(bool setCorrespondents = true)
    {
        setNormal(ground.getNormal(indexOnGround), this, setCorrespondents: setCorrespondents);
    }
    /// <summary>
    /// Uses the plain mean of the neighbor normals without re-normalizing. Normals (0,1,0) and
    /// (1,0,0) give (0.5,0.5,0). With no neighbors the division yields NaN components.
    /// </summary>
    private void calculateNormalFromNeigbors(bool setCorresponets = true)
    {

        newNormal = Vector3.zero;
       
        for(int i = 0; i < neighbors.Count; i++)
        {
            newNormal += neighbors[i].normal;
        }
        setNormal(newNormal / neighbors.Count, this, this, setCorrespondents: setCorresponets);
    }
    /// <summary>
    /// Stores the normal on the vertex and in ground.Normals, then forwards it to correspondents
    /// other than the caller and the vertex where the chain started. Without a ground only the
    /// field is set. The mesh is not updated here; the ground is only flagged through
    /// updateNormalsOnLateUpdate.
    /// </summary>
    private void setNormal(Vector3 normal, WbEarthLogicVertex firstSender, WbEarthLogicVertex sender = null, bool setCorrespondents = true)
    {
        this.normal = normal;
        if (this.ground == null)
            return;
        ground.Normals[indexOnGround] = normal;
        if(firstSender == null)
        {
            firstSender = this;
        }
        if (setCorrespondents)
        {

            var count = correspondents.Count;
            for (int i = 0; i < count; i++)
            {
                if (correspondents[i] == sender || correspondents[i] == firstSender)
                    continue;

                correspondents[i].setNormal(normal, firstSender, this, setCorrespondents);
            }
        }

        ground.updateNormalsOnLateUpdate = true;
    }
    #endregion

    /// <summary>
    /// Mean world y of the neighbors, accumulated in the shared static tmpFloat. An empty list
    /// gives NaN (0/0).
    /// </summary>
    public float getAverageHeight()
    {
        tmpFloat = 0f;
        for(int i = 0; i < neighbors.Count; i++)
        {
            tmpFloat += neighbors[i].worldPosition.y;
        }
        return tmpFloat / neighbors.Count;
    }
    /// <summary>
    /// Turns the compressed state on or off and returns true only if this vertex's own state
    /// changed. Compressing paints colorCompressed; releasing repaints by height against the start
    /// position, as setPosition does. Correspondents are updated whether or not this vertex
    /// changed, skipping the caller and the first vertex. An edge vertex returns false at once and
    /// does not reach its correspondents.
    /// </summary>
    public bool setCompressed(bool enabled, WbEarthLogicVertex sender = null, WbEarthLogicVertex firstSender = null, int updateColliderIntervall = -1, bool isEditor = false)
    {
        if (isOnEdge)
            return false;

        var returnValue = false;
        if (enabled)
        {
            if (isCompressed)
            {
                returnValue = false;
            }
            else
            {
                this.isChanged = true;
                setColor(colorCompressed);
                isCompressed = true;

                returnValue = true;
            }

        }
        else
        {
            if (isCompressed)
            {
                setColor(worldPosition.y < startPosition.y ? colorUnderGround : worldPosition.y > startPosition.y ? colorOverGround : colorNoHeightChange);
                isCompressed = false;
                returnValue = true;
            }
            else
            {
                returnValue = false;
            }
        }
        if(firstSender == null)
        {
            firstSender = this;
        }
        foreach (var correspondent in correspondents)
        {
            if (correspondent != sender && correspondent != firstSender)
            {
                    correspondent.setCompressed(enabled, this, firstSender, -1, isEditor);
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Detects a border vertex from neighbor topology by counting, for each neighbor, the vertices
    /// adjacent to both. In a triangle mesh an inner edge lies in two triangles and has two such
    /// common neighbors, while a border edge has one. The first neighbor with exactly one sets
    /// isOnEdge; a count of zero does not.
    /// </summary>
    public bool checkEdge()
    {
        foreach (WbEarthLogicVertex neighbor in neighbors)
        {
            int sharedNeighborCount = 0;
            foreach (WbEarthLogicVertex neighborOfNeighbor in neighbor.neighbors)
            {
                if (neighborOfNeighbor == this)
                    continue;


                if (neighbors.Contains(neighborOfNeighbor))
                {
                    sharedNeighborCount += 1;
                }
            }
            if (sharedNeighborCount == 1)
            {
                isOnEdge = true;
                return true;
            }
        }
        isOnEdge = false;
        return false;
    }
    /// <summary>
    /// Overwrites neighborsIndices[i] with neighbors[i].indexOnParent, turning them into the
    /// parent-level indices restoreNeighborsAndCorrespondets expects. neighborsIndices must already
    /// be at least as long as neighbors. Correspondent indices are written separately by
    /// OnBeforeSerialize.
    /// </summary>
    public void saveNeighborAndCorrespondetsIndices()
    {
        int i = 0;
        foreach (var neighbor in neighbors)
        {
            neighborsIndices[i] = neighbor.indexOnParent;
            i++;
        }

    }
    /// <summary>
    /// Rebuilds the non-serialized references after loading. parent is taken from the argument only
    /// if none is set, and ground is looked up in parent.grounds by indexOfGround. Neighbors are
    /// rebuilt from scratch. Correspondents are appended from parent.Correspondents, and
    /// correspondentsIndices is then cleared so the next OnBeforeSerialize fills it again.
    /// </summary>
    public void restoreNeighborsAndCorrespondets(WbEarthLogicParent parent = null)
    {
        if (this.parent == null && parent != null)
        {
            this.parent = parent;

        }
        if(ground == null)
        {
            ground = this.parent.grounds[indexOfGround];
        }
        
        var earthVertices = this.parent.EarthVertices;
        this.neighbors.Clear();

        foreach (var neighborID in neighborsIndices) //restore Neighbors
        {
            this.neighbors.Add(earthVertices[neighborID]);
        }

        var correspondentVertices = this.parent.Correspondents;

        foreach (var correspondentID in correspondentsIndices)
        {
            this.correspondents.Add(correspondentVertices[correspondentID]);
        }

        correspondentsIndices.Clear();
    }


    /// <summary>
    /// True only when the depth-0 collider exists and is itself active; activeSelf ignores the
    /// parents' state.
    /// </summary>
    public bool checkManipulationColliderEnabled()
    {
        if (this.collider0GameObject)
        {
            return collider0GameObject.activeSelf;
        }
        return false;
    }
    /// <summary>
    /// Maps depth 0, 1 and 2 to colliders 2, 3 and 4. The call is made only when that collider does
    /// not exist yet, so it can create a collider but never release one; passing false has no
    /// effect.
    /// </summary>
    public void informCollision(bool enabled, int depth = 0)
    {
        if (depth == 0)
        {
            if (!this.collider2GameObject)
            {
                this.enableManipulationCollider(enabled, 2);

            }
        }
        if (depth == 1)
        {
            if (!this.collider3GameObject)
            {
                this.enableManipulationCollider(enabled, 3);

            }
        }
        if(depth == 2)
        {
            if (!this.collider4GameObject)
            {
                this.enableManipulationCollider(enabled, 4);
            }
        }
    }
    /// <summary>
    /// Takes an object from the parent's collider pool for particle hits: a solid (non-trigger)
    /// cube of colliderSize at the vertex, on earthCollisionLayer. Enabling does nothing if one
    /// already exists, and disabling returns it to the pool.
    /// </summary>
    public void enableParticleCollision(bool enabled)
    {

        if (enabled)
        {
            if (particleCollissionGameObject == null)
            {
                particleCollissionGameObject = this.parent.getFreeColliderObject();
                particleCollissionTransform = particleCollissionGameObject.transform;
                particleCollissionGameObject.name = this.indexOnParent + " | d: " + "Particle";
                // The position is set in world space before reparenting. Assigning
                // Transform.parent keeps the world position, so the cube stays at the vertex under
                // the ground.
                particleCollissionTransform.position = this.worldPosition;
                particleCollissionTransform.localEulerAngles = new Vector3(0, indexOnParent * 0.001f, 0);
                particleCollissionTransform.parent = this.ground.transform;
                particleCollissionTransform.localScale = colliderSize  * Vector3.one;
                particleCollissionGameObject.layer = this.earthCollisionLayer;

                particleCollissionGameObject.collider.isTrigger = false;

            }
        }
        else
        {

            if (particleCollissionGameObject)
            {

                this.parent.releaseColliderObject(particleCollissionGameObject);
                particleCollissionGameObject = null;
                particleCollissionTransform = null;

            }

        }
    }
    /// <summary>
    /// Toggles all five depths; with setParticleCollider the particle collider follows depth 0.
    /// </summary>
    public void enableManipulationColliders(bool enabled, bool setParticleCollider = true)
    {
        enableManipulationCollider(enabled, 0, setParticleCollider);
        enableManipulationCollider(enabled, 1, setParticleCollider);
        enableManipulationCollider(enabled, 2, setParticleCollider);
        enableManipulationCollider(enabled, 3, setParticleCollider);
        enableManipulationCollider(enabled, 4, setParticleCollider);
    }
    /// <summary>
    /// Manages one of five trigger cubes stacked under the vertex. Depth d is centred d ×
    /// colliderSize below it (0, 0.25, up to 1.0 at the default size). All cubes are taken from and
    /// returned to the parent's pool. Enabling an existing cube or disabling a missing one does
    /// nothing.
    /// </summary>
    public void enableManipulationCollider(bool enabled, int depth = 0, bool setParticleCollider = true)
    {

        GameObject gameObject = null;
        Transform transform = null;
        switch (depth)
        {
            case 0:
                if (setParticleCollider)
                {
                    this.enableParticleCollision(enabled);
                }

                gameObject = this.collider0GameObject;
                transform = this.collider0Transform;
                break;
            case 1:
                gameObject = this.collider1GameObject;
                transform = this.collider1Transform;
                break;
            case 2:
                gameObject = this.collider2GameObject;
                transform = this.collider2Transform;
                break;
            case 3:
                gameObject = this.collider3GameObject;
                transform = this.collider3Transform;
                break;
            case 4:
                gameObject = this.collider4GameObject;
                transform = this.collider4Transform;
                break;
        }

        // The first switch only read a local copy; the second switch stores the new object back
        // into the matching field.
        if (enabled)
        {
            if (gameObject == null)
            {

                gameObject = this.parent.getFreeColliderObject();
                transform = gameObject.transform;
                gameObject.name = this.indexOnParent + " | d: " + depth;
                transform.position = this.worldPosition - new Vector3(0, depth * colliderSize, 0);
                transform.localEulerAngles = new Vector3(0, indexOnParent * 0.01f, depth);
                transform.parent = this.ground.transform;
                transform.localScale = colliderSize  * Vector3.one;
                gameObject.collider.isTrigger = true;
                gameObject.layer = this.earthLayer;
                switch (depth)
                {
                    case 0:
                        this.collider0Transform = transform;
                        this.collider0GameObject = gameObject;
                        break;
                    case 1:
                        this.collider1Transform = transform;
                        this.collider1GameObject = gameObject;
                        break;
                    case 2:
                        this.collider2Transform = transform;
                        this.collider2GameObject = gameObject;
                        break;
                    case 3:
                        this.collider3Transform = transform;
                        this.collider3GameObject = gameObject;
                        break;
                    case 4:
                        this.collider4Transform = transform;
                        this.collider4GameObject = gameObject;
                        break;
                    default:
                        break;
                }

            }
        }
        else
        {
            switch (depth)
            {
                case 0:
                    if (this.collider0GameObject)
                    {
                        this.parent.releaseColliderObject(collider0GameObject);
                        this.collider0GameObject = null;
                        this.collider0Transform = null;
                    }
                    break;
                case 1:
                    if (this.collider1GameObject)
                    {
                        this.parent.releaseColliderObject(collider1GameObject);
                        this.collider1GameObject = null;
                        this.collider1Transform = null;
                    }
                    break;
                case 2:
                    if (this.collider2GameObject)
                    {
                        this.parent.releaseColliderObject(collider2GameObject);
                        this.collider2GameObject = null;
                        this.collider2Transform = null;
                    }
                    break;
                case 3:
                    if (this.collider3GameObject)
                    {
                        this.parent.releaseColliderObject(collider3GameObject);
                        this.collider3GameObject = null;
                        this.collider3Transform = null;
                    }
                    break;
                case 4:
                    if (this.collider4GameObject)
                    {
                        this.parent.releaseColliderObject(collider4GameObject);
                        this.collider4GameObject = null;
                        this.collider4Transform = null;
                    }
                    break;
                default:
                    break;
            }
            
        }
    }
    /// <summary>
    /// Returns null for a depth whose collider is not enabled; an unknown depth falls back to depth
    /// 0.
    /// </summary>
    public Transform getManipulationColliderTransformInDepth(int depth)
    {
        switch (depth)
        {
            case 0:
                return this.collider0Transform;
            case 1:
                return this.collider1Transform;
            case 2:
                return this.collider2Transform;
            case 3:
                return this.collider3Transform;
            case 4:
                return this.collider4Transform;
            default:
                return this.collider0Transform;
        }
    }
    public Transform getParticleCollisionTransform()
    {

        return this.particleCollissionTransform;
    }
    /// <summary>
    /// Keeps each existing collider at the offsets used when it was created. setPosition calls this
    /// in run-time mode after every move.
    /// </summary>
    public void updateManipulationColliders()
    {
        if (this.collider0GameObject)
        {
            collider0Transform.position = this.worldPosition;
        }
        if (this.collider1GameObject)
        {
            collider1Transform.position = this.worldPosition - new Vector3(0, 1 * colliderSize, 0);
        }
        if (this.collider2GameObject)
        {
            collider2Transform.position = this.worldPosition - new Vector3(0, 2 * colliderSize, 0);
        }
        if (this.collider3GameObject)
        {

            collider3Transform.position = this.worldPosition - new Vector3(0, 3 * colliderSize, 0);

        }
        if (this.collider4GameObject)
        {

            this.collider4Transform.position = this.worldPosition - new Vector3(0, 4 * colliderSize, 0);

        }

        if (this.particleCollissionGameObject)
        {

            this.particleCollissionGameObject.transform.position = this.worldPosition;

        }
    }
    public void setColliderColor(int depth, Color c)
    {
    }
    #endregion

    /// <summary>
    /// Picks the first function in list order whose category is Excavator or TransportBulk; other
    /// categories are ignored, and None is returned when nothing matches. Example: [Drilling,
    /// TransportBulk, Excavator] gives TransportBulk.
    /// </summary>
    public static WbVehicleFunctionCategory getVehicleFunctionCategory(List<WbVehicleFunction> functions)
    {
        foreach(var function in functions)
        {
            if (function.category == WbVehicleFunctionCategory.Excavator)
                return WbVehicleFunctionCategory.Excavator;
            else if (function.category == WbVehicleFunctionCategory.TransportBulk)
                return WbVehicleFunctionCategory.TransportBulk;
        }
        return WbVehicleFunctionCategory.None;
    }
    /// <summary>
    /// Draws a sphere of the given size at the world position, black unless a color is passed.
    /// </summary>
    public void drawInEditor(float size = 0.1f, Color? color = null)
    {
        WbDebugDraw.Sphere(this.worldPosition, size, color == null ? Color.black : (Color) color);

    }
}
