/*
 * Reads and writes a binary container made of a fixed header, a tree of chunk lists and
 * CRC-checked data chunks, and maps that tree onto properties of a subclass through reflection.
 * For writing, Create builds the tree from the subclass's DataFileAttr and its DataChunkListAttr
 * properties, and callers fill the lists through Add. DoWrite then writes the lists from
 * HeaderLength onward and goes back to write the header, because the header's length field needs
 * the final stream size. For reading, Open parses the header, then FileDataList.Read walks the
 * chunk positions, verifies each chunk's CRC and injects nested lists into matching properties;
 * chunk payloads are decompressed and deserialized only when GetData is called. All nested classes
 * share the outer file's dataStream, dataReader and dataWriter and move their position directly,
 * so one operation runs at a time and the stream must stay open until data has been fetched.
 */
using System.Collections;
using System.Collections.Generic;
using ProtoBuf;
using System.IO;
using System.Xml.Serialization;
using System;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Meant to be subclassed. Create, DoWrite and the root list read DataFileAttr from the runtime
/// type and reflect over its public properties. The root list's proto or XML chunk serializes this
/// instance itself.
/// </summary>
public class WbFile : IDisposable
{
	/// <summary>
	/// Fixes the start of the chunk tree through HeaderLength, both when writing and when reading.
	/// </summary>
	WbFileHeader header;
	/// <summary>
	/// Shared by every nested header, list and chunk object. Open opens it read-only and DoWrite
	/// opens it read-write; each caller seeks it to the position it needs.
	/// </summary>
	protected FileStream dataStream = null;
	protected BinaryReader dataReader = null;
	protected BinaryWriter dataWriter = null;
	/// <summary>
	/// Kept out of XML because the root list's XML chunk serializes this very instance.
	/// </summary>
	[XmlIgnore]
	public FileInfo fileInfo = null;
	bool debugMode = false;

	/// <summary>
	/// Root list located at header.HeaderLength; Create or Open builds it.
	/// </summary>
	internal FileDataList Chunks;

	#region Customs
	/// <summary>
	/// use this to debug excesivly. Use DebugFile() to Fill
	/// </summary>
	[XmlIgnore]
	protected string DebugString = string.Empty;
	#endregion

	#region Constructors
	public WbFile() { }

	public WbFile(FileInfo info)
	{
		fileInfo = info;
	}

	/// <summary>
	/// Only prepares a header; Chunks stays null, so Create or Open is still needed before DoWrite
	/// or GetData.
	/// </summary>
	public WbFile(int mainVersion, int subVersion, uint signature)
	{
		header = new WbFileHeader("Wbb", mainVersion, subVersion, this);
	}
	#endregion

	#region Statics
	/// <summary>
	/// returnates a type Return<T> which can be used to read the data after opening the file. 
	/// For custom Datatypes this function allows external injection using closures. 
	/// </summary>
	/// <returns>A Delegate accepting a Stream.</returns>
	public static Return<T> ReadTypeData<T>()
	{


		// Types are compared exactly, so only Mesh and Texture2D get dedicated readers and every
		// other T, subclasses included, goes through the builtin serializer.
		if (typeof(T) == typeof(Mesh))
		{
			return ReturnMesh<T>;
		}
		if (typeof(T) == typeof(Texture2D))
		{
			return ReturnTexture<T>;
		}
	
		else return ReturnBuiltin<T>;
	}

	private static object None<T>(Stream inputStream) { return default(T); }
	private static object ReturnBuiltin<T>(Stream stream) { return WbBuiltinTypeSerializer.Read<T>(stream); }
	private static object ReturnMesh<T>(Stream stream) { return WbMeshSerializer.ReadMeshBuffered(stream); }
	private static object ReturnTexture<T>(Stream stream) { return WbTextureSerializer.ReadTexture(stream); }

	/// <summary>
	/// returns a delegate taking in an Object (generic) and returning a byte Array to write into the file
	/// For custom datatypes this funtion allows external injection using closures
	/// This Wrapperfunction is only for generics, so it will throw errors because of the type system if you use Objects as data.
	/// </summary>
	/// <typeparam name="T">Any type you are using</typeparam>
	/// <returns></returns>
	[Obsolete("This Method is Obsolete. Use the NonGenerit WrityTypeData instead")]
	public static Write<T> WriteTypeData<T>()
	{
		// Only Mesh and Texture2D have generic writers; any other T yields null, and invoking that
		// null delegate throws NullReferenceException.
		if (typeof(T) == typeof(Mesh))
		{
			return WriteMesh<T>;
		}
		if (typeof(T) == typeof(Texture2D))
		{
			return WriteTexture<T>;
		}
		return null;
	}

	/// <summary>
	/// The writer is picked from the runtime type of data, so a null argument throws at GetType.
	/// The comparison is exact, which sends subclasses to WriteBuiltin. Byte arrays pass through
	/// untouched and are only compressed afterwards.
	/// </summary>
	public static WriteNonGeneric WriteTypeData(object data)
	{
		if (data.GetType() == typeof(Mesh))
		{
			return WriteMeshNonGeneric;
		}
		if (data.GetType() == typeof(Texture2D))
		{
			return WriteTextureNonGeneric;
		}
		if (data.GetType() == typeof(byte[]))
		{
			return WriteBytes;
		}
		return WriteBuiltin;
	}

	/// <summary>
	/// Obsolete . Use WriteMeshNonGeneric
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="data"></param>
	/// <returns></returns>
	private static byte[] WriteMesh<T>(T data)
	{
		return WbMeshSerializer.WriteMeshComplete(data as Mesh);
	}

	private static byte[] WriteMeshNonGeneric(object data)
	{
		return WbMeshSerializer.WriteMeshComplete(data as Mesh);
	}

	private static byte[] WriteTexture<T>(T data)
	{
		return WbTextureSerializer.WriteTexture(data as Texture2D);
	}

	private static byte[] WriteTextureNonGeneric(object data)
	{
		return WbTextureSerializer.WriteTexture(data as Texture2D);
	}


	/// <summary>
	/// Returns the caller's array itself; FileDataChunk.Write then compresses it like any other
	/// payload.
	/// </summary>
	private static byte[] WriteBytes(object data)
	{
		return data as byte[];
	}

