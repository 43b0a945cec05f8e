/*
 * Shows or hides a construction site's crane areas as a mission step, and locks the digging
 * terrain's vertices at each area's lock points while the areas are shown. doAction applies
 * showCraneAreas. On a restart at submission end, and at every mission end, the areas are hidden
 * and the vertices unlocked again. An abort runs doAction for an action that had not ended yet.
 * The remote hooks only forward to the local ones.
 */
using System;

/// <summary>
/// Action of Mission displays crane area of building
/// </summary>
[Description("Show or hide crane areas on construction site.", "")]
public class WbActionCraneArea : WbMissionAction
{
	public bool showCraneAreas = true;
	
	public WbActionCraneArea() : base()
	{
	
	}
	
	public override bool doAction()
	{
		// With no connected site the action does nothing but still reports success. Vertex locking
		// is also skipped when the site has no digging terrain.
		if (mission.connectedSite != null)
		{
			mission.connectedSite.enableCraneAreas(showCraneAreas);
			if (mission.connectedSite.earthLogicParent != null)
			{
				for (int i = 0; i < mission.connectedSite.loadedCraneAreas.Count; i++)
				{
					mission.connectedSite.earthLogicParent.lockVertices(mission.connectedSite.loadedCraneAreas[i].diggingTerrainLockPoints, showCraneAreas);
				}
			}
		}
		return true;
	}	

	public override void onEndSubMission(WbMissionOperation operation = WbMissionOperation.Finish)
	{
		// Only a restart resets the areas here; a normal finish leaves them as doAction set them
		// until the mission ends.
		if (operation == WbMissionOperation.Restart)
		{
			if (mission.connectedSite != null)
			{
				mission.connectedSite.enableCraneAreas(false);
				if (mission.connectedSite.earthLogicParent != null)
				{
					for (int i = 0; i < mission.connectedSite.loadedCraneAreas.Count; i++)
					{
						mission.connectedSite.earthLogicParent.lockVertices(mission.connectedSite.loadedCraneAreas[i].diggingTerrainLockPoints, false);
					}
				}
			}
		}
	}
	
	public override void onEndMission(WbMissionOperation operation)
	{
		if (mission.connectedSite != null)
		{
			mission.connectedSite.enableCraneAreas(false);
			if (mission.connectedSite.earthLogicParent != null)
			{
				for (int i = 0; i < mission.connectedSite.loadedCraneAreas.Count; i++)
				{
					mission.connectedSite.earthLogicParent.lockVertices(mission.connectedSite.loadedCraneAreas[i].diggingTerrainLockPoints, false);
				}
			}
		}
	}

    public override void remoteOnEndMission(WbMissionOperation operation)
    {
        onEndMission(operation);
    }

    public override void endAction(WbMissionOperation operation)
    {
        if (operation == WbMissionOperation.Abort)
        {
            if (state != WbMissionActionState.Ended)
            {
                doAction();
            }
        }
    }

        public override void remoteEndAction(WbMissionOperation operation = WbMissionOperation.Finish)
    {
        endAction(operation);
    }

    void OnDestroy()
    {
     unregisterObject();
    }
}
