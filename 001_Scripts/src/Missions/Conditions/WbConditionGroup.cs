/*
 * Acts as a container for other conditions. It always reports itself as met and is hidden from
 * both the mission overview and the objective list.
 */
using UnityEngine;

[Description("Container to group Conditions.", "")]
public class WbConditionGroup : WbMissionCondition
{
    public WbConditionGroup()
    {
    }

    public override bool checkCondition()
    {
        return true;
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
}
