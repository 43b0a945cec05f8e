using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEditor;
using ProtoBuf;

namespace WbMissionEditorScripts
{
	/// <summary>
	/// Condition which determines if the Player has to remove all Vehicles from defined Area
	/// </summary>
	[Description("Player has to remove all vehicles from defined area.", "")]
	[MissionEditorSceneGUI("OnSceneGUI")]
	public class WbConditionClearArea : WbMissionCondition
	{
		/// <summary>
		/// Inspector button to take the values from the box collider
		/// </summary>
		[ShowIfTrue("checkCustom")]
		[InspectorButton(typeof(bool), "Update Values from Box Collider")]
		[Description("Update Values above with values from Box Collider", "")]
		public bool getValuesFromBoxCollider;

		/// <summary>
		/// Inspector button to apply the values to the box collider
		/// </summary>
		[ShowIfTrue("checkCustom")]
		[Description("Set Values above to Box Collider for changing it there", "")]
		[InspectorButton(typeof(bool), "Set Values to Box Collider")]
		public bool setValuesToBoxCollider;

		/// <summary>
		/// Determines if the target  location is initialized
		/// </summary>
		[HideInMissionEditorInspector]
		public bool isInitialized = false;

		/// <summary>
		/// Defines the target location's name
		/// </summary>
		[MissionEditorObjectsNotEditable]
		public WbLocationName locationName = WbLocationName.Mission;

		/// <summary>
		/// Defines the target location type
		/// </summary>
		[ShowOnlyEnumValues(true, "Custom", "Undefined")]
		public WbLocationType locationType = WbLocationType.Undefined;

		/// <summary>
		/// The position of the trigger
		/// </summary>
		[ShowIfTrue("checkCustom")]
		public Vector3 customPosition = Vector3.zero;

		/// <summary>
		/// The rotation of the trigger
		/// </summary>
		[ShowIfTrue("checkCustom")]
		public Vector3 customRotation = Vector3.zero;


		/// <summary>
		/// The scale of the trigger
		/// </summary>
		[ShowIfTrue("checkCustom")]
		public Vector3 customScale = Vector3.one;

		/// <summary>
		/// Reference to a dynamically customized location used for the clear condition
		/// </summary>
		private WbLocation customLocation = null;
		private WbLocation triggerLocation = null;

		private Vector3 testSize = Vector3.one;
		private Vector3 testCenter = Vector3.zero;
		private float testStartHeight = 0f;

		private int delayCounter = 0;

		/// <summary>
		/// <para type="description">The initCondition method is called after all actions and conditions from all mission are load</para>
		/// </summary>
		public override void initCondition()
		{
			List<WbLocation> locations = getTriggerLocations(locationName, locationType, customPosition, customRotation, customScale);
			// Only the first resolved location is used. An empty result leaves triggerLocation
			// null, which checkCondition treats as fulfilled.
			triggerLocation = locations.Count > 0 ? locations[0] : null;
			// Only custom locations are remembered in customLocation, so remoteEndCondition
			// removes only locations this condition created and leaves named locations registered.
			if (checkCustom())
			{
				customLocation = triggerLocation;
			}
		}

		/// <summary>
		/// <para type="description">This method is performed initializing condition on all clients when playing remote (online)</para>
		/// </summary>
		public override void remoteInitCondition()
		{
			initCondition();
		}

		/// <summary>
		/// Determines if the condition is fulfilled
		/// </summary>
		/// <returns>True if the condition is fulfilled</returns>
		public override bool checkCondition()
		{
			// An unresolved location (null) counts as already cleared. Otherwise the condition
			// holds only while no vehicle is registered on the site.
			return triggerLocation == null || triggerLocation.vehiclesOnSite.Count == 0;
		}

		/// <summary>
		/// <para type="description">The endCondition method is called when the condition isn't active anymore</para>
		/// <para type="description">This means in case the condition is true the rule was fulfilled regularly, when it is false it was ended manual by perforinge a QUIT operation.</para>
		/// </summary>
		public override void endCondition(WbMissionOperation operation)
		{
			remoteEndCondition(operation);
		}

		/// <summary>
		/// End trigger remote.
		/// </summary>
		public override void remoteEndCondition(WbMissionOperation operation)
		{
			// Null for non-custom locations. A destroyed Unity object also tests false here, so
			// removal is skipped for it.
			if (customLocation)
			{
				WbLocationManager.removeCustomLocation(customLocation.LocationId);
				customLocation = null;
			}
			// Dropping the reference makes checkCondition report fulfilled until initCondition
			// resolves the location again.
			triggerLocation = null;
		}

		/// <summary>
		/// <para type="description">The remoteOnEndSubMission method is called when the sub mission is ended remote (online)</para>
		/// </summary>
		public override void remoteOnEndSubMission(WbMissionOperation operation)
		{
			onEndSubMission(operation);
		}

		/// <summary>
		/// <para type="description">Determine if the condition is shown in the mission overview</para>
		/// </summary>
		public override bool ShowInMissionOverviewOverride
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// <para type="description">The getDescription method is to describe a condition. The returning value will be shown in the mission overview.</para>
		/// <para type="description">Make sure you set InMissionOverView to true to show the description.</para>
		/// </summary>
		public override string getDescription()
		{
			return string.Empty;
		}

