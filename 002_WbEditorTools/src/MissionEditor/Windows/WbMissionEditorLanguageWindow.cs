/*
 * An editor utility window for picking a localisation id: by section, by searching the ids or
 * their German or English texts, or by adding a new entry to the localisation file. open reuses
 * one static instance, sets currentId and shows it. OnGUI redraws everything on each event, and
 * the first draw loads loca.data into textData. Choosing an id raises OnChosen and sets close, and
 * Update then closes the window on a later editor tick; a script recompile seen in OnGUI closes it
 * the same way.
 */
using System;
using UnityEditor;
using UnityEngine;
using System.Collections.Generic;

//used to edit and create new language id's from a class window
public class WbMissionEditorLanguageWindow : EditorWindow {
    /// <summary>
    /// selectedSection and selectedID index into the section list and that section's ids, and
    /// selectedSearchID indexes searchedIds; none of them is reset when its list changes.
    /// </summary>
    private int selectedSection, selectedID, selectedSearchID;
    private string currentId = string.Empty, searchString = string.Empty;
    private List<string> searchedIds = new List<string>();
    private WbTextData textData;
    private bool advancedSearch;

    /// <summary>
    /// In the text search, index 0 filters on the de text and any other index on the en text.
    /// </summary>
    private string[] searchLanguages = new string[] { "de", "en" };
    private int searchTextLanguage;

    /// <summary>
    /// Lets OnGUI ask for a close without calling Close while drawing; Update acts on it.
    /// </summary>
    private bool close;

    private GUIStyle searchField, searchDelete, largeWhiteLabel;
    public static WbMissionEditorLanguageWindow instance;

    public event System.Action<string> OnChosen;


    /// <summary>
    /// Called from drawLanguageIdInput the first time searchField is null, so the skin lookups
    /// happen inside OnGUI.
    /// </summary>
    void setupGUIStyle() {
        searchField = GUI.skin.FindStyle("ToolbarSeachTextField");
        searchDelete = GUI.skin.FindStyle("ToolbarSeachCancelButton");
        largeWhiteLabel = new GUIStyle(EditorStyles.whiteLargeLabel);
        largeWhiteLabel.fixedHeight = 25;
    }


    //opens this editor with params: currentID, positionX, positionY, width height
    public static String open(string currentId, float positionX = 0, float positionY = 0, float width = 500, float height = 750) {
        // A later call reuses the existing window and only replaces currentId and, possibly, the
        // position.
        if (instance == null) {
            instance = ScriptableObject.CreateInstance<WbMissionEditorLanguageWindow>();
        }
        instance.ShowUtility(); //open in new window
        instance.currentId = currentId;

        // The rect is applied only when both coordinates are nonzero and the window fits: with
        // width 500, positionX 1000 needs Screen.width above 1500.
        if (positionX != 0 && positionY != 0 && positionX < Screen.width - width) { //set position and size if not null
            instance.position = new Rect(positionX, positionY, width, height);
        }
        instance.Repaint();     //refresh/repaint the window
        instance.Focus();       //give keyboard focus
        
        instance.title = "Language Editor";     //set the title
        instance.name = "Language Editor";      //set the name

        // The chosen id comes back through OnChosen, not through this return value.
        return string.Empty;
    }

    //called upon destruction/close of the window
    void OnDestroy() {
        currentId = string.Empty;
        if (instance != null) {
            // Drops every handler attached to the shared instance when the window goes away.
            instance.OnChosen = null;
        }
    }


    bool showSearch, showNewEntry;
    private string newId = string.Empty, newDe = string.Empty, newEn = string.Empty, newSection = string.Empty;
    private bool showSections = true;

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
        if (searchField == null) {
            setupGUIStyle();
        }
        string path = Application.streamingAssetsPath + System.IO.Path.DirectorySeparatorChar + "Localisation" + System.IO.Path.DirectorySeparatorChar + "loca.data";
        if (textData == null) {
            // Read once per window; updateSectionIds fills the sections and lookups used below.
            textData = WbSerializeManager.Deserialize<WbTextData>(path, true, true);
            textData.updateSectionIds();
        }
        EditorGUILayout.LabelField("Current ID: " + currentId, largeWhiteLabel);

