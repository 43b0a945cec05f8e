using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEditor;
using ProtoBuf;

namespace WbMissionEditorScripts
{
	/// <summary>
	/// Condition which is fulfilled when the player's character enters a special trigger
	/// </summary>
	[Description("Player character has to walk or drive to defined Location or point of interest.", "")]
	[MissionEditorSceneGUI("OnSceneGUI")]
	public class WbConditionCharacterTrigger : WbMissionCondition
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
		/// Defines if the trigger is fulfilled when the player enters or exits a trigger
		/// </summary>
		[MissionEditorFieldName("Trigger Direction")]
		[ConditionDescriptionPlaceHolder(0)]
		public WbTriggerDirection triggerDirection;

		/// <summary>
		/// Defines the target location's name
		/// </summary>
		[ConditionDescriptionPlaceHolder(1)]
		public WbLocationName locationName = WbLocationName.Undefined;

		/// <summary>
		/// Defines the target location type
		/// </summary>
		[ConditionDescriptionPlaceHolder(2)]
		public WbLocationType locationType = WbLocationType.Undefined;

		/// <summary>
		/// The target position of the trigger
		/// </summary>
		[ShowIfTrue("checkCustom")]
		public Vector3 customPosition = Vector3.zero;

		/// <summary>
		/// The target rotation of the trigger
		/// </summary>
		[ShowIfTrue("checkCustom")]
		public Vector3 customRotation = Vector3.zero;

		/// <summary>
		/// The target scale of the trigger
		/// </summary>
		[ShowIfTrue("checkCustom")]
		public Vector3 customScale = Vector3.one;

		/// <summary>
		/// Reference to a dynamically customized location used for the navigation
		/// </summary>
		private WbLocation customLocation = null;

		/// <summary>
		/// Determines if the character has entered the trigger
		/// </summary>
		private bool characterEnter = false;

		/// <summary>
		/// Eventhandling for the triggered event
		/// </summary>
		private List<WbLocationEventCharacter> locationEvents = new List<WbLocationEventCharacter>();

		/// <summary>
		/// The overriden character id
		/// </summary>
		string characterId = string.Empty;

		/// <summary>
		/// The box collider that is used in the editor
		/// </summary>
		private BoxCollider editorBoxCollier;

		/// <summary>
		/// <para type="description">The initCondition method is called after all actions and conditions from all mission are load</para>
		/// </summary>
		public override void initCondition()
		{
			// One character event is registered per matching location. The custom location is
			// remembered so endCondition can remove it from the location manager.
			foreach (WbLocation location in getTriggerLocations(locationName, locationType, customPosition, customRotation, customScale))
			{
				if (location.locationName == WbLocationName.Custom)
				{
					customLocation = location;
				}
				// Each event id combines restorableObjectId and the location name; characterId
				// stays empty here.
				locationEvents.Add(new WbLocationEventCharacter(restorableObjectId + "_" + location.locationName, characterId, onCharacterEnter, onCharacterExit, location));
			}
		}

		/// <summary>
		/// Determines if the trigger is fulfilled
		/// </summary>
		/// <returns>True if the trigger is fulfilled</returns>
		public override bool checkCondition()
		{
			return characterEnter;
		}
		
		/// <summary>
		/// <para type="description">The endCondition method is called when the condition isn't active anymore</para>
		/// <para type="description">This means in case the condition is true the rule was fulfilled regularly, when it is false it was ended manual by perforcing a QUIT operation.</para>
		/// </summary>
		public override void endCondition(WbMissionOperation operation)
		{
			foreach (WbLocationEventCharacter locationEvent in locationEvents)
			{
				locationEvent.unregisterEvent();
			}
			// Cleared so a later initCondition, for example from onRestore, does not register the
			// same events twice.
			locationEvents.Clear();
			if (customLocation != null)
			{
				WbLocationManager.removeCustomLocation(customLocation.LocationId);
				customLocation = null;
			}
		}

		/// <summary>
		/// <para type="description">The onEndSubMission method is called at the end of the active phase of the sub mission, the operation variable returns the process</para>
		/// <para type="description">This means in case the sub mission phase is ended regularly all actions return Finish as operation, when it is ended manual, all actionss returns Abort.</para>
		/// </summary>
		public override void onEndSubMission (WbMissionOperation operation)
		{
			// Reset so that running the submission again starts unfulfilled.
			characterEnter = false;
		}

		/// <summary>
		/// <para type="description">The remoteOnEndSubMission method is called when the sub mission is ended remote (online)</para>
		/// </summary>
		public override void remoteOnEndSubMission(WbMissionOperation operation)
		{
			onEndSubMission(operation);
		}

		/// <summary>
		/// Sets the default navigation target based on the location parameters if not already specified
		/// </summary>
		public override void setNavigationTarget()
		{
			// These base fields must be filled before the base call, which works from them.
			targetLocationName = locationName;
			targetLocationType = locationType;
			targetLocationPosition = customPosition;

			base.setNavigationTarget();
		}

		/// <summary>
		/// Method which is triggered when character enters the trigger
		/// </summary>
		public void onCharacterEnter(WbEventParameter para)
		{
			// With OnExit, entering clears the flag again, so only a final exit leaves the
			// condition fulfilled.
			characterEnter = triggerDirection == WbTriggerDirection.OnEnter ? true : false;
		}

