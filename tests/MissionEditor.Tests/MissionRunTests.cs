// Runtime jobs R2, R3, R5, R6, R7: a mission built by the project's own WbMissionData.createMission, run in the host's play mode.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Xunit;

public class MissionRunTests : IDisposable
{
	public MissionRunTests()
	{
		EditorHost.Reset();
		WbEventManager.clearData();
		EditorHost.Run("play");
	}

	public void Dispose()
	{
		EditorHost.Reset();
		WbEventManager.clearData();
	}

	static WbMissionConditionData condition(string type, string id, params string[] keyValues)
	{
		WbMissionConditionData c = new WbMissionConditionData { type = type, conditionId = id };
		for (int i = 0; i < keyValues.Length; i += 2)
			c.parameter.Add(new WbMissionParameterData { key = keyValues[i], value = keyValues[i + 1] });
		return c;
	}

	static WbMissionActionData action(string type, string id, params string[] keyValues)
	{
		WbMissionActionData a = new WbMissionActionData { type = type, actionId = id };
		for (int i = 0; i < keyValues.Length; i += 2)
			a.parameter.Add(new WbMissionParameterData { key = keyValues[i], value = keyValues[i + 1] });
		return a;
	}

	static WbMission mission(params WbMissionConditionData[][] stages)
	{
		WbMissionData data = new WbMissionData { missionId = "testMission" };
		for (int i = 0; i < stages.Length; i++)
		{
			WbSubMissionData sub = new WbSubMissionData { submissionId = "s" + i, profit = 1000 * (i + 1), experience = 10 * (i + 1) };
			sub.conditions.AddRange(stages[i]);
			data.subMissions.Add(sub);
		}
		return data.createMission();
	}

	[Fact]
	public void missionRunsItsStagesInOrderAndFinishes()
	{
		WbMission m = mission(
			new[] { condition("WbConditionWaitForSeconds", "wait", "seconds", "1") },
			new[] { condition("WbConditionEventTrigger", "ev", "eventName", "gateOpened"), condition("WbConditionWaitForSeconds", "optional", "seconds", "100", "priority", "NotImportant") });
		m.startMission();
		Assert.Equal(WbMissionState.Active, m.state);
		Assert.Equal(WbMissionState.Active, m.subMissions[0].state);
		Assert.Equal(WbMissionState.Inactive, m.subMissions[1].state);
		Assert.Equal(1000, m.getOverallProfit());
		Assert.Equal(10, m.getOverallExperience());

		EditorHost.Run("wait 1.2");
		Assert.Equal(WbMissionState.Done, m.subMissions[0].state);
		Assert.Equal(1, m.currentSubMissionIndex);
		Assert.Equal(WbMissionConditionState.Active, m.subMissions[1].conditions[0].state);
		Assert.Equal(0.5f, m.getMissionProgress());

		EditorHost.Run("event gateOpened\nframe 3");
		Assert.Equal(WbMissionState.Done, m.subMissions[1].state);
		Assert.Equal(WbMissionState.Done, m.state);
		Assert.Equal(1f, m.getMissionProgress());
		Assert.Equal(3000, m.getOverallProfit());
		Assert.Equal(30, m.getOverallExperience());
	}
}
