/*
 * A borderless tooltip window shared through one static instance. open creates the window if
 * needed and sizes it to fit the text and an optional image, placing it 20 pixels right and down
 * from the given position. It stores the text and image in static fields that OnGUI draws. Update
 * counts editor updates and closes the window after more than 10 without a new open call. Both
 * Update and OnGUI also close it while scripts compile.
 */
using System;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

public class WbEditorGUITooltip : EditorWindow
{
    public static WbEditorGUITooltip instance = null;

    public static Texture2D texture = null;
    /// <summary>
    /// Reset by open and increased by Update, so repeated open calls keep the tooltip alive.
    /// </summary>
    public static int openCounter = 0;
    public static string text = string.Empty;
    /// <summary>
    /// Scale applied to the image height so the image fits within the width; open sets it and OnGUI
    /// reads it.
    /// </summary>
    public static float textureScale = 1f;
    public static float defaultWidth = 250;

    public static GUIStyle style = null;

    public static void open(string text, Vector2 position, Texture2D texture = null)
    {
        if (instance == null)
        {
            instance = ScriptableObject.CreateInstance<WbEditorGUITooltip>();
            instance.ShowPopup();
            Vector2 size = new Vector2(0, 0);
            instance.minSize = size;
            instance.maxSize = size;
        }
        if (style == null)
        {
            style = new GUIStyle(GUI.skin.label);
            style.padding = new RectOffset(5, 5, 5, 5);
            style.wordWrap = true;
        }
        GUIContent content = new GUIContent(text);
        float width = defaultWidth;
        float textureHeight = 0;
        // Without an image, the width shrinks to the text's single-line width when that is under
        // defaultWidth. For example, text 120 pixels wide gives a 120-pixel window, while longer
        // text wraps at 250.
        if (texture == null)
        {
            float size = style.CalcSize(content).x;
            if (size < defaultWidth)
            {
                width = size;
            }
        }
        else
        {
            // An image wider than the width is scaled down to fit, and narrower images keep scale
            // 1. For example, a 500-pixel image at width 250 gets scale 0.5, which halves its
            // height.
            if (texture.width < width)
            {
                textureScale = 1;
            }
            else
            {
                textureScale = width / texture.width;
            }
            textureHeight = textureScale * texture.height;
        }
        float height = style.CalcHeight(content, width);
        float totalHeight = height + textureHeight;
        Rect p = instance.position;
        p.x = position.x + 20;
        p.y = position.y + 20;
        p.width = width;
        p.height = totalHeight;
        instance.position = p;
        // Setting the minimum and maximum size to the same value fixes the window at the computed
        // size.
        Vector2 s = new Vector2(width, totalHeight);
        instance.minSize = s;
        instance.maxSize = s;
        WbEditorGUITooltip.text = text;
        WbEditorGUITooltip.texture = texture;

        openCounter = 0;
    }

    public void Update()
    {
        if (EditorApplication.isCompiling)
        {
            close();
        }

        openCounter++;
        if (openCounter > 10)
        {
            close();
            openCounter = 0;
        }
    }

    public static void close()
    {
        if (instance != null)
        {
            texture = null;
            text = string.Empty;
            instance.Close();
            instance = null;
        }
        else
        {
            WbEditorGUITooltip[] windows = Resources.FindObjectsOfTypeAll<WbEditorGUITooltip>();
            foreach (WbEditorGUITooltip gui in windows)
            {
                gui.Close();
            }
        }
    }

    void OnGUI()
    {
        if (EditorApplication.isCompiling)
        {
            close();
        }
        // A window with no static instance closes itself, and close then also closes every other
        // window of this type it finds.
        if (instance == null)
        {
            close();
            return;
        }
        GUIContent content = new GUIContent(text);
        float width = defaultWidth;
        if (texture == null)
        {
            float size = style.CalcSize(content).x;
            if (size < defaultWidth)
            {
                width = size;
            }
        }
        Rect r = GUILayoutUtility.GetRect(content, style, GUILayout.Width(width));
        WbEditorGUI.TextArea(text, r, 0, 0, 0, 0);
        if (texture != null)
        {
            Rect texRect = EditorGUILayout.BeginVertical();
            EditorGUI.DrawPreviewTexture(texRect, texture, null, ScaleMode.ScaleToFit);
            GUILayout.Space(textureScale * texture.height);
            EditorGUILayout.EndVertical();
        }
    }
}