        //choose an id by its section
        showSections = EditorGUILayout.Foldout(showSections, "Sections");
        if (showSections) {
            selectedSection = EditorGUILayout.Popup("Section", selectedSection, textData.sections.ToArray());
            // The popups return the stored index, which can be out of range after the list
            // changes, so it is checked before use.
            if (selectedSection >= 0 && selectedSection < textData.sections.Count) {
                List<string> sectionIds = textData.sectionToIDs[textData.sections[selectedSection]];
                selectedID = EditorGUILayout.Popup("ID", selectedID, sectionIds.ToArray());
                if (selectedID >= 0 && selectedID < sectionIds.Count) {
                    drawEntry(sectionIds[selectedID]);
                }
            }
        }

        //search the ids, or the texts of one language
        showSearch = EditorGUILayout.Foldout(showSearch, "Search");
        if (showSearch) {
            EditorGUILayout.BeginHorizontal();
            searchString = EditorGUILayout.TextField(searchString, searchField);
            if (GUILayout.Button(string.Empty, searchDelete)) {
                searchString = string.Empty;
            }
            EditorGUILayout.EndHorizontal();
            advancedSearch = EditorGUILayout.Toggle("Search in Texts", advancedSearch);
            if (advancedSearch) {
                searchTextLanguage = EditorGUILayout.Popup("Language", searchTextLanguage, searchLanguages);
            }
            // An empty searchString matches nothing. Otherwise the id, or with text search the de
            // or en text, must contain it ignoring case: "intro" finds "Intro_01".
            searchedIds = textData.ids.FindAll(textId => searchString.Length > 0 && (!advancedSearch ? textId : searchTextLanguage == 0 ? textData.idsToEntry[textId].de : textData.idsToEntry[textId].en).IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0);
            selectedSearchID = EditorGUILayout.Popup("Found", selectedSearchID, searchedIds.ToArray());
            if (selectedSearchID >= 0 && selectedSearchID < searchedIds.Count) {
                drawEntry(searchedIds[selectedSearchID]);
            }
        }

        //new entry, written back to the localisation file
        showNewEntry = EditorGUILayout.Foldout(showNewEntry, "New Entry");
        if (showNewEntry) {
            newSection = EditorGUILayout.TextField("Section", newSection);
            newId = EditorGUILayout.TextField("ID", newId);
            newDe = EditorGUILayout.TextField("de", newDe);
            newEn = EditorGUILayout.TextField("en", newEn);
            // Add stays disabled until section and id are filled in and the id is not already
            // used.
            GUI.enabled = newSection.Length > 0 && newId.Length > 0 && !textData.ids.Contains(newId);
            if (GUILayout.Button("Add Entry")) {
                // us and empty are given the English text.
                textData.entrys.Add(new WbTextDataEntrys { section = newSection, key = newId, de = newDe, en = newEn, us = newEn, empty = newEn });
                // The file is saved before the lookups are rebuilt and WbTextManager.textEntrys is
                // cleared; choose then selects the new id and closes the window.
                WbSerializeManager.Serialize(textData, path, true, true);
                textData.updateSectionIds();
                WbTextManager.textEntrys = null;
                choose(newId);
            }
            GUI.enabled = true;
        }
    }

    //texts of an id and the button to choose it
    void drawEntry(string textId) {
        EditorGUILayout.LabelField("de: " + textData.idsToEntry[textId].de);
        EditorGUILayout.LabelField("en: " + textData.idsToEntry[textId].en);
        if (GUILayout.Button("Choose " + textId)) {
            choose(textId);
        }
    }

    /// <summary>
    /// Records the id, notifies any listener, and leaves the closing to Update.
    /// </summary>
    void choose(string textId) {
        currentId = textId;
        if (OnChosen != null) {
            OnChosen(textId);
        }
        close = true;
    }
}
