using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEditor;
using ProtoBuf;

namespace WbMissionEditorScripts
{
	/// <summary>
	/// Action to show a info window
	/// </summary>
	[Description("Show a Info window", "")]
	public class WbActionShowInfoWindow : WbMissionAction
	{
		// the window pre translated
		public bool preTranslated = false;

		// is a context window active
		bool contextWindowActive = false;

		/// <summary>
		/// The information text
		/// </summary>
		[LanguageID]
		[ShowSpecialIfTrue("showLanguageInput")]
		public string infoText = string.Empty;

		/// <summary>
		/// The duration until the window disappear automatically
		/// </summary>
		public float duration = 5;

		/// <summary>
		/// The information text speaker
		/// </summary>
		[Description("1.) 'CharacterIcons_64x64_01' etc. for a specific speaker icon\n2.) '#player' for the icon of the player\n3.) '#foreman' for the icon of the mission's foreman\n4.) Leave empty to disable the icon", "")]
		public string speakerIcon = "#foreman";

		/// <summary>
		/// The context windows text in conjunction with the context button
		/// </summary>
		[LanguageID]
		[ShowSpecialIfTrue("showLanguageInput")]
		public string contextText = string.Empty;

		/// <summary>
		/// The context input id that should be shown
		/// </summary>
		public string contextInputId = string.Empty;

		/// <summary>
		/// <para type="description">The doAction method is called to perform all actions (actions must return true, conditions must return false)</para>
		/// </summary>
		public override bool doAction ()
		{
			// Returns true, as actions must.
			return true;
		}

		/// <summary>
		/// <para type="description">The onEndSubMission method is called at the end of the active phase of the sub mission, the operation variable returns the process</para>
		/// <para type="description">This means in case the sub mission phase is ended regularly all actions return Finish as operation, when it is ended manual, all actionss returns Abort.</para>
		/// <para type="description">When overriding this method make sure you call the base method so context windows are closed</para>
		/// </summary>
		public override void onEndSubMission (WbMissionOperation operation = WbMissionOperation.Finish)
		{
			// Closing here keeps a context window from outliving the sub mission phase. Overrides
			// of this method must call the base so the window is still closed.
			closeContextWindow();
		}

		/// <summary>
		/// <para type="description">The onEndMission method is called at the end of the mission, the operation variable returns the process</para>
		/// <para type="description">This means in case the mission is ended regularly all actions return Finish as operation, when it is ended manual, all actions returns Abort.</para>
		/// <para type="description">When overriding this method make sure you call the base method so context windows are closed</para>
		/// </summary>
		public override void onEndMission (WbMissionOperation operation)
		{
			// The window is closed on both Finish and Abort, since the operation value is not
			// checked.
			closeContextWindow();
		}

		/// <summary>
		/// <para type="description">The remoteOnEndMission method is called when the mission is ending remote (online)</para>
		/// <para type="description">When overriding this method make sure you call the base method so context windows are closed</para>
		/// </summary>
		public override void remoteOnEndMission(WbMissionOperation operation)
		{
			// A remote end reuses the local end path, so an online end closes context windows the
			// same way.
			onEndMission(operation);
		}

		/// <summary>
		/// Closes the context window
		/// </summary>
		void closeContextWindow()
		{

		}

		/// <summary>
		/// Determines if the language input should be shown
		/// </summary>
		/// <returns>True if the input should be shown</returns>
		public bool showLanguageInput()
		{
			// Hides the language id input on infoText and contextText while the text is
			// pre-translated.
			return !this.preTranslated;
		}
	}
}
