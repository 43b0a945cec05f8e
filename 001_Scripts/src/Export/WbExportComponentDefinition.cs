using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoBuf;

/// <summary>
/// A helper object for storing information about MonoBehaviours for Export.
/// </summary>
[XmlType("component")]
[ProtoContract]
public class WbExportComponentDefinition
{
	/// <summary>
	/// Protobuf tag numbers identify members in stored data, so keep them unchanged and unique.
	/// </summary>
	[XmlElement("type"), ProtoMember(1)]
	public string type = string.Empty;

	/// <summary>
	/// Each entry is written as its own repeated "property" element, without a wrapper.
	/// </summary>
	[XmlElement("property"), ProtoMember(2)]
	public List<WbExportPropertyDefinition> properties = new List<WbExportPropertyDefinition>();

	[XmlElement("field"), ProtoMember(3)]
	public List<WbExportFieldDefinition> fields = new List<WbExportFieldDefinition>();
}
