/*
 * A popup window that shows a message with an accept button and an optional refuse button. Either
 * button raises OnChosen with true or false and then closes the window. It also draws a text
 * field, plus buttons that show or remove that text as an editor notification over the window.
 */
using System;
using UnityEngine;
using UnityEditor;

public class WbEditorToolsModalPopupWindow : EditorWindow
{
    /// <summary>
    /// Subscribers are cleared on destroy, so handlers do not outlive the window.
    /// </summary>
    public event Action<bool> OnChosen;

    string popText=string.Empty;
    string trueText = "Yes";
    string falseText = "No";

    string notification = "This is a Notification";

    public void SetValue(string text, string accept, string no)
    {
        popText = text;
        trueText = accept;
        falseText = no;
    }

    void OnDestroy()
    {
        OnChosen = null;
    }

    void OnGUI()
    {
        notification = EditorGUILayout.TextField(notification);
        if (GUILayout.Button("Show Notification"))
            ShowNotification(new GUIContent(notification));

        if (GUILayout.Button("Remove Notification"))
            RemoveNotification();

        GUILayout.BeginVertical();
        GUILayout.Label(popText);

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (WbEditorGUI.ButtonUnexpanded(trueText))
        {
            if (OnChosen != null)
            {
                OnChosen(true);
            }
            Close();
        }

        // An empty refuse label hides the second button, leaving a single-choice prompt.
        if (falseText != string.Empty && WbEditorGUI.ButtonUnexpanded(falseText))
        {
            if (OnChosen != null)
            {
                OnChosen(false);
            }
            Close();
        }
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();
    }
}
