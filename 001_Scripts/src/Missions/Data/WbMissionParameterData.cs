using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// Parameter-Class for the parameter in the xml file.
/// </summary>
[ProtoContract]
[XmlType("parameter")]
public class WbMissionParameterData
{
    [XmlAttribute("key")]
    [ProtoMember(1)]
    public string key = string.Empty;

    [XmlText()]
    [ProtoMember(2)]
    public string value = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="WbMissionParameterData"/> class.
    /// </summary>
    public WbMissionParameterData()
    {
    }

    /// <summary>
    /// Sets the public field of the given object named by the key to the converted value.
    /// </summary>
    /// <param name="obj">The object whose field is set.</param>
    public void init(object obj)
    {
        // Only public instance fields are matched, by exact case-sensitive name; a key with no
        // such field is ignored without a log.
        FieldInfo field = obj.GetType().GetField(key, BindingFlags.Public | BindingFlags.Instance);

        if (field != null)
        {
            try
            {
                // If conversion throws, the failure is logged and the field keeps its previous
                // value.
                field.SetValue(obj, WbUtility.getValue(value, field.FieldType));
            }
            catch (System.Exception e)
            {
                Debug.Log("WbMissionParameterData: Could not convert Parameter '" + key + "'.\nException: " + e.Message + "\n" + e.InnerException + "\n Value is: '" + value + "'");
            }
        }
    }

    /// <summary>
    /// Gets the parameter slot. It search through the submission parameter in the list. You should use this function more savely in post processing conditions. Only to be used by mission code.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="parameter">The submission parameter.</param>
    /// <param name="parameterName">Name of the parameter.</param>
    /// <returns></returns>
    public static T getParameter<T>(List<WbMissionParameterData> parameter, string parameterName)
    {
        foreach (WbMissionParameterData conditionParameter in parameter)
        {
            // The first entry with a matching key wins; later duplicates are never read.
            if (conditionParameter.key == parameterName)
            {
                // Conversion errors are not caught here and reach the caller.
                return (T) WbUtility.getValue(conditionParameter.value, typeof(T));
            }
        }

        // A missing key or an empty list yields default(T): null, 0 or false.
        return default(T);
    }
}
