using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEditor;
using ProtoBuf;

namespace WbMissionEditorScripts
{
	/// <summary>
	/// Action to show an info message
	/// </summary>
	[Description("Show Info Message at the Bottom of the screen.", "")]
	public class WbActionShowMessage : WbMissionAction
	{
		/// <summary>
		/// Determines if the text is pre translated
		/// </summary>
		public bool preTranslated = false;


		/// <summary>
		/// The id of the message
		/// </summary>
		[HideInMissionEditorInspector]
		public int messageId = 0;

		/// <summary>
		/// The info text or text id
		/// </summary>
		[ShowSpecialIfTrue("showLanguageInput")]
		[LanguageID]
		public string text = "default";

		/// <summary>
		/// The duration how long the message is shown
		/// </summary>
		public float duration = 4;

		/// <summary>
		/// <para type="description">The doAction method is called to perform all actions (actions must return true, conditions must return false)</para>
		/// </summary>
		public override bool doAction()
		{
			// Returns true, as required for actions.
			return true;
		}

		/// <summary>
		/// Determines if the language input should be shown
		/// </summary>
		/// <returns>True if the language input should be shown</returns>
		public bool showLanguageInput()
		{
			// Pre-translated text is entered directly, so the language id input on text is shown
			// only when preTranslated is false.
			return !preTranslated;
		}
	}
}
