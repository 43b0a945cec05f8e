using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEditor;
using ProtoBuf;

namespace WbMissionEditorScripts
{
	/// <summary>
	/// Action to show a dialogue window 
	/// </summary>
	[Description("Show Dialog between characters.", "")]
	public class WbActionShowDialogue : WbMissionAction
	{
		/// <summary>
		/// Determines if the dialogue text is pre translated
		/// </summary>
		public bool preTranslated = false;

		/// <summary>
		/// The dialogue data
		/// </summary>
		WbDialogueWindowData dialogueData;

		/// <summary>
		/// The dialogue text or text id
		/// </summary>
		[ShowSpecialIfTrue("showLanguageInput")]
		[LanguageID]
		public string dialogueHeader = string.Empty;

		/// <summary>
		/// All dialogue data items
		/// </summary>
		[Description("1.) 'CharacterIcons_64x64_01' etc. for a specific speaker icon\n2.) '#player' for the icon of the player\n3.) '#foreman' for the icon of the mission's foreman", "")]
		[ListAddEmptyAction("addEmpty")]
		public List<WbDialogueWindowDataItem> dialogueDataItems = new List<WbDialogueWindowDataItem>();

		/// <summary>
		/// <para type="description">The initAction method is called after all actions and conditions from all mission are load</para>
		/// </summary>
		public override void initAction()
		{
			// Built in initAction because it runs after all actions and conditions are loaded, so
			// the mission reference is expected to be set by then.
			dialogueData = new WbDialogueWindowData(dialogueHeader, dialogueDataItems, mission, this.preTranslated);
		}

		/// <summary>
		/// <para type="description">The doAction method is called to perform all actions (actions must return true, conditions must return false)</para>
		/// </summary>
		public override bool doAction()
		{
			return true;
		}

		/// <summary>
		/// Adds an empty dialogue item
		/// </summary>
		public void addEmpty()
		{
			// Called by name through ListAddEmptyAction on dialogueDataItems when the editor adds
			// an entry; the new item starts with default values.
			dialogueDataItems.Add(new WbDialogueWindowDataItem());
		}

		/// <summary>
		/// Determines if the language input should be shown
		/// </summary>
		/// <returns>True if the input should be shown</returns>
		public bool showLanguageInput()
		{
			// The special language input on dialogueHeader is shown only while the text is not
			// pre-translated.
			return !this.preTranslated;
		}
	}

}
