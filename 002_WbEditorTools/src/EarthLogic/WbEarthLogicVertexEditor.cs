/*
 * Draws a read-only dump of one WbEarthLogicVertex into the current editor layout: its flags,
 * positions, targets, change amounts, correspondents and neighbors. drawEditor returns the
 * indexOnParent of a clicked neighbor button, which the caller can act on, or -1 when none was
 * clicked.
 */
using System;
using UnityEngine;
using UnityEditor;

/// <summary>
/// Editor that draws the compleat information to an EarthLogicVertex
/// </summary>
public class WbEarthLogicVertexEditor : Editor
{

    /// <summary>
    /// Uses EditorGUILayout, so it only works during an OnGUI pass. Each index or button list is
    /// laid out in one horizontal row that widens with the number of entries.
    /// </summary>
    public static int drawEditor(WbEarthLogicVertex vertex)
    {
        EditorGUILayout.LabelField("Vertex: " + vertex.indexOnParent, EditorStyles.whiteLargeLabel);
        EditorGUILayout.LabelField("Original: " + vertex.originalIndex);
        EditorGUILayout.LabelField("On Digging Terrain: " + vertex.isOnDiggingTerrain);
        EditorGUILayout.LabelField("Mission Vertex: " + vertex.isMissionVertex);
        EditorGUILayout.LabelField("Edge: " + vertex.isOnEdge);
        EditorGUILayout.LabelField("Compressed: " + vertex.isCompressed);
        EditorGUILayout.LabelField("Moved: " + vertex.isMoved);
        EditorGUILayout.LabelField("Changed: " + vertex.isChanged);
        EditorGUILayout.LabelField("Sended: " + vertex.isSended);

        EditorGUILayout.Space();

        // The result of getColor is shown through its string form.
        EditorGUILayout.LabelField("Color: " + vertex.getColor());

        EditorGUILayout.Space();

        // painting
        EditorGUILayout.LabelField("Start Position: " + vertex.startPosition);
        EditorGUILayout.LabelField("World Position: " + vertex.worldPosition);
        EditorGUILayout.LabelField("Target Height: " + vertex.targetHeight);
        EditorGUILayout.LabelField("Target Height Set: " + vertex.targetHeightSet);
        EditorGUILayout.LabelField("Target Compression: " + vertex.targetCompression);
        EditorGUILayout.LabelField("Target Compression Set: " + vertex.targetCompressionSet);

        EditorGUILayout.Space();

        EditorGUILayout.LabelField("Bulk Amount: " + vertex.amountBulkChange);
        EditorGUILayout.LabelField("Excavator Amount: " + vertex.amountExcavatorChange);

        EditorGUILayout.Space();

        // correspondents
        EditorGUILayout.LabelField("Correspondents Indices: " + vertex.correspondentsIndices.Count);
        EditorGUILayout.BeginHorizontal();
        // These indices are plain labels. The correspondents list below shows linked vertices as
        // buttons labelled with their indexOnParent.
        foreach (int index in vertex.correspondentsIndices)
        {
            EditorGUILayout.LabelField(index.ToString());
        }
        EditorGUILayout.EndHorizontal();

        EditorGUILayout.Space();

        EditorGUILayout.LabelField("Correspondents: " + vertex.correspondents.Count);
        EditorGUILayout.BeginHorizontal();

        foreach (WbEarthLogicVertex correspondent in vertex.correspondents)
        {
            if (WbEditorGUI.ButtonUnexpanded(correspondent.indexOnParent.ToString()))
            {
            }
        }

        EditorGUILayout.EndHorizontal();
        EditorGUILayout.LabelField("Has Correspondents: " + vertex.hasCorrespondentes);
        EditorGUILayout.LabelField("Is Corresponded: " + vertex.isCorresponded);

        // neighbors
        EditorGUILayout.LabelField("Neighbor Indices: " + vertex.neighborsIndices.Count);
        EditorGUILayout.BeginHorizontal();
        // A click on a neighbor stops drawing at once, so the rest of the neighbors and the count
        // label are skipped for that pass.
        foreach (WbEarthLogicVertex neighbor in vertex.neighbors)
        {
            if (WbEditorGUI.ButtonUnexpanded(neighbor.indexOnParent.ToString()))
            {
                // Closes the open horizontal group before the early return so the Begin and End
                // calls stay balanced.
                EditorGUILayout.EndHorizontal();
                return neighbor.indexOnParent;
            }
        }
        EditorGUILayout.EndHorizontal();

        EditorGUILayout.LabelField("Neighbor: " + vertex.neighbors.Count);
        // -1 tells the caller that no neighbor was clicked in this pass.
        return -1;
    }
}
