using ProtoBuf;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Top level class for serialization of a whole GameObject.
/// </summary>
[ProtoContract]
[XmlRoot("gameObjects")]
public class WbExportGameObjectsDefinition
{
	[XmlElement("gameObject"), ProtoMember(1)]
	public List<WbExportGameObjectDefinition> gameObjects = new List<WbExportGameObjectDefinition>();

	/// <summary>
	/// Initialised here so resources is not null on a fresh instance, even with no game objects.
	/// </summary>
	[XmlElement("resources"), ProtoMember(2)]
	public WbExportRessourcesDefinition resources = new WbExportRessourcesDefinition();
}