	/// <summary>
	/// This Method is for builtin Types and basic datatypes( serializable, enums, int, string, Vector3,Rect )
	/// </summary>
	/// <param name="data"></param>
	/// <returns></returns>
	private static byte[] WriteBuiltin(object data)
	{
		return WbBuiltinTypeSerializer.Write(data);
	}

	#endregion

	#region Properties and Delegates
	/// <summary>
	/// Every offset field in the format is a uint, so the stream position is exposed in that width.
	/// </summary>
	protected uint CurrentPosition
	{
		get { return (uint)dataStream.Position; }
		set { dataStream.Position = value; }
	}

	/// <summary>
	/// The reader gets a stream positioned at the start of the decompressed payload and returns the
	/// boxed result.
	/// </summary>
	public delegate object Return<T>(Stream stream);
	public delegate byte[] Write<T>(T data);
	public delegate byte[] WriteNonGeneric( object data);

	/// <summary>
	/// The Main Wrapper function to get the right Data out of the WbFile. For typed usage.
	/// it chooses the right Type and returns it in an matching object. If you want to use your own Datatypes you implement into the wbSeriailizeManager, 
	/// you cannot use this GetData function, you need to use Get[Proto,XML,Custom]Data instead if your data has no additional serializers.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	public T GetData<T>()
	{
		// The root list answers from its proto chunk if it has one, else from its XML chunk, else
		// it returns default(T).
		return Chunks.GetData<T>();
	}

	/// <summary>
	/// Returns the Data as T based on the ProtoBuf Attributes in any Class. 
	/// Does only work if the class has to ProtoContractAttribute set.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	public T GetProtoData<T>()
	{
		return Chunks.GetProtoData<T>();
	}

	/// <summary>
	/// Returns the Data as T based on the Xml attributes in any class. 
	/// Does only work if the class has either the XmlRoot or XmlType Attribute set.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	public T GetXMLData<T>()
	{
		return Chunks.GetXMLData<T>();
	}
	#endregion

	#region MainFunctions
	/// <summary>
	/// Creates a new WbFile at a specific place. It just creates the path and writes the FileHeader as well as the root FileDataList 
	/// you have to call DoWrite() after you filled the WbFile with data AND you should call Dispose() after you dont need it anymore
	/// </summary>
	/// <param name="path"></param>
	public void Create(string path)
	{
		fileInfo = new FileInfo(path);
		// The runtime type must carry DataFileAttr; otherwise GetCustomAttribute returns null and
		// the next line throws.
		DataFileAttr headerinfos = (DataFileAttr)Attribute.GetCustomAttribute(this.GetType(), typeof(DataFileAttr));
		header = new WbFileHeader("Wbm", headerinfos.VersionMain, headerinfos.VersionSub, this);
		// The root list sits directly after the header. Passing this as the type object makes the
		// list reflect over this subclass's properties and serialize this instance into its proto
		// or XML chunk.
		Chunks = new FileDataList("LIST", header.HeaderLength, 0, this, this);
		if (debugMode)
		{
			DebugFile("Create");
		}

	}


	/// <summary>
	/// Set after the first parse. Later Open calls reopen the stream but keep the tree already
	/// built, whose chunks then read through the new reader.
	/// </summary>
	bool initialized = false;
	/// <summary>
	/// Opens a FileStream for reading and opens a custom FileDataList in the file and ruzrsively reads the whole Wbfile into memory FileDataList. 
	/// So only use this when the file is small!
	/// </summary>
	/// <param name="path"></param>
	public void Open(string path)
	{

		fileInfo = new FileInfo(path);
		// A missing file only logs and returns, leaving dataStream and Chunks as they were.
		if (!fileInfo.Exists)
		{
			UnityEngine.Debug.LogError("The File you wanted to load does not exist : " + path);
			return;
		}

		// An earlier stream is closed first; dataReader is rebuilt on the new stream below.
		if (dataStream != null)
		{
			UnityEngine.Debug.Log("DataStream already opened. Trying to Close it : " + path);
			dataStream.Close();
		}
		new System.Security.Permissions.FileIOPermission(System.Security.Permissions.FileIOPermissionAccess.Read, path).Demand();

		dataStream = File.Open(path, FileMode.Open, FileAccess.Read);

		dataReader = new BinaryReader(dataStream);

		if (!initialized)
		{
			header = new WbFileHeader(this);
			Chunks = new FileDataList(this, false);

			// Reads the fixed fields at position 0, including the stored HeaderLength, which the
			// next step relies on.
			header.Read();

			// SetOffset also seeks the stream. The list starts at the HeaderLength stored in the
			// file rather than at the default of 30.
			Chunks.SetOffset(header.HeaderLength);
			// Read reflects over this instance's DataChunkListAttr properties to inject nested
			// lists, so SetObject has to come before Read.
			Chunks.SetObject(this);

			// Reads signatures, positions and chunk headers and checks every CRC. Payloads are
			// read again and decompressed only by GetData, which is why the stream is left open.
			Chunks.Read();
			if (debugMode)
			{
				DebugFile("Open");
			}
			initialized = true;

		}
	}

	/// <summary>
	/// Writes the File from memory to a path. header.ReadHeader() or .Create() or SetData<> has to be called first, otherwise the filesize and the headersize will be set to 0
	/// </summary>
	public void DoWrite()
	{
		if (dataStream != null)
		{
			UnityEngine.Debug.Log("DataStream already opened. Trying to Close it : " + fileInfo.FullName);
			dataStream.Close();
		}

		// FileMode.Create truncates an existing file, so the whole tree is rewritten from memory.
		dataStream = File.Open(fileInfo.FullName, FileMode.Create, FileAccess.ReadWrite);

		dataWriter = new BinaryWriter(dataStream);

		// Seeks to HeaderLength and leaves room for the header written afterwards: 8 signature
		// bytes, two int versions, two flag bytes and three uint fields, 30 bytes by default.
		Chunks.SetOffset(header.HeaderLength);
		Chunks.Write();
		// The header is written last because its Length field is the finished stream size plus the
		// four checksum bytes.
		header.Write();
		if (debugMode)
		{
			DebugFile("Write");
		}
	}

