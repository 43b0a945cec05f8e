/*
 * Turns one action entry from a mission file into a live action. init creates a GameObject under
 * the owning condition and adds a component whose type is named in the data. It links that
 * component to the condition, sub-mission and mission, and writes each parameter into the
 * component's fields by key. Only after that does it register the action.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using System.Xml.Serialization;
using UnityEngine;

[XmlType("action")]
[ProtoContract]
public class WbMissionActionData
{
    [XmlAttribute("type")]
    [ProtoMember(1)]
    public string type = String.Empty;

    [XmlElement("parameter")]
    [ProtoMember(2)]
    public List< WbMissionParameterData > parameter = new List<WbMissionParameterData>();

    /// <summary>
    /// This ID must be unique.
    /// </summary>
    [XmlAttribute("actionId")]
    [ProtoMember(3)]
    public string actionId = "Default";

    /// <summary>
    /// Initializes a new instance of the <see cref="WbMissionActionData"/> class.
    /// </summary>
    public WbMissionActionData()
    {
    }

    /// <summary>
    /// Inits this instance.
    /// </summary>
    public void init(WbMissionCondition condition, string id)
    {
        // Create Action
        GameObject actionGameObject = new GameObject("Action - " + actionId + " - " + type);
        // The local transform is reset to identity so the action object sits exactly on its
        // condition's object.
        Transform actionTransform = actionGameObject.transform;
        actionTransform.parent = condition.gameObject.transform;
        actionTransform.localPosition = Vector3.zero;
        actionTransform.localRotation = Quaternion.identity;
        actionTransform.localScale = Vector3.one;
        // The component is added by the name held in type and cast, so type must name a
        // WbMissionAction subclass.
        WbMissionAction action = (WbMissionAction)actionGameObject.AddComponent(type);
        condition.actions.Add(action);
        action.mission = condition.subMission.mission;
        action.subMission = condition.subMission;
        action.condition = condition;
        action.actionId = actionId;
        // For example, id "m1" and actionId "a2" give "m1_a2"; two actions with the same actionId
        // under one id would share a restorable ID.
        action.restorableObjectId = id + "_" + actionId;

        //init parameter
        foreach (WbMissionParameterData actionParameter in parameter)
        {
            // Each parameter sets the public field whose name matches its key, so the values are
            // already on the component when it is registered below.
            actionParameter.init(action);
        }

        action.registerObject(false);
    }
}
