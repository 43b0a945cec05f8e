// Runtime jobs R2, R3, R5, R6, R7: a mission built by the project's own WbMissionData.createMission, run in the host's play mode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test, so the constructor and Dispose wrap every test. Each
/// test starts in play mode with no scene objects or event subscriptions left over from the test
/// before.
/// </summary>
public class MissionRunTests : IDisposable
{
	public MissionRunTests()
	{
		// The host is reset and events are cleared before play starts, so the play session begins
		// on an empty scene.
		EditorHost.Reset();
		WbEventManager.clearData();
		EditorHost.Run("play");
	}

	/// <summary>
	/// This is also called from inside conditionsWhoseOwnTerrainFailsToLoadKeepTheSiteTerrain
	/// between rounds, and xUnit calls it again after that test, so it runs more than once on the
	/// same instance.
	/// </summary>
	public void Dispose()
	{
		EditorHost.Reset();
		WbEventManager.clearData();
	}

	/// <summary>
	/// keyValues is read in pairs: the even index is the key and the next one is its value. For
	/// example ("seconds", "1") gives a single parameter seconds=1. An odd count indexes past the
	/// end on the last key. All values stay strings here.
	/// </summary>
	static WbMissionConditionData condition(string type, string id, params string[] keyValues)
	{
		WbMissionConditionData c = new WbMissionConditionData { type = type, conditionId = id };
		for (int i = 0; i < keyValues.Length; i += 2)
			c.parameter.Add(new WbMissionParameterData { key = keyValues[i], value = keyValues[i + 1] });
		return c;
	}

	/// <summary>
	/// This pairs keys and values the same way as condition, but for an action's parameters.
	/// </summary>
	static WbMissionActionData action(string type, string id, params string[] keyValues)
	{
		WbMissionActionData a = new WbMissionActionData { type = type, actionId = id };
		for (int i = 0; i < keyValues.Length; i += 2)
			a.parameter.Add(new WbMissionParameterData { key = keyValues[i], value = keyValues[i + 1] });
		return a;
	}

	/// <summary>
	/// The empty site id means the mission is built without a construction site.
	/// </summary>
	static WbMission mission(params WbMissionConditionData[][] stages)
	{
		return mission("", stages);
	}

	/// <summary>
	/// Stage i gets id "s"+i, profit 1000*(i+1) and experience 10*(i+1). For two stages that is
	/// 1000 and 2000 profit and 10 and 20 XP, so the totals are 3000 and 30, as
	/// missionRunsItsStagesInOrderAndFinishes expects.
	/// </summary>
	static WbMission mission(string siteId, params WbMissionConditionData[][] stages)
	{
		WbMissionData data = new WbMissionData { missionId = "testMission" };
		for (int i = 0; i < stages.Length; i++)
		{
			WbSubMissionData sub = new WbSubMissionData { submissionId = "s" + i, profit = 1000 * (i + 1), experience = 10 * (i + 1) };
			sub.conditions.AddRange(stages[i]);
			data.subMissions.Add(sub);
		}
		// The mission comes from the data's own createMission, with the site id as the last
		// argument.
		return data.createMission(null, null, "", siteId);
	}

