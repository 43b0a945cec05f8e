/*
 * Builds per-vertex adjacency for this object's MeshFilter mesh, flags boundary vertices, and can
 * match them to boundary vertices of a partner component's mesh by world position. Results live in
 * preInfos, which is filled either by preCalculateNeighbors or by init loading protobuf data from
 * Resources. checkEdges reads the neighbor lists built in preCalculateNeighbors, so it must run
 * after them.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using ProtoBuf;

public class WbEarthLogicPreCalculation : MonoBehaviour {

    /// <summary>
    /// Partner whose boundary vertices are matched against this mesh's boundary vertices; when
    /// null, matching is skipped.
    /// </summary>
    public WbEarthLogicPreCalculation diggingPreCalculation;

    [HideInInspector] public Mesh mesh;
    Mesh diggingMesh;

    [HideInInspector]
    public List<WbEarthLogicPreInfos> preInfos = new List<WbEarthLogicPreInfos>();

    public string preInfoDataPath = string.Empty;

    public void init()
    {
        // preInfos is replaced only when a path is set and deserialization returns non-null;
        // otherwise the current list stays.
        if (preInfoDataPath.Length > 0)
        {
            var preInfosData = WbSerializeManager.Deserialize<WbEarthLogicPreInfosData>(Resources.Load(preInfoDataPath) as TextAsset, true, true);
            if (preInfosData != null)
            {
                preInfos = preInfosData.preInfos;
            }
        }
    }

    public void preCalculateNeighbors()
    {
        preInfos.Clear();

        mesh = GetComponent<MeshFilter>().sharedMesh;

        Vector3[] vertices = mesh.vertices;

        if (diggingPreCalculation != null)
        {
            // The partner's isOnEdge flags are read below, so its data is computed on demand if
            // empty.
            if (diggingPreCalculation.preInfos.Count == 0)
            {
                diggingPreCalculation.preCalculateNeighbors();
            }
            diggingMesh = diggingPreCalculation.GetComponent<MeshFilter>().sharedMesh;
        }

        // Entries are added in vertex order, so preInfos[i] belongs to vertex i, which the
        // triangle loop relies on.
        for (int i = 0; i < mesh.vertexCount; i++)
        {
            preInfos.Add(new WbEarthLogicPreInfos());
            preInfos[i].index = i;
        }

        var triangles = mesh.triangles;
        // Each triangle links every pair of its three vertices both ways.
        for (int i = 0; i < triangles.Length; i += 3)
        {
            int ind0 = triangles[i];
            int ind1 = triangles[i + 1];
            int ind2 = triangles[i + 2];

            preInfos[ind0].neighbors.AddIfNotContained(ind1);
            preInfos[ind0].neighbors.AddIfNotContained(ind2);

            preInfos[ind1].neighbors.AddIfNotContained(ind0);
            preInfos[ind1].neighbors.AddIfNotContained(ind2);

            preInfos[ind2].neighbors.AddIfNotContained(ind0);
            preInfos[ind2].neighbors.AddIfNotContained(ind1);
        }

        checkEdges();

        if (diggingPreCalculation != null)
        {
            for (int i = 0; i < mesh.vertexCount; i++)
            {
                WbEarthLogicPreInfos preInfo = preInfos[i];

                if (!preInfo.isOnEdge)
                    continue;

                var diggingVertices = diggingMesh.vertices;
                // j walks the partner's vertex indices in step with the foreach and must advance
                // on every path.
                int j = 0;

                foreach (var diggingVertice in diggingVertices)
                {
                    if (!diggingPreCalculation.preInfos[j].isOnEdge)
                    {
                        j++;
                        continue;
                    }
                    // Positions are compared in world space within 0.01 units; if several partner
                    // vertices match, the last one wins.
                    if (Vector3.Distance(diggingPreCalculation.transform.TransformPoint(diggingVertice), transform.TransformPoint(vertices[i])) < 0.01f)
                    {
                        preInfo.correspondentIndex = j;
                        preInfo.isDiggingCorrespondent = true;
                    }
                    j++;
                }
            }
        }
    }

    /// <summary>
    /// For each vertex i and neighbor n, counts vertices adjacent to both, that is, the third
    /// corners of triangles sharing edge i–n. A count of exactly 1 means the edge lies in one
    /// triangle, so i is on the border. For a lone triangle 0,1,2 and vertex 0: neighbor 1 has
    /// neighbors 0 and 2, 0 is skipped, 2 is also adjacent to 0, so the count is 1.
    /// </summary>
    public void checkEdges()
    {
        for (int i = 0; i < preInfos.Count; i++)
        {
            for (int j = 0; j < preInfos[i].neighbors.Count; j++)
            {
                int neighbourId = preInfos[i].neighbors[j];
                WbEarthLogicPreInfos neighbourInfo = preInfos[neighbourId];

                int similarVertexCount = 0;

                for (int l = 0; l < neighbourInfo.neighbors.Count; l++)
                {
                    int otherSelectedVertexNeighbourId = neighbourInfo.neighbors[l];
                    if (otherSelectedVertexNeighbourId == i)
                        continue;

                    if (preInfos[i].neighbors.Contains(otherSelectedVertexNeighbourId))
                    {
                        similarVertexCount++;
                    }
                }
                if (similarVertexCount == 1)
                {
                    preInfos[i].isOnEdge = true;
                    break;
                }
            }
        }
    }
}

/// <summary>
/// Per-vertex record; correspondentIndex stays -1 unless a partner vertex matched.
/// </summary>
[System.Serializable]
[ProtoContract]
public class WbEarthLogicPreInfos {
    [ProtoMember(1)]
    public List<int> neighbors = new List<int>();
    [ProtoMember(2)]
    public bool isOnEdge = false;
    [ProtoMember(3)]
    public int index = 0;
    [ProtoMember(4)]
    public int correspondentIndex = -1;
    [ProtoMember(5)]
    public bool isDiggingCorrespondent = false;
    [ProtoMember(6)]
    public List<int> correspondentNeighbors = new List<int>();
    [ProtoMember(7)]
    public bool hasCorrespondents = false;
}

[System.Serializable]
[ProtoContract]
public class WbEarthLogicPreInfosData {
    [ProtoMember(1)]
    public List<WbEarthLogicPreInfos> preInfos = new List<WbEarthLogicPreInfos>();
}
