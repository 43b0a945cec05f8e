/*
 * Custom inspector for GUISkin assets that draws the default inspector and then two copy tools
 * below a separator. The first tool lists the built-in style slots followed by the skin's custom
 * styles, and copies any one of them onto any other. The second tool copies a GUIStyle exposed as
 * a static property of EditorStyles into one of the skin's custom styles. Both tools clone the
 * source, keep the destination's name, record an undo step and mark the skin dirty so the change
 * is saved. Popup selections are kept in instance fields between repaints.
 */
using System;
using UnityEditor;
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;

[CustomEditor(typeof(GUISkin))]
public class WbEditorGUISkinEditor : Editor
{
    /// <summary>
    /// Names of the GUISkin properties that hold built-in styles. They are shown first in the
    /// popup. When the destination falls in this range, the property is set by reflection using
    /// this name, so each entry must match a settable GUISkin property.
    /// </summary>
    public static string[] builtinGUISkinStyles = new string[]{
        "box",
        "button",
        "toggle",
        "label",
        "textField",
        "textArea",
        "window",
        "horizontalSlider",
        "horizontalSliderThumb",
        "verticalSlider",
        "verticalSliderThumb",
        "horizontalScrollbar",
        "horizontalScrollbarThumb",
        "horizontalScrollbarLeftButton",
        "horizontalScrollbarRightButton",
        "verticalScrollbar",
        "verticalScrollbarThumb",
        "verticalScrollbarUpButton",
        "verticalScrollbarDownButton",
        "scrollView"};

    /// <summary>
    /// Selected indices into the combined list of built-in and custom names for the first copy
    /// tool.
    /// </summary>
    int from = 0;
    int to = 0;

    /// <summary>
    /// fromEditor indexes the sorted EditorStyles names, and toEditor indexes the skin's custom
    /// styles.
    /// </summary>
    int fromEditor = 0;
    int toEditor = 0;

    public override void OnInspectorGUI()
    {
        GUISkin skin = target as GUISkin;

        base.DrawDefaultInspector();

        EditorGUILayout.Space();
        WbEditorSplitter.Splitter(Color.white, 2);

        // The combined list puts built-in names first and custom style names after them. With 20
        // built-in names, index 20 is the first custom style.
        string[] builtinAndCustomGUISkinStyles = new string[builtinGUISkinStyles.Length + skin.customStyles.Length];
        builtinGUISkinStyles.CopyTo(builtinAndCustomGUISkinStyles, 0);
        string[] customStyles = new string[skin.customStyles.Length];
        for (int i = 0; i < customStyles.Length; i++)
        {
            customStyles[i] = skin.customStyles[i].name;
        }
        customStyles.CopyTo(builtinAndCustomGUISkinStyles, builtinGUISkinStyles.Length);

        from = EditorGUILayout.Popup("From:", from, builtinAndCustomGUISkinStyles);
        to = EditorGUILayout.Popup("To:", to, builtinAndCustomGUISkinStyles);

        if (GUILayout.Button("Copy"))
        {
            GUIStyle fromStyle = skin.GetStyle(builtinAndCustomGUISkinStyles[from]);
            GUIStyle toStyle = skin.GetStyle(builtinAndCustomGUISkinStyles[to]);
            // The copy constructor gives the destination its own style instance. The name is then
            // reset so the destination keeps its own name and can still be found by GetStyle.
            GUIStyle newStyle = new GUIStyle(fromStyle);
            newStyle.name = toStyle.name;
            Undo.RecordObject(skin, "Copy Style");
            // A destination index past the built-ins maps to a custom style slot; for example,
            // with 20 built-in names, to = 22 gives customIndex 2. A negative result means a
            // built-in slot, which is replaced by setting the property named in the list.
            int customIndex = to - builtinGUISkinStyles.Length;
            if (customIndex >= 0)
            {
                skin.customStyles[customIndex] = newStyle;
            }
            else
            {
                skin.GetType().InvokeMember(builtinAndCustomGUISkinStyles[to], BindingFlags.SetProperty, null, skin, new object[] { newStyle });
            }
            EditorUtility.SetDirty(skin);
        }

        WbEditorSplitter.Splitter(Color.white, 1);

        // Collects every static GUIStyle property of EditorStyles, including non-public ones, and
        // sorts them by name. The list is rebuilt on each inspector draw.
        PropertyInfo[] allEditorStyles = typeof(EditorStyles).GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        List<string> styleNames = new List<string>();
        foreach (var styleProperty in allEditorStyles)
        {
            if (styleProperty.PropertyType == typeof(GUIStyle))
                styleNames.Add(styleProperty.Name);
        }
        styleNames.Sort();

        fromEditor = EditorGUILayout.Popup("From:", fromEditor, styleNames.ToArray());
        toEditor = EditorGUILayout.Popup("To:", toEditor, customStyles);

        // When the skin has no custom styles, the destination popup is empty and the bounds check
        // skips the copy.
        if (GUILayout.Button("Copy") && toEditor < customStyles.Length)
        {
            GUIStyle fromStyle = (GUIStyle)typeof(EditorStyles).GetProperty(styleNames[fromEditor], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null, null);
            GUIStyle toStyle = skin.GetStyle(customStyles[toEditor]);
            GUIStyle newStyle = new GUIStyle(fromStyle);
            newStyle.name = toStyle.name;
            Undo.RecordObject(skin, "Copy Style");
            skin.customStyles[toEditor] = newStyle;
            EditorUtility.SetDirty(skin);
            if (skin.customStyles[toEditor] == newStyle)
            {
                Debug.Log("Copy completed");
            }
        }
    }

}
