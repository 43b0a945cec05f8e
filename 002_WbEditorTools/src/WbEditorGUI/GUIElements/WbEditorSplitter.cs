/*
 * Draws thin colored lines used as separators in editor GUI. All methods share one static style
 * backed by the editor's white texture, tinted by setting GUI.color around the draw call and
 * restoring it afterwards. Layout overloads reserve space with GUILayoutUtility.GetRect, while
 * Rect overloads draw at a given place without taking layout space. Drawing happens only in
 * Repaint events, but layout overloads still reserve their rectangle in other events so layout
 * stays consistent between passes.
 */
using UnityEngine;
using UnityEditor;

public class WbEditorSplitter : Editor
{
    /// <summary>
    /// The white background lets GUI.color decide the final color. stretchWidth makes layout lines
    /// span the available width, with a 7-pixel margin above and below.
    /// </summary>
    public static readonly GUIStyle splitter;
    private static readonly Color splitterColor;
    static WbEditorSplitter()
    {
        // Default color for the overloads that take no color argument; it is darker under the Pro
        // skin.
        splitterColor = EditorGUIUtility.isProSkin ?
            new Color(0.157f, 0.157f, 0.157f) :
            new Color(0.5f, 0.5f, 0.5f);
        splitter = new GUIStyle();
        splitter.normal.background = EditorGUIUtility.whiteTexture;
        splitter.stretchWidth = true;
        splitter.margin = new RectOffset(0, 0, 7, 7);
    }

    public static void Splitter(Color rgb, float thickness = 1)
    {
        // The height equals thickness, so Splitter(Color.white, 2) gives a 2-pixel line.
        Rect position = GUILayoutUtility.GetRect(GUIContent.none, WbEditorSplitter.splitter, GUILayout.Height(thickness));

        if (Event.current.type == EventType.Repaint)
        {
            Color restoreColor = GUI.color;
            GUI.color = rgb;
            WbEditorSplitter.splitter.Draw(position, false, false, false, false);
            GUI.color = restoreColor;
        }
    }

    public static void SplitterTop(Color rgb, Rect rect, float thickness = 1)
    {
        // A horizontal line of the given thickness along the top edge of rect.
        Rect position = new Rect(rect.x, rect.y, rect.width, thickness);

        if (Event.current.type == EventType.Repaint)
        {
            Color restoreColor = GUI.color;
            GUI.color = rgb;
            WbEditorSplitter.splitter.Draw(position, false, false, false, false);
            GUI.color = restoreColor;
        }
    }

    public static void VerticalSplitterRight(Color rgb, Rect rect, float thickness)
    {
        // A vertical line starting at the rectangle's right edge, so it sits just outside the
        // rectangle.
        Rect position = new Rect(rect.xMax, rect.yMin, thickness, rect.height);

        if (Event.current.type == EventType.Repaint)
        {
            Color restoreColor = GUI.color;
            GUI.color = rgb;
            WbEditorSplitter.splitter.Draw(position, false, false, false, false);
            GUI.color = restoreColor;
        }
    }

    public static void VerticalSplitterLeft(Color rgb, Rect rect, float thickness)
    {
        // A vertical line along the left edge, inside the rectangle.
        Rect position = new Rect(rect.xMin, rect.yMin, thickness, rect.height);

        if (Event.current.type == EventType.Repaint)
        {
            Color restoreColor = GUI.color;
            GUI.color = rgb;
            WbEditorSplitter.splitter.Draw(position, false, false, false, false);
            GUI.color = restoreColor;
        }
    }

    /// <summary>
    /// Uses the caller's style with the default color instead of the shared style.
    /// </summary>
    public static void Splitter(float thickness, GUIStyle splitterStyle)
    {
        Rect position = GUILayoutUtility.GetRect(GUIContent.none, splitterStyle, GUILayout.Height(thickness));

        if (Event.current.type == EventType.Repaint)
        {
            Color restoreColor = GUI.color;
            GUI.color = splitterColor;
            splitterStyle.Draw(position, false, false, false, false);
            GUI.color = restoreColor;
        }
    }

    public static void Splitter(float thickness = 1)
    {
        Splitter(thickness, splitter);
    }

    public static void Splitter(Rect position)
    {
        if (Event.current.type == EventType.Repaint)
        {
            Color restoreColor = GUI.color;
            GUI.color = splitterColor;
            splitter.Draw(position, false, false, false, false);
            GUI.color = restoreColor;
        }
    }

    public static void Splitter(Rect position, Color rgb)
    {
        if (Event.current.type == EventType.Repaint)
        {
            Color restoreColor = GUI.color;
            GUI.color = rgb;
            splitter.Draw(position, false, false, false, false);
            GUI.color = restoreColor;
        }
    }
}