	/// <summary>
	/// Closes the Filestream. This function has to be called before you change the path, but after your have written the whole file
	/// </summary>
	public void Close()
	{
		// Each handle is nulled after closing, so a second Close or Dispose skips it. An exception
		// is logged rather than rethrown, and it stops the handles after it from being closed.
		try
		{
			if (dataReader != null)
			{
				dataReader.Close();
				dataReader = null;
			}
			if (dataWriter != null)
			{
				dataWriter.Close();
				dataWriter = null;
			}
			if (dataStream != null)
			{
				dataStream.Dispose();
				dataStream = null;
			}
		}

		catch (Exception e)
		{
			UnityEngine.Debug.LogError("DataStream could not be closed. Maybe it was not open before. Message : " + e.Message);
		}

	}

	public void DebugFile(string debugType)
	{
		// Resets DebugString; lists and chunks append one line each to it while DebugLists walks
		// the tree.
		DebugString = debugType + "\n";
		Chunks.DebugLists(string.Empty);
		UnityEngine.Debug.Log(DebugString);
	}

	/// <summary>
	/// free's all ressources and closes the FileStreams. Will be deleted from the GC after that.
	/// </summary>
	public void Dispose()
	{
		UnityEngine.Debug.Log("WbFile will get disposed");
		Close();
		GC.SuppressFinalize(this);
	}

	~WbFile()
	{
		
	}
	#endregion MainFunctions

	#region IData

	#region FileData
	/// <summary>
	/// Probes an entry: it reads only the 8-byte signature at an offset so a list can tell bound
	/// lists (Sig[0] 0), sublists (2) and data chunks apart before building the proper object.
	/// </summary>
	public class FileData : IData
	{
		public byte[] Sig;

		WbFile file;
		uint offset;

		public FileData() { }
		public FileData(WbFile file, uint offset)
		{
			this.file = file;
			this.offset = offset;

		}

		public bool IsList { get { return Sig[0] == 0; } }
		public bool IsSubList { get { return Sig[0] == 2; } }


		public void Read()
		{
			file.dataStream.Position = offset;
			Sig = file.dataReader.ReadBytes(8);
			// The position is restored so the object that really reads this entry starts at its
			// signature again.
			file.dataStream.Position = offset;
		}
		public void Write()
		{

		}

		public object GetData<T>()
		{
			// A full chunk is built on demand, so its CRC is checked again before the payload is
			// deserialized.
			FileDataChunk chunk = new FileDataChunk(file, offset);
			chunk.Read();
			return chunk.GetData<T>();
		}
	}
	#endregion
	#region FileDataChunk
	/// <summary>
	/// Layout on disk: an 8-byte signature, uint payload offset, uint payload length, a DataInfo
	/// byte, a pad byte, a ushort encryption length followed by that many bytes, the compressed
	/// payload, then a uint CRC32 of the payload.
	/// </summary>
	public class FileDataChunk : IData
	{
		/// <summary>
		/// Sig[0] of 1 marks a data chunk for FileData's probe.
		/// </summary>
		public byte[] Sig = new byte[] { 1, 0, 0, 0, 0, 0, 0, 0 };
		/// <summary>
		/// Absolute payload position; it is 20 bytes past the chunk start when encryptionLength is
		/// 0.
		/// </summary>
		uint DataOffset;
		uint Length;

		/// <summary>
		/// this is actually a copy so you can use it as an intern datatype
		/// </summary>
		DataInfo DataInfo;

		byte Pad;
		ushort encryptionLength;

		WbFile file;

		public uint offset;

		/// <summary>
		/// Set only by the write-side constructors. Write serializes it with proto if isProto is
		/// set, else with XML if isXML is set, else with the type-specific writer.
		/// </summary>
		object objectToSerialize;

		bool isProto = false;
		bool isXML = false;

		bool isDebug = false;

		public FileDataChunk() { }
		public FileDataChunk(WbFile file, uint offset)
		{
			this.file = file;
			this.offset = offset;
		}
		public FileDataChunk(WbFile file, object objectToSerialize, bool isProto, bool isXML)
		{
			this.file = file;
			this.objectToSerialize = objectToSerialize;
			this.isProto = isProto;
			this.isXML = isXML;

		}

		public FileDataChunk(WbFile file, object objectToSerialize, DataInfo dataInfo, bool isProto, bool isXML)
		{
			this.file = file;
			this.objectToSerialize = objectToSerialize;
			this.isProto = isProto;
			this.isXML = isXML;
			this.DataInfo = dataInfo;
		}

		public FileDataChunk(WbFile file, uint offset, bool isProto, bool isXML)
		{

			this.offset = offset;
			this.file = file;
			this.isProto = isProto;
			this.isXML = isXML;
		}
		public FileDataChunk(object o, WbFile file)
		{
			this.file = file;
			this.objectToSerialize = o;
		}
		public FileDataChunk(object o, DataInfo dataInfo, WbFile file)
		{
			this.file = file;
			this.DataInfo = dataInfo;
			this.objectToSerialize = o;
		}

