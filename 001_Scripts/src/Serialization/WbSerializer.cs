/*
 * Declares data shapes for exported resources and properties, each marked for both XmlSerializer
 * and protobuf-net, plus a static manager that turns objects into XML or protobuf bytes and back,
 * with an optional pass through WbCryptoProvider. Before any read or write, the manager registers
 * surrogate classes for Unity value types, Mesh and AudioClip in protobuf-net's default
 * RuntimeTypeModel, so protobuf-net can handle those Unity types. It also caches one XmlSerializer
 * per type, and can pack a header and a body into one file that starts with the header's length.
 * WbRestorableObject keeps a static registry keyed by id and a per-instance key/value list.
 * Subclasses fill that list in onStore and read it back in onRestore.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

using ProtoBuf;
using ProtoBuf.Meta;

/// <summary>
/// XmlElement gives the XML element names and ProtoMember gives the protobuf field numbers;
/// renumbering a ProtoMember makes .wbb data written with the old number unreadable for that
/// member.
/// </summary>
[XmlType ("property")]
[ProtoContract()]
public class WbExportPropertyDefinition {
	[XmlElement ("name")]	[ProtoMember (1)]	public string name = string.Empty;
	[XmlElement ("value")]	[ProtoMember (2)]	public string value = string.Empty;
    /// <summary>
    /// Nullable, so a property can carry no resource reference at all instead of a zero id.
    /// </summary>
    [XmlElement ("resourceID")][ProtoMember (3)] public int? resourceID;
	[XmlElement ("separateObject")] [ProtoMember (4)] public WbExportSeparateObjectDefinition separateObject;
	/// <summary>
	/// A public read/write property rather than a field; both XmlSerializer and protobuf-net handle
	/// it the same way as the fields around it.
	/// </summary>
	[XmlElement ("list")]    [ProtoMember (5)]   public WbExportListDefinition list { get; set; }
	[XmlElement ("parentID")][ProtoMember (6)] public string parentID = string.Empty;
}

[XmlType ("field")]
[ProtoContract()]
public class WbExportFieldDefinition {
	[XmlElement ("name")]	[ProtoMember (1)]	public string name = string.Empty;
	/// <summary>
	/// Unlike the other string members here, this has no initializer, so it stays null until
	/// assigned.
	/// </summary>
	[XmlElement ("value")]	[ProtoMember (2)]	public string value;
	[XmlElement ("resourceID")][ProtoMember (3)] public int? resourceID;
	[XmlElement ("separateObject")] [ProtoMember (4)] public WbExportSeparateObjectDefinition separateObject;
	[XmlElement ("list")]    [ProtoMember (5)]   public WbExportListDefinition list { get; set; }
	[XmlElement ("parentID")][ProtoMember (6)] public string parentID = string.Empty;
}

/// <summary>
/// XmlElement on each list writes every item as a repeated sibling element (mesh, texture, ...)
/// directly under this element, with no wrapping array element.
/// </summary>
[ProtoContract()]
[XmlType ("ressource")]
public class WbExportRessourcesDefinition {
	[XmlElement ("mesh")]		[ProtoMember (1)] public List<WbExportMeshDefinition> meshes = new List<WbExportMeshDefinition> ();
	[XmlElement ("texture")] 	[ProtoMember (2)] public List<WbExportTextureDefinition> textures = new List<WbExportTextureDefinition> ();
	[XmlElement ("material")] 	[ProtoMember (3)] public List<WbExportMaterialDefinition> materials = new List<WbExportMaterialDefinition> ();
	[XmlElement ("audio")] 		[ProtoMember (4)] public List<WbExportAudioClipDefinition> audio = new List<WbExportAudioClipDefinition> ();
}

[XmlType ("mesh")]
[ProtoContract()]
public class WbExportMeshDefinition {
	[XmlElement ("name")]     	[ProtoMember (1)] public string name = string.Empty;
	[XmlElement ("resourceID")][ProtoMember (2)] public int resourceID;
	/// <summary>
	/// Only the binary form carries the mesh, through the SerializedMesh surrogate registered in
	/// WbSerializeManager.Initialize. The string members below have no ProtoMember, so they appear
	/// only in XML.
	/// </summary>
	[XmlIgnore] 				[ProtoMember (3)] public Mesh meshData;
	[XmlElement ("colors")]	  public string colors = string.Empty;
	[XmlElement ("vertices")] public string vertices = string.Empty;
	[XmlElement ("triangles")]public string triangles = string.Empty;
	[XmlElement ("uv")]		  public string uv = string.Empty;
	[XmlElement ("uv1")]	  public string uv1 = string.Empty;
	[XmlElement ("uv2")]	  public string uv2 = string.Empty;
	[XmlElement ("tangents")] public string tangents = string.Empty;
	[XmlElement ("normals")]  public string normals = string.Empty;
}

[ProtoContract()]
[XmlType ("material")]
public class WbExportMaterialDefinition {
	[XmlElement("resourceID")] 	   [ProtoMember(1)]	public int resourceID;
	[XmlElement("name")] 		   [ProtoMember(2)]	public string name = string.Empty;
	[XmlElement("shader")] 		   [ProtoMember(3)]	public string shader = string.Empty;
	[XmlElement("mainTextureOffset")] [ProtoMember(4)]	public string mainTextureOffset = string.Empty;
	[XmlElement("mainTextureScale")]  [ProtoMember(5)]	public string mainTextureScale = string.Empty;
	[XmlElement("passCount")] 	   [ProtoMember(6)]	public string passCount = string.Empty;
	[XmlElement("renderQueue")] 	 	[ProtoMember(7)] public string renderQueue = string.Empty;
	[XmlElement("textureID")] 	   [ProtoMember(8)]	public string textureID = string.Empty;
	[XmlElement("materialProperty")] [ProtoMember(9)] public List<WbExportMaterialPropertyDefinition> properties = new List<WbExportMaterialPropertyDefinition>();
}

[ProtoContract()]
[XmlType ("texture")]
public class WbExportTextureDefinition {
	[XmlElement("resourceID")]	   		[ProtoMember(1)]	public int resourceID;
	[XmlElement("name")] 		   		[ProtoMember(2)]	public string name = string.Empty;
	[XmlElement("width")]  		   		[ProtoMember(3)]	public int width;
	[XmlElement("height")]  	   		[ProtoMember(4)]	public int height;
	[XmlElement("data")] 		   		[ProtoMember(5)]	public string data = string.Empty;
	/// <summary>
	/// Enums are written by name in XML and by numeric value in protobuf, so renaming an enum
	/// member affects XML data and renumbering affects binary data.
	/// </summary>
	[XmlElement("wrapMode")] 	   		[ProtoMember(6)]	public TextureWrapMode wrapMode;
	[XmlElement("filterMode")] 	   		[ProtoMember(7)]	public FilterMode filterMode;
	[XmlElement("alphaIsTransparency")] [ProtoMember(8)]	public bool alphaIsTransparency;
	[XmlElement("anisoLevel")] 			[ProtoMember(9)] public int anisoLevel;
	[XmlElement("mipMapBias")] 			[ProtoMember(10)]public int mipMapBias;
	[XmlElement("format")] 				[ProtoMember(11)]public TextureFormat format;
	[XmlElement("path")] 				[ProtoMember(12)]public string path = string.Empty;
}

[ProtoContract()]
[XmlType ("materialProperty")]
public class WbExportMaterialPropertyDefinition {
	[XmlElement ("name")] 		[ProtoMember(1)]	public string name = string.Empty;
	[XmlElement ("value")] 		[ProtoMember(2)]	public string value = string.Empty;
	[XmlElement ("type")]  		[ProtoMember(3)]	public string type = string.Empty;
    [XmlElement ("resourceID")][ProtoMember(4)]     public int? resourceID;
}

[ProtoContract()]
[XmlType ("audioClip")]
public class WbExportAudioClipDefinition {
	[XmlElement("name")]                [ProtoMember(1)]	public string name = string.Empty;
	[XmlElement("resourceID")]          [ProtoMember(2)]	public int resourceID;
	/// <summary>
	/// Binary only, which relies on the MyAudioClip surrogate registered in
	/// WbSerializeManager.Initialize; XML output carries just the name and resourceID.
	/// </summary>
	[XmlIgnore]                         [ProtoMember(3)]    public AudioClip audioClip;
	[XmlIgnore]                         [ProtoMember(4)]    public string format = string.Empty;
}

/// <summary>
/// MonoBehaviour base whose state round-trips as an XML list of key/value strings. Subclasses add
/// entries in onStore and read them in onRestore, and restorableObjectId links an instance to the
/// static registry.
/// </summary>
public abstract class WbRestorableObject : MonoBehaviour {
	[HideInMissionEditorInspector][NotSerializedInMission]
	public string restorableObjectId = string.Empty;

	/// <summary>
	/// Shared by every subclass and keyed by restorableObjectId. An entry is removed only through
	/// unregisterObject, so a destroyed object's entry can remain until its id is registered again.
	/// </summary>
	public static Dictionary<string, WbRestorableObject> registeredObjects = new Dictionary<string, WbRestorableObject>();
	/// <summary>
	/// Rebuilt from scratch on every getParametersString call and replaced wholesale by
	/// setParameters.
	/// </summary>
	List<WbMissionParameterData> parameters = new List<WbMissionParameterData>();

	protected WbRestorableObject() : base() {
	}


	/// <summary>
	/// Fails when the id is empty or already held by a live entry. Because UnityEngine.Object
	/// compares equal to null once destroyed, an entry whose object was destroyed is overwritten by
	/// the new registration.
	/// </summary>
	public bool registerObject(bool registerOnClient = false) {
		WbRestorableObject registered;
		if (string.IsNullOrEmpty(restorableObjectId) || (registeredObjects.TryGetValue(restorableObjectId, out registered) && registered != null)) {
			return false;
		}
		registeredObjects[restorableObjectId] = this;
		return true;
	}

	public void unregisterObject() {
		WbRestorableObject registered;
		// Removes the entry only if it points to this instance, so another object registered under
		// the same id keeps its slot.
		if (restorableObjectId != null && registeredObjects.TryGetValue(restorableObjectId, out registered) && registered == this) {
			registeredObjects.Remove(restorableObjectId);
		}
	}

	protected void addParameter(string key, object obj) {
		// Drops any earlier entry with this key first, so the last call for a key wins and keys
		// stay unique.
		parameters.RemoveAll(p => p.key == key);
		parameters.Add(new WbMissionParameterData { key = key, value = WbUtility.getString(obj) });
	}

	protected T getParameter<T>(string key) {
		// Gives default(T) for a missing key (null or zero) instead of passing the lookup on to
		// WbMissionParameterData.getParameter.
		return hasParameter(key) ? WbMissionParameterData.getParameter<T>(parameters, key) : default(T);
	}

	protected bool hasParameter(string key) {
		return parameters.Exists(p => p.key == key);
	}

	/// <summary>
	/// Clearing must come before onStore; otherwise entries from an earlier store, or from
	/// setParameters, would be written again beside the new ones.
	/// </summary>
	public string getParametersString(bool includeDiggingState = false) {
		parameters.Clear();
		onStore();
		StringWriter writer = new StringWriter();
		// Builds a fresh XmlSerializer on each call rather than using the cache in
		// WbSerializeManager.
		new XmlSerializer(typeof(List<WbMissionParameterData>)).Serialize(writer, parameters);
		return writer.ToString();
	}

	/// <summary>
	/// Replaces the whole list before onRestore runs, so getParameter inside onRestore sees only
	/// the keys from this data. Malformed XML makes XmlSerializer throw, and onRestore is then
	/// never called.
	/// </summary>
	public void setParameters(string data) {
		parameters = (List<WbMissionParameterData>)new XmlSerializer(typeof(List<WbMissionParameterData>)).Deserialize(new StringReader(data));
		onRestore();
	}

	public virtual void onRestore() {
	}
	
	public virtual void onStore() {
	}
}

/// <summary>
/// Static state here is shared by every call. memoryStream is reassigned on each serialize, so
/// callers must use the returned byte array and not the stream.
/// </summary>
public static class WbSerializeManager {
	static Dictionary<System.Type, System.Xml.Serialization.XmlSerializer> serializers;
	static MemoryStream memoryStream;
	static StreamWriter streamWriter;
	static bool isInitialized = false;

	/// <summary>
	/// Idempotent through isInitialized. Every public entry point calls it first, so protobuf-net
	/// has the Unity surrogates before it first meets a Vector3, Mesh or similar type.
	/// </summary>
	static void Initialize() {
		if (isInitialized) {
			return;
		}
		memoryStream = new MemoryStream ();
		serializers = new Dictionary<Type, XmlSerializer> ();
		
		MyVector2.AddToSerializer ();
		MyVector3.AddToSerializer ();
		MyVector3.AddToSerializer ();
		MyVector4.AddToSerializer ();
		MyQuaternion.AddToSerializer ();
		MyColor32.AddToSerializer ();
		SerializedMesh.AddToSerializer ();
		MyAudioClip.AddToSerializer ();
		
		isInitialized = true;
	}

	/// <summary>
	/// Creates at most one XmlSerializer per type and reuses it later, because building one is
	/// expensive.
	/// </summary>
	static System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type) {
		Initialize();
		if (!serializers.ContainsKey (type)) {
			serializers.Add (type, new XmlSerializer (type));
		}
		return serializers [type];
	}

	/// <summary>
	/// Uses the runtime type of config, so members declared on a subclass are included even when
	/// the caller holds a base-class reference.
	/// </summary>
	public static byte[] SerializeText(object config, bool useEncryption = false) {
		Initialize ();
		memoryStream = new MemoryStream ();

		GetSerializer (config.GetType()).Serialize (memoryStream, config);

		// The stream returned by encryptAndSerialize replaces the XML stream. ToArray copies the
		// whole contents whatever the stream's position is.
		if (useEncryption) {
			memoryStream = WbCryptoProvider.encryptAndSerialize( memoryStream );
		}
		return memoryStream.ToArray ();
	}
	/// <summary>
	/// NonGeneric also works from the runtime type, which must be a ProtoContract or be known to
	/// the RuntimeTypeModel.
	/// </summary>
	public static byte[] SerializeBinary(object config, bool useEncryption = false) {
		Initialize ();
		memoryStream = new MemoryStream ();

		Serializer.NonGeneric.Serialize (memoryStream, config);
		if (useEncryption) {
			memoryStream = WbCryptoProvider.encryptAndSerialize( memoryStream );
		}
		return memoryStream.ToArray ();
	}

	static byte[] SerializeText<T> (T config, bool useEncryption = false, bool forceEncoding = false) {
		Initialize ();
		memoryStream = new MemoryStream ();
		// With forceEncoding the XML goes through an ASCII StreamWriter, so characters outside
		// ASCII are replaced (for example "é" becomes "?").
		if (forceEncoding) {
			streamWriter = new StreamWriter (memoryStream, Encoding.ASCII);
			GetSerializer (typeof(T)).Serialize (streamWriter, config);
		} else {
			GetSerializer (typeof(T)).Serialize (memoryStream, config);
		}

		if (useEncryption) {
			memoryStream = WbCryptoProvider.encryptAndSerialize( memoryStream );
		}
		return memoryStream.ToArray ();
	}
	static byte[] SerializeBinary<T> (T config, bool useEncryption = false) {
		Initialize ();
		memoryStream = new MemoryStream ();

		// Works from the declared T rather than the runtime type.
		Serializer.Serialize<T> (memoryStream, config);
		if (useEncryption) {
			memoryStream = WbCryptoProvider.encryptAndSerialize( memoryStream );
		}
		return memoryStream.ToArray ();
	}
	/// <summary>
	/// Layout: four bytes holding the header's byte length in machine byte order, then the header,
	/// then the body. Each part is encrypted separately when requested, and the length counts the
	/// encrypted header bytes. Example: a 10-byte header gives bytes 0-3 = 10, header at 4-13, body
	/// from 14.
	/// </summary>
	static byte[] SerializeBinary<T,R> (T header, R body, bool useEncryption = false)	{
		Initialize ();
		byte[] bytesHeader = SerializeBinary<T> (header, useEncryption);
		byte[] bytesBody = SerializeBinary<R> (body, useEncryption);
		return WbIOExtension.Combine(System.BitConverter.GetBytes((uint)bytesHeader.Length), bytesHeader, bytesBody);
	}
	/// <summary>
	/// With useOnlyBinary false, XML goes to path and protobuf goes to the same name with .wbb:
	/// "a.xml" gives a.xml and a.wbb. With true, protobuf alone is written to path under its own
	/// extension.
	/// </summary>
	public static void Serialize<T>(T config, string path, bool useEncryption = false, bool useOnlyBinary = false) {
		Initialize ();
		FileInfo info = new FileInfo (path);
		if (!useOnlyBinary) {
			File.WriteAllBytes (path, SerializeText<T> (config, useEncryption));
			File.WriteAllBytes (Path.ChangeExtension (path, ".wbb"), SerializeBinary<T> (config, useEncryption));
		} else {
			File.WriteAllBytes (path, SerializeBinary<T> (config, useEncryption));
		}
	}
	/// <summary>
	/// The extension is forced per format, and text output always uses the ASCII writer. Example:
	/// "m.txt" with Both writes m.xml and m.wbb. Any enum value other than the three listed writes
	/// nothing.
	/// </summary>
	public static void Serialize<T>(T config, string path, [Optional][DefaultParameterValue(false)] bool useEncryption, [Optional][DefaultParameterValue(WbSerializeMethod.Both)] WbSerializeMethod serializeMethod) {
		Initialize ();
		FileInfo info = new FileInfo (path);
		bool serializeBinary = false;
		bool serializeText = false;

		switch (serializeMethod) {
		case WbSerializeMethod.Text:
			serializeText = true;
			break;
		case WbSerializeMethod.Binary:
			serializeBinary = true;
			break;
		case WbSerializeMethod.Both:
			serializeBinary = true;
			serializeText = true;
			break;
		default:
			break;
		}
		if (serializeText) {
			string outPath = path;
			// The comparison is case-sensitive, so "m.XML" is also rewritten to "m.xml".
			if (info.Extension != ".xml") {
				outPath = Path.ChangeExtension(outPath, ".xml");
			}
			File.WriteAllBytes (outPath, SerializeText<T> (config, useEncryption, true));
		}
		if (serializeBinary) {
			string outPath = path;
			if (info.Extension != ".wbb") {
				outPath = Path.ChangeExtension(outPath, ".wbb");
			}
			File.WriteAllBytes (outPath, SerializeBinary<T> (config, useEncryption));
		}
	}
	/// <summary>
	/// Writes the single-file header/body layout built by SerializeBinary&lt;T,R&gt;.
	/// </summary>
	public static void Serialize<T,R> (T header, R body, string path, bool useEncryption = false) {
		Initialize ();
		File.WriteAllBytes (path, SerializeBinary<T,R> (header, body, useEncryption));
	}
	/// <summary>
	/// The file must already hold the header/body layout. The old body is read and the file closed
	/// while the arguments are evaluated, before WriteAllBytes overwrites the file with the new
	/// header and that old body.
	/// </summary>
	public static void SerializeHeader<T,R> (T header, string path, bool useEncryption = false) {
		Initialize ();
		File.WriteAllBytes (path, SerializeBinary<T,R> (header, DeserializeBody<R>(path, useEncryption), useEncryption));
	}
	/// <summary>
	/// Same pattern as SerializeHeader: the stored header is read back first, then the file is
	/// rewritten with it and the new body.
	/// </summary>
	public static void SerializeBody<T,R> (R body, string path, bool useEncryption = false) {
		Initialize ();
		File.WriteAllBytes (path, SerializeBinary<T,R> (DeserializeHeader<T>(path, useEncryption), body, useEncryption));
	}

	/// <summary>
	/// Reads protobuf when useBinary is true, XML otherwise. Without encryption, an empty stream
	/// returns a new T from its parameterless constructor instead of reaching either serializer.
	/// Reading Length needs a seekable stream.
	/// </summary>
	public static T Deserialize<T>(Stream ms, bool useBinary = false, bool useEncryption = false) {
		Initialize ();
		if (useEncryption) {
			// The stream returned by decryptAndDeserialize replaces ms, and the empty-stream
			// shortcut is not applied to it.
			ms = WbCryptoProvider.decryptAndDeserialize (ms);
		} else {
			if (ms.Length < 1) {
				return System.Activator.CreateInstance<T>();
			}
		}
		if (useBinary) {
			return Serializer.Deserialize<T> (ms);
		} else {
			return (T)GetSerializer(typeof(T)).Deserialize(ms);
		}
	}
	public static T Deserialize<T>(TextAsset ta, bool useBinary = false, bool useEncryption = false) {
		Initialize ();
		// Wraps the asset's bytes in a new stream and passes it to the stream overload.
		memoryStream = new MemoryStream (ta.bytes);
		return Deserialize<T> (memoryStream, useBinary, useEncryption);
	}
	/// <summary>
	/// The file at path must exist. With useBinary it is read as protobuf. Otherwise a sibling .wbb
	/// is preferred while Application.isPlaying, and only then is the XML at path read. Example:
	/// "cfg.xml" in play mode with cfg.wbb present reads cfg.wbb.
	/// </summary>
	public static T Deserialize<T>(string path, bool useBinary = false, bool useEncryption = false) {
		try {
			Initialize ();
			FileInfo xmlFile = new FileInfo (path);
			if (!xmlFile.Exists) {
				throw new IOException ("Warning. File " + path + " does not exists");
			}
			FileInfo wbbFile = new FileInfo (Path.ChangeExtension (path, ".wbb"));
			if (useBinary) {
				using (FileStream fs = File.OpenRead (path)) {
					return Deserialize<T> (fs, useBinary, useEncryption);
				}
			} else if (wbbFile.Exists && Application.isPlaying) {
				using (FileStream fs = File.OpenRead (Path.ChangeExtension (path, ".wbb"))) {
					return Deserialize<T> (fs, true, useEncryption);
				}
			} else {
				if (useBinary) {
					path = path.Replace(xmlFile.Extension, ".wbb");
				}
				using (FileStream fs = File.OpenRead(path)) {
					return Deserialize<T> (fs, useBinary, useEncryption);
				}
			}
		} catch (Exception ex) {
			// Every failure, including the missing-file IOException above, is only logged, and the
			// caller gets default(T): null for class types.
			Debug.LogError ("Error while de-serializing: " + ex.Message + "\n" + ex.InnerException);
		}
		return default(T);
	}
	/// <summary>
	/// Reads the four-byte header length, then exactly that many bytes starting at offset 4, and
	/// decodes them as protobuf.
	/// </summary>
	public static T DeserializeHeader<T> (string path, bool useEncryption = false) {
		Initialize ();
		uint offsetHead = getOffset (path);
		
		//Here we use File.Open instead of File.OpenRead as we need WRITE ACCESS because of how the SerializeHeader() works
		FileStream fs = File.Open (path, FileMode.Open);
		fs.Position = 4;
		byte[] bytes = new byte[offsetHead];
		fs.Read (bytes, 0, (int)offsetHead);
		fs.Close ();
		return Deserialize<T> (new MemoryStream (bytes), true, useEncryption);
	}
	public static T DeserializeBody<T> (string path, bool useEncryption = false) {
		Initialize ();
		uint offsetHead = getOffset (path);
		FileStream fs = File.Open (path, FileMode.Open);
		// Body length is the file length minus the header and the four-byte prefix: a 50-byte file
		// with a 10-byte header gives 36 body bytes, starting at position 14.
		int bodyLength = (int)fs.Length - (int)offsetHead - 4;
		fs.Position = 4 + offsetHead;
		byte[] bytes = new byte[bodyLength];
		fs.Read (bytes, 0, bodyLength);
		fs.Close ();
		return Deserialize<T> (new MemoryStream (bytes), true, useEncryption);
	}

	/// <summary>
	/// Decodes the first four bytes with BitConverter, matching the machine byte order used by
	/// GetBytes when the file was written.
	/// </summary>
	static uint getOffset (string path) {
		FileStream fs = File.Open (path, FileMode.Open);
		byte[] bytes = new byte[4];

		fs.Read (bytes, 0, 4);
		fs.Close ();

		return System.BitConverter.ToUInt32 (bytes, 0);
	}
}

/// <summary>
/// protobuf-net surrogate for Mesh: meshes are converted to this class through the implicit
/// operators below and back. The parameterless constructor sets every array to empty, so a member
/// absent from the data stays empty instead of null.
/// </summary>
[ProtoContract()]
public class SerializedMesh {
	public SerializedMesh() {
		vertices = new Vector3[0];
		normals = new Vector3[0];
		tangents = new Vector4[0];
		uv1 = new Vector2[0];
		uv2 = new Vector2[0];
		uv = new Vector2[0];
		colors32 = new Color32[0];
		triangles = new int[0];
	}
	/// <summary>
	/// A null mesh leaves every array property null.
	/// </summary>
	public SerializedMesh(Mesh mesh) {
		if (mesh == null) {
			return;
		}
		
		vertices = mesh.vertices;
		normals = mesh.normals;
		tangents = mesh.tangents;
		uv1 = mesh.uv1;
		uv2 = mesh.uv2;
		uv = mesh.uv;
		colors32 = mesh.colors32;
		triangles = mesh.triangles;
	}
	[ProtoMember (1)] public Vector3[] vertices { get; set; }
	[ProtoMember (2)] public Vector3[] normals { get; set; }
	[ProtoMember (3)] public Vector4[] tangents { get; set; }
	[ProtoMember (4)] public Vector2[] uv1 { get; set; }
	[ProtoMember (5)] public Vector2[] uv2 { get; set; }
	[ProtoMember (6)] public Color32[] colors32 { get; set; }
	[ProtoMember (7)] public int[] triangles { get; set; }
	/// <summary>
	/// Field numbers do not follow declaration order; uv is 8, and each number must stay fixed for
	/// existing data.
	/// </summary>
	[ProtoMember (8)] public Vector2[] uv { get; set; }
	
	/// <summary>
	/// The CanSerialize check skips registration once Mesh is already known, so a second call does
	/// not add the type again.
	/// </summary>
	public static void AddToSerializer() {
		if (!RuntimeTypeModel.Default.CanSerialize (typeof(Mesh))) {
			RuntimeTypeModel.Default.Add (typeof(Mesh), true).SetSurrogate (typeof(SerializedMesh));
		}
	}
	
	public static implicit operator Mesh (SerializedMesh sm) {
		Mesh m = new Mesh ();
		
		m.vertices = sm.vertices;
		m.normals = sm.normals;
		m.tangents = sm.tangents;
		m.uv1 = sm.uv1;
		m.uv2 = sm.uv2;
		m.uv = sm.uv;
		m.colors32 = sm.colors32;
		// Triangles are assigned last because Unity checks triangle indices against the vertex
		// count already set on the mesh.
		m.triangles = sm.triangles;
		return m;
	}
	
	public static implicit operator SerializedMesh (Mesh mesh) {
		return new SerializedMesh (mesh);
	}
}

/// <summary>
/// Holds a BoxCollider's size, center and the layer of the GameObject that owns it. The
/// parameterless constructor uses the index of the layer named "Default".
/// </summary>
[ProtoContract()]
public class SerializedBoxCollider {
	public SerializedBoxCollider() {
		this.size = new Vector3();
		this.center = new Vector3();
		this.layer = LayerMask.NameToLayer("Default");
	}
	public SerializedBoxCollider(Vector3 size, Vector3 center, int layer) {
		this.size = size;
		this.center = center;
		this.layer = layer;
	}
	[ProtoMember (1)] public Vector3 size { get; set; }
	[ProtoMember (2)] public Vector3 center { get; set; }
	[ProtoMember (3)] public int layer { get; set; }
	
	/// <summary>
	/// Adds a new BoxCollider on every call, and sets the layer of the whole GameObject, not just
	/// of the collider.
	/// </summary>
	public BoxCollider AddToGameObject(GameObject go, bool active = true) {
		BoxCollider bc = go.AddComponent<BoxCollider>();
		bc.enabled = active;
		bc.size = size;
		bc.center = center;
		go.layer = layer;
		return bc;
	}
	
	public static implicit operator SerializedBoxCollider(BoxCollider v) {
		return new SerializedBoxCollider(v.size, v.center, v.gameObject.layer);
	}
}

/// <summary>
/// protobuf-net surrogate for Vector2, converted through the implicit operators. The same pattern
/// repeats for Vector3, Vector4 and Quaternion below.
/// </summary>
[ProtoContract()]
public class MyVector2 {
	public MyVector2() {
		this.x = 0;
		this.y = 0;
	}
	public MyVector2(float x, float y) {
		this.x = x;
		this.y = y;
	}
	[ProtoMember (1)] public float x { get; set; }
	[ProtoMember (2)] public float y { get; set; }
	
	public static void AddToSerializer() {
		if (!RuntimeTypeModel.Default.CanSerialize (typeof(Vector2))) {
			RuntimeTypeModel.Default.Add (typeof(Vector2), true).SetSurrogate (typeof(MyVector2));
		}
	}
	
	public static implicit operator Vector2(MyVector2 v) {
		return new Vector2 (v.x, v.y);
	}
	
	public static implicit operator MyVector2(Vector2 v) {
		return new MyVector2 (v.x, v.y);
	}
}

/// <summary>
/// Surrogate for Vector3; it handles every Vector3 member of the exported classes, including the
/// Vector3 arrays in SerializedMesh.
/// </summary>
[ProtoContract()]
public class MyVector3 {
	public MyVector3() {
		this.x = 0;
		this.y = 0;
		this.z = 0;
	}
	public MyVector3(float x, float y, float z) {
		this.x = x;
		this.y = y;
		this.z = z;
	}
	[ProtoMember (1)] public float x { get; set; }
	[ProtoMember (2)] public float y { get; set; }
	[ProtoMember (3)] public float z { get; set; }
	
	public static void AddToSerializer() {
		if (!RuntimeTypeModel.Default.CanSerialize (typeof(Vector3))) {
			RuntimeTypeModel.Default.Add (typeof(Vector3), true).SetSurrogate (typeof(MyVector3));
		}
	}
	
	public static implicit operator Vector3(MyVector3 v) {
		return new Vector3 (v.x, v.y, v.z);
	}
	
	public static implicit operator MyVector3(Vector3 v) {
		return new MyVector3 (v.x, v.y, v.z);
	}
}

/// <summary>
/// Surrogate for Vector4, used for example by the tangents array of SerializedMesh.
/// </summary>
[ProtoContract()]
public class MyVector4 {
	public MyVector4() {
		this.x = 0;
		this.y = 0;
		this.z = 0;
		this.w = 0;
	}
	public MyVector4(float x, float y, float z, float w) {
		this.x = x;
		this.y = y;
		this.z = z;
		this.w = w;
	}
	[ProtoMember (1)] public float x { get; set; }
	[ProtoMember (2)] public float y { get; set; }
	[ProtoMember (3)] public float z { get; set; }
	[ProtoMember (4)] public float w { get; set; }
	
	public static void AddToSerializer() {
		if (!RuntimeTypeModel.Default.CanSerialize (typeof(Vector4))) {
			RuntimeTypeModel.Default.Add (typeof(Vector4), true).SetSurrogate (typeof(MyVector4));
		}
	}
	
	public static implicit operator Vector4(MyVector4 v) {
		return new Vector4 (v.x, v.y, v.z, v.w);
	}
	
	public static implicit operator MyVector4(Vector4 v) {
		return new MyVector4 (v.x, v.y, v.z, v.w);
	}
}

/// <summary>
/// Surrogate for Quaternion. Its parameterless constructor gives (0,0,0,0), not
/// Quaternion.identity.
/// </summary>
[ProtoContract()]
public class MyQuaternion {
	public MyQuaternion() {
		this.x = 0;
		this.y = 0;
		this.z = 0;
		this.w = 0;
	}
	public MyQuaternion(float x, float y, float z, float w) {
		this.x = x;
		this.y = y;
		this.z = z;
		this.w = w;
	}
	[ProtoMember (1)] public float x { get; set; }
	[ProtoMember (2)] public float y { get; set; }
	[ProtoMember (3)] public float z { get; set; }
	[ProtoMember (4)] public float w { get; set; }
	
	public static void AddToSerializer() {
		if (!RuntimeTypeModel.Default.CanSerialize (typeof(Quaternion))) {
			RuntimeTypeModel.Default.Add (typeof(Quaternion), true).SetSurrogate (typeof(MyQuaternion));
		}
	}
	
	public static implicit operator Quaternion(MyQuaternion v) {
		return new Quaternion(v.x, v.y, v.z, v.w);
	}
	
	public static implicit operator MyQuaternion(Quaternion v) {
		return new MyQuaternion(v.x, v.y, v.z, v.w);
	}
}
