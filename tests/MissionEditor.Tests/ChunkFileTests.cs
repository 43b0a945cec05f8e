/*
 * Round-trip tests for the chunked data files declared by WbFile subclasses. Each test writes a
 * file under the temp folder through Create, filling lists, DoWrite and Close, then reads it back
 * in a fresh instance through Open and the GetData family. Each test closes and deletes the file
 * before asserting, so a failed assertion leaves no temp file behind. The classes after the tests
 * declare the file layouts through attributes: an extension, two numbers, and chunk lists by index
 * with an optional element type or storage flags. Truncated and altered files must both make Open
 * throw InvalidDataException.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// the Unity stand-in is one engine with one scene: tests run one after the other
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ChunkFileTests
{
	[Fact]
	public void sceneFileWithProtoXmlAndMeshChunksReadsBack()
	{
		string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".wbs");
		WbSceneObjectPersistence file = new WbSceneObjectPersistence();
		file.nodes.Add(new WbSceneObjectGroup { name = "Crane", id = "42", position = new Vector3(1, 2, 3) });
		file.meshCount = 1;
		file.Create(path);
		Mesh mesh = new Mesh();
		mesh.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 1) };
		mesh.triangles = new[] { 0, 2, 1 };
		file.MeshData.Add(mesh);
		file.DoWrite();
		file.Close();

		WbSceneObjectPersistence read = new WbSceneObjectPersistence();
		read.Open(path);
		// The proto and XML views of the same file must both give back the node fields written
		// above.
		WbSceneObjectPersistence proto = read.GetProtoData<WbSceneObjectPersistence>();
		WbSceneObjectPersistence xml = read.GetXMLData<WbSceneObjectPersistence>();
		Mesh readMesh = read.MeshData[0].GetData<Mesh>() as Mesh;
		read.Close();
		File.Delete(path);

		Assert.Equal(1, proto.meshCount);
		Assert.Equal("Crane", proto.nodes[0].name);
		Assert.Equal(new Vector3(1, 2, 3), proto.nodes[0].position);
		Assert.Equal("42", xml.nodes[0].id);
		Assert.Equal(mesh.vertices, readMesh.vertices);
		Assert.Equal(mesh.triangles, readMesh.triangles);
	}

	[Fact]
	public void truncatedFileIsRefused()
	{
		string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".wbs");
		WbSceneObjectPersistence file = new WbSceneObjectPersistence();
		file.Create(path);
		file.DoWrite();
		file.Close();
		byte[] bytes = File.ReadAllBytes(path);
		// Keeps only the first half of the bytes through the range operator, for example 100 of a
		// 200-byte file.
		File.WriteAllBytes(path, bytes[..(bytes.Length / 2)]);

		WbSceneObjectPersistence read = new WbSceneObjectPersistence();
		Assert.Throws<InvalidDataException>(() => read.Open(path));
		// Close is still called after Open has thrown.
		read.Close();
		File.Delete(path);
	}

	[Fact]
	public void compressedChunkReadsBackSmallerAndAFlippedByteIsRefused()
	{
		string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".wbt");
		// The text is "0,1,...,39999": 188890 digits plus 39999 commas, 228889 characters,
		// repetitive enough to compress well.
		string text = string.Join(",", Enumerable.Range(0, 40000));
		CompressedTextFile file = new CompressedTextFile();
		file.Create(path);
		file.Texts.Add(text);
		file.DoWrite();
		file.Close();

		CompressedTextFile read = new CompressedTextFile();
		read.Open(path);
		// Read before the file is damaged below, and checked only at the end.
		object readText = read.Texts[0].GetData<string>();
		// the list can be walked more than once
		Assert.Equal(new[] { text, text }, read.Texts.Concat(read.Texts).Select(chunk => chunk.GetData<string>()));
		Assert.Equal(1, read.Texts.Count);
		read.Close();
		byte[] bytes = File.ReadAllBytes(path);
		// Inverts every bit of the middle byte of the written file, leaving its length unchanged.
		bytes[bytes.Length / 2] ^= 0xFF;
		File.WriteAllBytes(path, bytes);
		CompressedTextFile damaged = new CompressedTextFile();
		Assert.Throws<InvalidDataException>(() => damaged.Open(path));
		damaged.Close();
		File.Delete(path);

		Assert.Equal(text, readText);
		// The array keeps the file's length, so the written file must be under 114444 bytes, half
		// of the 228889-character text.
		Assert.True(bytes.Length < text.Length / 2);
	}

	[Fact]
	public void xmlOnlyFileReadsBackThroughGetData()
	{
		string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".wbx");
		XmlTextFile file = new XmlTextFile { title = "hello" };
		file.Create(path);
		file.DoWrite();
		file.Close();

		XmlTextFile read = new XmlTextFile();
		read.Open(path);
		XmlTextFile data = read.GetData<XmlTextFile>();
		read.Close();
		File.Delete(path);

		Assert.Equal("hello", data.title);
	}

	// a list of typed sub lists, and a list that only a later version of the file knows
	[Fact]
	public void subListsAndUnknownListsReadBack()
	{
		string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".wbp");
		PartsFile file = new PartsFile();
		file.Create(path);
		PartList part = new PartList();
		// The sublist is added to Parts before it gets its element.
		file.Parts.AddSublist(part);
		part.Add("wall");
		file.Notes.Add("later");
		file.DoWrite();
		file.Close();

		// OldPartsFile declares no list 1, so the Notes chunk is one it does not know, and Open
		// must still succeed.
		OldPartsFile read = new OldPartsFile();
		read.Open(path);
		// Parts was declared with typeof(PartList), so its first element reads back as a PartList
		// that can be indexed in turn.
		object name = ((PartList)read.Parts[0])[0].GetData<string>();
		read.Close();
		File.Delete(path);

		Assert.Equal("wall", name);
	}
}

/// <summary>
/// Differs from OldPartsFile only in the attribute's third number, 2 against 1, and in declaring
/// list 1.
/// </summary>
[DataFileAttr("wbp", 1, 2)]
public class PartsFile : WbFile
{
	[DataChunkListAttr(0, typeof(PartList))]
	public FileDataList Parts { get; set; }
	[DataChunkListAttr(1)]
	public FileDataList Notes { get; set; }
}

[DataFileAttr("wbp", 1, 1)]
public class OldPartsFile : WbFile
{
	[DataChunkListAttr(0, typeof(PartList))]
	public FileDataList Parts { get; set; }
}

/// <summary>
/// Used as the element type of Parts in both file classes.
/// </summary>
public class PartList : WbFile.FileDataList { }

/// <summary>
/// XmlType sets the element name "text" under which XmlSerializer writes this class, and
/// DataListInfo.XML selects XML storage for the file.
/// </summary>
[System.Xml.Serialization.XmlType("text")]
[DataFileAttr("wbx", 1, 1, DataListInfo.XML)]
public class XmlTextFile : WbFile
{
	public string title = "";
	[DataChunkListAttr(0)]
	public FileDataList Texts { get; set; }
}

[DataFileAttr("wbt", 1, 1)]
public class CompressedTextFile : WbFile
{
	/// <summary>
	/// The flags are combined with a bitwise OR, so the list carries both Compressed and Deflate.
	/// </summary>
	[DataChunkListAttr(0, DataInfo.Compressed | DataInfo.Deflate)]
	public FileDataList Texts { get; set; }
}
