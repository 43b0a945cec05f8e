/*
 * Timed mission condition, shown in the overview and objectives, that stores its elapsed time so
 * that after a restore the wait resumes instead of starting over.
 */
using System.Collections.Generic;
using UnityEngine;

[WbMissionEditorNotIncluded]
public class WbConditionWaitForWorker : WbMissionCondition
{
	private float passedTime;
	private float startTime;
	public float seconds = 10f;

	public override bool ShowInMissionOverviewOverride
	{
		get
		{
			return true;
		}
	}
	public override bool ShowInMissionObjectiveOverride
	{
		get
		{
			return true;
		}
	}

	public override void initCondition()
	{
		// Moving startTime back by passedTime resumes a wait: with seconds 10 and a stored
		// passedTime of 4, the condition completes 6 seconds later.
		startTime = Time.time - passedTime;
	}

	public override bool checkCondition()
	{
		passedTime = Time.time - startTime;
		return passedTime >= seconds;
	}

	public override string getConditionSpriteName()
	{
		return "GameMenuIcons_32x32_Helper";
	}

	public override string getDescription()
	{
		return WbTextManager.getText("waitForWorkerDescription", false);
	}

	public static string getDataDescription(List<string> placeholder)
	{
		return WbTextManager.getText("waitForWorkerDescription", false);
	}

	public override void onStore()
	{
		// passedTime is stored only once it is positive, and onRestore falls back to 0 when it is
		// absent.
		if (passedTime > 0)
		{
			addParameter("passedTime", passedTime);
		}

		addParameter("seconds", seconds);
	}

	public override void onRestore()
	{
		base.onRestore();
		
		if (hasParameter("passedTime"))
		{
			passedTime = getParameter<float>("passedTime");
		}
		else
		{
			passedTime = 0f;
		}

		seconds = getParameter<float>("seconds");

		startTime = Time.time - passedTime;

		if(state == WbMissionConditionState.Active)
		{
			initCondition();
		}
	}
}