		public void Read()
		{
			file.dataStream.Position = offset;
			Sig = file.dataReader.ReadBytes(8);
			Debugger("Signature", Sig);
			DataOffset = file.dataReader.ReadUInt32();
			Debugger("Data Offset", DataOffset);
			Length = file.dataReader.ReadUInt32();
			Debugger("Data Length", Length);
			// The payload plus its 4-byte CRC must fit inside the stream, and the long cast keeps
			// the sum from wrapping as a uint. For example, DataOffset 100 and Length 50 need a
			// stream of at least 154 bytes.
			if ((long)DataOffset + Length + 4 > file.dataStream.Length)
			{
				throw new InvalidDataException("Chunk data at offset " + offset.ToString() + " lies outside the file.");
			}
			DataInfo = (DataInfo)file.dataReader.ReadByte();
			Debugger("Data DataInfo", DataInfo);
			Pad = file.dataReader.ReadByte();
			Debugger("Data Pad", Pad);
			encryptionLength = file.dataReader.ReadUInt16();
			Debugger("EncryptionLength", encryptionLength);
			// The encryption bytes are skipped so the reader ends up at the payload start that
			// CheckCRC expects.
			for (int i = 0; i < encryptionLength; i++)
			{
				UnityEngine.Debug.LogError("should not happen");
				file.dataReader.ReadByte();
			}
			Debugger("CheckSum", string.Empty);
			// CheckCRC relies on the reader standing at the payload. It consumes the payload and
			// the trailing CRC.
			CheckCRC();

		}
		public void Write()
		{
			byte[] buffer;
			if (isProto)
			{
				buffer = WbSerializeManager.SerializeBinary(objectToSerialize, false);
			}
			else if (isXML)
			{
				buffer = WbSerializeManager.SerializeText(objectToSerialize, false);
			}
			else
			{
				buffer = WriteTypeData(objectToSerialize)(objectToSerialize);
			}
			// DataInfo selects the compression. The using block disposes the compressing stream so
			// that its output is complete before ToArray copies it. The CRC below covers these
			// compressed bytes.
			MemoryStream packed = new MemoryStream();
			using (Stream stream = WbFileCompression.Compress(DataInfo)(packed))
			{
				stream.Write(buffer, 0, buffer.Length);
			}
			buffer = packed.ToArray();
			Sig[0] = 1;
			// Records where this chunk starts; the parent list has already stored the same
			// position in its table.
			offset = file.CurrentPosition;
			Debugger("Signature", Sig);
			file.dataWriter.Write(Sig);
			Debugger("Data Offset", (file.CurrentPosition + 12 + encryptionLength));
			// Written right after the 8-byte signature, so CurrentPosition is start + 8. Adding
			// the 12 bytes of offset, length, info, pad and encryption length gives start + 20,
			// where the payload begins.
			file.dataWriter.Write(file.CurrentPosition + 12 + encryptionLength);
			Debugger("Data Length", (uint)buffer.Length);
			file.dataWriter.Write((uint)buffer.Length);
			Debugger("Data Info", DataInfo);
			file.dataWriter.Write((byte)DataInfo);
			Debugger("Padding", 0);
			file.dataWriter.Write((Pad));
			Debugger("Encryption Length", encryptionLength);
			file.dataWriter.Write(encryptionLength);
			for (int i = 0; i < encryptionLength; i++)
			{
				UnityEngine.Debug.LogError("Should not happen. Something went really wring");
				file.dataWriter.Write((byte)0);
			}
			Debugger("Data", string.Empty);
			file.dataWriter.Write(buffer);
			Debugger("CRC Checksum", string.Empty);
			// Same checksum over the same compressed bytes that CheckCRC recomputes on read.
			file.dataWriter.Write(CRC.CRC32(buffer));
			Debugger("End of Chunk", string.Empty);

		}

		void CheckCRC()
		{
			// A mismatch throws InvalidDataException, so a damaged chunk fails during Open.
			if (CRC.CRC32(file.dataReader.ReadBytes((int)Length)) != file.dataReader.ReadUInt32())
			{
				throw new InvalidDataException("Chunk data at offset " + offset.ToString() + " does not match its CRC.");
			}
		}

		/// <summary>
		/// Returns the shared stream, positioned at the still-compressed payload. Every other chunk
		/// reads through this stream too, so it should not be closed here.
		/// </summary>
		public Stream GetStream()
		{
			file.CurrentPosition = DataOffset;
			return file.dataReader.BaseStream;
		}
		/// <summary>
		/// Decompresses only the payload window into a new MemoryStream rewound to 0, which gives
		/// deserializers an independent stream holding just this payload.
		/// </summary>
		public Stream GetSubStream()
		{
			if (isDebug)
			{
				UnityEngine.Debug.Log("get Substream at : " + DataOffset.ToString());
				UnityEngine.Debug.Log("Stream Length is : " + Length.ToString());
			}

			MemoryStream data = new MemoryStream();
			WbFileCompression.DeCompress(DataInfo)(new SubStream(file.dataReader.BaseStream, DataOffset, Length)).CopyTo(data);
			data.Position = 0;
			return data;
		}
		public BinaryReader GetReader()
		{
			file.CurrentPosition = DataOffset;
			return file.dataReader;
		}
		/// <summary>
		/// Returns the raw stored bytes, which are still compressed.
		/// </summary>
		public byte[] GetBytes()
		{
			return GetReader().ReadBytes((int)Length);
		}

		public object GetData<T>()
		{
			return ReadTypeData<T>()(GetSubStream());
		}

		void Debugger(string id, object data)
		{
			if (isDebug)
			{


			}
		}
		public void DebugStructure(string pre)
		{
			file.DebugString += pre + "Chunk : " + offset.ToString() + " TYPE : " + DataInfo.ToString() + "\n";
		}
	}
	#endregion
	#region FileDataListss
	/// <summary>
	/// Layout on disk: an 8-byte signature (Sig[0] 0 for an attribute-bound list or 2 for a
	/// sublist, Sig[1] the DataListInfo flags, Sig[2] the DataChunkListAttr index, Sig[4..7] a
	/// four-character tag), a uint child count, 6 reserved bytes, one uint absolute position per
	/// child, the children, then 4 zero bytes. The first internalChunkOffset entries of ChunkList
	/// are the list's own proto/XML chunks and its bound lists; the indexer, Count and enumeration
	/// skip them.
	/// </summary>
	public class FileDataList : IData, IEnumerable, IEnumerable<IData>, IDisposable, IXmlSerializable, IEnumerator<IData>
	{


		byte[] Sig = new byte[8];

		DataListInfo dataListInfo;

		uint NumberOfChunks;

		uint[] ChunkPositions = new uint[0];


		int internalChunkOffset = 0;

		List<IData> ChunkList = new List<IData>();

		WbFile file;
		uint offset;

		/// <summary>
		/// Object whose DataChunkListAttr properties receive nested lists during Read. Read
		/// dereferences it, so SetObject must be called first.
		/// </summary>
		object injectorObject = null;


		/// <summary>
		/// Class instantiated for sublist entries found during Read; it comes from the parent's
		/// DataChunkListAttr.
		/// </summary>
		System.Type sublistType = null;

		/// <summary>
		/// DataInfo applied to chunks this list creates; when it is None, ChunkDataInfo falls back
		/// to the file's DataFileAttr.
		/// </summary>
		global::DataInfo chunkDataInfo;