		/// <summary>
		/// Method which is triggered when character exits the trigger
		/// </summary>
		public void onCharacterExit(WbEventParameter para)
		{
			// With OnEnter, leaving before the check clears the flag again.
			characterEnter = triggerDirection == WbTriggerDirection.OnExit ? true : false;
		}

		/// <summary>
		/// <para type="description">The getDescription method is to describe a condition. The returning value will be shown in the mission overview.</para>
		/// <para type="description">Make sure you set InMissionOverView to true to show the description.</para>
		/// </summary>
		public override string getDescription()
		{
			bool onEnter = true;
			if (triggerDirection == WbTriggerDirection.OnExit)
			{
				onEnter = false;
			}
			
			// Entering uses the "to" description, exiting the "from" description.
			string locationDescription = onEnter ? WbLocationManager.getToLocationDescription(locationName, locationType) : WbLocationManager.getFromLocationDescription(locationName, locationType);
			string outputDescription = WbTextManager.getText("characterTriggerDescription");
			
			return string.Format(outputDescription, locationDescription);
		}

		public static string getDataDescription(List<string> placeholder)
		{
			// Placeholder indexes 0 to 2 match the ConditionDescriptionPlaceHolder attributes, so
			// the list needs at least three entries.
			WbTriggerDirection tDirection = (WbTriggerDirection)WbUtility.getValue(placeholder[0], typeof(WbTriggerDirection));
			bool onEnter = true;
			if (tDirection == WbTriggerDirection.OnExit)
			{
				onEnter = false;
			}

			WbLocationName locName = (WbLocationName)WbUtility.getValue(placeholder[1], typeof(WbLocationName));
			WbLocationType locType = (WbLocationType)WbUtility.getValue(placeholder[2], typeof(WbLocationType));

			string locationDescription = onEnter ? WbLocationManager.getToLocationDescription(locName, locType) : WbLocationManager.getFromLocationDescription(locName, locType);
			string outputDescription = WbTextManager.getText("characterTriggerDescription");

			return string.Format(outputDescription, locationDescription);
		}

		/// <summary>
		/// Restores the workaround property for backwards compatibility.Has to be called in several Mission methods.
		/// </summary>
		public override void onRestore()
		{
			base.onRestore();
			
			// Events are registered again only when the condition was active at save time.
			if (state == WbMissionConditionState.Active)
			{
				initCondition();
			}
		}

		#region Check Custom

		/// <summary>
		/// Checks if the location is custom
		/// </summary>
		public bool checkCustom()
		{
			return locationName == WbLocationName.Custom || locationType == WbLocationType.Custom;
		}
		#endregion

		#region OnSceneGUI
		/// <summary>
		/// Determines if a box collider should be created
		/// </summary>
		private bool boxColliderCreated = false;

		
		public override void onEditorUpdate()
		{
			//fix box collider after child destroying
			if(!isOpendInEditorInspector)
			{
				// Closing the inspector removes the editor-only collider object. The flag is reset
				// so it is selected again when recreated.
				if(editorBoxCollier != null)
				{
					GameObject.DestroyImmediate(editorBoxCollier.gameObject);
				}
				boxColliderCreated = false;
			}
			else
			{
				// The inspector buttons are bools that act once and are reset to false after
				// handling.
				if (getValuesFromBoxCollider)
				{
					if (editorBoxCollier != null)
					{
						// The collider size becomes the scale, and the child transform gives
						// position and rotation. The box center is not read.
						customScale = editorBoxCollier.size;
						customPosition = editorBoxCollier.transform.localPosition;
						customRotation = editorBoxCollier.transform.localRotation.eulerAngles;
					}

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

		/// <summary>
		/// OnSceneGUI
		/// </summary>
		public void OnSceneGUI()
		{
			// The editor trigger box is handled only in edit mode.
			if (Application.isPlaying)
			{
				return;
			}
			
			// A box is shown only for a custom location type under the Mission name; otherwise any
			// existing box is removed.
			if (locationType == WbLocationType.Custom && locationName == WbLocationName.Mission)
			{
				if (editorBoxCollier == null)
				{
					boxColliderCreated = true;
					// An existing "CharacterTrigger" child is reused, keeping its own isTrigger
					// value. Only a newly made one is set as a trigger.
					Transform trigger = this.transform.FindChild("CharacterTrigger");
					if(trigger == null)
					{
						GameObject sceneTrigger = new GameObject("CharacterTrigger");
						sceneTrigger.transform.parent = this.transform;
						sceneTrigger.transform.ResetLocal();
						editorBoxCollier = sceneTrigger.GetOrAddComponent<BoxCollider>();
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

				}
				else if (isOpendInEditorInspector)
				{
					// The newly created box is selected only once, on the first frame the
					// inspector shows it.
					if (boxColliderCreated)
					{
						WbMissionEditorHelper.selectObject(editorBoxCollier.gameObject);
						boxColliderCreated = false;
					}
					// While inspected, center and transform scale are reset every frame. Only
					// position, rotation and size carry the custom values.
					editorBoxCollier.center = Vector3.zero;
					editorBoxCollier.transform.localScale = Vector3.one;
				}
				else
				{
					GameObject.DestroyImmediate(editorBoxCollier.gameObject);
					WbMissionEditorHelper.selectObject(null);
				}
			}
			else
			{
				if (editorBoxCollier != null)
				{
					GameObject.DestroyImmediate(editorBoxCollier.gameObject);
				}
			}
		}
		#endregion

	}
}
