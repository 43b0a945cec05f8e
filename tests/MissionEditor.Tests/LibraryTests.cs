// Library jobs L2–L8 and runtime jobs R4, R8, R9 through their public calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEditor;
using Xunit;

/// <summary>
/// Each test gets its own temporary folder, named from a fresh Guid in "N" form, plus a reset
/// editor host. xUnit creates a new instance for every test, so no folder is shared. Dispose resets
/// the host again, clears EngineHost.DataPath so nothing keeps pointing into the folder, and
/// deletes the folder with everything in it.
/// </summary>
public class LibraryTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "library_" + Guid.NewGuid().ToString("N"));

	public LibraryTests() { Directory.CreateDirectory(dir); EditorHost.Reset(); }

	public void Dispose() { EditorHost.Reset(); EngineHost.DataPath = null; Directory.Delete(dir, true); }

	/// <summary>
	/// A unit square in the x-z plane, with four vertices and two triangles. Each vertex has its
	/// own uv and colour, so a round trip that mixes up vertices shows in the comparison; normals
	/// come from RecalculateNormals.
	/// </summary>
	static Mesh quad()
	{
		Mesh m = new Mesh();
		m.vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 1) };
		m.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
		m.colors32 = new[] { new Color32(1, 2, 3, 4), new Color32(5, 6, 7, 8), new Color32(9, 10, 11, 12), new Color32(13, 14, 15, 16) };
		m.triangles = new[] { 0, 2, 1, 1, 2, 3 };
		m.RecalculateNormals();
		return m;
	}

	// writes Assets/Resources/<path> of a temporary Assets folder (JSON given with ' for ")
	void asset(string path, string text)
	{
		// Creates the folders and turns every ' into " so JSON can be written in C# strings
		// without escapes. It then points EngineHost.DataPath at the Assets folder, so later loads
		// of Assets/Resources paths look inside the temporary folder.
		Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, "Assets/Resources", path)));
		File.WriteAllText(Path.Combine(dir, "Assets/Resources", path), text.Replace('\'', '"'));
		EngineHost.DataPath = Path.Combine(dir, "Assets");
	}

	[Fact]
	public void textManagerTranslatesIdsInTheCurrentLanguage()
	{
		// textEntrys is cleared before each language switch. The asserts expect an unknown id to
		// give "Error de: " plus the id, the bare id when the second argument is true, and an
		// empty result for an empty id.
		WbTextManager.textEntrys = null;
		WbTextManager.currentLanguage = "de";
		Assert.Equal(new[] { "Abbrechen", "Error de: noSuchId", "noSuchId", "" }, new[] { WbTextManager.getText("cancel"), WbTextManager.getText("noSuchId"), WbTextManager.getText("noSuchId", true), WbTextManager.getText("") });
		// the game reads the file from its data folder
		EditorHost.Run("play");
		WbTextManager.textEntrys = null;
		WbTextManager.currentLanguage = "en";
		Assert.Equal("Cancel", WbTextManager.getText("cancel"));
	}

	[Fact]
	public void containerHookFunctionNeedsAHook()
	{
		// Only the subcategory is given; the category is expected to be derived from it as Hook.
		WbVehicleFunction container = new WbVehicleFunction(WbVehicleFunctionSubCategory.Hook_Container, 10f);
		Assert.Equal(WbVehicleFunctionCategory.Hook, container.category);
		// canBeDoneWith answers with an int: 0 for an excavator function, 1 for a hook function of
		// the same subcategory.
		Assert.Equal(0, container.canBeDoneWith(new WbVehicleFunction(WbVehicleFunctionCategory.Excavator, WbVehicleFunctionSubCategory.Excavator_Rank1, 20f)));
		Assert.Equal(1, container.canBeDoneWith(new WbVehicleFunction(WbVehicleFunctionCategory.Hook, WbVehicleFunctionSubCategory.Hook_Container, 20f)));
	}

	[Fact]
	public void meshAndTextureBytesReadBack()
	{
		// The mesh is written with WriteMeshComplete and read back with ReadMeshBuffered.
		// Vertices, normals, uv, colours, triangles and bounds must all match.
		Mesh mesh = quad(), read = WbMeshSerializer.ReadMeshBuffered(new MemoryStream(WbMeshSerializer.WriteMeshComplete(mesh)));
		Assert.Equal(new object[] { mesh.vertices, mesh.normals, mesh.uv, mesh.colors32, mesh.triangles, mesh.bounds }, new object[] { read.vertices, read.normals, read.uv, read.colors32, read.triangles, read.bounds });
		Texture2D tex = new Texture2D(3, 2);
		tex.SetPixel(1, 1, Color.red);
		tex.anisoLevel = 4;
		// Apply commits the pixel change before the texture is written. The read-back is compared
		// at mip level 0, along with width, height and aniso level.
		tex.Apply();
		Texture2D back = WbTextureSerializer.ReadTexture(new MemoryStream(WbTextureSerializer.WriteTexture(tex)));
		Assert.Equal(new[] { 3, 2, 4 }, new[] { back.width, back.height, back.anisoLevel });
		Assert.Equal(tex.GetPixels(0), back.GetPixels(0));
	}

	/// <summary>
	/// Places a new quad mesh under parent, shifted by x along the x axis, with one material and
	/// both shadow flags set to the same value.
	/// </summary>
	static GameObject meshObject(Transform parent, float x, Material material, bool shadows)
	{
		GameObject go = new GameObject("part");
		go.transform.parent = parent;
		go.transform.position = new Vector3(x, 0, 0);
		go.AddComponent<MeshFilter>().sharedMesh = quad();
		MeshRenderer r = go.AddComponent<MeshRenderer>();
		r.sharedMaterial = material;
		r.castShadows = r.receiveShadows = shadows;
		return go;
	}

	[Fact]
	public void meshCombinerCombinesPerMaterialAndShadowFlags()
	{
		asset("Materials/Wall.mat", "{ 'name': 'Wall', 'shader': 'Diffuse' }");
		Material wall = (Material)AssetDatabase.LoadAssetAtPath("Assets/Resources/Materials/Wall.mat", typeof(Material));
		GameObject site = new GameObject("Site");
		meshObject(site.transform, 0, wall, true);
		meshObject(site.transform, 10, wall, true);
		meshObject(site.transform, 20, wall, false);
		// The object at x = 30 is inactive and is expected to be left out of the combined meshes.
		meshObject(site.transform, 30, wall, true).SetActive(false);
		// a mesh of two submeshes, one triangle each, with a material each
		asset("Materials/Roof.mat", "{ 'name': 'Roof', 'shader': 'Diffuse' }");
		MeshRenderer twoMaterials = meshObject(site.transform, 40, wall, true).GetComponent<MeshRenderer>();
		twoMaterials.receiveShadows = false;
		twoMaterials.sharedMaterials = new[] { wall, (Material)AssetDatabase.LoadAssetAtPath("Assets/Resources/Materials/Roof.mat", typeof(Material)) };
		Mesh twoSubmeshes = twoMaterials.GetComponent<MeshFilter>().sharedMesh;
		twoSubmeshes.subMeshes = new[] { new[] { 0, 2, 1 }, new[] { 1, 2, 3 } };
		// The fifth object, at x = 40, casts but does not receive shadows, and its two submeshes
		// carry Wall and Roof.
		List<WbSceneObjectMesh> meshes = WbMeshCombiner.GetCombinedMeshes(site, null);
		// Meshes are grouped by material and both shadow flags. The shadowless object at 20 gives
		// Wall:False:False with 4 vertices, and the objects at 0 and 10 share Wall:True:True with
		// 2 × 4 = 8. The object at 40 yields one group per submesh, each keeping all 4 vertices of
		// its mesh.
		Assert.Equal(new[] { "Materials/Wall:False:False:4", "Materials/Wall:True:True:8", "Materials/Wall:True:False:4", "Materials/Roof:True:False:4" }, meshes.Select(m => m.material + ":" + m.castShadows + ":" + m.recieveShadows + ":" + m.mesh.vertexCount));
		// 11 is the object's x of 10 plus the quad's own x of 1, so the parts' positions are baked
		// into the combined vertices.
		Assert.Equal(11f, meshes[1].mesh.vertices.Max(v => v.x));
		// The two submeshes' triangles, taken from their separate groups and joined, give back the
		// quad's full index list.
		Assert.Equal(new[] { 0, 2, 1, 1, 2, 3 }, meshes[2].mesh.triangles.Concat(meshes[3].mesh.triangles));
	}

	[Fact]
	public void serializeManagerWritesXmlBinaryEncryptedAndHeaderBodyFiles()
	{
		WbExportMaterialDefinition material = new WbExportMaterialDefinition { resourceID = 7, name = "Wall", shader = "Diffuse" };
		material.properties.Add(new WbExportMaterialPropertyDefinition { name = "_Color", value = "1/0/0/1" });
		string xml = Path.Combine(dir, "material.xml"), secret = Path.Combine(dir, "secret.wbb"), both = Path.Combine(dir, "both.wbb");
		// Writing with false, false is expected to leave readable XML and also a .wbb file beside
		// it, which the second read takes with true. Writing with true, true gives a file in which
		// the name no longer appears.
		WbSerializeManager.Serialize(material, xml, false, false);
		WbSerializeManager.Serialize(material, secret, true, true);
		// Joins every field into one string, so each read-back is compared with the original in a
		// single Assert.Equal.
		Func<WbExportMaterialDefinition, string> text = m => m.resourceID + m.name + m.shader + m.properties[0].name + m.properties[0].value;
		Assert.Contains("<name>Wall</name>", File.ReadAllText(xml));
		Assert.DoesNotContain("Wall", File.ReadAllText(secret));
		Assert.All(new[] { WbSerializeManager.Deserialize<WbExportMaterialDefinition>(xml), WbSerializeManager.Deserialize<WbExportMaterialDefinition>(Path.ChangeExtension(xml, ".wbb"), true),
			WbSerializeManager.Deserialize<WbExportMaterialDefinition>(secret, true, true) }, m => Assert.Equal(text(material), text(m)));

		// The file holds a header object and a body object. SerializeHeader then replaces only the
		// header, and the body is expected to read back unchanged.
		WbSerializeManager.Serialize(new WbExportMeshDefinition { name = "head" }, material, both, true);
		WbSerializeManager.SerializeHeader<WbExportMeshDefinition, WbExportMaterialDefinition>(new WbExportMeshDefinition { name = "new head" }, both, true);
		Assert.Equal("new head", WbSerializeManager.DeserializeHeader<WbExportMeshDefinition>(both, true).name);
		Assert.Equal(text(material), text(WbSerializeManager.DeserializeBody<WbExportMaterialDefinition>(both, true)));

		// a clip made at run time has no asset behind it
		AudioClip clip = AudioClip.Create("beep", 4, 1, 8000, false, false);
		// Four mono samples at 8000 Hz; after the binary round trip only the name, the frequency
		// and the first two samples are compared.
		clip.SetData(new[] { 0.5f, -0.5f, 0.25f, 0 }, 0);
		AudioClip readClip = WbSerializeManager.Deserialize<AudioClip>(new MemoryStream(WbSerializeManager.SerializeBinary(clip)), true);
		float[] samples = new float[4];
		readClip.GetData(samples, 0);
		Assert.Equal(new object[] { "beep", 8000, 0.5f, -0.5f }, new object[] { readClip.name, readClip.frequency, samples[0], samples[1] });
	}

	[Fact]
	public void cryptoProviderEncryptsStreamsAndFiles()
	{
		byte[] plain = System.Text.Encoding.UTF8.GetBytes("construction site");
		byte[] encrypted = WbCryptoProvider.encryptAndSerialize(new MemoryStream(plain)).ToArray();
		MemoryStream decrypted = new MemoryStream();
		WbCryptoProvider.decryptAndDeserialize(new MemoryStream(encrypted)).CopyTo(decrypted);
		// The first bytes of the encrypted stream must differ from the plain text, and decrypting
		// must restore it byte for byte.
		Assert.NotEqual(plain, encrypted.Take(plain.Length));
		Assert.Equal(plain, decrypted.ToArray());
		string file = Path.Combine(dir, "profile.dat");
		// The file overloads encrypt and decrypt an object graph, here a list of two strings.
		WbCryptoProvider.encryptAndSerialize(file, new List<string> { "a", "b" });
		Assert.Equal(new List<string> { "a", "b" }, WbCryptoProvider.decryptAndDeserialize<List<string>>(file));
	}

	/// <summary>
	/// A plain class with initialised fields, used to check class elements inside lists, including
	/// a nested list field.
	/// </summary>
	public class Point { public string name = string.Empty; public Vector3 position; public List<string> tags = new List<string>(); }

	[Fact]
	public void utilityTurnsParameterValuesIntoStringsAndBack()
	{
		object[] values = { true, 1.5f, new Vector3(1, 2.5f, -3), new Quaternion(0, 0.5f, 0, 1), WbMoneyColorMode.Negative, new[] { 1, 2 }, new List<string> { "a b", "c" }, new List<Vector3> { Vector3.up } };
		// Each value is turned into a string with getString and back with getValue using its own
		// type, and must equal the original.
		Assert.All(values, value => Assert.Equal(value, WbUtility.getValue(WbUtility.getString(value), value.GetType())));
		Point point = ((List<Point>)WbUtility.getValue(WbUtility.getString(new List<Point> { new Point { name = "p", position = Vector3.one, tags = { "x" } } }), typeof(List<Point>))).Single();
		Assert.Equal(new object[] { "p", Vector3.one, "x" }, new object[] { point.name, point.position, point.tags.Single() });
		// empty arrays, texts with markup characters, struct elements and unset element fields
		object[] more = { new Color[0], new bool[0], new List<string> { "Fish & Chips" }, new List<Color> { Color.red } };
		Assert.All(more, value => Assert.Equal(value, WbUtility.getValue(WbUtility.getString(value), value.GetType())));
		// The second point's null name is expected back as an empty string, and the markup
		// characters in names and tags must survive.
		List<Point> points = (List<Point>)WbUtility.getValue(WbUtility.getString(new List<Point> { new Point { name = "<a & b>", tags = { "x & y" } }, new Point { name = null, position = Vector3.up } }), typeof(List<Point>));
		Assert.Equal(new object[] { "<a & b>", "x & y", "", Vector3.up }, new object[] { points[0].name, points[0].tags.Single(), points[1].name, points[1].position });

		// Worked expectations: 1500 gets a dot as thousands separator, and −20 in Auto mode is
		// wrapped in colour tags. 75 s is 01:15 min, and 3725 s = 3600 + 120 + 5 is 1:02:05 h. 125
		// min is 2h 05min, and 0.653 shows as 65 %.
		Assert.Equal(new[] { "1.500 ¢", "[d7001b]-20 ¢[ffffff]", "01:15 min", "1:02:05 h", "2h 05min", "65 %" }, new[] { WbUtility.getMoneyString(1500, WbMoneyColorMode.Disabled),
			WbUtility.getMoneyString(-20, WbMoneyColorMode.Auto), WbUtility.getTimeStringSeconds(75), WbUtility.getTimeStringSeconds(3725), WbUtility.getTimeStringMinutes(125), WbUtility.getPercentageString(0.653f) });
	}

	[Fact]
	public void exportDefinitionsHoldFieldValuesAsStrings()
	{
		object[] values = { "text", 7, 2.5f, new Vector4(1, 2, 3, 4), Color.red, WbMoneyColorMode.Positive, new[] { Vector3.one }, new float[0], new bool[0] };
		WbExportComponentDefinition component = new WbExportComponentDefinition { type = "WbLocation" };
		// Each field is named after its value's type and holds that value as a string from
		// WbExportUtility.getString.
		component.fields.AddRange(values.Select(v => new WbExportFieldDefinition { name = v.GetType().Name, value = WbExportUtility.getString(v) }));
		WbExportGameObjectsDefinition definition = new WbExportGameObjectsDefinition();
		definition.gameObjects.Add(new WbExportGameObjectDefinition { id = "1", name = "Site", isRoot = true, components = { component } });
		string path = Path.Combine(dir, "site.xml");
		WbSerializeManager.Serialize(definition, path, false, false);

		// The definition is written as XML with false, false but read back from the .wbb file
		// beside it, as in the serializer test.
		WbExportGameObjectDefinition site = WbSerializeManager.Deserialize<WbExportGameObjectsDefinition>(Path.ChangeExtension(path, ".wbb"), true).gameObjects.Single();
		Assert.Equal(new object[] { "Site", true, "WbLocation" }, new object[] { site.name, site.isRoot, site.components[0].type });
		// Each stored string is converted back using the type of the original value at the same
		// index.
		Assert.Equal(values, site.components[0].fields.Select((f, i) => WbExportUtility.getValue(f.value, values[i].GetType())));
		Assert.Equal("NULL", WbExportUtility.getString(null));
	}

	[Fact]
	public void debugDrawBuildsItsMeshesAndDrawsWithoutThrowing()
	{
		MeshCreator creator = new MeshCreator();
		Mesh sphere = creator.CreateSphere(1), cube = creator.CreateCube(1), lines = new Mesh();
		// The sphere is expected to have 42 vertices and 240 indices (80 triangles), the cube 54
		// vertices and 144 indices (48 triangles).
		Assert.Equal(new[] { 42, 240, 54, 144 }, new[] { sphere.vertexCount, sphere.triangles.Length, cube.vertexCount, cube.triangles.Length });
		Assert.All(sphere.vertices, v => Assert.Equal(1f, v.magnitude, 4));
		Assert.Equal(Vector3.one, cube.bounds.size);
		WbDebugDraw.Sphere(Vector3.zero, 2, Color.red);
		WbDebugDraw.Angle(Vector3.zero, Vector3.forward, Vector3.right, Color.green);
		// MakeQuad spans the two points with width 1, and AddLine adds it to the empty mesh as 4
		// vertices and 2 triangles.
		WbDebugDraw.AddLine(lines, WbDebugDraw.MakeQuad(new Vector3(0, 0, 1), new Vector3(4, 0, 1), 1), false);
		Assert.Equal(new[] { 4, 6 }, new[] { lines.vertexCount, lines.triangles.Length });
	}

	/// <summary>
	/// Instantiates the Cargo/Wall01 prefab through WbMissionPrefabHelper and moves it to z. The
	/// test sets WbMissionPrefabHelper.instance before the first call.
	/// </summary>
	static GameObject wall(float z)
	{
		GameObject go = WbMissionPrefabHelper.instantiatePrefab("Cargo/Wall01");
		go.transform.position = new Vector3(0, 0, z);
		return go;
	}

	[Fact]
	public void cargoCombinesSpawnsAndSplits()
	{
		// a wall cargo prefab: construction state, hook trigger and snap point
		asset("Cargo/wall.obj", "v -0.15 0 -1\nv 0.15 0 -1\nv 0.15 2.5 -1\nv -0.15 2.5 -1\nv -0.15 0 1\nv 0.15 0 1\nv 0.15 2.5 1\nv -0.15 2.5 1\nf 1 2 3 4\nf 5 6 7 8\n");
		asset("Cargo/Wall01.prefab", "{ 'name': 'Wall01', 'components': [ { 'type': 'WbCargoObject', 'fields': { 'cargoObjectType': 'Wall', 'transportType': 'Trailer', 'hookTrigger': '#/Hook:BoxCollider', 'snapPoint': '#/Snap:Transform' } }, "
			+ "{ 'type': 'Rigidbody' }, { 'type': 'WbConstructionKitElement', 'fields': { 'constructionState': '#/Construction' } } ], 'children': [ { 'name': 'Construction', 'components': [ { 'type': 'MeshFilter', "
			+ "'fields': { 'sharedMesh': 'Assets/Resources/Cargo/wall.obj' } }, { 'type': 'MeshRenderer', 'fields': { 'sharedMaterial': 'Assets/Resources/Cargo/Grey.mat' } } ] }, { 'name': 'Hook', 'components': [ { 'type': 'BoxCollider' } ] }, { 'name': 'Snap' } ] }");
		asset("Cargo/Grey.mat", "{ 'name': 'Grey', 'shader': 'Diffuse' }");
		asset("Cargo/Red.mat", "{ 'name': 'Red', 'shader': 'Diffuse' }");
		WbMissionPrefabHelper.instance = new GameObject("Mission").AddComponent<WbMissionPrefabHelper>();

		// Two walls 2 long, at z = 2 and z = 0, lie end to end from z = −1 to 3, so the combined
		// bounds are 0.3 × 2.5 × 4.
		WbCombinedCargoObject combined = WbCargoCombine.getGeneratedCargoObject(new[] { wall(2), wall(0) });
		Assert.Equal(new[] { "Cargo/Wall01", "Cargo/Wall01" }, combined.prefabNames);
		Assert.Equal(new Vector3(0.3f, 2.5f, 4f), combined.boundsSize);
		WbCargoObject spawned = combined.spawn();
		Assert.Equal(new object[] { "CombinedCargo", true, WbCargoObjectType.Wall, 2 }, new object[] { spawned.name, spawned.isCombined, spawned.cargoObjectType, spawned.transform.FindChild("Construction").childCount });
		// Detaching at an object placed at the origin is expected to give pieces centred at z = −1
		// and 1, the 4-long block laid around that point.
		List<GameObject> parts = WbCargoCombine.detachGeneratedCargoObject(combined, new GameObject("At"));
		Assert.Equal(new[] { -1f, 1f }, parts.Select(p => p.transform.position.z).OrderBy(z => z));
		// too long for the trailer: not combined
		Assert.Null(WbCargoCombine.getGeneratedCargoObject(new[] { wall(0), wall(2), wall(4), wall(6), wall(8), wall(10), wall(12) }));
		// The 4-long combined size still fits the Walls frame.
		Assert.True(WbCargoManager.fitsInFrame(new Vector3(0.3f, 2.5f, 4f), WbCargoFrameType.Walls));

		// each piece keeps its material, whichever is selected first; a piece whose prefab is gone leaves the others theirs
		GameObject redWall = wall(2);
		redWall.GetComponent<WbConstructionKitElement>().setConstructionMaterial((Material)AssetDatabase.LoadAssetAtPath("Assets/Resources/Cargo/Red.mat", typeof(Material)));
		combined = WbCargoCombine.getGeneratedCargoObject(new[] { redWall, wall(0) });
		// The material list is expected as Grey then Red, even though the red wall comes first in
		// the input.
		Assert.Equal(new[] { "Cargo/Grey", "Cargo/Red" }, combined.materials);
		// With the first prefab name pointing at nothing, spawn and detach are expected to keep
		// the remaining piece, still with its red material.
		combined.prefabNames[0] = "Cargo/Gone";
		Assert.Equal("Red", combined.spawn().gameObject.GetComponentInChildren<MeshRenderer>().sharedMaterial.name);
		Assert.Equal("Red", WbCargoCombine.detachGeneratedCargoObject(combined, new GameObject("At")).Single().GetComponentInChildren<MeshRenderer>().sharedMaterial.name);

		// wood roofs with six connection points together keep four; pieces without a construction kit element combine too
		GameObject[] roofs = { wall(0), wall(2) }, planks = { wall(0), wall(2) };
		foreach (GameObject roof in roofs)
		{
			roof.GetComponent<WbCargoObject>().cargoObjectType = WbCargoObjectType.WoodRoof;
			roof.GetComponent<WbCargoObject>().connectionPoints = new GameObject("Points").AddComponent<WbCargoConnectionPoints>();
			// Each roof has four connection points at its two ends, eight in all; the combined
			// roof is expected to keep four.
			roof.GetComponent<WbCargoObject>().connectionPoints.connectionPoints = new List<Vector3> { new Vector3(-0.1f, 2.5f, -1), new Vector3(0.1f, 2.5f, -1), new Vector3(-0.1f, 2.5f, 1), new Vector3(0.1f, 2.5f, 1) };
		}
		GameObject construction, final;
		Transform start;
		Assert.Equal(4, WbCargoCombine.combineCargoObjects(roofs, out construction, out final, out start).connectionPoints.connectionPoints.Count);
		// Both planks lose their construction kit element and still combine into one object
		// holding both meshes.
		foreach (GameObject plank in planks) UnityEngine.Object.DestroyImmediate(plank.GetComponent<WbConstructionKitElement>());
		Assert.Equal(2, WbCargoCombine.combineCargoObjects(planks, out construction, out final, out start).GetComponentsInChildren<MeshFilter>().Length);
	}

	[Fact]
	public void locationsFireCargoEventsAndAnswerPricesAndNames()
	{
		EditorHost.Run("play");
		new GameObject("Locations").AddComponent<WbLocationManager>();
		WbLocation harbour = new GameObject("Harbour").AddComponent<WbLocation>();
		harbour.locationName = WbLocationName.HarbourCity;
		harbour.locationType = WbLocationType.Harbour;
		WbLocationRetailer retailer = new GameObject("Shop").AddComponent<WbLocationRetailer>();
		retailer.transform.parent = harbour.transform;
		retailer.retailerPortfolio.Add(new WbLocationRetailerCategory { categoryItems = { new WbLocationRetailerItem { itemName = "Wall01", itemPrice = 800 } } });
		WbLocationManager.registerLocation(harbour);
		Assert.Same(harbour, WbLocationManager.locations[WbLocationName.HarbourCity]);
		// Expected answers: the retailer's 800 for Wall01, Harbour as its location type, 0 for an
		// id nobody sells, and 400 as the factory price of a two-piece wall.
		Assert.Equal(new object[] { 800, WbLocationType.Harbour, 0, 400 }, new object[] { WbLocationManager.getPriceForCargoID("Wall01"), WbLocationManager.getLocationTypeForCargoID("Wall01"),
			WbLocationManager.getPriceForCargoID("Roof"), WbLocationManager.getFactoryObjectPrice(new WbCombinedCargoObject { cargoObjectType = WbCargoObjectType.Wall, prefabNames = { "a", "b" } }) });
		WbTextManager.currentLanguage = "en";
		Assert.Equal("from a harbour", WbLocationManager.getFromLocationDescription(WbLocationName.Undefined, WbLocationType.Harbour));

		// cargo entering and leaving a custom location: the events that ask for its id fire after the location's delay
		WbLocation yard = WbLocationManager.createCustomLocation("yard", Vector3.zero, Vector3.zero, new Vector3(10, 5, 10));
		List<string> fired = new List<string>();
		// One event listens for the cargo id Wall01 on enter and on exit. The other listens for
		// SteelRoof cargo and is expected never to fire for this wall.
		new WbLocationEventCargo("delivery", "Wall01", p => fired.Add("enter " + p.getValue<string>("cargoID")), p => fired.Add("exit " + p.getValue<string>("cargoID")), yard);
		new WbLocationEventCargo("roofs", WbCargoObjectType.SteelRoof, p => fired.Add("roof"), null, yard);
		WbCargoObject cargo = new GameObject("Wall").AddComponent<WbCargoObject>();
		cargo.CargoID = "Wall01";
		cargo.cargoObjectType = WbCargoObjectType.Wall;
		BoxCollider collider = new GameObject("Collider").AddComponent<BoxCollider>();
		collider.transform.parent = cargo.transform;
		EditorHost.Run("frame");
		// The collider passed in belongs to a child of the cargo object, not to the cargo itself.
		yard.OnTriggerEnter(collider);
		EditorHost.Run("wait 0.3");
		// 0.3 s after entering, nothing has fired yet. After a further 0.5 s the cargo leaves, and
		// one second later both events are expected, enter before exit.
		Assert.Empty(fired);
		EditorHost.Run("wait 0.5");
		yard.OnTriggerExit(collider);
		EditorHost.Run("wait 1");
		Assert.Equal(new[] { "enter Wall01", "exit Wall01" }, fired);
	}

	// GUI helpers: a vertical block leaves the indent as it found it; an enum popup keeps a value its list lacks
	[Fact]
	public void guiHelpersKeepIndentAndValue()
	{
		int indent = EditorGUI.indentLevel;
		using (new WbEditorGUIVerticalBlock()) { }
		Assert.Equal(indent, EditorGUI.indentLevel);
		// The cast to Action<object> selects the overload. Bold is not among the listed options,
		// yet it must come back unchanged.
		Assert.Equal(FontStyle.Bold, WbEditorGUI.EnumPopup("Style", FontStyle.Bold, (Action<object>)null, "Normal", "Italic"));
	}
}
