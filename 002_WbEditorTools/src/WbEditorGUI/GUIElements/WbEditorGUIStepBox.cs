/*
 * A numbered step in a step-by-step editor panel. Steps are chained through the previous argument:
 * each new step takes the previous step's number plus one and links itself as that step's next.
 * Each step draws its content callback, an optional error callback while it is not done, and a
 * number marker colored by its done check. When a step becomes done it collapses and re-checks the
 * next step; when it becomes not done, it marks the next step as not done. Clicking the marker
 * area toggles collapse.
 */
using UnityEditor;
using UnityEngine;

public class WbEditorGUIStepBox
{
    /// <summary>
    /// Returns whether the step's condition is met; doDoneCheck calls it.
    /// </summary>
    public delegate bool WbEditorGUIStepBoxCheck();
    public bool isEnabled = false;
    public bool isDone = false;
    bool collapsed = false;
    int number = 1;
    string title = string.Empty;
    WbEditorGUIStepBox previous = null;
    System.Action gui = null;
    WbEditorGUIStepBoxCheck doneCheck = null;
    System.Action errorGUI = null;
    WbEditorGUIStepBox next = null;

    /// <summary>
    /// The first step passes null for previous and keeps number 1. The done check runs during
    /// construction, before any later step exists, so it cannot reach a next step yet.
    /// </summary>
    public WbEditorGUIStepBox(WbEditorGUIStepBox previous, System.Action gui, WbEditorGUIStepBoxCheck doneCheck, System.Action errorGUI, string title="")
    {
        this.previous = previous;
        if (this.previous != null)
        {
            number = this.previous.number + 1;
            this.previous.next = this;
        }
        this.gui = gui;
        this.doneCheck = doneCheck;
        this.title = title;
        doDoneCheck();
        this.errorGUI = errorGUI;
    }

    /// <summary>
    /// On success the step collapses and the check cascades forward, and a following step that is
    /// still not done is expanded. On failure the step expands and the next step is only flagged as
    /// not done, without running its check or changing its collapse state. Steps with no check keep
    /// their current isDone value.
    /// </summary>
    void doDoneCheck()
    {
        if (doneCheck != null)
        {
            isDone = doneCheck();
            if (isDone)
            {
                collapsed = true;
                if (next != null)
                {
                    next.doDoneCheck();
                    if (!next.isDone)
                    {
                        next.collapsed = false;
                    }
                }
            }
            else
            {
                collapsed = false;
                if (next != null)
                {
                    next.isDone = false;
                }
            }
        }
    }

    public void draw()
    {
        EditorGUILayout.BeginVertical(WbEditorStyles.StepByStepBox);

        if (title.Length > 0)
        {
            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Box((collapsed?"<color=#ffcc00>► </color>":string.Empty) + title, WbEditorStyles.StepByStepTitle);
            EditorGUILayout.EndHorizontal();
        }

        if (!collapsed)
        {
            if (gui != null)
            {
                GUILayout.Space(19);
            }
            else
            {
                GUILayout.Space(9);
            }            
        }
        else if (title.Length>0)
        {
            GUILayout.Space(9);
        }

        // While the previous step has a check and is not done, an error box is shown and this
        // step's controls are disabled. GUI.enabled is reset to true after the box ends.
        if (!collapsed && previous != null && previous.doneCheck != null && !previous.isDone)
        {
            EditorGUILayout.HelpBox("Please finish step " + previous.number, MessageType.Error);
            GUI.enabled = false;
        }
        if (!collapsed)
        {
            EditorGUI.BeginChangeCheck();
            if (gui != null)
            {
                gui();
            }
            if (!isDone && errorGUI!=null)
            {
                WbEditorSplitter.Splitter(Color.white);
                errorGUI();
            }
            // Any control change inside the step reruns the done check, so finishing a step
            // collapses it and opens the next one.
            if (EditorGUI.EndChangeCheck())
            {
                doDoneCheck();
            }
        }
        EditorGUILayout.EndVertical();
        // The rectangle of the whole box just drawn, used to place the number marker and the click
        // areas.
        Rect r = GUILayoutUtility.GetLastRect();
        GUI.enabled = true;
        if (doneCheck != null)
        {
            if (isDone)
            {
                GUI.contentColor = WbEditorGUIColors.limeGreen;
            }
            else
            {
                GUI.contentColor = WbEditorGUIColors.niceRed;
            }
        }
        GUI.Box(r, number.ToString(), WbEditorStyles.StepByStepNumber);
        GUI.contentColor = Color.white;
        Event e = Event.current;
        Rect colorBarRect = r;
        float originalWitdh = colorBarRect.width;
        // The click area has two parts: a 38-pixel-wide region two lines tall at the top left, and
        // a full-width strip on the second line of the box.
        colorBarRect.width = 38;
        colorBarRect.height = EditorGUIUtility.singleLineHeight * 2;
        bool mouseOverToggle = colorBarRect.Contains(e.mousePosition);
        colorBarRect.width = originalWitdh;
        colorBarRect.height = EditorGUIUtility.singleLineHeight;
        colorBarRect.y += EditorGUIUtility.singleLineHeight;
        mouseOverToggle |= colorBarRect.Contains(e.mousePosition);
        if (mouseOverToggle && e.type == EventType.MouseDown && e.button == 0)
        {
            collapsed = !collapsed;
        }
        GUI.enabled = true;
    }

}
