/*
 * Tree node for a scene object, holding name, id, flags, position, rotation, scale and child
 * nodes, mapped both to XML attributes and elements and to protobuf fields. Children nest
 * recursively through nodes, written as repeated node elements in XML.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoBuf;
using UnityEngine;

[ProtoContract]
[XmlType("node")]
public class WbSceneObjectGroup
{
	[XmlAttribute("name")]
	[ProtoMember(1)]
	public string name = string.Empty;

	[XmlAttribute("id")]
	[ProtoMember(2)]
	public string id = string.Empty;


	[XmlAttribute("prefabChild")]
	[ProtoMember(3)]
	public bool prefabChild = false;

	[XmlAttribute("unityRotation")]
	[ProtoMember(4)]
	public bool unityRotation = false;


	[XmlAttribute("instantiate")]
	[ProtoMember(5)]
	public bool instantiate = false;

	[XmlAttribute("isTree")]
	[ProtoMember(6)]
	public bool isTree = false;



	[XmlElement("position")]
	[ProtoMember(7)]
	public Vector3 position = new Vector3();
	
	[ProtoMember(8)]
	[XmlElement("rotation")]
	public Vector3 rotation = new Vector3();
	
	[XmlElement("scale")]
	[ProtoMember(9)]
	public Vector3 scale = new Vector3();


	[XmlElement("node")]
	[ProtoMember(10)]
	public List<WbSceneObjectGroup> nodes = new List<WbSceneObjectGroup>();

	/// <summary>
	/// The box collider travels only in the protobuf form; XML skips it.
	/// </summary>
	[XmlIgnore]
	[ProtoMember(11)]
	public SerializedBoxCollider boxCollider;

	/// <summary>
	/// With no Xml attribute, XmlSerializer writes tag as an element named tag.
	/// </summary>
	[ProtoMember(13)]
	public string tag;
}
