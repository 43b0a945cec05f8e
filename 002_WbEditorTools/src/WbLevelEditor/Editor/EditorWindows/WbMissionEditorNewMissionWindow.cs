using System;
using UnityEditor;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class WbMissionEditorNewMissionWindow : EditorWindow {
	static WbMissionEditorNewMissionWindow window;

	Dictionary<WbBuildingType, List<WbConstructionSiteSize>> connection;

	bool withConnectedSite = true;

	WbConstructionSiteSize constructionSiteSize = WbConstructionSiteSize.small;

	WbBuildingType missionBuildingType = WbBuildingType.Gatekeeper_DevelopmentArea;

	WbMissionType missionType = WbMissionType.MT_DEFAULT;

	string missionId = string.Empty;
	string author = string.Empty;
	string missionHeadline = string.Empty;

	bool error;

	public WbMissionEditorNewMissionWindow() {
		connection = new Dictionary<WbBuildingType, List<WbConstructionSiteSize>>() {
			{WbBuildingType.Gatekeeper_HollywoodHills, new List<WbConstructionSiteSize>() {WbConstructionSiteSize.medium, WbConstructionSiteSize.small}},
			{WbBuildingType.School, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.small}},
			{WbBuildingType.Steam, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.small, WbConstructionSiteSize.medium}},
			{WbBuildingType.Gatekeeper_Industrial, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.medium}},
			{WbBuildingType.Gatekeeper_DevelopmentArea, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.small, WbConstructionSiteSize.medium}},
			{WbBuildingType.Gatekeeper_Hotel, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.medium}},
			{WbBuildingType.SchoolSports, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.large}},
			{WbBuildingType.Pool, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.medium, WbConstructionSiteSize.huge}},
			{WbBuildingType.Stadium, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.huge}},
			{WbBuildingType.Gatekeeper_Home, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.medium}},
			{WbBuildingType.Gatekeeper_CouplesApartment, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.tiny}},
			{WbBuildingType.Gatekeeper_Apartment, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.tiny}},
			{WbBuildingType.Gatekeeper_Villa, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.tiny, WbConstructionSiteSize.huge}},
			{WbBuildingType.Training, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.small}},
			{WbBuildingType.Gatekeeper_Office, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.medium}},
			{WbBuildingType.Gathering_Base, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.invitation}},
			{WbBuildingType.Gatekeeper_CouplesHouse, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.small}},
			{WbBuildingType.Gathering_Gym, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.small}},
			{WbBuildingType.Date_Horizontal_2, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.tiny}},
			{WbBuildingType.Free_Roam, new List<WbConstructionSiteSize>(){ WbConstructionSiteSize.default_size}},
			{WbBuildingType.Date_Random_Construction_Site, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.date}},
			{WbBuildingType.EditorTemplate, new List<WbConstructionSiteSize>(){WbConstructionSiteSize.small}},
		};
	}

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

		error = false;

		EditorGUILayout.Space();

		if (WbMissionEditorMissionHierarchy.instance.WbEditor) {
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

		if (WbMissionEditorMissionHierarchy.instance.WbEditor) {
			missionType = (WbMissionType)EditorGUILayout.EnumPopup("Mission Type", missionType);
			if (missionType == WbMissionType.MT_DEFAULT) {
				GUI.color = Color.red;
				EditorGUILayout.LabelField("Mission Type must be defined!");
				GUI.color = Color.white;
				error = true;
			}

			EditorGUILayout.Space();
		} else {
			missionType = WbMissionType.MT_NORMAL_ROAM_ONLY;
		}

		if (withConnectedSite) {
			if (WbMissionEditorMissionHierarchy.instance.WbEditor) {
				missionBuildingType = (WbBuildingType)EditorGUILayout.EnumPopup(WbMissionEditorTextManager.getText("MissionBuildingType"), missionBuildingType);
			} else {
				missionBuildingType = (WbBuildingType)WbEditorGUI.EnumPopup(WbMissionEditorTextManager.getText("MissionBuildingType"), missionBuildingType, null, string.Empty, null, new string[]{"Steam", "Gatekeeper_DevelopmentArea", "Gatekeeper_HollywoodHills", "Gatekeeper_Hotel", "Gatekeeper_Industrial", "SchoolSports", "Pool", "School", "Stadium", "Training", "Undefined"});
			}

			if (missionBuildingType == WbBuildingType.Undefined) {
				GUI.color = Color.red;
				EditorGUILayout.LabelField("WbBuildingType Type must be defined!");
				GUI.color = Color.white;
				error = true;
			}

			EditorGUILayout.Space();

			if (missionBuildingType != WbBuildingType.Undefined) {
				if (!connection[missionBuildingType].Contains(constructionSiteSize)) {
					constructionSiteSize = connection[missionBuildingType][0];
				}
				constructionSiteSize = (WbConstructionSiteSize)WbEditorGUI.EnumPopup("Construction Site Size", constructionSiteSize, null, null, connection[missionBuildingType].Select(x => x.ToString()).ToArray(), null);

				if (constructionSiteSize == WbConstructionSiteSize.undefined) {
					GUI.color = Color.red;
					EditorGUILayout.LabelField("Construction Site Size must be defined!");
					GUI.color = Color.white;
					error = true;
				}
			}
		}

		EditorGUILayout.Space();

		GUI.enabled = !error;

		if (GUILayout.Button("\nCreate Mission\n")) {
			if (!WbMissionEditorMissionHierarchy.instance.WbEditor) {
				missionId = "mission"+System.Guid.NewGuid().ToString();
			}
			this.RemoveNotification();
			if (WbMissionEditorMissionHierarchy.instance == null) {
				WbMissionEditorMissionHierarchy.open();
			}

			WbMissionEditorMissionHierarchy.instance.createNewMission(constructionSiteSize, missionBuildingType, missionType, missionId, author, missionHeadline);
			Close();
		}

		GUI.enabled = true;
	}
}