		bool isDebug = false;
		#region Constructors
		public FileDataList() { }

		/// <summary>
		/// Creates an empty FileDataList. You have to call SetValues after
		/// </summary>
		/// <param name="file"></param>
		public FileDataList(WbFile file, bool asSubList = false)
		{
			this.file = file;
			if (asSubList)
			{
				Sig[0] = 2;
			}

		}

		public FileDataList(WbFile file, uint offset)
		{
			this.file = file;
			this.offset = offset;
		}


		/// <summary>
		/// Creates an FileDataList ready to inject Datachunks and other Datalists.
		/// </summary>
		/// <param name="sig"></param>
		/// <param name="offset"></param>
		/// <param name="id"></param>
		/// <param name="type"></param>
		/// <param name="file"></param>
		public FileDataList(string sig, uint offset, int id, object type, WbFile file)
		{
			Sig[0] = 0;
			// dataListInfo is still at its default here. Create fills it and Write copies it into
			// Sig[1].
			Sig[1] = (byte)dataListInfo;
			Sig[2] = (byte)id;
			Sig[4] = (byte)sig[0];
			Sig[5] = (byte)sig[1];
			Sig[6] = (byte)sig[2];
			Sig[7] = (byte)sig[3];
			this.file = file;
			this.offset = offset;
			Create(type);
		}


		#endregion
		#region IEnumerator Implementation
		IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumerator(); }

		int enumerationPosition = -1;

		object IEnumerator.Current { get { return Current; } }
		#endregion
		#region Main Properties
		private DataListInfo DataInfo
		{
			get { return (DataListInfo)Sig[1]; }
			set { Sig[1] = (byte)value; }
		}

		/// <summary>
		/// the DataInfo of this list's chunks: its DataChunkListAttr's, else the file's DataFileAttr's
		/// </summary>
		private global::DataInfo ChunkDataInfo
		{
			// When chunkDataInfo is None this needs file set and the file's type to carry
			// DataFileAttr.
			get { return chunkDataInfo != global::DataInfo.None ? chunkDataInfo : ((DataFileAttr)Attribute.GetCustomAttribute(file.GetType(), typeof(DataFileAttr))).dataInfo; }
		}

		#endregion
		#region MainFunctions

		public void Read()
		{
			file.dataReader.BaseStream.Position = offset;
			Sig = file.dataReader.ReadBytes(8);
			NumberOfChunks = file.dataReader.ReadUInt32();
			// After the count come 6 reserved bytes and 4 bytes per position, and they must fit in
			// the stream. Example: a 100-byte stream with the list at 30 puts the position after
			// the count at 42, leaving 100 - 42 - 6 = 52 bytes, so at most 13 chunks are accepted.
			long remaining = file.dataReader.BaseStream.Length - file.dataReader.BaseStream.Position - 6;
			if (remaining < 0 || NumberOfChunks > remaining / 4)
			{
				throw new InvalidDataException("Chunk count at offset " + offset.ToString() + " exceeds the file size.");
			}
			ChunkPositions = new uint[NumberOfChunks];
			file.dataReader.ReadBytes(6);
			for (int i = 0; i < (int)(NumberOfChunks); i++)
			{
				ChunkPositions[i] = file.dataReader.ReadUInt32();
				if (ChunkPositions[i] >= file.dataReader.BaseStream.Length)
				{
					throw new InvalidDataException("Chunk position at offset " + offset.ToString() + " lies outside the file.");
				}
			}

			dataListInfo = (DataListInfo)Sig[1];
			// When flagged, proto and XML chunks occupy the first positions, proto before XML,
			// matching the order Create adds them.
			if (dataListInfo.Contains(DataListInfo.PROTO))
			{
				FileDataChunk protoData = new FileDataChunk(file, ChunkPositions[0], true, false);
				protoData.Read();
				ChunkList.Add(protoData);
				internalChunkOffset++;
			}
			if (dataListInfo.Contains(DataListInfo.XML))
			{
				FileDataChunk xmlData = new FileDataChunk(file, ChunkPositions[0 + internalChunkOffset], false, true);
				xmlData.Read();
				ChunkList.Add(xmlData);
				internalChunkOffset++;
			}
			PropertyInfo[] infos = injectorObject.GetType().GetProperties();

			List<IData> injectableData = new List<IData>();
			List<IData> subLists = new List<IData>();


			List<DataChunkListAttr> helpListAttributes = new List<DataChunkListAttr>();
			List<PropertyInfo> helpInjectPoints = new List<PropertyInfo>();

			foreach (var item in infos)
			{
				DataChunkListAttr resultAttr = (DataChunkListAttr)Attribute.GetCustomAttribute(item, typeof(DataChunkListAttr));
				if (resultAttr == null)
					continue;
				helpListAttributes.Add(resultAttr);
				helpInjectPoints.Add(item);
			}

			// The remaining entries are probed by signature. Lists are bound to properties by
			// their Sig[2] index; sublists and plain chunks are collected in file order.
			for (int i = internalChunkOffset; i < (int)(NumberOfChunks); i++)
			{
				IData data = new FileData(file, ChunkPositions[i]);
				data.Read();
				if (((FileData)data).IsList)
				{

					FileDataList helpList = new FileDataList(file, ChunkPositions[i]);
					helpList.ReadSignature();
					// By default a nested list injects into its own properties, which lets a
					// derived list type carry further DataChunkListAttr properties.
					helpList.SetObject(helpList);
					// Sig[2] holds the index Create wrote from DataChunkListAttr.index. For
					// example, a property tagged index 3 receives the list whose Sig[2] is 3.
					int sig = helpList.Sig[2];
					for (int j = 0; j < helpListAttributes.Count; j++)
					{
						if (helpListAttributes[j].index == sig)
						{
							// A property typed exactly FileDataList receives this list as is. A
							// derived property type gets a new instance at the same position
							// instead, and that instance is the one read below.
							if (helpInjectPoints[j].PropertyType == typeof(FileDataList))
							{

								helpList.SetObject(helpList);
								helpList.SetSublistType(helpListAttributes[j].sublistType);
								helpInjectPoints[j].SetValue(injectorObject, helpList, null);

							}
							else
							{
								// Activator needs a public parameterless constructor; SetValues
								// then supplies the file and offset that constructor does not set.
								FileDataList injList = Activator.CreateInstance(helpInjectPoints[j].PropertyType) as FileDataList;
								helpInjectPoints[j].SetValue(injectorObject, injList, null);
								injList.SetValues(file, ChunkPositions[i]);
								helpList = helpInjectPoints[j].GetValue(injectorObject, null) as FileDataList;
								helpList.SetObject(helpList);
								helpList.SetSublistType(helpListAttributes[j].sublistType);
							}

						}
					}



					helpList.Read();
					injectableData.Add(helpList);


					// Bound lists count toward internalChunkOffset, so, like the proto and XML
					// chunks, they stay out of Count and the indexer.
					internalChunkOffset++;

				}
				else if (((FileData)data).IsSubList)
				{
					FileDataList subList = null;
					if (sublistType != null)
					{
						subList = Activator.CreateInstance(sublistType) as FileDataList;
						subList.SetValues(file, ChunkPositions[i]);
					}
					else
					{
						subList = new FileDataList(file, ChunkPositions[i]);
					}
					subList.SetObject(subList);
					subList.Read();
					subLists.Add(subList);
				}
				else
				{
					IData helpData = new FileDataChunk(file, ChunkPositions[i]);
					helpData.Read();
					subLists.Add(helpData);

				}
			}
			// Resulting order: proto, XML, bound lists, then sublists and chunks in file order.
			foreach (FileDataList item in injectableData)
			{
				ChunkList.Add(item);
			}
			foreach (IData item in subLists)
			{
				ChunkList.Add(item);
			}

		}
		public void Write()
		{

			// Sig[1] is refreshed here because SetValues stamped it before Create filled
			// dataListInfo.
			Sig[1] = (byte)dataListInfo;

			// offset is taken from the current position, so the caller must already have seeked to
			// where this list belongs; the root gets HeaderLength through SetOffset.
			offset = (uint)file.dataStream.Position;
			NumberOfChunks = (uint)ChunkList.Count;
			ChunkPositions = new uint[ChunkList.Count];
			file.dataWriter.Write(Sig);
			file.dataWriter.Write(NumberOfChunks);
			// Skips the 6 reserved bytes and a 4-byte slot per child; the table is filled in once
			// the children's positions are known.
			file.dataWriter.BaseStream.Position += 6;
			file.dataWriter.BaseStream.Position += ChunkList.Count * 4;
			int j = 0;
			for (int i = 0; i < ChunkList.Count; i++)
			{
				// Each child starts where the previous one ended, so the position read before its
				// Write is its absolute start.
				ChunkPositions[j++] = (uint)file.dataWriter.BaseStream.Position;
				ChunkList[i].Write();
			}
			uint save = (uint)file.dataWriter.BaseStream.Position;
			// offset + 12 + 6 is the table start: 8 signature bytes, 4 count bytes and 6 reserved
			// bytes. For example, a list at 30 with 3 children has its table at 48 to 59 and its
			// first child at 60.
			file.dataWriter.BaseStream.Position = offset + 12 + 6;
			for (int i = 0; i < ChunkList.Count; i++)
			{
				file.dataWriter.Write(ChunkPositions[i]);
			}
			file.dataWriter.BaseStream.Position = save;
			// Returns to the end of the children and closes the list with 4 zero bytes; the next
			// sibling starts after them.
			file.dataWriter.Write(new byte[4]);
		}

