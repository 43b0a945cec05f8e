/*
 * Static helpers that draw a serialized array as a single-line header containing a foldout, a size
 * field and an optional add button. When the array is expanded, its elements are drawn side by
 * side in one row without labels. The List method has an empty body.
 */
using System;
using UnityEngine;
using UnityEditor;
using System.ComponentModel;
using System.Collections.Generic;

public class WbEditorGUIList : Editor
{
    public static void List(SerializedProperty list)
    {

    }

    public static void ListHeader(SerializedProperty list, bool addButton=false)
    {
        EditorGUILayout.BeginHorizontal();
        EditorGUILayout.PropertyField(list, GUILayout.ExpandWidth(false));
        // The hidden "Array.size" child is edited directly, so typing a number resizes the array.
        EditorGUILayout.PropertyField(list.FindPropertyRelative("Array.size"), GUIContent.none);
        if (addButton)
        {
            if (WbEditorGUI.ButtonUnexpanded("+", EditorStyles.miniButton))
            {
                // Inserting at arraySize appends a new element at the end.
                list.InsertArrayElementAtIndex(list.arraySize);
            }
        }
        EditorGUILayout.EndHorizontal();
    }

    public static void HorizontalListWithoutLabels(SerializedProperty list, bool addButton = false)
    {
        ListHeader(list, addButton);
        if (list.isExpanded)
        {
            int indent = EditorGUI.indentLevel;
            EditorGUILayout.BeginHorizontal();
            // Indentation is applied as manual space because indentLevel is set to zero for the
            // elements; this stops every field from indenting again inside the row. Each level
            // counts as 9 pixels, plus 2 extra levels, so indent 1 gives 27 pixels. The old level
            // is restored afterwards.
            GUILayout.Space((indent + 2) * 9);
            EditorGUI.indentLevel = 0;
            for (int i = 0; i < list.arraySize; i++)
            {
                EditorGUILayout.PropertyField(list.GetArrayElementAtIndex(i), GUIContent.none, GUILayout.MinWidth(5));
            }
            EditorGUILayout.EndHorizontal();
            EditorGUI.indentLevel = indent;
        }
    }

}