	// the game's part, as the host's mission command sets it up: a registered construction site on the 20x20 digging terrain
	// (21 x 21 vertices, 1 m apart, centre 220), which registers under an id from the site's once it is set up
	static WbConstructionSite constructionSite()
	{
		WbConstructionSite site = new GameObject("ConstructionSite").AddComponent<WbConstructionSite>();
		// The site is registered first because the terrain's id on the next lines is built from
		// the site's restorableObjectId. Building the site the same way after a reset therefore
		// gives the terrain the same key as the stored one.
		site.registerSite();
		site.earthLogicParent = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("DiggingTerrain_2x2"))).GetComponent<WbEarthLogicParent>();
		site.earthLogicParent.restorableObjectId = site.restorableObjectId + "_diggingTerrain";
		site.earthLogicParent.StartSetup(site, true);
		return site;
	}

	/// <summary>
	/// Stage one waits 1 s. Stage two needs the gateOpened event and also holds a 100 s wait marked
	/// NotImportant, which must not hold the stage open.
	/// </summary>
	[Fact]
	public void missionRunsItsStagesInOrderAndFinishes()
	{
		WbMission m = mission(
			new[] { condition("WbConditionWaitForSeconds", "wait", "seconds", "1") },
			new[] { condition("WbConditionEventTrigger", "ev", "eventName", "gateOpened"), condition("WbConditionWaitForSeconds", "optional", "seconds", "100", "priority", "NotImportant") });
		// Progress and required cargo are checked before startMission to cover a mission that has
		// not run yet.
		Assert.Equal(0f, m.getCurrentSubMissionProgress());   // not started yet
		Assert.Empty(m.getRequiredCargoObjects());
		m.startMission();
		Assert.Equal(WbMissionState.Active, m.state);
		Assert.Equal(WbMissionState.Active, m.subMissions[0].state);
		Assert.Equal(WbMissionState.Inactive, m.subMissions[1].state);
		// Just after the start, only stage one counts: 1000 profit and 10 XP.
		Assert.Equal(1000, m.getOverallProfit());
		Assert.Equal(10, m.getOverallExperience());

		// 1.2 s passes the 1 s wait, so stage one is Done and the index moves to stage one's
		// successor.
		EditorHost.Run("wait 1.2");
		Assert.Equal(WbMissionState.Done, m.subMissions[0].state);
		Assert.Equal(1, m.currentSubMissionIndex);
		Assert.Equal(WbMissionConditionState.Active, m.subMissions[1].conditions[0].state);
		// One of two stages is done, so progress is 1/2 = 0.5.
		Assert.Equal(0.5f, m.getMissionProgress());

		// The stage ends on the event within three frames, even though the optional 100 s wait is
		// still far from done.
		EditorHost.Run("event gateOpened\nframe 3");
		Assert.Equal(WbMissionState.Done, m.subMissions[1].state);
		Assert.Equal(WbMissionState.Done, m.state);
		Assert.Equal(1f, m.getMissionProgress());
		// 1000 + 2000 profit and 10 + 20 XP once both stages are done.
		Assert.Equal(3000, m.getOverallProfit());
		Assert.Equal(30, m.getOverallExperience());
	}

	[Fact]
	public void eventsReachSubscribersOnceLaterOrUntilCleared()
	{
		new GameObject("Events").AddComponent<WbEventManager>();
		List<string> calls = new List<string>();
		// There are three kinds of subscription: one answers every raise, one answers only the
		// first, and one answers once after 1 s.
		WbEventManager.subscribeEvent("load", p => calls.Add("every " + p.getValue<string>("what")));
		WbEventManager.subscribeOneShotEvent("load", p => calls.Add("once"));
		WbEventManager.subscribeTimedEvent("later", p => calls.Add("timed"), 1f);
		// The first load gives "every sand" and then "once". The second load gives only "every
		// stone" because the one-shot is used up. After 0.5 s the timed call has not come yet.
		EditorHost.Run("event load what=sand\nevent load what=stone\nevent later\nwait 0.5");
		Assert.Equal(new[] { "every sand", "once", "every stone" }, calls);
		// 0.5 + 0.7 = 1.2 s is past the 1 s delay, so "timed" is now the last call.
		EditorHost.Run("wait 0.7");
		Assert.Equal("timed", calls.Last());
		// clearData drops every subscription, so raising load again adds nothing and the count
		// stays at 4.
		WbEventManager.clearData();
		EditorHost.Run("event load what=clay");
		Assert.Equal(4, calls.Count);

		// A one-shot handler that subscribes a new one-shot to the same event while it runs. Three
		// raises must give "ready", then "ready again", then nothing.
		WbEventManager.subscribeOneShotEvent("ready", p => { calls.Add("ready"); WbEventManager.subscribeOneShotEvent("ready", q => calls.Add("ready again")); });
		WbEventManager.subscribeTimedEvent("later", p => calls.Add("timed"), 1f);
		// later is raised twice, 0.3 s apart, and more than 1 s passes after each. Only one
		// "timed" entry may follow, and the subscribe-inside-handler case must not throw.
		string shown = EditorHost.Run("event ready\nevent ready\nevent ready\nevent later\nwait 0.3\nevent later\nwait 1.5");
		Assert.DoesNotContain("Exception", shown);
		Assert.Equal(new[] { "ready", "ready again", "timed" }, calls.Skip(4));
	}

	[Fact]
	public void storedMissionComesBackAndRunsOn()
	{
		WbMission m = mission(
			new[] { condition("WbConditionWaitForSeconds", "wait", "seconds", "0.1") },
			new[] { condition("WbConditionEventTrigger", "ev", "eventName", "gateOpened") });
		// 0.5 s passes the 0.1 s wait, so the stored state has stage one Done and stage two
		// active.
		m.startMission();
		EditorHost.Run("wait 0.5");
		// The state is stored as the game saves it: each restorable object's parameter string,
		// keyed by its id. The mission's own component is included because it sits on the same
		// GameObject.
		Dictionary<string, string> stored = m.GetComponentsInChildren<WbRestorableObject>().ToDictionary(r => r.restorableObjectId, r => r.getParametersString());
		WbMissionData data = m.missionData;
		// The old mission is destroyed and subscriptions are cleared, so only the restored mission
		// can answer gateOpened at the end.
		UnityEngine.Object.DestroyImmediate(m.gameObject);
		WbEventManager.clearData();

		WbMission restored = data.createMission();
		// Every id the rebuilt mission makes must already be in stored, otherwise the lookup
		// throws. The rebuild has to reproduce the same ids, such as mission_0.
		foreach (WbRestorableObject r in restored.GetComponentsInChildren<WbRestorableObject>())
			r.setParameters(stored[r.restorableObjectId]);
		Assert.Same(restored, WbRestorableObject.registeredObjects["mission_0"]);
		Assert.Equal(WbMissionState.Active, restored.state);
		Assert.Equal(1, restored.currentSubMissionIndex);
		Assert.Equal(WbMissionState.Done, restored.subMissions[0].state);
		Assert.Equal(WbMissionConditionState.Done, restored.subMissions[0].conditions[0].state);
		Assert.Equal(WbMissionConditionState.Active, restored.subMissions[1].conditions[0].state);

		EditorHost.Run("event gateOpened\nframe 3");
		Assert.Equal(WbMissionState.Done, restored.state);
	}

	// a mission that the game's part started, stored the way the game saves (each registered object's parameters) and
	// restored into a fresh scene the way it loads a save: the same site, createMission with its id, then setParameters on
	// each object with a stored id, the terrain before its setup is done; dug heights and both progresses come back
	[Fact]
	public void storedMissionComesBackOnTheSiteTerrainAndDiggingEnds()
	{
		// 441 entries cover the 21 x 21 vertices. Index 220 = 10*21 + 10 is the centre, and it is
		// the only vertex with a target, at -1.
		float[] heights = new float[441];
		bool[] set = new bool[441];
		heights[220] = -1f;
		set[220] = true;
		WbMissionData data = new WbMissionData { missionId = "dig", missionSize = WbConstructionSiteSize._20X20 };
		WbSubMissionData stage = new WbSubMissionData { submissionId = "s0" };
		stage.conditions.Add(condition("WbConditionDigging", "dig", "targetHeights", WbUtility.getString(heights), "targetHeightsSet", WbUtility.getString(set)));
		// The mark points are corners of a square around the centre, four vertices out on each
		// side: 176 = 8*21+8, 180 = 8*21+12, 264 = 12*21+12, 260 = 12*21+8.
		stage.conditions.Add(condition("WbConditionUnloadBulk", "unload", "functionCategory", "Excavator", "targetAmount", "-0.04", "markPointIndices", WbUtility.getString(new List<int> { 176, 180, 264, 260 })));
		data.subMissions.Add(stage);
		// A unique temporary .wbm is written and then loaded by the host's mission command, which
		// sets up the site as the game does. The file is deleted once the frames have run.
		string path = Path.Combine(Path.GetTempPath(), "stored_" + Guid.NewGuid().ToString("N") + ".wbm");
		data.Create(path);
		data.DoWrite();
		data.Close();
		EditorHost.Run("mission " + path + "\nframe 5");
		File.Delete(path);
		WbMission m = UnityEngine.Object.FindObjectOfType<WbMission>();
		WbEarthLogicVertex centre = m.connectedSite.earthLogicParent.EarthVertices[220];
		// The centre is lowered by half its target depth by an Excavator, so both the digging and
		// the unload conditions see it.
		centre.setPosition(centre.startPosition + new Vector3(0, -0.5f, 0), functionCategory: WbVehicleFunctionCategory.Excavator);
		EditorHost.Run("frame 5");   // the terrain smooths the dug vertex with its neighbours
		float[] dugHeights = m.connectedSite.earthLogicParent.EarthVertices.Select(v => v.worldPosition.y).ToArray();
		float progress = m.subMissions[0].conditions[0].ConditionProgress;
		// Smoothing moves the neighbours too, so the digging progress is only held to a range, not
		// an exact value.
		Assert.InRange(progress, 0.1f, 0.5f);
		Assert.Equal(0.5f, m.subMissions[0].conditions[1].ConditionProgress, 5);
		// The state is taken from every registered object, not only the mission's children, so the
		// site and its terrain are included. Destroyed Unity objects compare equal to null and are
		// skipped.
		Dictionary<string, string> stored = WbRestorableObject.registeredObjects.Values.Where(r => r != null).ToDictionary(r => r.restorableObjectId, r => r.getParametersString());

		EditorHost.Reset();
		WbEventManager.clearData();
		EditorHost.Run("play");
		// The site is made again the same way, so its id and the terrain's id match the stored
		// keys.
		WbConstructionSite site = constructionSite();
		WbMission restored = data.createMission(null, null, "", site.restorableObjectId);
		// Objects whose id was not stored keep their fresh state.
		foreach (WbRestorableObject r in UnityEngine.Object.FindObjectsOfType<WbRestorableObject>())
			if (stored.ContainsKey(r.restorableObjectId))
				r.setParameters(stored[r.restorableObjectId]);
		EditorHost.Run("frame 5");
		// Every dug height comes back exactly, both on the logic vertices and in the first
		// ground's mesh.
		Assert.Equal(dugHeights, site.earthLogicParent.EarthVertices.Select(v => v.worldPosition.y));
		Assert.Equal(dugHeights.Take(441), site.earthLogicParent.grounds[0].Mesh.vertices.Select(v => v.y));
		WbMissionCondition dig = restored.subMissions[0].conditions[0];
		Assert.Equal(progress, dig.ConditionProgress);
		Assert.Equal(0.5f, restored.subMissions[0].conditions[1].ConditionProgress, 5);

		centre = site.earthLogicParent.EarthVertices[220];
		// Reaching the full -1 target must still end the restored digging condition.
		centre.setPosition(centre.startPosition + new Vector3(0, -1f, 0));
		EditorHost.Run("frame");
		Assert.Equal(WbMissionConditionState.Done, dig.state);
	}

	// Unload Bulk and Rolling holding the site's terrain already, as the editor gives it them when they are added
	[Fact]
	public void unloadBulkAndRollingCheckTheTerrainTheyHold()
	{
		WbConstructionSite site = constructionSite();
		bool[] compress = new bool[441];
		compress[220] = true;
		WbMission m = mission(site.restorableObjectId, new[] {
			condition("WbConditionUnloadBulk", "unload", "functionCategory", "Excavator", "targetAmount", "-0.04", "markPointIndices", WbUtility.getString(new List<int> { 176, 180, 264, 260 })),
			condition("WbConditionRolling", "roll", "targetCompression", WbUtility.getString(compress), "targetCompressionSet", WbUtility.getString(compress)) });
		List<WbMissionCondition> c = m.subMissions[0].conditions;
		((WbConditionUnloadBulk)c[0]).earthLogicParent = ((WbConditionRolling)c[1]).earthLogicParent = site.earthLogicParent;
		m.startMission();
		EditorHost.Run("frame 5");
		WbEarthLogicVertex centre = site.earthLogicParent.EarthVertices[220];
		// Lowering the centre by 0.5 with an Excavator and compressing it meets the rolling target
		// and half of the unload target.
		centre.setPosition(centre.startPosition + new Vector3(0, -0.5f, 0), functionCategory: WbVehicleFunctionCategory.Excavator);
		Assert.True(centre.setCompressed(true));
		EditorHost.Run("frame 5");
		Assert.Equal(0.5f, c[0].ConditionProgress, 5);
		Assert.Equal(WbMissionConditionState.Done, c[1].state);
	}

	// a condition's own terrain that can't be loaded: the condition works on the site's terrain and leaves it at its end
	[Fact]
	public void conditionsWhoseOwnTerrainFailsToLoadKeepTheSiteTerrain()
	{
		// Each condition type gets its own clean play session. The constructor's play only covers
		// the first round, so Dispose and play are run again here.
		foreach (string type in new[] { "WbConditionDigging", "WbConditionRolling", "WbConditionUnloadBulk" })
		{
			Dispose();
			EditorHost.Run("play");
			WbConstructionSite site = constructionSite();
			// The alternative terrain path cannot be loaded. Unload Bulk deletes its alternative
			// at stage end and the other two at condition end. Finishing the stage below reaches
			// both of those points.
			WbMission m = mission(site.restorableObjectId, new[] { condition(type, "own", "useAlternativeEarthLogicParent", "True", "alternativeEarthLogicParentPath", "Terrain/Missing",
				"deleteAlternativeOn", type == "WbConditionUnloadBulk" ? "OnSubMissionEnd" : "OnConditionEnd") });
			m.startMission();
			EditorHost.Run("frame 5");
			m.subMissions[0].finishSubMission(WbMissionOperation.Finish);
			EditorHost.Run("frame 2");
			// The Unity null check catches a destroyed site terrain, and the type name tells which
			// round failed.
			Assert.True(site.earthLogicParent != null, type);
		}
	}

	[Fact]
	public void concreteChecksAgainAfterItsStageRestarts()
	{
		// The concrete condition gets no parameters.
		WbMission m = mission(new[] { condition("WbConditionConcrete", "pour") });
		m.startMission();
		EditorHost.Run("frame 2");
		WbConditionConcrete pour = (WbConditionConcrete)m.subMissions[0].conditions[0];
		Assert.Equal(WbMissionConditionState.Active, pour.state);
		// Restarting the stage must not throw, and the condition must hold a concrete logic parent
		// again afterwards.
		m.subMissions[0].restartSubMission();
		string shown = EditorHost.Run("frame 2");
		Assert.DoesNotContain("Exception", shown);
		Assert.True(pour.concreteLogicParent != null);
	}

	[Fact]
	public void conditionsTriggerWhenTheirRuleHolds()
	{
		// The location manager is needed for the custom trigger location that the walk condition
		// creates.
		new GameObject("Locations").AddComponent<WbLocationManager>();
		WbMissionConditionData group = condition("WbConditionGroup", "group");
		group.conditions.Add(condition("WbConditionWaitForSeconds", "inner", "seconds", "0.5"));
		// The group holds a 0.5 s wait. "either" finishes when talk or walk is done, and it also
		// ends the other one.
		WbMission m = mission(new[] {
			group,
			condition("WbConditionContextTrigger", "talk"),
			condition("WbMissionEditorScripts.WbConditionCharacterTrigger", "walk", "locationType", "Custom", "customScale", WbUtility.getString(new Vector3(4, 4, 4))),
			condition("WbConditionWaitForConditions", "either", "oneIsEnough", "True", "disableAlternativesOnceTriggered", "True", "conditionIDs", WbUtility.getString(new List<string> { "talk", "walk" })) });
		m.startMission();
		List<WbMissionCondition> c = m.subMissions[0].conditions;
		EditorHost.Run("frame 2");
		// Triggerd is the state as the code spells it. The group stays in it while its inner wait
		// runs.
		Assert.Equal(WbMissionConditionState.Triggerd, c[0].state);
		Assert.Equal(WbMissionConditionState.Active, c[0].childConditions[0].state);
		Assert.Equal(WbMissionConditionState.Active, c[1].state);
		// The location is named after the mission's id (mission_0) and the condition's id.
		Assert.NotNull(EngineHost.Find("Locations/CustomLocation - mission_0_walk"));

		// The enter event is named from the same mission and condition ids. It finishes walk,
		// which ends either and also talk. The location is removed, but the stage waits on the
		// group.
		EditorHost.Run("event mission_0_walk_Custom_onEnterTrigger\nframe 2");
		Assert.Equal(WbMissionConditionState.Done, c[2].state);
		Assert.Equal(WbMissionConditionState.Done, c[3].state);
		Assert.Equal(WbMissionConditionState.Done, c[1].state);
		Assert.Null(EngineHost.Find("Locations/CustomLocation - mission_0_walk"));
		Assert.Equal(WbMissionState.Active, m.subMissions[0].state);

		// The inner 0.5 s wait ends the group, and with it the last open condition of the stage.
		EditorHost.Run("wait 0.5");
		Assert.Equal(WbMissionConditionState.Done, c[0].state);
		Assert.Equal(WbMissionState.Done, m.subMissions[0].state);

		// an empty and a repeated id, and a condition that is there only after the start
		m = mission(new[] {
			condition("WbConditionWaitForSeconds", "first", "seconds", "0.1"),
			condition("WbConditionWaitForSeconds", "second", "seconds", "0.2"),
			condition("WbConditionWaitForConditions", "both", "conditionIDs", WbUtility.getString(new List<string> { "first", "", "first", "later" })) });
		// The id list holds an empty id, a repeated id, and "later", which no condition has until
		// the second one is renamed after the start. Both must still be met.
		m.startMission();
		m.subMissions[0].conditions[1].conditionId = "later";
		EditorHost.Run("wait 0.5");
		Assert.Equal(WbMissionConditionState.Done, m.subMissions[0].conditions[2].state);
		Assert.Equal(WbMissionState.Done, m.subMissions[0].state);
	}

	[Fact]
	public void actionsLoadAndDeleteObjectsAndSetTheNavigationTarget()
	{
		// A throwaway project folder holds a prefab whose construction child starts inactive.
		// DataPath points the engine at it and is reset in finally.
		string dir = Path.Combine(Path.GetTempPath(), "missionrun_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(dir, "Assets/Resources/Test"));
		File.WriteAllText(Path.Combine(dir, "Assets/Resources/Test/Element.prefab"), "{ \"name\": \"Element\", \"components\": [ { \"type\": \"WbConstructionKitElement\", \"fields\": { \"constructionState\": \"#/Construction\" } } ], \"children\": [ { \"name\": \"Construction\", \"active\": false } ] }");
		EngineHost.DataPath = Path.Combine(dir, "Assets");
		try
		{
			// A zero-second wait runs its actions right after the start.
			WbMissionConditionData first = condition("WbConditionWaitForSeconds", "first", "seconds", "0");
			// The load action's lists run in parallel, one entry each, with the object registered
			// under uid u1.
			first.actions.Add(action("WbActionLoadObject", "load", "prefabNames", WbUtility.getString(new List<string> { "Test/Element" }), "positions", WbUtility.getString(new List<Vector3> { new Vector3(1, 0, 2) }),
				"rotations", WbUtility.getString(new List<Quaternion> { Quaternion.identity }), "scale", WbUtility.getString(new List<Vector3> { Vector3.one }), "includedInFinalStage", WbUtility.getString(new List<bool> { false }),
				"materials", WbUtility.getString(new List<string> { "none" }), "uIDs", WbUtility.getString(new List<string> { "u1" }), "deleteAfterMission", "False"));
			first.actions.Add(action("WbActionSetNavigationTarget", "nav", "targetLocationName", "Custom", "targetLocationPosition", WbUtility.getString(new Vector3(5, 0, 5))));
			// This condition starts with an Undefined target, so the later set with
			// overrideExistingTarget False still takes effect.
			WbMissionConditionData second = condition("WbConditionEventTrigger", "second", "eventName", "clear", "targetLocationName", "Undefined");
			second.actions.Add(action("WbActionDeleteObject", "delete", "uIDs", WbUtility.getString(new List<string> { "u1" })));
			second.actions.Add(action("WbActionSetNavigationTarget", "navIfNone", "overrideExistingTarget", "False", "targetLocationName", "Custom", "targetLocationPosition", WbUtility.getString(new Vector3(7, 0, 7))));
			WbMission m = mission(new[] { first }, new[] { second });
			// The mission sits at (10, 0, 0), so the loaded object lands at (10,0,0) + (1,0,2) =
			// (11,0,2).
			m.transform.position = new Vector3(10, 0, 0);
			m.startMission();
			EditorHost.Run("frame 2");

			GameObject loaded = m.getObjectConnection("u1");
			Assert.Equal(new Vector3(11, 0, 2), loaded.transform.position);
			// Loading turns on the construction child that the prefab stores as inactive.
			Assert.True(loaded.GetComponent<WbConstructionKitElement>().constructionState.activeSelf);
			Assert.Equal(WbLocationName.Custom, m.subMissions[0].conditions[0].targetLocationName);
			Assert.Equal(new Vector3(5, 0, 5), m.subMissions[0].conditions[0].targetLocationPosition);

			// Deleting u1 destroys the loaded object, which then compares equal to null.
			EditorHost.Run("event clear\nframe 2");
			Assert.True(loaded == null);
			Assert.Equal(WbMissionActionState.Ended, m.subMissions[1].conditions[0].actions[0].state);
			Assert.Equal(WbLocationName.Custom, m.subMissions[1].conditions[0].targetLocationName);
			Assert.Equal(new Vector3(7, 0, 7), m.subMissions[1].conditions[0].targetLocationPosition);
		}
		finally
		{
			// DataPath is reset before the folder is deleted, so later tests do not load from it.
			EngineHost.DataPath = null;
			Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void diggingStaysActiveUntilTheSiteTerrainReachesItsTarget()
	{
		WbConstructionSite site = constructionSite();
		float[] heights = new float[441];
		bool[] set = new bool[441];
		heights[220] = -1f;
		set[220] = true;
		// Only the centre vertex has a target, at -1 below its start.
		WbMission m = mission(site.restorableObjectId, new[] { condition("WbConditionDigging", "dig", "targetHeights", WbUtility.getString(heights), "targetHeightsSet", WbUtility.getString(set)) });
		m.startMission();
		EditorHost.Run("frame 5");
		WbMissionCondition dig = m.subMissions[0].conditions[0];
		// Starting the mission connects the site to it by mission id.
		Assert.Equal("testMission", site.connectedMissionId);
		Assert.Equal(WbMissionConditionState.Active, dig.state);

		WbEarthLogicVertex centre = site.earthLogicParent.EarthVertices[220];
		// Half of the depth gives progress 0.5 while the condition stays Active.
		centre.setPosition(centre.startPosition + new Vector3(0, -0.5f, 0));
		EditorHost.Run("frame");
		Assert.Equal(WbMissionConditionState.Active, dig.state);
		Assert.Equal(0.5f, dig.ConditionProgress);

		centre.setPosition(centre.startPosition + new Vector3(0, -1f, 0));
		EditorHost.Run("frame");
		Assert.Equal(WbMissionConditionState.Done, dig.state);
	}

	[Fact]
	public void deliverCargoEndsOnlyAfterItsCargoEnteredTheLocation()
	{
		new GameObject("Locations").AddComponent<WbLocationManager>();
		// The cargo id "Pallet" matches the WbCargoObject made below.
		WbMission m = mission(new[] { condition("WbConditionDeliverCargo", "deliver", "locationType", "Custom", "customScale", WbUtility.getString(new Vector3(4, 4, 4)), "cargoId", "Pallet") });
		m.startMission();
		GameObject pallet = new GameObject("Pallet");
		pallet.AddComponent<BoxCollider>();
		pallet.AddComponent<WbCargoObject>().cargoId = "Pallet";
		WbMissionCondition deliver = m.subMissions[0].conditions[0];
		// 0.3 s after the pallet enters the location, the condition is still Active.
		EditorHost.Run("wait 2\ntrigger enter Locations/CustomLocation - mission_0_deliver Pallet\nwait 0.3");
		Assert.Equal(WbMissionConditionState.Active, deliver.state);

		// Within 1.5 s more it is Done, the pallet is destroyed and the location is removed.
		EditorHost.Run("wait 1.5");
		Assert.Equal(WbMissionConditionState.Done, deliver.state);
		Assert.True(pallet == null);
		Assert.Null(EngineHost.Find("Locations/CustomLocation - mission_0_deliver"));
	}

	[Fact]
	public void craneAreaLocksTheSiteVertices()
	{
		WbConstructionSite site = constructionSite();
		// There is one crane at local (5, 0, 5) with no rotation. The site is at the origin, so
		// that is also its world position.
		site.craneLocalPositions.Add(new Vector3(5, 0, 5));
		site.craneLocalRotations.Add(Quaternion.identity);
		WbMissionConditionData start = condition("WbConditionWaitForSeconds", "start", "seconds", "0");
		start.actions.Add(action("WbActionCraneArea", "crane"));
		// The crane action runs at once in stage one. Stage two waits on an event that is never
		// raised, so the mission stays running.
		mission(site.restorableObjectId, new[] { start }, new[] { condition("WbConditionEventTrigger", "later", "eventName", "later") }).startMission();
		EditorHost.Run("frame 5");

		List<WbEarthLogicVertex> locked = site.earthLogicParent.EarthVertices.FindAll(v => v.locked);
		// At least one locked vertex is under the crane, and every locked vertex is within 2 m of
		// it in x and in z.
		Assert.Contains(locked, v => v.worldPosition == new Vector3(5, 0, 5));
		Assert.All(locked, v => Assert.True(Mathf.Abs(v.worldPosition.x - 5) <= 2 && Mathf.Abs(v.worldPosition.z - 5) <= 2));
	}
}