		public void Create(object baseObject)
		{
			PropertyInfo[] infos = baseObject.GetType().GetProperties();
			ProtoContractAttribute protoCheck = (ProtoContractAttribute)Attribute.GetCustomAttribute(baseObject.GetType(), typeof(ProtoContractAttribute));
			XmlRootAttribute xmlCheck = (XmlRootAttribute)Attribute.GetCustomAttribute(baseObject.GetType(), typeof(XmlRootAttribute));
			DataFileAttr chunkInfo = (DataFileAttr)Attribute.GetCustomAttribute(baseObject.GetType(), typeof(DataFileAttr));
			XmlTypeAttribute xmlType = (XmlTypeAttribute)Attribute.GetCustomAttribute(baseObject.GetType(), typeof(XmlTypeAttribute));

			// Without DataFileAttr on baseObject's type, no proto or XML chunk is added, only
			// bound lists.
			if (chunkInfo != null)
			{
				DataListInfo info = chunkInfo.dataListInfo;
				dataListInfo = DataListInfo.None;
				if (info.Contains(DataListInfo.PROTO))
				{
					// PROTO is requested by the attribute but used only when the type carries
					// ProtoContractAttribute. dataListInfo records what was actually added, so
					// Read and GetData see the real layout.
					if (protoCheck != null)
					{
						ChunkList.Add(new FileDataChunk(file, baseObject, ChunkDataInfo, true, false));
						internalChunkOffset++;

						dataListInfo |= DataListInfo.PROTO;
					}

				}
				if (info.Contains(DataListInfo.XML))
				{
					// XML needs either XmlRoot or XmlType on the type.
					if (xmlCheck != null || xmlType != null)
					{
						ChunkList.Add(new FileDataChunk(file, baseObject, ChunkDataInfo, false, true));
						internalChunkOffset++;
						dataListInfo |= DataListInfo.XML;
					}
				}

			}


			foreach (PropertyInfo item in infos)
			{
				DataChunkListAttr resultAttr = (DataChunkListAttr)Attribute.GetCustomAttribute(item, typeof(DataChunkListAttr));
				if (resultAttr == null)
					continue;
				if (item.PropertyType == typeof(FileDataList))
				{
					FileDataList helpList = new FileDataList();
					item.SetValue(baseObject, helpList, null);
					// chunkDataInfo is set before SetValues because SetValues runs Create, whose
					// proto and XML chunks read ChunkDataInfo.
					helpList.chunkDataInfo = resultAttr.dataInfo;
					// SetValues runs Create on the new list, so a derived list type's own
					// DataChunkListAttr properties become nested lists recursively. Offset 0 is
					// replaced by the real position during Write.
					helpList.SetValues("LIST", 0, resultAttr.index, item.GetValue(baseObject, null), file);
					ChunkList.Add(helpList);
					internalChunkOffset++;
				}
				else
				{
					FileDataList helpList = Activator.CreateInstance(item.PropertyType) as FileDataList;
					item.SetValue(baseObject, helpList, null);
					helpList.chunkDataInfo = resultAttr.dataInfo;
					helpList.SetValues("LIST", 0, resultAttr.index, item.GetValue(baseObject, null), file);
					ChunkList.Add(helpList);
					internalChunkOffset++;
				}
			}

		}


