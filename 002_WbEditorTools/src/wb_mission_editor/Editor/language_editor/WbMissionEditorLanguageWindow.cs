using System;
using UnityEditor;
using UnityEngine;
using System.Collections.Generic;

//used to edit and create new language id's from a class window
public class WbMissionEditorLanguageWindow : EditorWindow {
    private int selectedSection, selectedID, selectedSearchID;
    private string currentId = string.Empty, searchString = string.Empty;
    private List<string> searchedIds = new List<string>();
    private WbTextData textData;
    private bool advancedSearch;

    private string[] searchLanguages = new string[] { "de", "en" };
    private int searchTextLanguage;

    private bool close;

    private GUIStyle searchField, searchDelete, largeWhiteLabel;
    public static WbMissionEditorLanguageWindow instance;

    public event System.Action<string> OnChosen;


    void setupGUIStyle() {
        searchField = GUI.skin.FindStyle("ToolbarSeachTextField");
        searchDelete = GUI.skin.FindStyle("ToolbarSeachCancelButton");
        largeWhiteLabel = EditorStyles.whiteLargeLabel;
        largeWhiteLabel.fixedHeight = 25;
    }


    //opens this editor with params: currentID, positionX, positionY, width height
    public static String open(string currentId, float positionX = 0, float positionY = 0, float width = 500, float height = 750) {
        if (instance == null) {
            instance = ScriptableObject.CreateInstance<WbMissionEditorLanguageWindow>();
        }
        instance.ShowUtility(); //open in new window
        instance.currentId = currentId;

        if (positionX != 0 && positionY != 0 && positionX < Screen.width - width) { //set position and size if not null
            instance.position = new Rect(positionX, positionY, width, height);
        }
        instance.Repaint();     //refresh/repaint the window
        instance.Focus();       //give keyboard focus
        
        instance.title = "Language Editor";     //set the title
        instance.name = "Language Editor";      //set the name

        return string.Empty;
    }

    //called upon destruction/close of the window
    void OnDestroy() {
        currentId = string.Empty;
        if (instance != null) {
            instance.OnChosen = null;
        }
    }


    bool search, entry;
    private string newId = string.Empty, newDe = string.Empty, newEn = string.Empty, newSection = string.Empty;
    private bool id = true;

    //is called once for each event made by input/changing focus of different windows
    void OnGUI() {
        if (EditorApplication.isCompiling) {
            close = true;
        }
        drawLanguageIdInput();
    }

    public void Update() {
        if (close) {
            close = false;
            Close();
        }
    }

    //draw the GUI for the language id input
    public void drawLanguageIdInput() {
    }
}
