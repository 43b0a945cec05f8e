// Library jobs L2–L8 and runtime jobs R4, R8, R9 through their public calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEditor;
using Xunit;

public class LibraryTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "library_" + Guid.NewGuid().ToString("N"));

	public LibraryTests()
	{
		Directory.CreateDirectory(dir);
		EditorHost.Reset();
	}

	public void Dispose()
	{
		EditorHost.Reset();
		EngineHost.DataPath = null;
		Directory.Delete(dir, true);
	}

	static Mesh quad(float x)
	{
		Mesh m = new Mesh();
		m.vertices = new[] { new Vector3(x, 0, 0), new Vector3(x + 1, 0, 0), new Vector3(x, 0, 1), new Vector3(x + 1, 0, 1) };
		m.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
		m.colors32 = new[] { new Color32(1, 2, 3, 4), new Color32(5, 6, 7, 8), new Color32(9, 10, 11, 12), new Color32(13, 14, 15, 16) };
		m.triangles = new[] { 0, 2, 1, 1, 2, 3 };
		m.RecalculateNormals();
		return m;
	}

	[Fact]
	public void textManagerTranslatesIdsInTheCurrentLanguage()
	{
		WbTextManager.textEntrys = null;
		WbTextManager.currentLanguage = "de";
		Assert.Equal("Abbrechen", WbTextManager.getText("cancel"));
		Assert.Equal(new[] { "Error de: noSuchId", "noSuchId", "" }, new[] { WbTextManager.getText("noSuchId"), WbTextManager.getText("noSuchId", true), WbTextManager.getText("") });
		WbTextManager.currentLanguage = "en";
		Assert.Equal("Cancel", WbTextManager.getText("cancel"));
	}

	[Fact]
	public void meshAndTextureBytesReadBack()
	{
		Mesh mesh = quad(2);
		Mesh read = WbMeshSerializer.ReadMeshBuffered(new MemoryStream(WbMeshSerializer.WriteMeshComplete(mesh)));
		Assert.Equal(mesh.vertices, read.vertices);
		Assert.Equal(mesh.normals, read.normals);
		Assert.Equal(mesh.uv, read.uv);
		Assert.Equal(mesh.colors32, read.colors32);
		Assert.Equal(mesh.triangles, read.triangles);
		Assert.Equal(mesh.bounds, read.bounds);

		Texture2D tex = new Texture2D(3, 2);
		tex.SetPixel(1, 1, Color.red);
		tex.anisoLevel = 4;
		tex.Apply();
		Texture2D back = WbTextureSerializer.ReadTexture(new MemoryStream(WbTextureSerializer.WriteTexture(tex)));
		Assert.Equal(new[] { 3, 2, 4 }, new[] { back.width, back.height, back.anisoLevel });
		Assert.Equal(tex.GetPixels(0), back.GetPixels(0));
	}

	static GameObject meshObject(string name, Transform parent, float x, Material material, bool cast, bool receive)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = new Vector3(x, 0, 0);
		go.AddComponent<MeshFilter>().sharedMesh = quad(0);
		MeshRenderer r = go.AddComponent<MeshRenderer>();
		r.sharedMaterial = material;
		r.castShadows = cast;
		r.receiveShadows = receive;
		return go;
	}

	[Fact]
	public void meshCombinerCombinesPerMaterialAndShadowFlags()
	{
		Directory.CreateDirectory(Path.Combine(dir, "Assets/Resources/Materials"));
		File.WriteAllText(Path.Combine(dir, "Assets/Resources/Materials/Wall.mat"), "{ \"name\": \"Wall\", \"shader\": \"Diffuse\" }");
		EngineHost.DataPath = Path.Combine(dir, "Assets");
		Material wall = (Material)AssetDatabase.LoadAssetAtPath("Assets/Resources/Materials/Wall.mat", typeof(Material));
		GameObject site = new GameObject("Site");
		meshObject("a", site.transform, 0, wall, true, true);
		meshObject("b", site.transform, 10, wall, true, true);
		meshObject("c", site.transform, 20, wall, false, false);
		meshObject("off", site.transform, 30, wall, true, true).SetActive(false);

		List<WbSceneObjectMesh> meshes = WbMeshCombiner.GetCombinedMeshes(site, null);
		Assert.Equal(new[] { "Materials/Wall:False:False:4", "Materials/Wall:True:True:8" }, meshes.Select(m => m.material + ":" + m.castShadows + ":" + m.recieveShadows + ":" + m.mesh.vertexCount));
		Assert.Equal(11f, meshes[1].mesh.vertices.Max(v => v.x));
	}

	[Fact]
	public void serializeManagerWritesXmlBinaryEncryptedAndHeaderBodyFiles()
	{
		WbExportMaterialDefinition material = new WbExportMaterialDefinition { resourceID = 7, name = "Wall", shader = "Diffuse" };
		material.properties.Add(new WbExportMaterialPropertyDefinition { name = "_Color", value = "1/0/0/1", type = "Color" });
		string xml = Path.Combine(dir, "material.xml"), wbb = Path.Combine(dir, "material.wbb"), secret = Path.Combine(dir, "secret.wbb"), both = Path.Combine(dir, "both.wbb");
		WbSerializeManager.Serialize(material, xml, false, false);
		WbSerializeManager.Serialize(material, secret, true, true);
		Func<WbExportMaterialDefinition, string> text = m => m.resourceID + m.name + m.shader + m.properties[0].name + m.properties[0].value;
		Assert.Contains("<name>Wall</name>", File.ReadAllText(xml));
		Assert.Equal(text(material), text(WbSerializeManager.Deserialize<WbExportMaterialDefinition>(xml)));
		Assert.Equal(text(material), text(WbSerializeManager.Deserialize<WbExportMaterialDefinition>(wbb, true)));
		Assert.Equal(text(material), text(WbSerializeManager.Deserialize<WbExportMaterialDefinition>(secret, true, true)));
		Assert.DoesNotContain("Wall", File.ReadAllText(secret));

		WbSerializeManager.Serialize(new WbExportMeshDefinition { name = "head" }, material, both, true);
		WbSerializeManager.SerializeHeader<WbExportMeshDefinition, WbExportMaterialDefinition>(new WbExportMeshDefinition { name = "new head" }, both, true);
		Assert.Equal("new head", WbSerializeManager.DeserializeHeader<WbExportMeshDefinition>(both, true).name);
		Assert.Equal(text(material), text(WbSerializeManager.DeserializeBody<WbExportMaterialDefinition>(both, true)));
	}

	[Fact]
	public void cryptoProviderEncryptsStreamsAndFiles()
	{
		byte[] plain = System.Text.Encoding.UTF8.GetBytes("construction site");
		MemoryStream encrypted = WbCryptoProvider.encryptAndSerialize(new MemoryStream(plain));
		Assert.NotEqual(plain, encrypted.ToArray().Take(plain.Length));
		MemoryStream decrypted = new MemoryStream();
		WbCryptoProvider.decryptAndDeserialize(new MemoryStream(encrypted.ToArray())).CopyTo(decrypted);
		Assert.Equal(plain, decrypted.ToArray());

		string file = Path.Combine(dir, "profile.dat");
		WbCryptoProvider.encryptAndSerialize(file, new List<string> { "a", "b" });
		Assert.Equal(new List<string> { "a", "b" }, WbCryptoProvider.decryptAndDeserialize<List<string>>(file));
	}

	public class Point { public string name = string.Empty; public Vector3 position; public List<string> tags = new List<string>(); }

	[Fact]
	public void utilityTurnsParameterValuesIntoStringsAndBack()
	{
		object[] values = { "text", true, 42, 1.5f, new Vector3(1, 2.5f, -3), new Quaternion(0, 0.5f, 0, 1), new Color(1, 0.5f, 0, 1), WbMoneyColorMode.Negative,
			new[] { 1, 2, 3 }, new[] { new Vector2(1, 2) }, new List<string> { "a b", "c" }, new List<Vector3> { Vector3.up }, new List<WbMoneyColorMode> { WbMoneyColorMode.Auto } };
		foreach (object value in values)
			Assert.Equal(value, WbUtility.getValue(WbUtility.getString(value), value.GetType()));
		List<Point> points = (List<Point>)WbUtility.getValue(WbUtility.getString(new List<Point> { new Point { name = "p", position = Vector3.one, tags = new List<string> { "x" } } }), typeof(List<Point>));
		Assert.Equal(new object[] { "p", Vector3.one, "x" }, new object[] { points[0].name, points[0].position, points[0].tags.Single() });

		Assert.Equal(new[] { "1.500 ¢", "[d7001b]-20 ¢[ffffff]", "[79d01b]3 ¢[ffffff]", "1.500 " }, new[] { WbUtility.getMoneyString(1500, WbMoneyColorMode.Disabled),
			WbUtility.getMoneyString(-20, WbMoneyColorMode.Auto), WbUtility.getMoneyString(3f, WbMoneyColorMode.Auto), WbUtility.getMoneyStringWithoutSymbol(1500) });
		Assert.Equal(new[] { "01:15 min", "1:02:05 h", "2h 05min", "65 %", "12 XP" }, new[] { WbUtility.getTimeStringSeconds(75), WbUtility.getTimeStringSeconds(3725),
			WbUtility.getTimeStringMinutes(125), WbUtility.getPercentageString(0.653f), WbUtility.getExperienceString(12) });
	}

	[Fact]
	public void exportDefinitionsHoldFieldValuesAsStrings()
	{
		object[] values = { "text", false, 7, 2.5f, new Vector3(1, 2, 3), new Vector4(1, 2, 3, 4), Color.red, WbMoneyColorMode.Positive, new[] { 0.5f, 1f }, new[] { Vector3.one } };
		WbExportComponentDefinition component = new WbExportComponentDefinition { type = "WbLocation" };
		foreach (object value in values)
			component.fields.Add(new WbExportFieldDefinition { name = value.GetType().Name, value = WbExportUtility.getString(value) });
		WbExportGameObjectsDefinition definition = new WbExportGameObjectsDefinition();
		definition.gameObjects.Add(new WbExportGameObjectDefinition { id = "1", name = "Site", isRoot = true, components = { component } });
		string path = Path.Combine(dir, "site.xml");
		WbSerializeManager.Serialize(definition, path, false, false);

		foreach (WbExportGameObjectsDefinition read in new[] { WbSerializeManager.Deserialize<WbExportGameObjectsDefinition>(path), WbSerializeManager.Deserialize<WbExportGameObjectsDefinition>(Path.ChangeExtension(path, ".wbb"), true) }) {
			WbExportGameObjectDefinition site = read.gameObjects.Single();
			Assert.Equal(new object[] { "Site", true, "WbLocation" }, new object[] { site.name, site.isRoot, site.components[0].type });
			Assert.Equal(values, site.components[0].fields.Select((f, i) => WbExportUtility.getValue(f.value, values[i].GetType())));
		}
		Assert.Equal("NULL", WbExportUtility.getString(null));
	}

	[Fact]
	public void debugDrawBuildsItsMeshesAndDrawsWithoutThrowing()
	{
		MeshCreator creator = new MeshCreator();
		Mesh sphere = creator.CreateSphere(1), cube = creator.CreateCube(1);
		Assert.Equal(new[] { 42, 240, 54, 144 }, new[] { sphere.vertexCount, sphere.triangles.Length, cube.vertexCount, cube.triangles.Length });
		Assert.All(sphere.vertices, v => Assert.Equal(1f, v.magnitude, 4));
		Assert.Equal(new Vector3(1, 1, 1), cube.bounds.size);

		WbDebugDraw.Sphere(Vector3.zero, 2, Color.red);
		WbDebugDraw.Cube(Vector3.one, Quaternion.identity, 1, Color.blue);
		WbDebugDraw.Angle(Vector3.zero, Vector3.forward, Vector3.right, Color.green);
		WbDebugDraw.Arrow(Vector3.zero, Vector3.up, true);
		Mesh lines = new Mesh();
		WbDebugDraw.AddLine(lines, WbDebugDraw.MakeQuad(new Vector3(0, 0, 1), new Vector3(4, 0, 1), 1), false);
		WbDebugDraw.AddLine(lines, WbDebugDraw.MakeQuad(new Vector3(0, 0, 2), new Vector3(4, 0, 2), 1), true);
		Assert.Equal(new[] { 4, 6 }, new[] { lines.vertexCount, lines.triangles.Length });
	}
}