		/// <summary>
		/// Gets the data description
		/// </summary>
		/// <param name="placeholder">The place holder</param>
		public static string getDataDescription(List<string> placeholder)
		{
			return WbTextManager.getText("clearAreaDescription");
		}

		/// <summary>
		/// Restores the workaround property for backwards compatibility.Has to be called in several Mission methods.
		/// </summary>
		public override void onRestore()
		{
			base.onRestore();
			
			if (state == WbMissionConditionState.Active)
			{
				// triggerLocation is not stored, so an active condition must resolve its location
				// again after a restore.
				initCondition();
			}
		}

		#region Check Custom

		/// <summary>
		/// Checks if the location is custom
		/// </summary>
		public bool checkCustom()
		{
			// Either field being Custom is enough to make the location custom.
			return locationName == WbLocationName.Custom || locationType == WbLocationType.Custom;
		}
		#endregion

		#region OnSceneGUI
		/// <summary>
		/// Determines if a box collider should be created
		/// </summary>
		private bool boxColliderCreated = false;

		/// <summary>
		/// The box collider that is used in the editor
		/// </summary>
		private BoxCollider editorBoxCollier;


		public override void onEditorUpdate()
		{
			//fix box collider after child destroying
			if(!isOpendInEditorInspector)
			{
				if(editorBoxCollier != null)
				{
					GameObject.DestroyImmediate(editorBoxCollier.gameObject);
				}
				boxColliderCreated = false;
			}
			else
			{
				if (getValuesFromBoxCollider)
				{
					if (editorBoxCollier != null)
					{
						// The collider's size is taken as the scale. OnSceneGUI keeps the
						// transform's localScale at one, so size alone gives the extent.
						customScale = editorBoxCollier.size;
						customPosition = editorBoxCollier.transform.localPosition;
						customRotation = editorBoxCollier.transform.localRotation.eulerAngles;
					}

					// The inspector buttons are one-shot flags. They are reset after handling so
					// the next click is seen again.
					getValuesFromBoxCollider = false;
				}

				if (setValuesToBoxCollider)
				{
					if (editorBoxCollier != null)
					{
						editorBoxCollier.center = customPosition;
						editorBoxCollier.size = customScale;
						editorBoxCollier.transform.localPosition = customPosition;
						editorBoxCollier.transform.localRotation = Quaternion.Euler(customRotation);
					}
					setValuesToBoxCollider = false;
					WbMissionEditorHelper.setDirty(editorBoxCollier);
					WbMissionEditorHelper.repaintSceneView();
				}
			}
		}

		public void OnSceneGUI()
		{
			// The helper collider exists only in edit mode.
			if (Application.isPlaying)
			{
				return;
			}

			// Only locationType Custom gets an editor box. Any other type removes an existing one.
			if (locationType == WbLocationType.Custom)
			{
				if (editorBoxCollier == null)
				{
					// This marks a freshly created or fetched collider, so the next pass selects
					// it once.
					boxColliderCreated = true;
					// An existing "ClearSite" child is reused, so repeated scene redraws do not
					// stack duplicate children.
					Transform trigger = this.transform.FindChild("ClearSite");
					if (trigger == null)
					{
						GameObject clearSite = new GameObject("ClearSite");
						clearSite.transform.parent = this.transform;
						clearSite.transform.ResetLocal();
						editorBoxCollier = clearSite.GetOrAddComponent<BoxCollider>();
						editorBoxCollier.isTrigger = true;
					}
					else
					{
						editorBoxCollier = trigger.gameObject.GetOrAddComponent<BoxCollider>();
					}

					editorBoxCollier.center = customPosition;
					editorBoxCollier.size = customScale;
					editorBoxCollier.transform.localPosition = customPosition;
					editorBoxCollier.transform.localRotation = Quaternion.Euler(customRotation);
					Debug.Log("create / get box collider");
				}
				else if (isOpendInEditorInspector)
				{
					if (boxColliderCreated)
					{
						WbMissionEditorHelper.selectObject(editorBoxCollier.gameObject);
						boxColliderCreated = false;
						Debug.Log("select box collider");
					}
					// After setup, center is forced back to zero and localScale to one. This
					// leaves localPosition, localRotation and size as the only values that
					// describe the box.
					if (editorBoxCollier.center != Vector3.zero)
					{
						editorBoxCollier.center = Vector3.zero;
					}
					if (editorBoxCollier.transform.localScale != Vector3.one)
					{
                        editorBoxCollier.transform.localScale = Vector3.one;
					}
				}
				else
				{
					Debug.Log("destroy box collider");
					// The inspector is closed, so the collider is destroyed and the selection is
					// cleared, which avoids keeping a destroyed object selected.
					GameObject.DestroyImmediate(editorBoxCollier.gameObject);
					WbMissionEditorHelper.selectObject(null);
				}
			}
			else
			{
				if (editorBoxCollier != null)
				{
					Debug.Log("destroy 2 box collider");
					GameObject.DestroyImmediate(editorBoxCollier.gameObject);
				}
			}
		}
		#endregion
	}
}
