/*
 * Draws the editor GUI for mission stages and their condition trees with Unity's layout API.
 * drawSubmission draws a stage header whose arrow and x buttons are reported back as a
 * SubmissionAction for the caller to apply. It then draws each condition through drawCondition,
 * which recurses into child conditions with extra indentation. Both methods edit their condition
 * lists in place, destroying the GameObjects of deleted conditions, and add new conditions through
 * a callback given to a type-picker window. Every Begin layout call is paired with its End in the
 * same method.
 */
using System;
using System.Linq;
using UnityEditor;
using UnityEngine;

/// <summary>
/// Returned by the draw methods so that the calling code, not the drawing code, reorders or removes
/// the drawn item.
/// </summary>
public enum SubmissionAction { None, Up, Down, Delete }
public enum ConditionAction { None, Up, Down, Delete }

public class WbMissionEditorElements : Editor {

    /// <summary>
    /// Returns the header button pressed in this GUI pass, or None; the stage itself is not moved
    /// or deleted here, while its conditions are edited directly.
    /// </summary>
    public static SubmissionAction drawSubmission(WbSubMission submission, string name) {
        int indentLevel1 = 1;
        int margin = 10;
        int bottomMargin = 10;
        int offset = 20;
        GUIStyle stageTitleStyle = new GUIStyle(EditorStyles.whiteLargeLabel);
        stageTitleStyle.fixedHeight = 25f;

        SubmissionAction action = SubmissionAction.None;

        EditorGUILayout.BeginVertical();
        GUILayout.Space(margin);

        EditorGUILayout.BeginHorizontal();
        // Each row is pushed right by indentLevel1 * offset = 20 pixels so the header, splitter
        // and condition column line up.
        GUILayout.Space(indentLevel1 * offset);
        EditorGUILayout.LabelField(name, stageTitleStyle);
        if (WbEditorGUI.Button("▲", 25, EditorStyles.miniButtonLeft)) action = SubmissionAction.Up;
        if (WbEditorGUI.Button("▼", 25, EditorStyles.miniButtonRight)) action = SubmissionAction.Down;
        if (WbEditorGUI.Button("x", 25, EditorStyles.miniButton)) action = SubmissionAction.Delete;
        EditorGUILayout.EndHorizontal();

        EditorGUILayout.BeginHorizontal();
        GUILayout.Space(indentLevel1 * offset);
        WbEditorSplitter.Splitter(WbMissionEditorColors.stageSplitter, 1f);
        EditorGUILayout.EndHorizontal();

        EditorGUILayout.BeginHorizontal();
        GUILayout.Space(indentLevel1 * offset);
        SerializedObject so = new SerializedObject(submission);
        so.Update();
        EditorGUILayout.EndHorizontal();

        EditorGUILayout.BeginHorizontal();
        GUILayout.Space(indentLevel1 * offset);

        EditorGUILayout.BeginVertical();
  
        // i advances only when the drawn condition stayed in place; after a Delete the next
        // condition slides into slot i, so drawing resumes at the same index without skipping it.
        for (int i = 0; i < submission.conditions.Count; ) {
            WbMissionCondition condition = submission.conditions[i];
            ConditionAction conditionAction = drawCondition(condition, "Condition " + i + " - " + condition.GetType().ToString());

            if (conditionAction == ConditionAction.Delete) {
                // Destroying the GameObject removes the condition component with it, and the list
                // entry is dropped right after so no destroyed reference stays in the list.
                DestroyImmediate(condition.gameObject);
                submission.conditions.RemoveAt(i);
            }
            else if (conditionAction == ConditionAction.None) {
                i++;
            }
            else if (conditionAction == ConditionAction.Up) {
                // Moving up is a remove followed by an insert one slot earlier; the first entry
                // has nowhere to go and is left alone.
                if (i > 0) {
                    submission.conditions.RemoveAt(i);
                    submission.conditions.Insert(i - 1, condition);
                }
            }
            else if (conditionAction == ConditionAction.Down) {
                // The bound is checked against the count before removal, so the last entry is
                // never moved down.
                if (i < submission.conditions.Count - 1) {
                    submission.conditions.RemoveAt(i);
                    submission.conditions.Insert(i + 1, condition);
                }
            }
        }

        if (WbEditorGUI.ButtonUnexpanded("Add Condition to Stage")) {
            // When called with a type, this creates a GameObject named Condition under the stage's
            // GameObject, adds that component and appends it; the as cast yields null for a type
            // that is not a WbMissionCondition.
            Action<Type> onLeafClick = (type) => {
                GameObject newConditionGameObject = new GameObject("Condition");
                newConditionGameObject.transform.parent = submission.gameObject.transform;
                WbMissionCondition newCondition = newConditionGameObject.AddComponent(type) as WbMissionCondition;
                submission.conditions.Add(newCondition);
            };
            // The window receives the callback, so the list changes only if the callback is
            // invoked.
            WbMissionEditorConditionWindow.open(onLeafClick, 0, 0, false, 300, 600);
        }

        EditorGUILayout.EndVertical();
        EditorGUILayout.EndHorizontal();
        GUILayout.Space(bottomMargin);
        EditorGUILayout.EndVertical();

        return action;
    }


