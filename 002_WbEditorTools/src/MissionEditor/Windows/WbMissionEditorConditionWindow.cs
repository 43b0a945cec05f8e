/*
 * Editor window for choosing a WbMissionCondition subtype, working like
 * WbMissionEditorActionWindow. A static open reuses one instance, shows it docked or as a popup,
 * fills the lists through init and stores the callback. Each row offers an icon, a readable name
 * and an optional help marker. Clicking either button invokes OnChosen with the Type and sets
 * close so Update closes the window, and dragging a row starts a drag carrying the Type. Which
 * types are listed depends on the mission hierarchy's WbEditor flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

public class WbMissionEditorConditionWindow : EditorWindow
{

    /// <summary>
    /// open assigns this, so each call replaces the previous callback.
    /// </summary>
    public event Action<Type> OnChosen;

    static WbMissionEditorConditionWindow window;
    public bool isUtility = false;

    /// <summary>
    /// Public, and parallel by index to conditionTypesOptions and conditionTextures.
    /// </summary>
    public List<Type> conditionTypes = new List<Type>();

    /// <summary>
    /// This flags signals that the window should be closed on next OnGUI
    /// Used because Window Actions should never be triggered from unWindow
    /// </summary>
    bool close = false;

    string[] conditionTypesOptions;
    bool initalized = false;

    private List<Texture2D> conditionTextures = new List<Texture2D>();
    private Vector2 scrollPosition = Vector2.zero;

    GUIStyle buttonStyle;
    GUIStyle iconStyle;
    GUIStyle labelstyle;

    public void init()
    {
        if (initalized) return;
        // Discovery runs only while the list is empty.
        if (conditionTypes.Count == 0)
        {
            // With a hierarchy instance whose WbEditor flag is set, all condition subtypes are
            // listed with no exclusion attribute, except WbConditionWaitForWorker.
            if (WbMissionEditorMissionHierarchy.instance != null && WbMissionEditorMissionHierarchy.instance.WbEditor)
            {
                conditionTypes = WbMissionEditorHelper.getAllInheritTypes(typeof(WbMissionCondition), false, null);
                conditionTypes.Remove(typeof(WbConditionWaitForWorker));
            }
            // Used when the branch above did not run or found nothing: subtypes marked
            // WbMissionEditorNotIncluded are left out.
            if (conditionTypes.Count == 0)
            {
                conditionTypes = WbMissionEditorHelper.getAllInheritTypes(typeof(WbMissionCondition), false, typeof(WbMissionEditorNotIncluded));
            }
        }
        conditionTypesOptions = new string[conditionTypes.Count];
        // Textures are recreated on every rebuild so they stay aligned with the options by index.
        conditionTextures = new List<Texture2D>();
        for (int i = 0; i < conditionTypesOptions.Length; i++)
        {
            conditionTypesOptions[i] = conditionTypes[i].ToString();
            Texture2D tex = new Texture2D(1, 1);
            WbMissionEditorResourceManager.getIcon(ref tex, conditionTypesOptions[i] + ".png");
            conditionTextures.Add(tex);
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
                window = ScriptableObject.CreateInstance<WbMissionEditorConditionWindow>();
            else
                window = EditorWindow.GetWindow<WbMissionEditorConditionWindow>(typeof(WbMissionEditorActionWindow));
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
        window.title = "Conditions";

        // Both coordinates must be non-zero to place the window; otherwise the current position is
        // kept.
        if (positionX != 0 && positionY != 0)
        {
            // Overflow is tested against the monitor resolution while the shift uses Screen.height
            // plus 300. For example, y 700 with height 600, resolution 1080 and Screen.height 900
            // moves y up by 400 + 300, to 0.
            if (positionY + height > Screen.currentResolution.height)
                positionY -= (positionY + height) - Screen.height + 300;
            window.position = new Rect(positionX, positionY, width, height);
        }

        // init runs before the callback is stored and returns at once on an initialised instance.
        window.init();
        window.Focus();
        window.OnChosen = callback;
        if (WbMissionEditorInspector.window != null)
            WbMissionEditorInspector.window.Close();
    }
    #region GUI
    /// <summary>
    /// Called lazily from OnGUI while iconStyle is null, since GUI.skin is only usable there.
    /// Unlike in the action window, labelstyle gets no fixed width.
    /// </summary>
    public void setupGuiStyles()
    {
        iconStyle = new GUIStyle(GUI.skin.box);
        iconStyle.normal.background = null;

        buttonStyle = new GUIStyle(EditorStyles.whiteLargeLabel);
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
        // Rebuilds when the lists are empty or the options are missing; init recreates the texture
        // list itself.
        if (conditionTypes == null || conditionTypes.Count == 0 || conditionTypesOptions == null) { conditionTypes = new List<Type>(); initalized = false; init(); }

        scrollPosition = EditorGUILayout.BeginScrollView(scrollPosition);


        for (int i = 0; i < conditionTypesOptions.Length; i++)
        {

            Rect entryRect = EditorGUILayout.BeginVertical();

            EditorGUILayout.BeginHorizontal();

            if (conditionTextures[i] != null)
                if (GUILayout.Button(conditionTextures[i], iconStyle))
                {
                    // With no subscriber a click does nothing and the window stays open.
                    if (OnChosen != null)
                    {
                        OnChosen(conditionTypes[i]);
                        close = true;
                    }
                }

            // The WbCondition part is removed before SplitCamelCase, so WbConditionTimer is passed
            // on as Timer.
            if (GUILayout.Button(WbMissionEditorTextManager.SplitCamelCase(conditionTypesOptions[i].Replace("WbCondition", string.Empty)), buttonStyle))
            {
                if (OnChosen != null)
                {
                    OnChosen(conditionTypes[i]);
                    close = true;
                }
            }

            object[] attributes = conditionTypes[i].GetCustomAttributes(typeof(Description), false);

            if (attributes.Length > 0)
            {
                Description descAttribute = (Description)attributes[0];
                GUILayout.FlexibleSpace();
                Rect helpRect = EditorGUILayout.BeginVertical();
                // The rect from BeginVertical is only filled after layout, so the hover test is
                // made on Repaint. Its width is narrowed to the marker.
                helpRect.width = 20;
                GUILayout.Space(10);
                GUILayout.Button(string.Empty, WbEditorStyles.QuestionMarkStyle);
                EditorGUILayout.EndVertical();
                // The tooltip shows on Repaint while the mouse is inside the marker. Every other
                // event, Layout included, closes it.
                if (currentEvent.type == EventType.Repaint && helpRect.Contains(Event.current.mousePosition))
                    WbEditorGUI.Tooltip(descAttribute.text);
                else
                    WbEditorGUI.TooltipClose(descAttribute.text);
            }

            EditorGUILayout.EndHorizontal();
            WbEditorSplitter.Splitter(WbEditorGUIColors.boxBorder);

            // prepare start drag if dragging over box
            if (currentEvent.type == EventType.MouseDrag && entryRect.Contains(currentEvent.mousePosition))
            {
                // Only a MouseDrag inside this row's rect starts the drag, so each row drags its
                // own Type under the key "type".
                DragAndDrop.PrepareStartDrag();
                DragAndDrop.StartDrag("Dragging Condition");
                DragAndDrop.visualMode = DragAndDropVisualMode.Link;

                // visualmode and object under mouse to get hold of it lateron
                DragAndDrop.SetGenericData("type", conditionTypes[i]);
            }

            EditorGUILayout.EndVertical();
        }

        EditorGUILayout.EndScrollView();

        // force update because this window reads in hover events
        Repaint();
    }
    #endregion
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