		#endregion
		#region customFunctions

		public void SetValues(WbFile file)
		{
			this.file = file;
		}

		public void SetValues(WbFile file, uint offset)
		{
			this.file = file;
			this.offset = offset;
		}
		/// <summary>
		/// Always marks the list as a sublist; the bool argument only selects this overload.
		/// </summary>
		public void SetValues(WbFile file, bool asSublist)
		{
			this.file = file;
			Sig[0] = 2;
		}
		public void SetValues(string sig, uint offset, int id, object type, WbFile file)
		{
			Sig[0] = 0;
			Sig[1] = (byte)dataListInfo;
			Sig[2] = (byte)id;
			Sig[4] = (byte)sig[0];
			Sig[5] = (byte)sig[1];
			Sig[6] = (byte)sig[2];
			Sig[7] = (byte)sig[3];
			this.file = file;
			this.offset = offset;
			Create(type);
		}

		public void SetObject(object o)
		{
			injectorObject = o;
		}

		public void SetSublistType(Type type)
		{
			sublistType = type;
		}

		public void ReadSignature()
		{
			// Peeks at the signature and restores the position, so Read still starts at the list's
			// first byte.
			file.dataReader.BaseStream.Position = offset;
			Sig = file.dataReader.ReadBytes(8);
			file.dataReader.BaseStream.Position = offset;
		}


		public void SetOffset(uint offset)
		{
			// Also seeks the shared stream, so a following Read or Write starts here.
			file.dataStream.Position = offset;
			this.offset = offset;
		}
		#endregion
		#region Accessing Data functionns

		public T GetData<T>()
		{

			// The list's own serialized object sits in ChunkList[0]; proto wins when both flags
			// are set, and with neither flag the result is default(T).
			if (dataListInfo.Contains(DataListInfo.PROTO))
			{
				return (T)WbSerializeManager.Deserialize<T>(((FileDataChunk)ChunkList[0]).GetSubStream(), true, false);
			}
			else if (dataListInfo.Contains(DataListInfo.XML))
			{
				return (T)WbSerializeManager.Deserialize<T>(((FileDataChunk)ChunkList[0]).GetSubStream(), false, false);
			}

			return default(T);
		}

		object IData.GetData<T>()
		{
			return GetData<T>();
		}

		public T GetProtoData<T>()
		{

			if (dataListInfo.Contains(DataListInfo.PROTO))
			{
				return (T)WbSerializeManager.Deserialize<T>(((FileDataChunk)ChunkList[0]).GetSubStream(), true, false);
			}
			return default(T);
		}

		public T GetXMLData<T>()
		{
			int subIndex = 0;
			// The XML chunk follows the proto chunk when both exist, so the index shifts to 1.
			if (dataListInfo.Contains(DataListInfo.PROTO))
			{
				subIndex++;
			}
			if (dataListInfo.Contains(DataListInfo.XML))
			{
				return (T)WbSerializeManager.Deserialize<T>(((FileDataChunk)ChunkList[subIndex]).GetSubStream(), false, false);
			}
			return default(T);
		}

		/// <summary>
		/// Add an Object to the current Datalist without a serializing attribute. Uses defined Serializingfunctions Wcritten for the Datatype.
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public int Add(object o)
		{
			int index = ChunkList.Count;
			// Only queues the object; serialization, compression and the CRC happen during Write,
			// using this list's ChunkDataInfo.
			ChunkList.Add(new FileDataChunk(o, ChunkDataInfo, file));
			return index;
		}


		/// <summary>
		/// Add an empty Sublist to the existing Datalist
		/// </summary>
		public void AddSublist()
		{
			// the parameter true is needed because the c# compiler implicitly converts the params when no 2 arg is given
			FileDataList list = new FileDataList(file,true);
			// Create is not run on it, so it carries no proto or XML chunk and no bound lists,
			// only what is later added to it.
			ChunkList.Add(list);
		}

		/// <summary>
		/// Add an existing subList to the current Datalist
		/// </summary>
		/// <param name="list"></param>
		public void AddSublist(FileDataList list)
		{
			// Rebinds the list to this file and marks it as a sublist (Sig[0] = 2), so Read treats
			// it as a sublist rather than a bound list.
			list.SetValues(file, true);
			ChunkList.Add(list);
		}

		public bool HasProtoData()
		{
			return dataListInfo.Contains(DataListInfo.PROTO);
		}
		public bool HasXMLDate()
		{
			return dataListInfo.Contains(DataListInfo.XML);
		}
		#endregion

		#region ListFunctions
		public IData this[int index]
		{
			get
			{
				try
				{
					// Index 0 is the first entry after the internal ones. For example, with a
					// proto chunk and one bound list, this[0] is ChunkList[2].
					return this.ChunkList[index + internalChunkOffset];
				}
				catch (IndexOutOfRangeException)
				{


					throw new InvalidOperationException();
				}
			}
		}
		/// <summary>
		/// Shows a List of only the Objects in Datalist of assigned Type T. Uses internally OfType<T>()
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public IEnumerable<T> FromType<T>()
		{
			return new List<T>();
		}

		public int Count
		{
			get { return ChunkList.Count - internalChunkOffset; }
		}


		public IEnumerator<IData> GetEnumerator()
		{
			// Enumerates a copy made by GetRange, so the internal entries are left out and later
			// changes to ChunkList do not affect it.
			return ChunkList.GetRange(internalChunkOffset, Count).GetEnumerator();
		}

		/// <summary>
		/// The list also acts as its own IEnumerator with a separate position, which Reset returns
		/// to -1.
		/// </summary>
		public bool MoveNext()
		{
			enumerationPosition++;
			return (enumerationPosition < this.Count);
		}