    /// <summary>
    /// Draws one condition box and then its children by calling itself, so the nesting depth
    /// follows the childConditions tree.
    /// </summary>
    public static ConditionAction drawCondition(WbMissionCondition condition, string name) {
        ConditionAction action = ConditionAction.None;
        int margin = 10;
        int bottomMargin = 20;
        int offset = 7;
        int width = 80;
        int height = 80;
        GUIStyle conditionStyle = new GUIStyle(EditorStyles.whiteLargeLabel);
        conditionStyle.fixedHeight = 25f;
        conditionStyle.fontSize = 10;

        Rect r = EditorGUILayout.BeginVertical();
        GUILayout.Space(margin);

        Rect elementRect = EditorGUILayout.BeginHorizontal();

        // The horizontal group's x is how far it is indented; the rect is reshaped to span from x
        // = 0 to that indent, so an indent of 40 gives a splitter 40 pixels wide.
        float splitterWidth = elementRect.x;
        elementRect.x = 0f;
        elementRect.width = splitterWidth;

        // Inset at top and bottom by offset, so y 100 and height 60 become y 107 and height 46.
        elementRect.y += offset;
        elementRect.height -= offset * 2;

        WbEditorSplitter.Splitter(elementRect, Color.red);

        // A fixed 80 by 80 box at the vertical group's origin, drawn with GUI rather than layout,
        // so it reserves no layout space.
        GUI.Box(new Rect(r.x, r.y, width, height), name);
        EditorGUILayout.EndHorizontal();
        if (GUILayoutUtility.GetLastRect().Contains(Event.current.mousePosition) && Input.GetMouseButtonDown(0)) {
            Debug.Log("Clicked " + name);
        }
        WbEditorSplitter.Splitter(WbMissionEditorColors.conditionSplitter, 1f);

        EditorGUILayout.EndVertical();

        EditorGUILayout.BeginHorizontal();
        // Children sit in a column indented by bottomMargin = 20 pixels for each nesting level.
        GUILayout.Space(bottomMargin);
        EditorGUILayout.BeginVertical();

        for (int i = 0; i < condition.childConditions.Count; ) {
            WbMissionCondition childCondition = condition.childConditions[i];
            ConditionAction childConditionAction = drawCondition(childCondition, "Condition " + i + " - " + childCondition.GetType().ToString());

            if (childConditionAction == ConditionAction.Delete) {
                DestroyImmediate(childCondition.gameObject);
                condition.childConditions.RemoveAt(i);
            }
            else if (childConditionAction == ConditionAction.None) {
                i++;
            }
            else if (childConditionAction == ConditionAction.Up) {
                if (i > 0) {
                    condition.childConditions.RemoveAt(i);
                    condition.childConditions.Insert(i - 1, childCondition);
                }
            }
            else if (childConditionAction == ConditionAction.Down) {
                if (i < condition.childConditions.Count - 1) {
                    condition.childConditions.RemoveAt(i);
                    condition.childConditions.Insert(i + 1, childCondition);
                }
            }
        }

        // Same creation path as for stages, but the new GameObject is parented under this
        // condition and added to its childConditions.
        if (WbEditorGUI.ButtonUnexpanded("Add Child Condition to Condition")) {
            Action<Type> onLeafClick = (type) => {
                GameObject newConditionGameObject = new GameObject("Condition");
                newConditionGameObject.transform.parent = condition.gameObject.transform;
                WbMissionCondition newCondition = newConditionGameObject.AddComponent(type) as WbMissionCondition;
                condition.childConditions.Add(newCondition);
            };
            WbMissionEditorConditionWindow.open(onLeafClick, 0, 0, false, 300, 600);
        }
        EditorGUILayout.EndVertical();
        EditorGUILayout.EndHorizontal();

        return action;
    }
}
