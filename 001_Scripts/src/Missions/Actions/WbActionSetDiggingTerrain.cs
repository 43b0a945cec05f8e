/*
 * Stores a height offset and a color for every vertex of the digging terrain, and applies
 * positions, colors or both when the action runs. In the editor, pullData copies the terrain's
 * current state into the two arrays and setDataToTerrain pushes them back through editor
 * coroutines. Both flags reset themselves after one update. At runtime the terrain is taken from
 * the mission's connected site on first use if none is set.
 */
using System;
using UnityEngine;

/// <summary>
/// Action of Mission to set the vertices of the digging terrain to predefined positions.
/// </summary>
[Description("Set digging terrain vertices to configured positions and/or colors", "")]
public class WbActionSetDiggingTerrain : WbMissionAction
{
    [NotSerializedInMission]
    [HideInMissionEditorInspector]
    public WbEarthLogicParent earthLogicParent;

    [Description("Set vertices to configured position", "")]
	[MissionEditorFieldName("Set Positions")]
    public bool setPositions;

    [Description("Set vertices to configured color", "")]
    [MissionEditorFieldName("Set Colors")]
    public bool setColors;

    /// <summary>
    /// Each height is the vertex's current world y minus its start y, in the order EarthVertices
    /// enumerates. For a vertex that starts at y 2.0 and now sits at 2.5, the stored value is 0.5.
    /// </summary>
    [HideInMissionEditorInspector]
    [HideInInspector]
    public float[] heights;
    
    [HideInInspector]
    [HideInMissionEditorInspector]
    public Color[] colors;
    
    [NotSerializedInMission]
    [HideInMissionEditorInspector]
    public bool pullData = false;

    [NotSerializedInMission]
    [HideInMissionEditorInspector]
    public bool setDataToTerrain = false;
    
	public WbActionSetDiggingTerrain()
        : base()
    {

	}
	
	/// <summary>
	/// Sets the configured heights and/or colors on the digging terrain
	/// </summary>
	public override bool doAction()
	{
        if ((mission.connectedSite != null) && (earthLogicParent == null) && (mission.connectedSite.earthLogicParent != null))
        {
            earthLogicParent = mission.connectedSite.earthLogicParent;
        }

        if (earthLogicParent != null)
        {
			if (setPositions == true)
			{
				// The terrain is marked blocked before the height coroutine starts. Both
				// coroutines run on this action's object and go on after doAction has returned
				// true.
				earthLogicParent.isBlocked = true;
				StartCoroutine(earthLogicParent.loadTargetHeights(heights, true, null, true, null, false, false));
			}

            if (setColors == true)
            {
                StartCoroutine(earthLogicParent.setColors(colors, false));
            }
        }
        else
        {
            Debug.LogError("Could not find digging terrain!");
        }

		return true;
	}
	
	public override void onEndSubMission(WbMissionOperation operation = WbMissionOperation.Finish)
    {
		// Only an aborted submission applies the terrain state; other endings leave the terrain as
		// it is.
		if (operation == WbMissionOperation.Abort)
		{
	        doAction();
		}
    }
	
	public override void onRestore()
	{
		base.onRestore();
		
		// Reapplied on restore when the action had ended or its submission was never chosen.
		if ((state == WbMissionActionState.Ended) || (subMission.state == WbMissionState.NotChoosen))
		{
			doAction();
		}
	}

    public override void initOnEditorAddAction()
    {
        // Adding the action in the editor binds it to the mission's terrain and refreshes that
        // terrain's current colors, ahead of any pull.
        earthLogicParent = mission.earthLogicParent;

        if (earthLogicParent != null)
        {
			earthLogicParent.updateCurrentColors();
        }
    }

    public override void onEditorUpdate()
    {
        if (pullData == true)
        {
            if (earthLogicParent != null)
            {
                heights = new float[earthLogicParent.EarthVertices.Count];
                colors = new Color[earthLogicParent.EarthVertices.Count];
                int index = 0;
                foreach (WbEarthLogicVertex ve in earthLogicParent.EarthVertices)
                {
                    heights[index] = ve.worldPosition.y - ve.startPosition.y;
                    colors[index] = ve.color;
                    ++index;
                }
            }
            // Cleared even without a terrain, so a pull request never stays pending.
            pullData = false;
        }

        if (setDataToTerrain == true)
        {
            if (earthLogicParent != null)
            {
				
				if (setPositions == true)
				{
					WbEditorCoroutine.start(earthLogicParent.loadTargetHeights(heights, true, null, false, null, false, false));
				}
                if (setColors == true)
                {
                    WbEditorCoroutine.start(earthLogicParent.setColors(colors, false));
                }

				if ((setPositions == false) && (setColors == false))
				{
					Debug.Log("SetPositions and SetColors is off, so nothing to set here!");
				}
            }
            setDataToTerrain = false;
        }
    }
}
