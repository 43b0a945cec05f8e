/*
 * Scope object for an editor scroll view. The constructor begins the view and writes the updated
 * scroll position back through ref, so the caller's field keeps it between frames. Dispose ends
 * the view.
 */
using System;
using UnityEditor;
using UnityEngine;

public class WbEditorGUIScrollViewBlock : IDisposable
{
    public WbEditorGUIScrollViewBlock(ref Vector2 scrollPosition, params GUILayoutOption[] options)
    {
        scrollPosition = EditorGUILayout.BeginScrollView(scrollPosition, options);
    }

    public WbEditorGUIScrollViewBlock(ref Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
    {
        scrollPosition = EditorGUILayout.BeginScrollView(scrollPosition, alwaysShowHorizontal, alwaysShowVertical, options);
    }

    public void Dispose()
    {
        EditorGUILayout.EndScrollView();
    }
}
