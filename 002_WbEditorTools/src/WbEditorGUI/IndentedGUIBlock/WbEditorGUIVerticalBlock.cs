/*
 * Scope object that opens a vertical layout group and raises the indent level. Dispose undoes both
 * in reverse order, so it is meant for a using block.
 */
using System;
using UnityEditor;
using UnityEngine;

public class WbEditorGUIVerticalBlock : IDisposable
{
    public WbEditorGUIVerticalBlock(params GUILayoutOption[] options)
    {
        GUILayout.BeginVertical(options);
        EditorGUI.indentLevel++;
    }

    public WbEditorGUIVerticalBlock(GUIStyle style, params GUILayoutOption[] options)
    {
        GUILayout.BeginVertical(style, options);
        EditorGUI.indentLevel++;
    }

    public void Dispose()
    {
        EditorGUI.indentLevel--;
        GUILayout.EndVertical();
    }
}
