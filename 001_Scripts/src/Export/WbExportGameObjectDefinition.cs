/*
 * Serializable record of one exported GameObject, written both as XML and as protobuf: its id,
 * name, layer, tag, particle-system flags, parent id and a component definition for each exported
 * component. The ProtoMember numbers identify the fields in the binary form, so changing them
 * stops existing data from reading back correctly.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoBuf;

/// <summary>
/// A helper object for storing information about MonoScripts for Export.
/// </summary>
[XmlType("object")]
[ProtoContract]
public class WbExportGameObjectDefinition
{
	[XmlElement("id"), ProtoMember(1)]
	public string id = string.Empty;
	
	[XmlElement("name"), ProtoMember(2)]
	public string name = string.Empty;
	
	[XmlElement("component"), ProtoMember(3)]
	public List<WbExportComponentDefinition> components = new List<WbExportComponentDefinition>();
	
	[XmlElement("root"), ProtoMember(4, IsRequired=true)]
	public bool? isRoot;

	[XmlElement("layer"), ProtoMember(5)]
	public int layer;

	[XmlElement("tag"), ProtoMember(6)]
	public string tag = string.Empty;

	[XmlElement("particle"), ProtoMember(7)]
	public bool hasParticleSystem;

	[XmlElement("childOfParticleSystem"), ProtoMember(8)]
	public bool childOfParticleSystem;
	
	[XmlElement("parentID"), ProtoMember(9)]
	public string parentID = string.Empty;
}
