using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEditor;
using ProtoBuf;

namespace WbMissionEditorScripts
{
	/// <summary>
	/// Action to show the onscreen help
	/// </summary>
	[Description("Activate the onscreen help", "")]
	public class WbActionShowHelp : WbMissionAction
	{
		/// <summary>
		/// <para type="description">The doAction method is called to perform all actions (actions must return true, conditions must return false)</para>
		/// </summary>
		public override bool doAction()
		{
			// Like every action, this reports true; returning false is what conditions do.
			return true;
		}
	}
}
