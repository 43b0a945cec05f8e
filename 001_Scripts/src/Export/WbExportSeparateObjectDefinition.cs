/*
 * Serializable record, in XML and protobuf, of one object's type name with its property and field
 * definitions, used inside list definitions as seperateObjects.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoBuf;

[XmlType("separateObject"), ProtoContract]
public class WbExportSeparateObjectDefinition
{
	[XmlElement("type"), ProtoMember(1)]
	public string type = string.Empty;
	
	[XmlElement("property"), ProtoMember(2)]
	public List<WbExportPropertyDefinition> properties = new List<WbExportPropertyDefinition>();
	
	[XmlElement("field"), ProtoMember(3)]
	public List<WbExportFieldDefinition> fields = new List<WbExportFieldDefinition>();
}
