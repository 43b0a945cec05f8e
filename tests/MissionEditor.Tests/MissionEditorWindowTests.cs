// Job E1 from the start a user takes: the menu items of the Mission Editor, run by the editor host in-process.
using System;
using System.IO;
using UnityEditor;
using UnityEngine;
using Xunit;

public class MissionEditorWindowTests : TempProject
{
	[Fact]
	public void openHooksToTheMissionAndShowsItsTotalsAndCloseClosesTheWindow()
	{
		GameObject missionObject = new GameObject("Mission");
		WbMission mission = missionObject.AddComponent<WbMission>();

		// Opening the editor with a mission in the scene offers the hook button and places a scene
		// helper under the mission.
		string shown = EditorHost.Run("menu Mission Editor/Open\nframe\nshow");
		Assert.Contains("== Mission Editor", shown);
		Assert.Contains("Button \"Hook to Mission\"", shown);
		Assert.NotNull(missionObject.GetComponentInChildren<WbMissionEditorSceneHelper>());

		// two stages with profit and experience, one asking for three walls from a retailer of the scene helper's locations
		WbLocationRetailer retailer = new GameObject("Shop").AddComponent<WbLocationRetailer>();
		// The retailer sits under the location manager, so its 800 ¢ Wall01 prices the delivered
		// walls: 3 × 800 = 2400 ¢ to pay.
		retailer.transform.parent = WbLocationManager.instance.transform;
		retailer.retailerPortfolio.Add(new WbLocationRetailerCategory { categoryItems = { new WbLocationRetailerItem { itemName = "Wall01", itemPrice = 800 } } });
		EditorHost.Run("click Add Stage\nframe\nclick Add Stage\nframe");
		mission.subMissions[0].profit = 100; mission.subMissions[0].experience = 5;
		mission.subMissions[1].profit = -30; mission.subMissions[1].experience = 7;
		WbConditionDeliverCargo deliver = (WbConditionDeliverCargo)WbMissionEditorMissionHierarchy.instance.addCondition(
			WbMissionEditorMissionHierarchy.findNodeOfObject(mission.subMissions[1]), typeof(WbConditionDeliverCargo));
		deliver.cargoId = "Wall01"; deliver.cargoAmount = 3;
		shown = EditorHost.Run("frame\nshow Mission Editor");
		// Totals add over the stages: 100 + (-30) = +70 ¢ and 5 + 7 = 12 XP.
		Assert.Contains("Total ¢: +70", shown);
		Assert.Contains("Total XP: 12", shown);
		Assert.Contains("To Pay:\n2400 ¢", shown);

		shown = EditorHost.Run("menu Mission Editor/Close\nframe\nshow");
		Assert.DoesNotContain("== Mission Editor", shown);
	}
}
