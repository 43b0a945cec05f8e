/*
 * Mission condition fulfilled once the set number of seconds of game time has passed since
 * initCondition. It is hidden from the mission overview and objective lists.
 */
using UnityEngine;

[Description("Wait for defined seconds before continuing.", "")]
public class WbConditionWaitForSeconds : WbMissionCondition
{
	public float seconds = 1f;

	private float startTime;

	public override void initCondition()
	{
		startTime = Time.time;
	}

	public override bool checkCondition()
	{
		return Time.time-startTime >= seconds;
	}
	
	public override bool ShowInMissionOverviewOverride
	{
		get
		{
			return false;
		}
	}

	public override bool ShowInMissionObjectiveOverride
	{
		get
		{
			return false;
		}
	}
	
	public override void onRestore()
	{
		base.onRestore();

		// The start time is not stored, so a restored active condition begins its full wait again
		// from the moment of restore.
		if(state == WbMissionConditionState.Active)
		{
			initCondition();
		}
	}
}
