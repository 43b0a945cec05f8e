/*
 * Mission condition that completes once a chosen set of other conditions in the same sub-mission
 * are Done: all of them by default, or any one when oneIsEnough is set. In the editor, conditions
 * are dragged into waitConditions, and their display names are kept index-aligned in
 * waitConditionsNames; onEditorSave turns the conditions into conditionIDs. At run time
 * initCondition resolves those IDs through the sub-mission and polls each frame for any that are
 * not yet available. checkCondition then combines their states and aborts the watched conditions
 * once the wait ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Description("Wait for defined Conditions to be fulfilled before continuing.", "")]
public class WbConditionWaitForConditions : WbMissionCondition
{
	[HideInMissionEditorInspector]
	public List<string> conditionIDs = new List<string>();

	[DragAndDropAction("changeObject"), ListDeleteAction("deleteObject"), MissionEditorListObjectsNotEditable, Description("Drag and Drop Conditions here, that should be fulfilled before continuing with this condition.", ""), MissionEditorFieldName("Conditions"), ListAddDragDropAction("addObjects"), NotSerializedInMission]
	public List<string> waitConditionsNames = new List<string>();

	[HideInMissionEditorInspector, NotSerializedInMission]
	public List<WbMissionCondition> waitConditions = new List<WbMissionCondition>();

	public bool oneIsEnough;

	/// <summary>
	/// Should all other now unreachable Conditions be marked as Abortet, once the oneIsEnough is triggered.
	/// </summary>
	public bool disableAlternativesOnceTriggered;

	private List<WbMissionCondition> conditionsToWaitFor = new List<WbMissionCondition>();

	private List<WbMissionCondition> conditionsToDisable = new List<WbMissionCondition>();

	private bool oneRemaining;

	private bool allDone;

	private bool allConditionsFound;

	public override void initCondition()
	{
		allConditionsFound = true;
		
		foreach (string id in conditionIDs)
		{
			if(!string.IsNullOrEmpty(id))
			{
				WbMissionCondition condition = subMission.getConditionById(id);
				if(condition != null)
				{
					conditionsToWaitFor.AddIfNotContained(condition);
				}
				else
				{
					allConditionsFound = false;
					StartCoroutine(waitForConditions(id));
				}
			}
		}
	}

	private IEnumerator waitForConditions (string conditionID) 
	{
		// Counts the distinct non-empty IDs, so ["a", "", "a", "b"] gives 2. Each missing ID gets
		// its own coroutine, but every coroutine keeps looping until the whole list reaches this
		// count, not only until its own ID is found.
		int idCount = conditionIDs.Where(id => !string.IsNullOrEmpty(id)).Distinct().Count();
		while(conditionsToWaitFor.Count != idCount) 
		{
			WbMissionCondition condition = subMission.getConditionById(conditionID);
			if(condition != null)
			{
				conditionsToWaitFor.AddIfNotContained(condition);			
			}

			yield return null;
		}

		if(conditionsToWaitFor.Count == idCount)
		{
			allConditionsFound = true;
		}

		yield break;
	}

	public override bool checkCondition()
	{
		// Until every ID is resolved the condition reports unfulfilled, so a partly resolved list
		// cannot finish early.
		if (!allConditionsFound) 
		{
			return false;
		}

		// Start value for the fold below: false for an any-of check (OR) and true for an all-of
		// check (AND).
		allDone = (oneIsEnough ? false : true);

		conditionsToDisable.Clear();

		foreach(WbMissionCondition condition in conditionsToWaitFor)
		{
			// The first time a watched condition is in the Triggerd state, the others that are not
			// yet Done are gathered for aborting. oneRemaining stops this from running a second
			// time.
			if(oneIsEnough && disableAlternativesOnceTriggered && !oneRemaining && condition.state == WbMissionConditionState.Triggerd)
			{
				oneRemaining = true;
				//Add all other conditions for disabling
				foreach(WbMissionCondition otherCondition in conditionsToWaitFor)
				{
					if(otherCondition != condition && otherCondition.state != WbMissionConditionState.Done)
					{
						conditionsToDisable.AddIfNotContained(otherCondition);
					}
				}
			}
		
			allDone = (oneIsEnough ? allDone || condition.state == WbMissionConditionState.Done : allDone && condition.state == WbMissionConditionState.Done);
		}

		if(allDone)
		{
			foreach(WbMissionCondition condition in conditionsToWaitFor)
			{
				//Disable all conditions independent of their fulfillment state.
				condition.disableCondition(WbMissionOperation.Abort);
			}
		}
		else if(oneIsEnough && conditionsToDisable.Count > 0)
		{
			// Removal happens here, after the loop over conditionsToWaitFor has ended, because
			// changing a list while enumerating it throws. Example: with A Triggerd and B and C
			// Active, B and C are aborted and dropped, and later only A reaching Done completes
			// the wait.
			foreach(WbMissionCondition condition in conditionsToDisable)
			{
				condition.disableCondition(WbMissionOperation.Abort);
				conditionsToWaitFor.Remove(condition);
			}
		}

		return allDone;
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

		if(state == WbMissionConditionState.Active)
		{
			// conditionsToWaitFor is private runtime state, so a restored active condition
			// resolves its IDs again.
			initCondition();
		}
	}

	public void addObjects(UnityEngine.Object[] objects)
	{
		object obj = WbMissionEditorHelper.getDragAndDropGenerics("ConnectedObject");

		if (obj == null)
		{
			return;
		}

		// Only a condition other than this one is accepted, and its name is added only when adding
		// it to waitConditions succeeded, which keeps both lists the same length.
		if (obj.GetType().IsSubclassOf(typeof(WbMissionCondition)) && obj != this && waitConditions.AddIfNotContained((WbMissionCondition)obj))
		{
			waitConditionsNames.Add(WbMissionEditorHelper.getConditionName(obj));
		}
	}

	public void changeObject(UnityEngine.Object obj, int index, bool saveUndo = true)
	{
		object dragObject = WbMissionEditorHelper.getDragAndDropGenerics("ConnectedObject");

		if (dragObject == null)
		{
			return;
		}

		if (dragObject.GetType().IsSubclassOf(typeof(WbMissionCondition)) && dragObject != this && waitConditions.Count > index)
		{
			waitConditions[index] = (WbMissionCondition) dragObject;
			waitConditionsNames[index] = WbMissionEditorHelper.getConditionName(dragObject);
		}
	}

	public void deleteObject(int index)
	{
		// Undo is recorded first, and then the same index is removed from both lists so they stay
		// aligned.
		WbMissionEditorUndoHelper.recordObject(this, "Removed Object");	
		if (waitConditions.Count > index && waitConditionsNames.Count > index)
		{
			waitConditions.RemoveAt(index);
			waitConditionsNames.RemoveAt(index);
		}
	}

	public override void onEditorUpdate()
	{
		if (Event.current.type == EventType.ValidateCommand)
		{
			switch (Event.current.commandName)
			{
			case "UndoRedoPerformed":
				// During undo/redo validation the lists are left untouched.
				return;
			}
		}
		for (int i = 0; i < waitConditions.Count; )
		{
			if (waitConditions[i] == null)
			{
				deleteObject(i);
			}
			else
			{
				// The index advances only when nothing was deleted, because deleteObject shifts
				// the next entry into slot i.
				i++;
			}
		}
	}

	public override void onEditorSave()
	{
		// conditionIDs is rebuilt from waitConditions on every save, and it is the list that
		// initCondition reads at run time.
		conditionIDs.Clear();

		foreach(WbMissionCondition condition in waitConditions)
		{
			conditionIDs.Add(condition.conditionId);
		}
	}
}
