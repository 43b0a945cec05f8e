using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEditor;
using ProtoBuf;

namespace WbMissionEditorScripts
{
	/// <summary>
	/// Action to set a vehicle to a specified location
	/// </summary>
	[Description("Sets a vehicle to a specified location", "")]
	public class WbActionSetVehicle : WbMissionAction
	{
		/// <summary>
		/// Determines if the target area should be cleared before setting the vehicle
		/// </summary>
		[MissionEditorFieldName("Clear Area")]
		[Description("If this is enabled, the area is cleared before the vehicle is set. This is only working if locationType is custom.", "")]
		public bool clearArea = false;

		/// <summary>
		/// Determines the vehicle that should be used
		/// </summary>
		[Description("The id of the vehicle to set. Possible values: wbConcreteMixer, wbConcretePump, wbDepositTipper, wbExcavator, wbFlatbedTruck, wbFrontLoader, wbHalfpipeTruck, wbLittleFlatbedTruck, wbLittleHalfpipeTruck, wbLowLoaderTruck, wbMiniExcavator, wbPlattmaker, wbTowerCrane, wbTruckCrane, wbLowLoaderTrailer, wbTrailerSmall", "")]
		public string vehicleID = string.Empty;

		/// <summary>
		/// Determines the target location of the vehicle
		/// </summary>
		[Description("Location for the Vehicle.\nChoose 'Mission' to use construction site of this mission as target.", "")]
		public WbLocationName locationName = WbLocationName.Undefined;

		/// <summary>
		/// Determines the location type of the target location of the vehicle
		/// </summary>
		public WbLocationType locationType = WbLocationType.Undefined;

		/// <summary>
		/// Custom position of the target location of the vehicle
		/// </summary>
		[ShowIfTrue("checkCustom")]
		public Vector3 customPosition = Vector3.zero;

		/// <summary>
		/// Custom rotation of the target location of the vehicle
		/// </summary>
		[ShowIfTrue("checkCustom")]
		public Vector3 customRotation = Vector3.zero;

		/// <summary>
		/// <para type="description">The doAction method is called to perform all actions (actions must return true, conditions must return false)</para>
		/// </summary>
		public override bool doAction ()
		{
			// Actions report true here, following the rule in the summary; false is the value
			// conditions report.
			return true;
		}

		/// <summary>
		/// <para type="description">The endAction method is called when the active phase of the sub mission is finished, the operation variable returns the process</para>
		/// <para type="description">This means in case the sub mission phase is ended regularly all actionss return Finish as operation, when it is ended manual, all actions returns Abort.</para>
		/// </summary>
		public override void endAction (WbMissionOperation operation = WbMissionOperation.Finish)
		{
		}

		/// <summary>
		/// <para type="description">The remoteEndAction method is called when the mission is ended remote (online)</para>
		/// </summary>
		public override void remoteEndAction (WbMissionOperation operation = WbMissionOperation.Finish)
		{
		}

		public void clearCustomArea(Vector3 position, Quaternion rotation, Vector3 testSize, Vector3 testCenter)
		{
			
		}

		/// <summary>
		/// Named as a string in the ShowIfTrue attributes on customPosition and customRotation, so
		/// renaming this method means changing those strings too.
		/// </summary>
		public bool checkCustom()
		{
			// Either field being Custom is enough to show the custom position and rotation fields
			// in the editor; both do not need to be set.
			return locationName == WbLocationName.Custom || locationType == WbLocationType.Custom;
		}
	}
}
