/*
 * Custom inspector and scene overlay for WbEarthLogicPreCalculation. The inspector has buttons
 * that do five things: run the neighbor pre-calculation, destroy the digging terrain object, write
 * preInfos to a .bytes file beside the prefab asset and then empty the in-memory list, call init
 * on the target, or clear the list. When Show Vertices is ticked, the scene view raycasts from the
 * mouse and marks nearby mesh vertices. Each vertex uses the preInfos entry at the same index.
 */
using System;
using UnityEditor;
using UnityEngine;

[CustomEditor(typeof(WbEarthLogicPreCalculation))]
public class WbEarthLogicPreCalculationEditor : Editor
{
    /// <summary>
    /// Cast of target cached once in Awake, so both GUI callbacks work on the same reference.
    /// </summary>
    WbEarthLogicPreCalculation editorTarget;

    /// <summary>
    /// Lives on this editor instance, not on the target, and only gates the drawing in OnSceneGUI.
    /// </summary>
    bool showVertices = false;

    public void Awake()
    {
        editorTarget = (WbEarthLogicPreCalculation)target;
    }

    public override void OnInspectorGUI()
    {
        showVertices = EditorGUILayout.Toggle("Show Vertices", showVertices);

        // The green splitter appears only when there are preInfos to show.
        if (editorTarget.preInfos.Count > 0)
        {
            WbEditorSplitter.Splitter(Color.green, 1);
        }
        if (WbEditorGUI.ButtonUnexpanded("Pre Calculate"))
        {
            editorTarget.preCalculateNeighbors();
        }
        if (WbEditorGUI.ButtonUnexpanded("Delete DiggingTerrain"))
        {
            DestroyImmediate(editorTarget.diggingPreCalculation.gameObject);
            // Cleared so later GUI passes hold no reference to the destroyed object.
            editorTarget.diggingPreCalculation = null;
        }
        if (WbEditorGUI.ButtonUnexpanded("Serialize Precalculation"))
        {
            WbEarthLogicPreInfosData preInfosData = new WbEarthLogicPreInfosData();
            preInfosData.preInfos = editorTarget.preInfos;

            string path = AssetDatabase.GetAssetPath(PrefabUtility.GetPrefabParent(editorTarget));
            // Builds a sibling file of the prefab parent asset. For example,
            // Assets/Terrain/Hill.prefab becomes Assets/Terrain/Hill_PreCalacData.bytes, using the
            // platform separator.
            path = System.IO.Path.GetDirectoryName(path) + System.IO.Path.DirectorySeparatorChar + System.IO.Path.GetFileNameWithoutExtension(path) + "_PreCalacData.bytes";
            WbSerializeManager.Serialize(preInfosData, path, true, true);

            editorTarget.preInfoDataPath = WbEditorToolsPrefabHelper.getResourcesPath(path, ".bytes");
            // Once written, the list is emptied, so the data then lives only in the file whose
            // resources path is kept in preInfoDataPath.
            editorTarget.preInfos.Clear();

            // Unloads assets no longer referenced and refreshes the AssetDatabase so the new file
            // is picked up.
            Resources.UnloadUnusedAssets();
            AssetDatabase.Refresh();
        }
        if (WbEditorGUI.ButtonUnexpanded("Deserialize"))
        {
            editorTarget.init();
        }
        if (WbEditorGUI.ButtonUnexpanded("Clear PreInfos"))
        {
            editorTarget.preInfos.Clear();
        }
        EditorGUILayout.LabelField("Nb of PreInfos: " + editorTarget.preInfos.Count);
        base.OnInspectorGUI();
    }

    public void OnSceneGUI()
    {
        if (showVertices)
        {
            // GUI mouse y grows downward while ScreenPointToRay counts from the bottom, hence
            // pixelHeight minus y.
            Ray ray = Camera.current.ScreenPointToRay(new Vector3(Event.current.mousePosition.x, Camera.current.pixelHeight - Event.current.mousePosition.y, 0));
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(ray, out hit, 1000))
            {
                Vector3 sphereCast = hit.point;

                // draw sphere cast for surface vertices
                Vector3[] verticesArray = editorTarget.mesh.vertices;
                // index pairs each vertex with preInfos[index], so preInfos must hold at least as
                // many entries as the mesh has vertices.
                int index = 0;

                foreach (Vector3 point in verticesArray)
                {
                    Vector3 worldPoint = editorTarget.transform.TransformPoint(point);
                    WbEarthLogicPreInfos vertexInfo = editorTarget.preInfos[index];
                    // Vertices within 2 units get a sphere: cyan for digging correspondents, red
                    // for edge vertices, black otherwise. Only within 0.1 units are the label and
                    // neighbor lines drawn.
                    if (Vector3.Distance(sphereCast, worldPoint) < 2)
                    {
                        Color vertexColor = Color.black;
                        if (vertexInfo.isDiggingCorrespondent) vertexColor = Color.cyan;
                        else if (vertexInfo.isOnEdge) vertexColor = Color.red;
                        WbDebugDraw.Sphere(worldPoint, 0.1f, vertexColor);
                        if (Vector3.Distance(sphereCast, editorTarget.transform.TransformPoint(point)) < 0.1f)
                        {
                            if (vertexInfo.isDiggingCorrespondent)
                                WbDebugDraw.Text("D: " + vertexInfo.correspondentIndex, worldPoint);
                            foreach (int nIndex in vertexInfo.neighbors)
                            {
                                // Neighbor indices beyond the vertex array are skipped.
                                if (nIndex < verticesArray.Length)
                                {
                                    Vector3 nPosition = editorTarget.transform.TransformPoint(verticesArray[nIndex]);

                                    Debug.DrawLine(worldPoint, nPosition, Color.magenta);
                                }
                            }
                        }
                    }
                    index++;
                }

                // Repaints every scene view so the markers follow the mouse as it moves.
                SceneView.RepaintAll();
            }

        }
    }

}
