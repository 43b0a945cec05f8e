/*
 * Merges the concrete plane meshes of its target kit elements into one deformable mesh and
 * simulates poured concrete as a height per vertex. init combines the plane meshes, batches the
 * surrounding fold and final meshes by material, links coincident vertices as a master with its
 * duplicates, builds a kd-tree and neighbor lists, and marks edge vertices; Update does nothing
 * until init has finished. Callers raise heights through setVertexChange or setVertex. Every few
 * frames Update lets smooth pass excess height to lower neighbors, caps it at maxHeight and writes
 * the heights back into the shared mesh. onStore and onRestore persist the heights as a Base64
 * list of index:height pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// class to handle elements connected to a construction kit
/// </summary>
public class WbConcreteLogicParent : WbRestorableObject
{
    /// <summary>
    /// Filter, renderer and collider on this object; init fetches or adds them, and all three share
    /// combinedConcretePlaneMesh.
    /// </summary>
    [HideInInspector]
    public MeshFilter meshFilter;
    [HideInInspector]
    public MeshRenderer meshRenderer;
    [HideInInspector]
    public MeshCollider meshCollider;
    /// <summary>
    /// Filters and shared meshes of the targets' concrete planes, kept in matching order so that
    /// index i of both lists describes the same plane when the meshes are combined.
    /// </summary>
    [HideInInspector]
    public List<MeshFilter> concretePlaneMeshFilters = new List<MeshFilter>();
    [HideInInspector]
    public List<Mesh> concretePlaneMeshes = new List<Mesh>();
    /// <summary>
    /// The single mesh that init builds from all plane meshes; Update, setVertex and reset rewrite
    /// its vertices in place.
    /// </summary>
    public Mesh combinedConcretePlaneMesh;
    [HideInInspector]
    public WbConditionConcrete associatedCondition;
    /// <summary>
    /// Per-vertex arrays sized in init. verticesStartLocal holds the resting positions,
    /// verticesLocal holds the start position raised by verticesHeight, and verticesWorld holds
    /// verticesLocal transformed by this object.
    /// </summary>
    [HideInInspector]
    public Vector3[] verticesLocal = new Vector3[0];
    [HideInInspector]
    public Vector3[] verticesWorld = new Vector3[0];
    [HideInInspector]
    public Vector3[] verticesStartLocal = new Vector3[0];
    /// <summary>
    /// Concrete height above the start position for each vertex, capped by maxHeight in smooth and
    /// setVertex.
    /// </summary>
    public float[] verticesHeight = new float[0];
    /// <summary>
    /// Set to true in Update once a master vertex's height reaches maxHeight.
    /// </summary>
    public bool[] heightReached = new bool[0];
    /// <summary>
    /// True for vertices that touch four or fewer triangles, filled by findEdges; smooth caps edge
    /// vertices hard at maxHeight.
    /// </summary>
    [HideInInspector]
    public bool[] verticesOnEdge = new bool[0];
    public float[] lastSendedVerticesHeight = new float[0];

    /// <summary>
    /// Maps a master vertex to the indices of the vertices lying on the same spot, so that changes
    /// to the master can be copied to them.
    /// </summary>
    public Dictionary<int, List<int>> correspondent = new Dictionary<int, List<int>>();
    /// <summary>
    /// Maps each duplicate vertex to its master. Update, smooth and setVertexChange skip the keys
    /// of this map, so only masters carry the simulation.
    /// </summary>
    public Dictionary<int, int> correspondentReversed = new Dictionary<int, int>();
    /// <summary>
    /// Symmetric adjacency from the 0.45 radius kd-tree search, with duplicates redirected to their
    /// masters; smooth passes height only along these links.
    /// </summary>
    public Dictionary<int, List<int>> neighbors = new Dictionary<int, List<int>>();
    [HideInInspector]
    public WbKDTree kdTree;

    /// <summary>
    /// Kit elements whose concrete planes are merged; init destroys their plane objects, or with
    /// five or more targets the whole element objects in play mode.
    /// </summary>
    public List<WbConstructionKitElement> targets = new List<WbConstructionKitElement>();

    //distance for vertex to be mapped to the same vertex
    float diffMax = 0.0001f;

    /// <summary>
    /// Default cap for a slab; init replaces it with maxHeightWall, maxHeightDrillingPipe or
    /// maxBridgePartHeight depending on the element type.
    /// </summary>
    public float maxHeight = 0.16f;
    public float maxHeightWall = 2.77f;
    public float maxHeightDrillingPipe = 4.775f;
    public float maxBridgePartHeight = 0.636f;
    public bool isWall = false;
    public bool isDrillingPipe = false;
    public bool isBridgeElement = false;

    /// <summary>
    /// Update runs the simulation once currentUpdateCount has reached updateCount and then resets
    /// it; with 2 the simulation runs on every third call.
    /// </summary>
    public int updateCount = 2;
    private int currentUpdateCount;
    /// <summary>
    /// Highest step a vertex may stand above the average of its lower neighbors before smooth
    /// levels it; init sets it to 0.02 for slabs and 0.2 for bridges.
    /// </summary>
    public float threshold = 0.15f;
    /// <summary>
    /// Controls how far smooth lowers an interior vertex above maxHeight; init sets it to 0.2,
    /// which moves the vertex 80 percent of the way to maxHeight per pass.
    /// </summary>
    public float dropStrength = 0.75f;

    //separated send for mass connection optimisation
    private float syncTimer = 3;
    private float timeToNextSync;

    /// <summary>
    /// Vertex count of the combined mesh, read before the optional deduplication; it bounds the
    /// loops in Update and findEdges.
    /// </summary>
    private int vertexCount;

    /// <summary>
    /// Stays false until init has run to its end, so Update does nothing on an unprepared or empty
    /// mesh.
    /// </summary>
    bool isInitialized = false;

    public bool doUVTest = false;

    /// <summary>
    /// Containers for the batched final and surrounding meshes, created lazily in init and parented
    /// to the given parent or to this object.
    /// </summary>
    public GameObject combinedFinal;
    public GameObject combiendSurround;

    /// <summary>
    /// initializes the script
    /// </summary>
    public void init(Transform parent = null, bool isDrillingPipe = false, bool isBridgeElement = false)
    {
        // The parameter shadows the field, so the field is set explicitly; isBridgeElement is only
        // stored later, and only when it is true.
        this.isDrillingPipe = isDrillingPipe;
        //store original position for setting again after setting mesh to original position
        Vector3 beginningPos = transform.position;
        // With this object at the origin, each plane's localToWorldMatrix maps straight into this
        // object's space, so the combined vertices line up with the object once it is moved back.
        transform.position = Vector3.zero;

        Material commonMat = null;

        concretePlaneMeshFilters.Clear();
        concretePlaneMeshes.Clear();
        correspondentReversed.Clear();
        correspondent.Clear();
        correspondent.Clear();
        Dictionary<Material, List<MeshFilter>> surroundingFoldMeshFilters = new Dictionary<Material, List<MeshFilter>>();
        Dictionary<Material, List<MeshFilter>> surroundingFinalMeshFilters = new Dictionary<Material, List<MeshFilter>>();


        // Each target decides the mode, which means the last target that has a plane decides
        // maxHeight. A wall frame raises the cap only for non-bridge elements, and a drilling pipe
        // is handled as a wall.
        foreach (WbConstructionKitElement target in targets)
        {
            GameObject constructionKitPlaneElement = target.concretePlaneElement;
            if (constructionKitPlaneElement == null)
            {
                continue;
            }

            if (!isDrillingPipe)
            {
                if (!isBridgeElement)
                {
                    if (target.wallFrameElement != null)
                    {
                        maxHeight = maxHeightWall;
                        isWall = true;
                    }
                }
                else
                {
                    maxHeight = maxBridgePartHeight;
                }
            }
            else
            {
                maxHeight = maxHeightDrillingPipe;
                isWall = true;
            }
            dropStrength = 0.2f;
            if (!isWall && !isDrillingPipe && !isBridgeElement)
            {
                threshold = 0.02f;
            }
            if (isBridgeElement)
            {
                threshold = 0.2f;
                this.isBridgeElement = isBridgeElement;
            }

            // commonMat ends up as the material of the last plane that has a renderer, and the
            // combined mesh is drawn with it.
            MeshFilter meshFilter = constructionKitPlaneElement.GetComponent<MeshFilter>();

            if (meshFilter != null)
            {
                concretePlaneMeshFilters.Add(meshFilter);
                concretePlaneMeshes.Add(meshFilter.sharedMesh);
                if (meshFilter.renderer != null)
                {
                    commonMat = meshFilter.renderer.sharedMaterial;
                }
            }

            // With fewer than five targets only the plane objects are destroyed; the surrounding
            // meshes stay as they are and nothing is batched.
            if (targets.Count < 5)
            {
                Destroy(constructionKitPlaneElement);
                continue;
            }
            else
            {
                //for building/ground tunneling preparation or isWall = surrounding = ground?
                if (target.constructionState != null || target.wallFrameElement != null)
                {
                    GameObject surroundingFoldElement = target.constructionState;
                    if (target.wallFrameElement != null)
                    {
                        surroundingFoldElement = target.wallFrameElement;
                        target.setState(WbConstructionKitState.Concrete);
                    }

                    MeshFilter[] surroundingFoldMeshFilter = surroundingFoldElement.GetComponentsInChildren<MeshFilter>();
                    foreach (MeshFilter subSurroundingFoldFilter in surroundingFoldMeshFilter)
                    {
                        if (concretePlaneMeshFilters.Contains(subSurroundingFoldFilter))
                        {
                            continue;
                        }
                        if (subSurroundingFoldFilter.renderer != null)
                        {
                            Material mat = subSurroundingFoldFilter.renderer.sharedMaterial;
                            if (!surroundingFoldMeshFilters.ContainsKey(mat))
                            {
                                surroundingFoldMeshFilters.Add(mat, new List<MeshFilter>());
                            }
                            surroundingFoldMeshFilters[mat].Add(subSurroundingFoldFilter);
                        }
                    }
                }
                // for building tunneling ground preparation
                if (target.constructionFinalState != null || (isWall && target.constructionState != null))
                {
                    target.setState(WbConstructionKitState.ConstructionFinal);

                    GameObject surroundingFinalElement = target.constructionFinalState;
                    if (isWall && !isDrillingPipe)
                    {
                        surroundingFinalElement = target.constructionState;
                    }

                    MeshFilter[] surroundingFinalMeshFilter = surroundingFinalElement != null ? surroundingFinalElement.GetComponentsInChildren<MeshFilter>() : new MeshFilter[0];
                    foreach (MeshFilter subSurroundingFinalFilter in surroundingFinalMeshFilter)
                    {
                        if (concretePlaneMeshFilters.Contains(subSurroundingFinalFilter))
                        {
                            continue;
                        }
                        if (subSurroundingFinalFilter.renderer != null)
                        {
                            Material mat = subSurroundingFinalFilter.renderer.sharedMaterial;
                            if (!surroundingFinalMeshFilters.ContainsKey(mat))
                            {
                                surroundingFinalMeshFilters.Add(mat, new List<MeshFilter>());
                            }
                            surroundingFinalMeshFilters[mat].Add(subSurroundingFinalFilter);
                        }
                    }
                }

                //remove useless child object
                if (Application.isPlaying)
                {
                    Destroy(target.gameObject);
                }
            }

        }

        // mesh combining
        CombineInstance[] combine = new CombineInstance[concretePlaneMeshes.Count];
        for (int i = 0; i < concretePlaneMeshes.Count; i++)
        {
            combine[i].mesh = concretePlaneMeshes[i];
            combine[i].transform = concretePlaneMeshFilters[i].transform.localToWorldMatrix;
        }
        combinedConcretePlaneMesh = new Mesh();
        combinedConcretePlaneMesh.CombineMeshes(combine);
        combinedConcretePlaneMesh.RecalculateNormals();

        //Uv - TestValues
        List<Vector3> distinctVertices = new List<Vector3>();
        // Optional exact deduplication. Each later copy of a position is mapped to its lowest
        // index, survivors get compact indices, and the triangles are remapped. Example: vertices
        // A,B,A,C,B give the map {2→0, 4→1} and the result [A,B,C], so triangle index 4 becomes 1.
        if (doUVTest)
        {
            Vector3[] planeVertices = combinedConcretePlaneMesh.vertices;
            int[] planeTriangles = combinedConcretePlaneMesh.triangles;

            Dictionary<int, int> firstCorrepondent = new Dictionary<int, int>();
            Dictionary<int, int> secondCorrepondent = new Dictionary<int, int>();
            for (int i = 0; i < planeVertices.Length; i++)
            {
                for (int j = 0; j < planeVertices.Length; j++)
                {
                    if (i == j)
                    {
                        continue;
                    }
                    // Because i rises and earlier duplicates are already keys, only the first
                    // occurrence of a position becomes the target of the map.
                    if (planeVertices[i] == planeVertices[j] && !secondCorrepondent.ContainsKey(j) && !secondCorrepondent.ContainsKey(i))
                    {
                        secondCorrepondent.Add(j, i);
                    }


                }
            }

            for (int i = 0; i < planeVertices.Length; i++)
            {
                if (!secondCorrepondent.ContainsKey(i))
                {
                    int newIndex = distinctVertices.Count;
                    firstCorrepondent.Add(i, newIndex);
                    distinctVertices.Add(planeVertices[i]);
                }

            }
            List<int> newTriangles = new List<int>();
            for (int i = 0; i < planeTriangles.Length; i++)
            {
                int t = planeTriangles[i];
                if (secondCorrepondent.ContainsKey(t))
                {
                    newTriangles.Add(firstCorrepondent[secondCorrepondent[t]]);
                }
                else
                {
                    newTriangles.Add(firstCorrepondent[t]);
                }
            }
            // The remapped indices are all below the new vertex count, so assigning the triangles
            // before the shorter vertex array keeps every index valid at each step.
            combinedConcretePlaneMesh.triangles = newTriangles.ToArray();
            combinedConcretePlaneMesh.vertices = distinctVertices.ToArray();
        }



        //finalFolds or surrounding in one gameObject
        if (targets.Count >= 5)
        {
            // finalFolds or surrounding in one gameObject
            int i = 0;
            foreach (Material mat in surroundingFoldMeshFilters.Keys)
            {
                List<MeshFilter> meshFilterList = surroundingFoldMeshFilters[mat];

                CombineInstance[] surroundingMesh = new CombineInstance[meshFilterList.Count];
                for (int j = 0; j < meshFilterList.Count; j++)
                {
                    surroundingMesh[j].mesh = meshFilterList[j].sharedMesh;
                    surroundingMesh[j].transform = meshFilterList[j].transform.localToWorldMatrix;
                }
                Mesh combinedSurroundingMesh = new Mesh();
                combinedSurroundingMesh.CombineMeshes(surroundingMesh);
                combinedSurroundingMesh.RecalculateNormals();

                if (combiendSurround == null)
                {
                    combiendSurround = new GameObject("BatchedConcreteMeshes");
                    if (parent != null)
                    {
                        combiendSurround.transform.parent = parent;
                    }
                    else
                    {
                        combiendSurround.transform.parent = transform;
                    }
                }
                GameObject meshObject = new GameObject("BatchedConcreteMeshes" + i);
                meshObject.transform.parent = combiendSurround.transform;

                MeshFilter surroundingMeshFilter = meshObject.GetOrAddComponent<MeshFilter>();
                MeshRenderer surroundingMeshRenderer = meshObject.GetOrAddComponent<MeshRenderer>();

                surroundingMeshRenderer.sharedMaterial = mat;

                if (!mat.name.StartsWith("RebarGrid"))
                {
                    MeshCollider surroundingMeshCollider = meshObject.GetOrAddComponent<MeshCollider>();
                    surroundingMeshCollider.sharedMesh = combinedSurroundingMesh;
                }
                surroundingMeshFilter.sharedMesh = combinedSurroundingMesh;

                i++;
            }

        }

        // Final meshes are batched the same way, all with colliders, and their container is
        // switched off after creation.
        if (targets.Count >= 5)
        {
            // finalFolds or surrounding in one gameObject
            int i = 0;
            foreach (Material mat in surroundingFinalMeshFilters.Keys)
            {
                List<MeshFilter> meshFilterList = surroundingFinalMeshFilters[mat];

                CombineInstance[] surroundingMesh = new CombineInstance[meshFilterList.Count];
                for (int j = 0; j < meshFilterList.Count; j++)
                {
                    surroundingMesh[j].mesh = meshFilterList[j].sharedMesh;
                    surroundingMesh[j].transform = meshFilterList[j].transform.localToWorldMatrix;
                }
                Mesh combinedSurroundingMesh = new Mesh();
                combinedSurroundingMesh.CombineMeshes(surroundingMesh);
                combinedSurroundingMesh.RecalculateNormals();

                if (combinedFinal == null)
                {
                    combinedFinal = new GameObject("BatchedFinalMeshes");
                    if (parent != null)
                    {
                        combinedFinal.transform.parent = parent;
                    }
                    else
                    {
                        combinedFinal.transform.parent = transform;
                    }
                }
                GameObject meshObject = new GameObject("BatchedFinalMesh" + i);
                meshObject.transform.parent = combinedFinal.transform;

                MeshFilter surroundingMeshFilter = meshObject.GetOrAddComponent<MeshFilter>();
                MeshRenderer surroundingMeshRenderer = meshObject.GetOrAddComponent<MeshRenderer>();

                surroundingMeshRenderer.sharedMaterial = mat;

                MeshCollider surroundingMeshCollider = meshObject.GetOrAddComponent<MeshCollider>();
                surroundingMeshCollider.sharedMesh = combinedSurroundingMesh;

                surroundingMeshFilter.sharedMesh = combinedSurroundingMesh;


                i++;
            }
            if (combinedFinal != null)
            {
                combinedFinal.SetActive(false);
            }
        }



        Vector3[] combinedVertices = combinedConcretePlaneMesh.vertices;
        vertexCount = combinedVertices.Length;

        //look for parallel vertices
        for (int i = 0; i < vertexCount; i++)
        {
            Vector3 first = combinedVertices[i];
            for (int j = 0; j < vertexCount; j++)
            {

                if (i == j || correspondentReversed.ContainsKey(i))
                {
                    continue;
                }
                Vector3 second = combinedVertices[j];
                if (AlmostEquals(first, second, diffMax))
                {
                    if (!correspondentReversed.ContainsKey(j))
                    {
                        correspondentReversed.Add(j, i);
                    }
                    if (!correspondent.ContainsKey(i))
                    {
                        correspondent.Add(i, new List<int>());
                    }
                    correspondent[i].Add(j);
                }

            }
        }

        // add necessary components
        meshFilter = gameObject.GetOrAddComponent<MeshFilter>();
        meshRenderer = gameObject.GetOrAddComponent<MeshRenderer>();
        meshRenderer.sharedMaterial = commonMat;
        meshCollider = gameObject.GetOrAddComponent<MeshCollider>();
        meshCollider.sharedMesh = combinedConcretePlaneMesh;
        //TagConcrete as concreteParent
        gameObject.tag = "concreteParent";

        // add to rendering element
        meshFilter.sharedMesh = combinedConcretePlaneMesh;

        // The renderer bounds give the extent of the combined mesh on x and z for the planar UVs
        // below.
        Bounds b = meshRenderer.bounds;
        Vector3 min = b.center - b.extents;
        Vector3 max = b.center + b.extents;

        if (doUVTest)
        {
            List<Vector2> uvs = new List<Vector2>();
            for (int i = 0; i < distinctVertices.Count; i++)
            {
                Vector3 v = this.transform.TransformPoint(distinctVertices[i]);
                // UVs are projected from world x and z over the bounds and scaled by 1.5, so a
                // vertex in the middle of the x range gets u = 0.75.
                float _x = Mathf.InverseLerp(min.x, max.x, v.x) * 1.5f;
                float _y = Mathf.InverseLerp(min.z, max.z, v.z) * 1.5f;
                uvs.Add(new Vector2(_x, _y));
            }
            combinedConcretePlaneMesh.uv = uvs.ToArray();
            meshFilter.sharedMesh = combinedConcretePlaneMesh;
        }


        //fill vertices arrays
        verticesLocal = combinedConcretePlaneMesh.vertices;
        verticesWorld = new Vector3[vertexCount];
        verticesHeight = new float[vertexCount];
        verticesStartLocal = new Vector3[vertexCount];
        verticesOnEdge = new bool[vertexCount];
        heightReached = new bool[vertexCount];

        //find min and max for height
        float min_y = 100;
        float max_y = -100;

        int index = 0;

        foreach (Vector3 v in verticesLocal)
        {
            verticesStartLocal[index] = verticesLocal[index];
            verticesWorld[index] = transform.TransformPoint(v);
            float height = verticesWorld[index].y;
            if (height < min_y)
            {
                min_y = height;
            }
            if (height > max_y)
            {
                max_y = height;
            }
            index++;
        }

        // With no vertices, init stops before the kd-tree is built and before isInitialized is
        // set, so the object never simulates.
        if (verticesLocal.Length == 0)
        {
            Debug.LogError("No Vertices for Concrete found. Are the Objects loaded?");
            return;
        }
        // ------ init kD tree -------
        kdTree = WbKDTree.makeFromPoints(verticesLocal);

        gameObject.layer = LayerMask.NameToLayer("EarthCollision");

        //find neighbors
        index = 0;
        // Links every vertex with the vertices the kd-tree returns within 0.45 units, in both
        // directions, so each list holds the vertices a vertex can pass height to.
        foreach (Vector3 v in verticesLocal)
        {
            List<int> results = kdTree.findNearestInRadius(v, 0.45f);
            foreach (int otherIndex in results)
            {
                if (!neighbors.ContainsKey(index))
                {
                    neighbors.Add(index, new List<int>());
                }
                neighbors[index].AddIfNotContained(otherIndex);
                if (!neighbors.ContainsKey(otherIndex))
                {
                    neighbors.Add(otherIndex, new List<int>());
                }
                neighbors[otherIndex].AddIfNotContained(index);
            }
            index++;
        }

        //neighbors for parallel vertices
        foreach (KeyValuePair<int, int> parallelPoints in correspondentReversed)
        {
            int mainIndex = parallelPoints.Key;
            if (neighbors.ContainsKey(mainIndex))
            {
                int parallelIndex = parallelPoints.Value;
                if (!neighbors.ContainsKey(parallelIndex))
                {
                    neighbors.Add(parallelIndex, new List<int>());
                }
                List<int> mainNeighbors = neighbors[mainIndex];
                for (int i = 0; i < mainNeighbors.Count; i++)
                {
                    int otherIndex = mainNeighbors[i];
                    if (correspondentReversed.ContainsKey(otherIndex))
                    {
                        otherIndex = correspondentReversed[otherIndex];
                    }
                    if (otherIndex != parallelIndex)
                    {
                        neighbors[parallelIndex].AddIfNotContained(otherIndex);
                    }
                }
            }
        }

        //find edge vertices
        StartCoroutine(findEdges());

        if (Application.isPlaying)
        {
            // The object returns to its original position, lowered by 0.05, which keeps the fresh
            // concrete surface just below its starting level.
            transform.position = beginningPos + new Vector3(0, -0.05f, 0);
            registerObject(false);
        }

        //set init value to true for concrete to start it's routine
        isInitialized = true;
    }

    /// <summary>
    /// finds vertices on the edge of the overall mesh
    /// </summary>
    /// <returns></returns>
    IEnumerator findEdges()
    {
        // Counts how many triangles use each vertex. A vertex in four or fewer triangles counts as
        // an edge, and its master is marked with it, so coincident vertices agree.
        int[] vertexTriangleCount = new int[vertexCount];
        int[] triangles = combinedConcretePlaneMesh.triangles;
        int triangleCount = triangles.Length;

        for (int i = 0; i < triangleCount; i += 3)
        {
            vertexTriangleCount[triangles[i]]++;
            vertexTriangleCount[triangles[i + 1]]++;
            vertexTriangleCount[triangles[i + 2]]++;
        }
        for (int i = 0; i < vertexCount; i++)
        {
            if (vertexTriangleCount[i] <= 4)
            {
                verticesOnEdge[i] = true;
                if (correspondentReversed.ContainsKey(i))
                {
                    verticesOnEdge[correspondentReversed[i]] = true;
                }
            }
        }
        yield return null;
    }

    /// <summary>
    /// update mesh every n-th frame
    /// </summary>
    public void Update()
    {
        if (!isInitialized)
        {
            return;
        }
        // The counter delays the pass: with updateCount 2, two calls only increment it and the
        // third runs the simulation.
        if (currentUpdateCount < updateCount)
        {
            currentUpdateCount++;
            return;
        }
        for (int i = 0; i < vertexCount; i++)
        {
            // if vertex has not correspondent vertex pair continue work with vertex
            if (correspondentReversed.ContainsKey(i))
            {
                continue;
            }

            //check if height is exceeded
            if (verticesHeight[i] >= maxHeight)
            {
                heightReached[i] = true;
            }

            smooth(i);

            //apply changes to vertices
            verticesLocal[i] = verticesStartLocal[i].addToY(verticesHeight[i]);
            // apply position changes to vertices
            verticesWorld[i] = this.transform.TransformPoint(verticesLocal[i]);
            // applying to parallel vertices also applies it to all vertices connected with parallel vertices. dirty fix: assigning values to all vertices in list.
            if (correspondent.ContainsKey(i))
            {
                foreach (int j in correspondent[i])
                {
                    verticesHeight[j] = verticesHeight[i];
                    verticesLocal[j] = verticesLocal[i];
                    verticesWorld[j] = verticesWorld[i];
                }
            }
        }
        // Assigning the array once per pass pushes all changed vertices into the shared mesh that
        // the renderer uses.
        combinedConcretePlaneMesh.vertices = verticesLocal;

        currentUpdateCount = 0;
    }


    /// <summary>
    /// smoothes height for selected vertex and neighbors
    /// </summary>
    /// <param name="index"></param>
    public void smooth(int index)
    {

        //check for neighbors
        if (neighbors.ContainsKey(index))
        {
            List<int> n = neighbors[index];
            List<int> connectedLower = new List<int>();
            bool changed = false;

            float tHeight = verticesHeight[index];
            float change = 0;
            float average = 0;
            // Only lower neighbors take part, both in the average and in receiving the excess; the
            // vertex itself is never lower than its own height.
            for (int j = 0; j < n.Count; j++)
            {
                int otherIndex = n[j];
                if (verticesHeight[otherIndex] < tHeight)
                {
                    connectedLower.Add(otherIndex);
                    average += verticesHeight[otherIndex];
                }
            }
            average /= connectedLower.Count;
            float max = average + threshold;
            //recalculation of height when cellVertex higher than height limit
            if (tHeight > maxHeight)
            {
                if (!verticesOnEdge[index])
                {
                    // When the lower neighbors already average maxHeight, the full excess is
                    // passed on, although the vertex is only lowered by the same Lerp.
                    if (Mathf.Approximately(average, maxHeight))
                    {
                        change = tHeight - maxHeight;
                        verticesHeight[index] = Mathf.Lerp(tHeight, maxHeight, 1 - dropStrength);
                        changed = true;
                    }
                    else
                    {
                        change = Mathf.Lerp(tHeight - maxHeight, 0, dropStrength);
                        verticesHeight[index] = Mathf.Lerp(tHeight, maxHeight, 1 - dropStrength);
                        changed = true;
                    }

                }
                //if cellvertex on Edge, add difference to connected vertices and set vertex height to maximum
                else
                {
                    change = tHeight - maxHeight;
                    verticesHeight[index] = maxHeight;
                    changed = true;
                }
            }
            // calulation when exceeds threshold of connected vertex with biggest height
            else if (tHeight > max)
            {
                changed = true;
                change += tHeight - max;
                verticesHeight[index] = max;
            }

            if (changed)
            {
                // add change to lower connected vertices devided through their count
                change /= connectedLower.Count;
                for (int j = 0; j < connectedLower.Count; j++)
                {
                    int otherIndex = connectedLower[j];
                    if (correspondentReversed.ContainsKey(otherIndex))
                    {
                        continue;
                    }
                    verticesHeight[otherIndex] += change;
                    // Walls, drilling pipes and edge neighbors are hard-capped at maxHeight, so
                    // any share that would push them over the cap is dropped.
                    if (isDrillingPipe || isWall || verticesOnEdge[otherIndex])
                    {
                        if (verticesHeight[otherIndex] > maxHeight)
                        {
                            verticesHeight[otherIndex] = maxHeight;
                        }
                    }
                }
            }
        }

    }
    /// <summary>
    /// returns concretePlane progress in an overall percentage float.
    /// </summary>
    /// <returns></returns>
    public float getProgress()
    {
        // Progress is the summed height over the height a full pour would have, clamped to 0..1 by
        // InverseLerp. Example: four vertices at maxHeight 0.16 with heights summing to 0.32 give
        // 0.5. Duplicates are counted as well.
        float heights = 0;
        foreach (float height in verticesHeight)
        {
            heights += height;
        }
        return Mathf.InverseLerp(0, verticesHeight.Length * maxHeight, heights);
    }

    /// <summary>
    /// adds a height change to a vertex if it lies within the distance of the first sender
    /// </summary>
    /// <param name="index"></param>
    /// <param name="heightChange"></param>
    /// <returns></returns>
    public bool setVertexChange(int index, float heightChange, float maxDistance = 1.5f, int firstsender = -1, int sender = -1, List<int> movedVertices = null)
    {
        // Duplicates report success without any change, so a caller spreading a change over
        // vertices continues past them.
        bool sendRequest = true;

        if (correspondentReversed.ContainsKey(index))
        {
            return true;
        }

        if (movedVertices == null)
        {
            movedVertices = new List<int>();
        }

        movedVertices.AddIfNotContained(index);

        // The first call in a chain becomes the reference point; later calls further than
        // maxDistance in world space from it return false and leave the height unchanged.
        if (firstsender == -1)
        {
            firstsender = index;
        }
        else
        {
            float distance = (verticesWorld[firstsender] - verticesWorld[index]).magnitude;
            if (distance > maxDistance)
            {
                return false;
            }
        }

        // Only the height is raised here; the mesh follows on the next Update pass, which also
        // smooths and caps the value.
        verticesHeight[index] += heightChange;
        //mesh change are done by smoothing function

        return sendRequest;
    }

    /// <summary>
    /// checks if any neighbor within a certain radius around is more than 0.05 below the max height.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="heightChange"></param>
    /// <param name="maxDistance"></param>
    /// <param name="firstsender"></param>
    /// <param name="sender"></param>
    /// <param name="movedVertices"></param>
    /// <returns></returns>
    public bool checkSet(int index, float heightChange, float maxDistance = 1.5f, int firstsender = -1, int sender = -1, List<int> movedVertices = null)
    {
        // Searches in local space around the current, raised position and returns true as soon as
        // one vertex found is more than 0.05 below the cap, for example below 0.11 when maxHeight
        // is 0.16.
        List<int> neighbors = kdTree.findNearestInRadius(verticesLocal[index], maxDistance);

        foreach (int neighborIndex in neighbors)
        {
            if (verticesHeight[neighborIndex] < (maxHeight - 0.05f))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// directly sets a specific heightChange to a vertex and applies it to correspondent vertices.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="heightChange"></param>
    public void setVertex(int index, float heightChange)
    {
        // Vertices already above the cap are left alone, and the change is clamped so the height
        // ends at most at maxHeight. Example: height 0.10, change 0.10 and cap 0.16 give an
        // applied change of 0.06.
        if (verticesHeight[index] <= maxHeight)
        {
            if (verticesHeight[index] + heightChange > maxHeight)
            {
                heightChange = maxHeight - verticesHeight[index];
            }

            verticesHeight[index] += heightChange;
            verticesLocal[index] += new Vector3(0, heightChange, 0);
            verticesWorld[index] = this.transform.TransformPoint(verticesLocal[index]);
            // The mesh is updated at once, without waiting for Update, and the same clamped change
            // is then applied to each coincident vertex.
            combinedConcretePlaneMesh.vertices = verticesLocal;
            if (correspondent.ContainsKey(index))
            {
                foreach (int i in correspondent[index])
                {
                    setVertex(i, heightChange);
                }
            }
        }
    }

    /// <summary>
    /// sets concretePlane mesh to target height
    /// </summary>
    public void setToTargetHeight()
    {
        // Each vertex requests a full maxHeight step that setVertex clamps to the remaining room;
        // duplicates already raised through their master get a zero change.
        for (int i = 0; i < verticesHeight.Length; i++)
        {
            setVertex(i, maxHeight);
        }
    }

    /// <summary>
    /// resets Concrete mesh to start and removes all vertex height mesh reduction
    /// </summary>
    public void reset()
    {
        for (int i = 0; i < verticesHeight.Length; i++)
        {
            // Removes the height from the world position and derives the local position from it,
            // so the vertices return to their resting height.
            verticesWorld[i] -= new Vector3(0, verticesHeight[i], 0);
            verticesLocal[i] = this.transform.InverseTransformPoint(verticesWorld[i]);
            combinedConcretePlaneMesh.vertices = verticesLocal;
            verticesHeight[i] = 0;
        }
    }

    /// <summary>
    /// compares two vectors with enough precision
    /// </summary>
    /// <param name="target"></param>
    /// <param name="second"></param>
    /// <param name="sqrMagnitudePrecision"></param>
    /// <returns></returns>
    public bool AlmostEquals(Vector3 target, Vector3 second, float sqrMagnitudePrecision)
    {
        // The precision is compared with the squared distance, so 0.0001 accepts points up to 0.01
        // units apart.
        return (target - second).sqrMagnitude < sqrMagnitudePrecision;
    }

    /// <summary>
    /// Method for concrete force synchronisation on remote clients
    /// </summary>
    /// <param name="masterHeights"></param>
    public void remoteSetHeights(float[] masterHeights)
    {
        // The given array replaces the height array itself rather than being copied into it;
        // Update reads it up to vertexCount, so its length has to match.
        verticesHeight = masterHeights;
    }

    /// <summary>
    /// restores concrete heights from stored information
    /// </summary>
    public override void onRestore()
    {
        // decode message
        string decodedMessage = Encoding.UTF8.GetString(Convert.FromBase64String(getParameter<string>("currentPositions")));

        foreach (string positionHeightPair in decodedMessage.Split(';'))
        {
            string[] parts = positionHeightPair.Split(':');
            // The trailing semicolon leaves an empty last entry, which this check skips; indices
            // beyond the height array are ignored.
            if (!string.IsNullOrEmpty(parts[0]))
            {
                int position = int.Parse(parts[0]);
                float height = (float)WbUtility.getValue(parts[1], typeof(float));

                if (verticesHeight.Length > position)
                {
                    // Only the heights are restored; the next Update pass moves the vertices and
                    // the mesh to match.
                    verticesHeight[position] = height;
                }
            }
        }
    }

    /// <summary>
    /// stores current concrete heights
    /// </summary>
    public override void onStore()
    {
        StringBuilder builder = new StringBuilder();

        int i = 0;
        foreach (float height in verticesHeight)
        {
            // Zero heights are left out, so an untouched slab stores an empty string. Example:
            // heights [0, h, 0] store only the entry for index 1.
            if (height != 0)
            {
                builder.Append(i + ":" + WbUtility.getString(height) + ";");
            }
            i++;
        }
        addParameter("currentPositions", Convert.ToBase64String(Encoding.UTF8.GetBytes(builder.ToString())));
    }
}
