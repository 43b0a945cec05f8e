/*
 * Scope object that begins a horizontal layout group, optionally styled, and ends it on Dispose,
 * so the group closes when a using block exits.
 */
using System;
using UnityEngine;

public class WbEditorGUIHorizontalBlock : IDisposable
{
    public WbEditorGUIHorizontalBlock(params GUILayoutOption[] options)
    {
        GUILayout.BeginHorizontal(options);
    }

    public WbEditorGUIHorizontalBlock(GUIStyle style, params GUILayoutOption[] options)
    {
        GUILayout.BeginHorizontal(style, options);
    }

    public void Dispose()
    {
        GUILayout.EndHorizontal();
    }
}
