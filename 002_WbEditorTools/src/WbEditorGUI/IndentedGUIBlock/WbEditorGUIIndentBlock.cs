/*
 * Raises the editor indent level for the life of a using block and lowers it again on Dispose.
 */
using System;
using UnityEditor;

public class WbEditorGUIIndentBlock : IDisposable
{
    public WbEditorGUIIndentBlock()
    {
        EditorGUI.indentLevel++;
    }

    public void Dispose()
    {
        EditorGUI.indentLevel--;
    }
}
