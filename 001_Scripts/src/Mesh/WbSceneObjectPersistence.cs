/*
 * Scene file root registered through DataFileAttr as "wbs", holding group nodes, mesh settings and
 * a count, plus a data list tagged for slot 0 that XML skips.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoBuf;
using UnityEngine;


[ProtoContract]
[XmlRoot("sceneRoot")]
[DataFileAttr("wbs", 1, 1, DataListInfo.BOTH)]
public class WbSceneObjectPersistence : WbFile
{
	[XmlElement("node")]
	[ProtoMember(1)]
	public List<WbSceneObjectGroup> nodes = new List<WbSceneObjectGroup>();

	[ProtoMember(2)]
	public List<WbSceneObjectMesh> meshes;

	[ProtoMember(3)]
	public int meshCount = 0;

	[XmlIgnore]
	[DataChunkListAttr(0)]
	public FileDataList MeshData { get; private set; }
}
