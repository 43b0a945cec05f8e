/*
 * Scope object for a frame box: the constructor begins the box and Dispose ends it, so it is meant
 * for a using block.
 */
using System;
using UnityEditor;

public class WbEditorGUIFrameBox : IDisposable
{
    bool expanded = true;

    public WbEditorGUIFrameBox(string label)
    {
        expanded = true;
        WbEditorGUI.BeginFrameBox(label);
    }

    /// <summary>
    /// Writes the possibly toggled state back to isExpanded and keeps it, so EndFrameBox receives
    /// the same value.
    /// </summary>
    public WbEditorGUIFrameBox(string label, ref bool isExpanded)
    {
        isExpanded = WbEditorGUI.BeginFrameBox(label, isExpanded);
        expanded = isExpanded;
    }

    public void Dispose()
    {
        WbEditorGUI.EndFrameBox(expanded);
    }
}
