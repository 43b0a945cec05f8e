using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEditor;
using ProtoBuf;

namespace WbMissionEditorScripts
{
	/// <summary>
	/// Action to show the objective of the current mission
	/// </summary>
	[Description("Show Objective for current Mission.", "")]
	public class WbActionShowMissionObjective : WbMissionAction
	{
		/// <summary>
		/// Determines if the text is pre translated
		/// </summary>
		[ShowIfTrue("showLanguage")]
		public bool preTranslated = false;

		/// <summary>
		/// The customized text to show
		/// </summary>
		[ShowIfTrue("showLanguage")]
		[LanguageID]
		[ShowSpecialIfTrue("showLanguageInput")]
		public string customDescription = string.Empty;

		/// <summary>
		/// The condition as an object that should be shown
		/// </summary>
		[DragAndDropAction("onDrag")]
		[NotSerializedInMission]
		public WbMissionCondition conditionToShow = null;

		/// <summary>
		/// The condition id as a string that should be shown
		/// </summary>
		[HideInMissionEditorInspector]
		public string conditionId = string.Empty;

		/// <summary>
		/// Determines how long the text should be shown
		/// </summary>
		public float duration = 6;

		/// <summary>
		/// <para type="description">The doAction method is called to perform all actions (actions must return true, conditions must return false)</para>
		/// </summary>
		public override bool doAction()
		{
			return true;
		}

		/// <summary>
		/// Determines if the language input should be shown
		/// </summary>
		/// <returns>True if language input should be shown</returns>
		public bool showLanguageInput()
		{
			return !preTranslated;
		}

		/// <summary>
		/// Determines if the language input should be shown
		/// </summary>
		/// <returns>True if language input should be shown</returns>
		public bool showLanguage()
		{
			// The custom text and preTranslated fields are editable only while no condition is
			// assigned.
			return conditionToShow == null;
		}

		/// <summary>
		/// <para type="description">The onEditorSave method is called when the mission is save in the mission editor</para>
		/// </summary>
		public override void onEditorSave()
		{
			if (conditionToShow != null)
			{
				// conditionToShow is marked NotSerializedInMission, so its id is copied into
				// conditionId on save, and that string is what the mission keeps.
				conditionId = conditionToShow.conditionId;
			}
			else
			{
				// Cleared so that removing the condition leaves no stale id in the saved mission.
				conditionId = string.Empty;
			}
		}

		/// <summary>
		/// Called when an object was dragged into the action
		/// </summary>
		public void onDrag(UnityEngine.Object obj, int index, bool saveUndo = true)
		{
			// The dragged item is read from the editor drag data under "ConnectedObject", not from
			// the obj parameter.
			object dObj = WbMissionEditorHelper.getDragAndDropGenerics("ConnectedObject");
			if (dObj == null)
			{
				// Nothing was dragged, so the current condition is kept.
				return;
			}

			// Only mission conditions are accepted, and never this object itself. Any other
			// dragged object is ignored and leaves the current condition in place.
			if ((dObj.GetType().IsSubclassOf(typeof(WbMissionCondition))) && dObj != this)
			{
				conditionToShow = (WbMissionCondition)dObj;
			}
		}
	}
}
