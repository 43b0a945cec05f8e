using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEditor;
using ProtoBuf;

namespace WbMissionEditorScripts
{
	/// <summary>
	/// Action to show the loading screen
	/// </summary>
	[Description("Show Loading Screen.", "")]
	public class WbActionShowLoadingScreen : WbMissionAction
	{
		private bool didExecute = false;

		/// <summary>
		/// Determines if the loading screen is opened or closed
		/// </summary>
		public bool openLoadingScreen = true;

		/// <summary>
		/// Determines if the loading screen should fade in or out
		/// </summary>
		public bool fadeTransition = true;

		/// <summary>
		/// <para type="description">The doAction method is called to perform all actions (actions must return true, conditions must return false)</para>
		/// </summary>
		public override bool doAction()
		{
			// Returns true, as required for actions.
			return true;
		}
		
		/// <summary>
		/// <para type="description">The onEndSubMission method is called at the end of the active phase of the sub mission, the operation variable returns the process</para>
		/// <para type="description">This means in case the sub mission phase is ended regularly all actions return Finish as operation, when it is ended manual, all actionss returns Abort.</para>
		/// </summary>
		public override void onEndSubMission (WbMissionOperation operation)
		{
		}

		/// <summary>
		/// <para type="description">The remoteOnEndSubMission method is called when the sub mission is ended remote (online)</para>
		/// </summary>
		public override void remoteOnEndSubMission(WbMissionOperation operation)
		{
			// A remote sub mission end runs the same handler as a local one, so both paths behave
			// alike when the phase ends.
			onEndSubMission(operation);
		}
	}
}
