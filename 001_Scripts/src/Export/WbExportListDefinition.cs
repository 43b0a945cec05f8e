using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoBuf;

/// <summary>
/// A helper object for storing information about MonoBehaviours for Export.
/// </summary>
[XmlType("list"), ProtoContract]
public class WbExportListDefinition
{
	[XmlElement("type"), ProtoMember(1)]
	public string type = string.Empty;

	[XmlElement("value"), ProtoMember(2)]
	public List<string> values = new List<string>();

	/// <summary>
	/// Unlike values, this list has no initialiser, so it stays null until assigned; check before
	/// use.
	/// </summary>
	[ProtoMember(3)]
	[XmlElement("seperateObject")]
	public List<WbExportSeparateObjectDefinition> seperateObjects;
}
