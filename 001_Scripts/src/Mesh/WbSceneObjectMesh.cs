/*
 * Mesh render settings: material goes to XML and protobuf, shadow flags only to protobuf, the Mesh
 * itself to neither.
 */
using System.Xml.Serialization;
using ProtoBuf;
using UnityEngine;

[ProtoContract]
[XmlType("meshes")]
public class WbSceneObjectMesh
{
	[XmlIgnore]
	public Mesh mesh;

	[ProtoMember(2, IsRequired = true), XmlIgnore]
	public bool castShadows;

	[ProtoMember(3, IsRequired = true), XmlIgnore]
	public bool recieveShadows;

	[XmlElement("material")]
	[ProtoMember(9)]
	public string material = string.Empty;
}
