using System;
using UnityEditor;
using UnityEngine;

public class WbMissionEditorAttributes
{
}

/// <summary>
/// Without AttributeUsage, this marker may be put on any target, but only once per target.
/// </summary>
public class SubmissionParameter : Attribute
{
}

public class MissionParameter : Attribute
{
}

/// <summary>
/// This can go on any target and only once per target. WbMissionCondition uses it to set the label
/// shown for a field.
/// </summary>
public class MissionEditorFieldName : Attribute
{
    public string name = string.Empty;

    public MissionEditorFieldName(string name)
    {
        this.name = name;
    }
}

/// <summary>
/// This only stores the values. The four bounds are not checked against each other, so nothing
/// prevents min being greater than max.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class MissionEditorSlider : Attribute
{
    public float minValue;
    public float maxValue;
    public float minValueToShow;
    public float maxValueToShow;
    public string labelAfterInput = string.Empty;

    /// <summary>
    /// Inits a new instance of the <see cref="MissionEditorSlider"/> class.
    /// </summary>
    public MissionEditorSlider(float minValue, float maxValue, float minValueToShow, float maxValueToShow, string labelAfterInput = "")
    {
        this.minValue = minValue;
        this.maxValue = maxValue;
        this.minValueToShow = minValueToShow;
        this.maxValueToShow = maxValueToShow;
        this.labelAfterInput = labelAfterInput;
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class HideInMissionEditorInspector : Attribute
{
    public HideInMissionEditorInspector()
    {
    }
}

/// <summary>
/// Mark a variable is not serialized in mission
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class NotSerializedInMission : Attribute
{
}

/// <summary>
/// This attribute is to skip a mono behaviour in mod exports.
/// It is mainly added to MissionEditorOnly classes.
/// </summary>
public class WbModSkipExport : Attribute
{

}

[AttributeUsage(AttributeTargets.Field)]
public class SelectAll : Attribute
{
    /// <summary>
    /// The method is named by a string, so renaming the target method breaks the link without any
    /// compile error. The same holds for every methodName field in this file.
    /// </summary>
    public string methodName;

    public SelectAll(string methodName)
    {
        this.methodName = methodName;
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class DragAndDropAction : Attribute
{
    public string methodName;
    /// <summary>
    /// The constructor never sets parameterTypes, so it stays null unless it is assigned through a
    /// named argument.
    /// </summary>
    public Type[] parameterTypes;

    /// <summary>
    /// Initializes a new instance of the <see cref="DragAndDropAction"/> class.
    /// </summary>
    /// <param name="methodName">Name of the method.</param>
    public DragAndDropAction(string methodName)
    {
        this.methodName = methodName;
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class ListAddEmptyAction : Attribute
{
    public string methodName;

    public ListAddEmptyAction(string methodName)
    {
        this.methodName = methodName;
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class ListDeleteAllAction : Attribute
{
    public string methodName;

    public ListDeleteAllAction(string methodName)
    {
        this.methodName = methodName;
    }
}

/// <summary>
/// Unlike the field markers, this is limited to classes and methods.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class HotkeyAction : Attribute
{
    public string methodName;

    public HotkeyAction(string methodName)
    {
        this.methodName = methodName;
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class ListAddDragDropAction : Attribute
{
    public string methodName;

    /// <summary>
    /// Initializes a new instance of the <see cref="ListAddDragDropAction"/> class.
    /// </summary>
    public ListAddDragDropAction(string methodName)
    {
        this.methodName = methodName;
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class ListDeleteAction : Attribute
{
    public string methodName;

    /// <summary>
    /// Initializes a new instance of the <see cref="ListDeleteAction"/> class.
    /// </summary>
    public ListDeleteAction(string methodName)
    {
        this.methodName = methodName;
    }
}

/// <summary>
/// Marker of a language id in the MissionEditor for the missions.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class LanguageID : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public class ShowSpecialIfTrue : Attribute
{
    public string methodName;

    public ShowSpecialIfTrue(string methodName)
    {
        this.methodName = methodName;
    }
}

/// <summary>
/// The named method must exist on the owning type. WbMissionCondition pairs
/// ShowIfTrue("showCustomWorkingHeight") with a parameterless bool method of that name, which is
/// only compiled under WB_MISSION_EDITOR.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ShowIfTrue : Attribute
{
    public string methodName;

    public ShowIfTrue(string methodName)
    {
        this.methodName = methodName;
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class ShowOnlyEnumValues : Attribute
{
    public string[] values;
    public bool include = true;

    /// <summary>
    /// The values are enum member names held as strings. Renaming an enum member therefore leaves a
    /// stale name here without any compile error.
    /// </summary>
    public ShowOnlyEnumValues(bool include, params string[] values)
    {
        this.values = values;
        this.include = include;
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class OnValueChangedCallback : Attribute
{
    public string methodName;

    /// <summary>
    /// As used in WbMissionCondition, the callback takes the new value as object.
    /// adjustWorkingHeightChanged casts that object to int to compare it with an enum value.
    /// </summary>
    public OnValueChangedCallback(string methodName)
    {
        this.methodName = methodName;
    }
}

/// <summary>
/// Without AttributeUsage, this may go on any target. textureName defaults to empty.
/// WbMissionCondition passes a name such as "missionOverview" for some fields and "" for others.
/// </summary>
public class Description : Attribute
{
    public string text;
    public string textureName;

    public Description(string text, string textureName = "")
    {
        this.text = text;
        this.textureName = textureName;
    }
}

/// <summary>
/// Lists with this attribute can not be changed, so that objects cannot be deleted for example.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class MissionEditorListObjectsNotEditable : Attribute
{
    public MissionEditorListObjectsNotEditable()
    {
    }
}

/// <summary>
/// Lists with this attribute can not be changed, so that objects cannot be deleted for example.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class MissionEditorObjectsNotEditable : Attribute
{
    public MissionEditorObjectsNotEditable()
    {
    }
}

/// <summary>
/// Attribute for labels. Normal Labels get flickered and not seleceteble for copying. SelectableLabels aren't.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class MissionEditorSelectableLabel : Attribute
{
    public MissionEditorSelectableLabel()
    {
    }
}

[AttributeUsage(AttributeTargets.Field)]
public class InspectorButton : Attribute
{
    public Type type;
    public string text = String.Empty;

    /// <summary>
    /// Both arguments are required. The text is stored as given, with no default.
    /// </summary>
    public InspectorButton(Type type, string text)
    {
        this.type = type;
        this.text = text;
    }
}

/// <summary>
/// This attribute can be used for methods in missions, which will be called in the OnSceneGUI. This is mainly used for tools which are needed.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class MissionEditorSceneGUI : Attribute
{
    public string methodName;

    public MissionEditorSceneGUI(string methodName)
    {
        this.methodName = methodName;
    }
}

/// <summary>
/// This attribute states mono behaviours which are only to be used in Missions in the editor.
/// The game isn't using them.
/// </summary>
public class WbMissionEditorOnly : Attribute
{
}

/// <summary>
/// Classes with this attribute are not included in the mission editor.
/// </summary>
public class WbMissionEditorNotIncluded : Attribute
{
}

/// <summary>
/// Classes with this attribute are not included in the Vehicle Imports in the VehicleEditor.
/// </summary>
public class WbVehicleEditorNotIncluded : Attribute
{
}

/// <summary>
/// This is a field-only marker with no data. Only its presence on a field carries meaning.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ConditionConnection : Attribute
{
    public ConditionConnection()
    {
    }
}
