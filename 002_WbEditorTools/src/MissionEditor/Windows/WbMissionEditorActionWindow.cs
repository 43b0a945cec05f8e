/*
 * Editor window listing every WbMissionAction subtype that WbMissionEditorHelper finds, each as an
 * icon, a readable name and an optional help marker. Callers go through the static open, which
 * reuses one shared instance, shows it docked or as a popup, fills the lists through init and
 * stores the callback. Clicking an entry invokes OnChosen with its Type and sets close, and Update
 * then closes the window. Dragging an entry starts a drag carrying the Type, and a popup instance
 * also closes when it loses focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

public class WbMissionEditorActionWindow : EditorWindow
{

    /// <summary>
    /// open assigns rather than adds to this, so only the latest caller's callback is invoked.
    /// </summary>
    public event Action<Type> OnChosen;

    /// <summary>
    /// Shared instance used by open; a new one is made only while this is null.
    /// </summary>
    static WbMissionEditorActionWindow window;
    public bool isUtility = false;

    /// <summary>
    /// actionTypes, actionTypesOptions and actionTextures are parallel: entry i of each refers to
    /// the same action type.
    /// </summary>
    List<Type> actionTypes = new List<Type>();

    /// <summary>
    /// This flags signals that the window should be closed on next OnGUI
    /// Used because Window Actions should never be triggered from unWindow
    /// </summary>
    bool close = false;

    string[] actionTypesOptions;
    bool initalized = false;

    private List<Texture2D> actionTextures = new List<Texture2D>();
    private Vector2 scrollPosition = Vector2.zero;

    GUIStyle buttonStyle;
    GUIStyle iconStyle;
    GUIStyle labelstyle;

    public void init()
    {
        // Repeat calls from open return here; OnGUI clears the flag to force a rebuild.
        if (initalized) return;
        // A list that is already filled is kept, so type discovery runs only for an empty list.
        if (actionTypes.Count == 0)
        {
            actionTypes = WbMissionEditorHelper.getAllInheritTypes(typeof(WbMissionAction), false, typeof(WbMissionEditorNotIncluded));
        }
        actionTypesOptions = new string[actionTypes.Count];
        for (int i = 0; i < actionTypesOptions.Length; i++)
        {
            actionTypesOptions[i] = actionTypes[i].ToString();
            // A 1x1 texture is made for each entry and passed by ref to getIcon, which can replace
            // it.
            Texture2D tex = new Texture2D(1, 1);
            WbMissionEditorResourceManager.getIcon(ref tex, actionTypesOptions[i] + ".png");
            actionTextures.Add(tex);
        }
        initalized = true;
    }

    public void OnLostFocus()
    {
        // Only popups close on lost focus. The flag defers Close to Update.
        if (isUtility)
        {
            close = true;
            Repaint();
        }
    }

    public static void open(Action<Type> callback, float positionX = 0, float positionY = 0, bool utility = false, float width = 300, float height = 600)
    {
        if (window == null)
        {
            if (utility)
                window = ScriptableObject.CreateInstance<WbMissionEditorActionWindow>();
            else
                window = EditorWindow.GetWindow<WbMissionEditorActionWindow>(typeof(WbMissionEditorConditionWindow));
        }
        if (!utility)
        {
            window.isUtility = false;
            window.Show();
        }
        else
        {
            window.isUtility = true;
            window.ShowPopup();
        }
        window.title = "Actions";

        // Both coordinates must be non-zero to place the window; a zero in either keeps the
        // current position.
        if (positionX != 0 && positionY != 0)
        {
            // Shifts the window up so its bottom meets Screen.height. For example, y 500 with
            // height 600 on a 900 screen becomes y 300.
            if (positionY + height > Screen.height)
                positionY -= (positionY + height) - Screen.height;
            window.position = new Rect(positionX, positionY, width, height);
        }
        // init runs before the callback is stored, and on a reused, initialised instance it
        // returns at once.
        window.init();
        window.Focus();
        window.OnChosen = callback;
        // Any open mission inspector window is closed while this chooser is shown.
        if (WbMissionEditorInspector.window != null)
            WbMissionEditorInspector.window.Close();
    }


    /// <summary>
    /// Builds styles from GUI.skin, which is only usable inside OnGUI, so OnGUI calls this lazily
    /// while iconStyle is null.
    /// </summary>
    public void setupGuiStyles()
    {
        iconStyle = new GUIStyle(GUI.skin.box);
        iconStyle.normal.background = null;

        buttonStyle = new GUIStyle(EditorStyles.whiteLargeLabel);
        // Without a Pro license the text is set to black instead of the white of whiteLargeLabel.
        if (!Application.HasProLicense())
        {
            buttonStyle.normal.textColor = Color.black;
        }
        buttonStyle.fontStyle = FontStyle.Bold;
        buttonStyle.wordWrap = true;
        buttonStyle.alignment = TextAnchor.MiddleLeft;
        buttonStyle.stretchWidth = true;
        buttonStyle.stretchHeight = true;

        labelstyle = new GUIStyle(GUI.skin.label);
        labelstyle.fixedWidth = Screen.width * 0.5f - 6;
        labelstyle.wordWrap = true;
    }

    public void OnGUI()
    {
        if (EditorApplication.isCompiling)
        {
            close = true;
        }
        Event currentEvent = Event.current;
        if (iconStyle == null) setupGuiStyles();
        // Rebuilds when the lists are empty or the options are missing. Textures are cleared first
        // because init only appends to them.
        if (actionTypes == null || actionTypes.Count == 0 || actionTypesOptions == null) { actionTypes = new List<Type>(); actionTextures = new List<Texture2D>(); initalized = false; init(); }

        scrollPosition = EditorGUILayout.BeginScrollView(scrollPosition);

        for (int i = 0; i < actionTypesOptions.Length; i++)
        {

            Rect entryRect = EditorGUILayout.BeginVertical();

            EditorGUILayout.BeginHorizontal();

            if (actionTextures[i] != null)
                if (GUILayout.Button(actionTextures[i], iconStyle))
                {
                    // With no subscriber a click does nothing and the window stays open.
                    if (OnChosen != null)
                    {
                        OnChosen(actionTypes[i]);
                        close = true;
                    }
                }

            // The WbAction part is removed before SplitCamelCase, so WbActionMoveTruck is passed
            // on as MoveTruck.
            if (GUILayout.Button(WbMissionEditorTextManager.SplitCamelCase(actionTypesOptions[i].Replace("WbAction", string.Empty)), buttonStyle))
            {
                if (OnChosen != null)
                {
                    OnChosen(actionTypes[i]);
                    close = true;
                }
            }

            object[] attributes = actionTypes[i].GetCustomAttributes(typeof(Description), false);

            if (attributes.Length > 0)
            {
                Description descAttribute = (Description)attributes[0];
                GUILayout.FlexibleSpace();
                Rect helpRect = EditorGUILayout.BeginVertical();
                // The rect from BeginVertical is only filled after layout, so the hover test
                // happens on Repaint. Its width is narrowed to the marker.
                helpRect.width = 20;
                GUILayout.Space(10);
                GUILayout.Button(string.Empty, WbEditorStyles.QuestionMarkStyle);
                EditorGUILayout.EndVertical();

                // The tooltip shows on Repaint while the mouse is inside the marker and closes on
                // any other event except Layout.
                if (currentEvent.type == EventType.Repaint && helpRect.Contains(Event.current.mousePosition))
                    WbEditorGUI.Tooltip(descAttribute.text);
                else if (currentEvent.type != EventType.Layout)
                    WbEditorGUI.TooltipClose(descAttribute.text);
            }

            EditorGUILayout.EndHorizontal();
            WbEditorSplitter.Splitter(WbEditorGUIColors.boxBorder);

            // A mouse drag inside an entry starts a drag whose generic data key "type" holds the
            // action Type for the drop target to read.
            if (currentEvent.type == EventType.MouseDrag && entryRect.Contains(currentEvent.mousePosition))
            {

                DragAndDrop.PrepareStartDrag();
                DragAndDrop.StartDrag("Dragging Action");
                DragAndDrop.visualMode = DragAndDropVisualMode.Link;

                DragAndDrop.SetGenericData("type", actionTypes[i]);
            }

            EditorGUILayout.EndVertical();
        }

        EditorGUILayout.EndScrollView();

        // force update because this window reads in hover events
        Repaint();
    }

    public void Update()
    {
        // Closing here rather than inside OnGUI is the purpose of the close flag.
        if (close)
        {
            close = false;
            Close();
        }
    }
}
