/*
 * Unity editor dialog that collects the settings for a new mission, checks them on every GUI pass
 * and passes them to the mission hierarchy window, which creates the mission. OnGUI redraws all
 * fields each pass; any empty or Undefined required value sets error, and error disables the
 * Create button. The building type picked limits which construction site sizes can be chosen,
 * through the connection table. When no hierarchy instance exists or it is not in WbEditor mode,
 * the id and type fields are hidden: the type is forced to Mod, and an id is generated when Create
 * is clicked.
 */
using System;
using UnityEditor;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class WbMissionEditorNewMissionWindow : EditorWindow {
	/// <summary>
	/// Holds the instance returned by GetWindow in open.
	/// </summary>
	static WbMissionEditorNewMissionWindow window;

	/// <summary>
	/// Maps each building type to its allowed site sizes; OnGUI uses the first entry as the
	/// fallback size. Undefined has no entry, and OnGUI skips the lookup for it.
	/// </summary>
	Dictionary<WbBuildingType, List<WbConstructionSiteSize>> connection;

	bool withConnectedSite = true;

	WbConstructionSiteSize constructionSiteSize = WbConstructionSiteSize._20X20;

	WbBuildingType missionBuildingType = WbBuildingType.Gatekeeper_DevelopmentArea;

	WbMissionType missionType = WbMissionType.Undefined;

	string missionId = string.Empty;
	string author = string.Empty;
	string missionHeadline = string.Empty;

	/// <summary>
	/// Recomputed from scratch on each OnGUI pass.
	/// </summary>
	bool error;

	public WbMissionEditorNewMissionWindow() {
		// Built in the constructor, so each window instance has its own table. For example, Pool
		// allows _20X30 and _40X40, while Stadium allows only _40X40.
		connection = new Dictionary<WbBuildingType, List<WbConstructionSiteSize>>() {
			{WbBuildingType.Gatekeeper_HollywoodHills, new List<WbConstructionSiteSize>() {WbConstructionSiteSize._20X30, WbConstructionSiteSize._20X20}},
			{WbBuildingType.School, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._20X20}},
			{WbBuildingType.Steam, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._20X20, WbConstructionSiteSize._20X30}},
			{WbBuildingType.Gatekeeper_Industrial, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._20X30}},
			{WbBuildingType.Gatekeeper_DevelopmentArea, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._20X20, WbConstructionSiteSize._20X30}},
			{WbBuildingType.Gatekeeper_Hotel, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._20X30}},
			{WbBuildingType.SchoolSports, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._30X50}},
			{WbBuildingType.Pool, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._20X30, WbConstructionSiteSize._40X40}},
			{WbBuildingType.Stadium, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._40X40}},
			{WbBuildingType.Gatekeeper_Home, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._20X30}},
			{WbBuildingType.Gatekeeper_CouplesApartment, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._10X25}},
			{WbBuildingType.Gatekeeper_Apartment, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._10X25}},
			{WbBuildingType.Gatekeeper_Villa, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._10X25, WbConstructionSiteSize._40X40}},
			{WbBuildingType.Training, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._20X20}},
			{WbBuildingType.Gatekeeper_Office, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._20X30}},
			{WbBuildingType.Gathering_Base, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.Invitation}},
			{WbBuildingType.Gatekeeper_CouplesHouse, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._20X20}},
			{WbBuildingType.Gathering_Gym, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._20X20}},
			{WbBuildingType.Date_Horizontal_2, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._10X25}},
			{WbBuildingType.Free_Roam, new List<WbConstructionSiteSize>(){ WbConstructionSiteSize.Empty}},
			{WbBuildingType.Date_Random_Construction_Site, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.Date}},
			{WbBuildingType.EditorTemplate, new List<WbConstructionSiteSize>(){WbConstructionSiteSize._20X20}},
		};
	}

	/// <summary>
	/// Passing true to GetWindow opens the window as a floating utility window. Any open mission
	/// inspector window is closed first.
	/// </summary>
	public static void open () {
		window = (WbMissionEditorNewMissionWindow) GetWindow(typeof(WbMissionEditorNewMissionWindow), true);
		window.title = "Create new Mission";
		if (WbMissionEditorInspector.window != null) {
			WbMissionEditorInspector.window.closeWindow();
		}
	}

	public void OnGUI () {
		Event e = Event.current;

		EditorGUILayout.Space();

		EditorGUILayout.BeginHorizontal();
		withConnectedSite = EditorGUILayout.Toggle(WbMissionEditorTextManager.getText("WithConnectedSite"), withConnectedSite);
		WbEditorGUI.HelpIcon(e, "Whether the mission is on a construction site or anywhere in the world.", null, true);
		EditorGUILayout.EndHorizontal();

		// Cleared before the checks below, so that a value corrected since the last pass no longer
		// blocks the button.
		error = false;

		EditorGUILayout.Space();

		// The id is only typed by hand in WbEditor mode; otherwise it is generated at creation.
		if (WbMissionEditorMissionHierarchy.instance != null && WbMissionEditorMissionHierarchy.instance.WbEditor) {
			missionId = EditorGUILayout.TextField("Mission Id", missionId);
			if (missionId == string.Empty) {
				GUI.color = Color.red;
				EditorGUILayout.LabelField("Mission Id must be defined!");
				GUI.color = Color.white;
				error = true;
			}
		}

		EditorGUILayout.Space();

		missionHeadline = EditorGUILayout.TextField("Headline", missionHeadline);
		if (missionHeadline == string.Empty) {
			GUI.color = Color.red;
			EditorGUILayout.LabelField("Mission Headline must be defined!");
			GUI.color = Color.white;
			error = true;
		}
		
		author = EditorGUILayout.TextField("Author", author);
		if (author == string.Empty) {
			GUI.color = Color.red;
			EditorGUILayout.LabelField("Author must be defined!");
			GUI.color = Color.white;
			error = true;
		}

		EditorGUILayout.Space();

		if (WbMissionEditorMissionHierarchy.instance != null && WbMissionEditorMissionHierarchy.instance.WbEditor) {
			missionType = (WbMissionType)EditorGUILayout.EnumPopup("Mission Type", missionType);
			if (missionType == WbMissionType.Undefined) {
				GUI.color = Color.red;
				EditorGUILayout.LabelField("Mission Type must be defined!");
				GUI.color = Color.white;
				error = true;
			}

			EditorGUILayout.Space();
		} else {
			// Outside WbEditor mode no popup is shown, and every new mission gets the Mod type.
			missionType = WbMissionType.Mod;
		}

		if (withConnectedSite) {
			if (WbMissionEditorMissionHierarchy.instance != null && WbMissionEditorMissionHierarchy.instance.WbEditor) {
				missionBuildingType = (WbBuildingType)EditorGUILayout.EnumPopup(WbMissionEditorTextManager.getText("MissionBuildingType"), missionBuildingType);
			} else {
				// Outside WbEditor mode, a fixed array of building type names, including
				// Undefined, is passed to the popup.
				missionBuildingType = (WbBuildingType)WbEditorGUI.EnumPopup(WbMissionEditorTextManager.getText("MissionBuildingType"), missionBuildingType, null, string.Empty, new string[]{"Steam", "Gatekeeper_DevelopmentArea", "Gatekeeper_HollywoodHills", "Gatekeeper_Hotel", "Gatekeeper_Industrial", "SchoolSports", "Pool", "School", "Stadium", "Training", "Undefined"}, null);
			}

			if (missionBuildingType == WbBuildingType.Undefined) {
				GUI.color = Color.red;
				EditorGUILayout.LabelField("WbBuildingType Type must be defined!");
				GUI.color = Color.white;
				error = true;
			}

			EditorGUILayout.Space();

			if (missionBuildingType != WbBuildingType.Undefined) {
				// Keeps the size valid for the current building. For example, if _20X20 was chosen
				// and the building changes to Stadium, the size resets to _40X40, the first size
				// allowed for Stadium.
				if (!connection[missionBuildingType].Contains(constructionSiteSize)) {
					constructionSiteSize = connection[missionBuildingType][0];
				}
				// The popup's options are built from the names of the sizes allowed for the
				// selected building.
				constructionSiteSize = (WbConstructionSiteSize)WbEditorGUI.EnumPopup("Construction Site Size", constructionSiteSize, null, null, connection[missionBuildingType].Select(x => x.ToString()).ToArray(), null);

				if (constructionSiteSize == WbConstructionSiteSize.Undefined) {
					GUI.color = Color.red;
					EditorGUILayout.LabelField("Construction Site Size must be defined!");
					GUI.color = Color.white;
					error = true;
				}
			}
		}

		EditorGUILayout.Space();

		// Greys out the Create button while any check above failed.
		GUI.enabled = !error;

		if (GUILayout.Button("\nCreate Mission\n")) {
			// A generated id is "mission" followed by a new GUID string, so repeated creations do
			// not share an id.
			if (WbMissionEditorMissionHierarchy.instance == null || !WbMissionEditorMissionHierarchy.instance.WbEditor) {
				missionId = "mission"+System.Guid.NewGuid().ToString();
			}
			this.RemoveNotification();
			// Opens the hierarchy when none exists, since the call below dereferences instance.
			if (WbMissionEditorMissionHierarchy.instance == null) {
				WbMissionEditorMissionHierarchy.open();
			}

			// The size and building type are passed even when withConnectedSite is off; they then
			// keep whatever values were last chosen.
			WbMissionEditorMissionHierarchy.instance.createNewMission(constructionSiteSize, missionBuildingType, missionType, missionId, author, missionHeadline);
			Close();
		}

		// Restores GUI.enabled so that later GUI drawing is not left disabled.
		GUI.enabled = true;
	}
}
