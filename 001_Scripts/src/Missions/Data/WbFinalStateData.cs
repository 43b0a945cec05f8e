/*
 * Data containers for a saved "final state" file and for sub-stage meshes, read and written
 * through XML and protobuf-net. WbFinalStateData keeps its serialized values in separate lists of
 * prefab names, hierarchy strings, positions, rotations, materials and IDs, plus one mesh name.
 * Four further FileDataList properties are kept out of XML and tagged with chunk numbers 1 to 4
 * instead. WbSubmissionData carries only a protobuf list of scene object meshes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoBuf;
using ProtoBuf.Meta;
using UnityEngine;

[DataFileAttr("wbs", 1, 1, DataListInfo.BOTH)]
[ProtoContract(IgnoreListHandling = true)]
[XmlRoot("finalState")]
public class WbFinalStateData : WbFile.FileDataList
{
    [XmlElement("prefabNames")]
    [ProtoMember(1)]
    public List<string> prefabNames = new List<string>();

    [XmlElement("objectHierarchy")]
    [ProtoMember(2)]
    public List<string> objectHierarchy = new List<string>();

    [XmlElement("positions")]
    [ProtoMember(3)]
    public List<Vector3> positions = new List<Vector3>();

    [XmlElement("rotations")]
    [ProtoMember(4)]
    public List<Quaternion> rotations = new List<Quaternion>();

    [XmlElement("prefabMaterials")]
    [ProtoMember(5)]
    public List<string> prefabMaterials = new List<string>();

    [XmlElement("uIDs")]
    [ProtoMember(6)]
    public List<string> uIDs = new List<string>();

    [XmlElement("name")]
    [ProtoMember(7)]
    public string meshName;

    
    /// <summary>
    /// The chunk properties have private setters, so code outside this class cannot assign them
    /// directly.
    /// </summary>
    [XmlIgnore]
    [DataChunkListAttr(1, null)]
    public WbFile.FileDataList FinalStageMeshData1 { get; private set; }

    [XmlIgnore]
    [DataChunkListAttr(2, null)]
    public WbFile.FileDataList FinalStageMeshData2 { get; private set; }

    
    [XmlIgnore]
    [DataChunkListAttr(3, null)]
    public WbFile.FileDataList FinalStageMeshData3 { get; private set; }

    
    [XmlIgnore]
    [DataChunkListAttr(4, null)]
    public WbFile.FileDataList FinalStageMeshData4 { get; private set; }

    public WbFinalStateData() : base()
    {
        
    }
}

[ProtoContract(IgnoreListHandling = true)]
[DataFileAttr("wbm", 1, 1, DataListInfo.PROTO)]
public class WbSubmissionData : WbFile.FileDataList
{
    /// <summary>
    /// Has no initializer, so it stays null until it is assigned or filled by deserialization.
    /// </summary>
    [ProtoMember(1)]
    public List<WbSceneObjectMesh> SubStageMeshes;
}