		public void Reset()
		{
			enumerationPosition = -1;
		}
		public IData Current
		{
			get
			{
				try
				{
					return this.ChunkList[enumerationPosition + internalChunkOffset];
				}
				catch (IndexOutOfRangeException)
				{


					throw new InvalidOperationException();
				}
			}
		}
		public void Dispose()
		{
			// Clears only the in-memory entries; the streams belong to WbFile and are closed by
			// its Close.
			ChunkList.Clear();
		}
		#endregion
		#region IXML implementation
		public void WriteXml(XmlWriter writer)
		{

			// Writes only a placeholder attribute. An owner serialized to XML therefore holds no
			// list contents, which live in the list's own chunks instead.
			writer.WriteAttributeString("type", "null");

		}
		public void ReadXml(XmlReader reader)
		{
			// The placeholder attribute is required; a list element without attributes throws
			// FormatException.
			if (!reader.HasAttributes) throw new FormatException("expected a type attribute!");
			string type = reader.GetAttribute("type");
			reader.Read(); // consume the value
			if (type == "null")
			{
				return;
			}
		}

		public XmlSchema GetSchema()
		{

			return null;
		}


		#endregion

		public void DebugLists(string pre)
		{
			DebugStructure(pre);
			foreach (IData item in ChunkList)
			{

				if (item.GetType() == typeof(FileDataList))
				{
					((FileDataList)item).DebugLists(pre + "  ");
				}
				// Also covers classes derived directly from FileDataList; a type derived further
				// down matches neither check.
				if (item.GetType().BaseType == typeof(FileDataList))
				{
					((FileDataList)item).DebugLists(pre + "  ");
				}

				if (item.GetType() == typeof(FileDataChunk))
				{

					((FileDataChunk)item).DebugStructure(pre + " ");
				}
			}
		}

		void Debugger(string id, object data)
		{
			if (isDebug)
			{


			}
		}
		public void DebugStructure(string pre)
		{
			file.DebugString += pre + "FileList : " + offset.ToString() + " - " + ChunkList.Count.ToString() + "  " + NumberOfChunks.ToString() + " TYPE : " + Sig[0].ToString() + "\n";
		}
	}
	#endregion
	#region FileDataHeader
	/// <summary>
	/// Layout on disk: an 8-byte signature, int main and sub versions, an endianness byte, a
	/// padding byte, and uint HeaderLength, DataOffset and total Length, 30 bytes in all, plus a
	/// 4-byte checksum at the very end of the file.
	/// </summary>
	public class WbFileHeader : IData
	{

		/// <summary>
		/// SetSignature replaces only bytes 1 to 3; the rest keep these initial values.
		/// </summary>
		public byte[] Sig = new byte[] { 137, 87, 66, 66, 13, 10, 26, 10 };


		public int VersionMain = 1;
		public int VersionSub = 1;

		byte isLittleEndian;
		byte padding;

		/// <summary>
		/// The default of 30 equals the bytes Write puts at the file start; on read, the stored
		/// value replaces it.
		/// </summary>
		public uint HeaderLength = 30;

		public uint DataOffset = 30;
		public uint Length;
		public byte[] CheckSum = new byte[4];

		WbFile file;

		public WbFileHeader() { }
		public WbFileHeader(WbFile file)
		{
			this.file = file;
		}
		public WbFileHeader(string sig, int mainVersion, int subVersion, WbFile file)
		{
			SetSignature(sig);
			VersionMain = mainVersion;
			VersionSub = subVersion;
			this.file = file;
		}

		void SetSignature(string sig)
		{
			// Needs at least three characters; only the low byte of each char is kept.
			Sig[1] = (byte)sig[0];
			Sig[2] = (byte)sig[1];
			Sig[3] = (byte)sig[2];
		}

		public void Read()
		{
			file.dataStream.Position = 0;
			Sig = file.dataReader.ReadBytes(8);
			VersionMain = file.dataReader.ReadInt32();
			VersionSub = file.dataReader.ReadInt32();
			isLittleEndian = file.dataReader.ReadByte();
			padding = file.dataReader.ReadByte();
			HeaderLength = file.dataReader.ReadUInt32();
			DataOffset = file.dataReader.ReadUInt32();
			Length = file.dataReader.ReadUInt32();
			// Length counts the whole file, so the checksum sits in its last 4 bytes.
			file.dataStream.Position = Length - 4;
			CheckSum = file.dataReader.ReadBytes(4);
			// Leaves the reader at the start of the root list.
			file.dataReader.BaseStream.Position = HeaderLength;
		}
		public void Write()
		{
			// Signature and versions come from the subclass's DataFileAttr and override whatever
			// the constructor set.
			DataFileAttr headerInfo = (DataFileAttr)Attribute.GetCustomAttribute(file.GetType(), typeof(DataFileAttr));
			SetSignature(headerInfo.Signature);
			VersionMain = headerInfo.VersionMain;
			VersionSub = headerInfo.VersionSub;
			file.dataWriter.BaseStream.Position = 0;
			file.dataWriter.Write(Sig);
			file.dataWriter.Write(VersionMain);
			file.dataWriter.Write(VersionSub);
			file.dataWriter.Write(isLittleEndian);
			file.dataWriter.Write(padding);
			file.dataWriter.Write(HeaderLength);
			file.dataWriter.Write(DataOffset);
			// Stream size plus the 4 checksum bytes still to come. For example, if the tree ends
			// at byte 200, Length is 204 and the checksum lands at 200 to 203.
			Length = (uint)(file.dataWriter.BaseStream.Length + 4);
			file.dataWriter.Write(Length);
			file.dataWriter.BaseStream.Position = (Length - 4);
			file.dataWriter.Write(CheckSum);
		}

		public object GetData<T>()
		{
			// Defers to the file's root list, so the header itself holds no payload.
			return file.GetData<T>();
		}

		public override string ToString()
		{
			return "WbFileHeader : \n" + Sig + " - " + VersionMain + " - " + VersionSub + " - " + Length + " - " + CheckSum[0] + CheckSum[1] + CheckSum[2] + CheckSum[3];
		}

	
	}

	#endregion
	#endregion


}
