/*
 * Holds one mission definition that is stored both as XML and as protobuf, together with binary
 * chunk lists read from a separate data file. After loading, initOnLoad is called once to set up
 * the submissions and collect their required vehicle functions. createMission then copies the
 * settings onto a new or reused WbMission component and wires up its parameters and submissions.
 * loadFinalStage and loadSubmissionStage each open the file at PathToMissionDataFile, build static
 * mesh GameObjects from the chunk data, and close the file before returning. getProfit and
 * getDifficulty combine per-submission values, either over all submissions or over a chosen set of
 * indices.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;


[XmlTypeAttribute("mission")]
[DataFileAttr("wbm", 1, 1, DataListInfo.BOTH)]
[System.Serializable]
[ProtoContractAttribute]
public class WbMissionData : WbFile
{
	/// <summary>
	/// Protobuf tag numbers identify fields in stored binary data, so each number must stay fixed
	/// for existing files to read back correctly. Tag 6 is declared further down, on version.
	/// </summary>
	[ProtoMemberAttribute(1, IsRequired = true)]
	[XmlAttributeAttribute("missionType")]
	public WbMissionType missionType = WbMissionType.Undefined;

	[ProtoMemberAttribute(2)]
	[XmlAttributeAttribute("missionId")]
	public string missionId = string.Empty;

	[ProtoMemberAttribute(3)]
	[XmlAttributeAttribute("headline")]
	public string headline = string.Empty;

	[ProtoMemberAttribute(4)]
	[XmlAttributeAttribute("author")]
	public string author = string.Empty;

	[ProtoMemberAttribute(5)]
	[XmlElementAttribute("subMission")]
	public List<WbSubMissionData> subMissions = new List<WbSubMissionData>();

	[ProtoMemberAttribute(7)]
	[XmlElementAttribute("parameter")]
	public List<WbMissionParameterData> parameter = new List<WbMissionParameterData>();

	[ProtoMemberAttribute(8, IsRequired = true)]
	[XmlAttributeAttribute("missionSize")]
	public WbConstructionSiteSize missionSize;

	[ProtoMemberAttribute(9, IsRequired = true)]
	[XmlAttributeAttribute("missionBuildingType")]
	public WbBuildingType missionBuildingType;

	[ProtoMemberAttribute(10, IsRequired = true)]
	[XmlAttributeAttribute("playableOnlyOnce")]
	public bool playableOnlyOnce = false;

	[ProtoMemberAttribute(11)]
	[XmlAttributeAttribute("autoStartMission")]
	public bool autoStartMission = false;

	[ProtoMemberAttribute(12)]
	[XmlAttributeAttribute("siteId")]
	public string siteId = string.Empty;

	[ProtoMemberAttribute(13, IsRequired = true)]
	[XmlAttributeAttribute("requiredPlayerLevel")]
	public WbPlayerLevel requiredPlayerLevel = WbPlayerLevel.Level01;

	[ProtoMemberAttribute(14, IsRequired = true)]
	[XmlAttributeAttribute("unlocksBuildingTypes")]
	public List<WbBuildingType> unlocksBuildingTypes = new List<WbBuildingType> ();

	[ProtoMemberAttribute(15, IsRequired = true)]
	[XmlAttributeAttribute("needsUnlock")]
	public bool needsUnlock = false;

	[ProtoMemberAttribute(16)]
	[XmlAttributeAttribute("unlockedMissionId")]
	public string unlockedMissionId = string.Empty;

	[ProtoMemberAttribute(17, IsRequired = true)]
	[XmlAttributeAttribute("unlocksHomebaseCity")]
	public bool unlocksHomebaseCity = false;

	/// <summary>
	/// Used as a plain string prefix for the preview image names, so it has to end with a directory
	/// separator to point inside a folder.
	/// </summary>
	[XmlIgnoreAttribute]
	public string missionFilePath = null;

	/// <summary>
	/// Only protobuf stores this list, because XML ignores it. When it is null, loadFinalStage
	/// builds nothing and returns null.
	/// </summary>
	[ProtoMemberAttribute(18)]
	[XmlIgnoreAttribute]
	public List<WbSceneObjectMesh> FinalStageMeshes = null;

	[ProtoMemberAttribute(19)]
	[XmlAttributeAttribute("missionEditorVersion")]
	public float missionEditorVersion = 0;


	/// <summary>
	/// Guards initOnLoad so that a second call cannot add the same submission keys to
	/// requiredVehicleFunctions again.
	/// </summary>
	[XmlIgnoreAttribute]
	private bool isInitialized = false;

	/// <summary>
	/// Keyed by each submission's position in subMissions and filled only by initOnLoad, so the
	/// dictionary is empty before that call.
	/// </summary>
	[XmlIgnoreAttribute]
	private Dictionary<int, List<WbVehicleFunction>> requiredVehicleFunctions = new Dictionary<int, List<WbVehicleFunction>>();

	[XmlAttributeAttribute("version")]
	[ProtoMemberAttribute(6)]
	public float version = 0.0f;

	[ProtoMemberAttribute(20)]
	[XmlAttributeAttribute("loadPreOnAbort")]
	public bool loadPreOnAbort = false;

	/// <summary>
	/// The data file that both stage loaders open. Their chunk-backed properties are read only
	/// between that Open call and the matching Close.
	/// </summary>
	public string PathToMissionDataFile;

    [XmlIgnoreAttribute]
    public WbMissionAvailability availability;

	[DataChunkListAttr(0)]
	[XmlIgnoreAttribute]
	public WbFinalStateData finalStateData { get; private set; }

	[DataChunkListAttr(1)]
	[XmlIgnoreAttribute]
	public WbFile.FileDataList FinalStageMeshData { get; private set; }

	[DataChunkListAttr(2, sublistType = null)]
	[XmlIgnoreAttribute]
	public WbFile.FileDataList SubmissionsMeshData { get; private set; }

	[DataChunkListAttr(3, sublistType = null)]
	[XmlIgnoreAttribute]
	public WbFile.FileDataList MissionPreviewChunk { get; private set; }

	[DataChunkListAttr(4, sublistType = null)]
	[XmlIgnoreAttribute]
	public WbFile.FileDataList MissionPreviewThumbChunk { get; private set; }

	/// <summary>
	/// Each access reads the file from disk again and creates a new texture. If the mission image
	/// is missing, it falls back to the shared placeholder, and it returns null if neither file
	/// exists.
	/// </summary>
	public Texture2D MissionPreview
	{
		get
		{
			FileInfo file = new FileInfo(missionFilePath + "MissionPreview.png");
			if (!file.Exists)
				file = new FileInfo(WbSystemSettings.getMissionsPath() + "MissionPreview_Placeholder.png");
			return getImageData(file);
		}
	}

	public Texture2D MissionPreviewThumb
	{
		get
		{
			FileInfo file = new FileInfo(missionFilePath + "MissionPreviewThumb.png");
			if (!file.Exists)
				file = new FileInfo(WbSystemSettings.getMissionsPath() + "MissionPreviewThumb_Placeholder.png");
			return getImageData(file);
		}
	}
	
	/// <summary>
	/// LoadImage resizes the 1x1 texture to the decoded image's real size, so the starting size
	/// does not matter.
	/// </summary>
	private Texture2D getImageData(FileInfo file)
	{
		if (!file.Exists)
			return null;
		Texture2D mainTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		mainTexture.LoadImage(File.ReadAllBytes(file.FullName));
		return mainTexture;
	}

	/// <summary>
	/// The image name comes from the given file path with its extension swapped. For example,
	/// "/m/a.wbm" becomes "/m/aMissionPreview.png", and if that is missing it falls back to
	/// "/m/MissionPreview_Placeholder.png".
	/// </summary>
	public Texture2D GetMissionPreview(string path)
	{
		FileInfo file = new FileInfo(path);
		FileInfo img = new FileInfo(file.FullName.Replace(file.Extension, "MissionPreview.png"));
		if (!img.Exists)
			img = new FileInfo(file.Directory.FullName + Path.DirectorySeparatorChar + "MissionPreview_Placeholder.png");
		return getImageData(img);
	}

	public Texture2D GetMissionPreviewThumb(string path)
	{
		FileInfo file = new FileInfo(path);
		FileInfo img = new FileInfo(file.FullName.Replace(file.Extension, "MissionPreviewThumb.png"));
		if (!img.Exists)
			img = new FileInfo(file.Directory.FullName + Path.DirectorySeparatorChar + "MissionPreviewThumb_Placeholder.png");
		return getImageData(img);
	}

	/// <summary>
	/// The missionId parameter is passed on to each submission, while the log message uses the
	/// field. Submission setup runs in a fixed order: vehicle functions first, so their list can be
	/// recorded, then the condition list, then the submission's own init.
	/// </summary>
	public void initOnLoad(string missionId)
	{
		if (isInitialized)
		{
			Debug.Log("already init " + this.missionId);
			return;
		}

		foreach (var subMission in subMissions)
		{
			subMission.setupRequiredVehicleFunctions();
			requiredVehicleFunctions.Add(subMissions.IndexOf(subMission), subMission.requiredVehicleFunctions);
			subMission.setupConditionsList();
			subMission.initOnLoad(missionId);
		}
		isInitialized = true;
	}

	/// <summary>
	/// When missionToOverride is given, its GameObject and component are reused instead of creating
	/// new ones. Everything else is copied from this data onto the instance.
	/// </summary>
	public WbMission createMission(Transform parent = null, WbMission missionToOverride = null, string restorableObjectId = "", string connectedSiteId = "", int index = 0, List<int> activeSubmissions = null)
	{
		GameObject missionGameObject;

		WbMission instance;

		if (missionToOverride == null)
		{
			missionGameObject = new GameObject("Mission");
			instance = missionGameObject.AddComponent<WbMission>();
		}
		else
		{
			missionGameObject = missionToOverride.gameObject;
			instance = missionToOverride;
		}

		instance.missionData = this;

		// An empty id produces "mission_" plus index. Because the parse below only runs for a
		// non-empty id, index stays as passed in that case.
		if (restorableObjectId != string.Empty)
		{
			instance.restorableObjectId = restorableObjectId;
		}
		else
		{
			instance.restorableObjectId = "mission_" + index;
		}

		if (activeSubmissions != null)
		{
			instance.activatedSubmissionIndices = activeSubmissions;
		}

		instance.index = index;

		// An id that splits into exactly two parts on '_' overrides index with its second part;
		// for example, "mission_3" gives index 3. Ids with any other number of parts keep the
		// passed index, and a non-numeric second part makes int.Parse throw.
		if (!string.IsNullOrEmpty(restorableObjectId))
		{
			string[] idParts = restorableObjectId.Split(new char[]{'_'});
			if (idParts.Length == 2)
				instance.index = int.Parse(idParts[1]);
		}

		instance.type = missionType;
		instance.constructionSiteSize = missionSize;
		instance.buildingType = missionBuildingType;
		instance.siteId = siteId;
		instance.unlocksBuildingTypes = unlocksBuildingTypes;
		instance.unlocksHomebaseCity = unlocksHomebaseCity;

		instance.playableOnlyOnce = playableOnlyOnce;
		instance.loadPreOnAbort = loadPreOnAbort;
		instance.requiredPlayerLevel = requiredPlayerLevel;
		instance.needsUnlock = needsUnlock;
		instance.unlockedMissionId = unlockedMissionId;

		instance.missionId = missionId;
		instance.autoStartMission = autoStartMission;

		instance.connectedSiteId = connectedSiteId;
		WbRestorableObject site;
		// The site stays null if the id is not registered or the object found is not a
		// WbConstructionSite. In that case, no mission id is written back to it.
		WbRestorableObject.registeredObjects.TryGetValue(connectedSiteId, out site);
		instance.connectedSite = site as WbConstructionSite;
		if (instance.connectedSite != null)
		{
			instance.connectedSite.connectedMissionId = missionId;
		}

		if (parent == null)
		{
			// do nothing
		}
		else
		{
			missionGameObject.transform.parent = parent;
		}

		// Parameters are initialised before the instance registers itself. Submissions come after
		// registration and naming, and each receives the instance's final restorableObjectId.
		foreach (var param in parameter)
		{
			param.init(instance);
		}

		instance.registerObject(false);

		missionGameObject.name = "Mission_" + instance.index;

		foreach (var subMission in subMissions)
		{
			subMission.init(instance, instance.restorableObjectId);
		}

		return instance;
	}

	/// <summary>
	/// Mesh GameObjects are parented under a new "FinalStage" root, one per entry in
	/// FinalStageMeshes.
	/// </summary>
	public GameObject loadFinalStage(WbMission mission = null)
	{
		WbMemoryManager.CleanGarbageWithLimit();
		Open(PathToMissionDataFile);

		if (FinalStageMeshes != null)
		{
			var finalStageGo = new GameObject("FinalStage");
			Transform finalStage = finalStageGo.transform;

			int index = 0;
			foreach (WbSceneObjectMesh mesh in FinalStageMeshes)
			{
				GameObject meshGo = new GameObject("Mesh_" + index);
				meshGo.transform.parent = finalStage;
				MeshRenderer meshRenderer = meshGo.AddComponent<MeshRenderer>();
				MeshFilter meshFilter = meshGo.AddComponent<MeshFilter>();

				// The chunk list is read by the same position as the descriptor list, so entry i
				// of FinalStageMeshData must hold the mesh for FinalStageMeshes[i].
				meshFilter.sharedMesh = FinalStageMeshData[index].GetData<Mesh>() as Mesh;
				WbMemoryManager.CleanGarbageWithLimit();
				meshFilter.sharedMesh.Optimize();

				meshRenderer.sharedMaterial = Resources.Load(mesh.material, typeof(Material)) as Material;
				meshRenderer.castShadows = mesh.castShadows;
				meshRenderer.receiveShadows = mesh.recieveShadows;
				meshGo.isStatic = true;

				// The single LOD level culls the mesh below this screen-relative height. A mesh
				// whose smallest bounds side is under 10 units gets 0.03 and so stays visible
				// longer, while larger ones get 0.05.
				float smallSide = 0.05f;
				if (Mathf.Min(meshRenderer.bounds.size.x, meshRenderer.bounds.size.y, meshRenderer.bounds.size.z) < 10.0f)
				{
					smallSide = 0.03f;
				}
				LODGroup lodGroup = meshGo.GetOrAddComponent<LODGroup>();
				lodGroup.SetLODS(new LOD[1] {
						new LOD(
								smallSide,
								meshGo.GetRenderers().ToArray()
						)});
				lodGroup.RecalculateBounds();
				index++;
			}
			// The uIDs, prefabNames, positions and rotations lists are read in parallel by index.
			// Prefabs that fail to instantiate are skipped and get no object connection.
			if (mission != null)
			{
				WbFinalStateData finalData = finalStateData.GetData<WbFinalStateData>();
				for (int i = 0; i < finalData.uIDs.Count; i++)
				{
					GameObject elementGo = WbMissionPrefabHelper.instantiatePrefab(finalData.prefabNames[i]);
					if (elementGo != null)
					{
						elementGo.transform.parent = finalStage;
						elementGo.transform.localPosition = finalData.positions[i];
						elementGo.transform.localRotation = finalData.rotations[i];
						mission.addObjectConnection(finalData.uIDs[i], elementGo);
					}
				}
			}
			WbMemoryManager.CleanGarbageWithLimit();
			Close();
			return finalStageGo;
		}
		else
		{
			Close();
			return null;
		}
	}

	/// <summary>
	/// Returns a "SubStage" GameObject on every path, and it is empty when there is no chunk data
	/// or no mesh list. The submission's stage is found by the position of its data in subMissions.
	/// </summary>
	public GameObject loadSubmissionStage(WbSubMission subMission)
	{
		int subMissionIndex = subMissions.IndexOf(subMission.subMissionData);
		WbMemoryManager.CleanGarbageWithLimit();
		Open(PathToMissionDataFile);

		GameObject subMissionStage = new GameObject("SubStage");
		if (SubmissionsMeshData != null)
		{
			// Each submission has its own nested chunk list. Its first n entries are render meshes
			// matching SubStageMeshes, and entry n is the collider mesh read after the loop.
			FileDataList submissionMeshData = (SubmissionsMeshData[subMissionIndex] as FileDataList);

			Transform subMissionStageTransform = subMissionStage.transform;

			WbSubmissionData submissionData = submissionMeshData.GetData<WbSubmissionData>();
			if (submissionData.SubStageMeshes == null)
			{
				Close();
				return subMissionStage;
			}


			List<Material> mats = new List<Material>();
			// Tracks the lowest bottom edge of any mesh's bounds, which is the bounds center y
			// minus the y extent. It starts at 300, so it only drops when some mesh reaches lower
			// than that.
			float minSubMissionHeight = 300;

			int index = 0;
			foreach (WbSceneObjectMesh mesh in submissionData.SubStageMeshes)
			{

				GameObject meshGo = new GameObject("Mesh_" + index);
				meshGo.transform.parent = subMissionStageTransform;
				MeshRenderer meshRenderer = meshGo.AddComponent<MeshRenderer>();
				MeshFilter meshFilter = meshGo.AddComponent<MeshFilter>();

				meshFilter.sharedMesh = submissionMeshData[index].GetData<Mesh>() as Mesh;
				WbMemoryManager.CleanGarbageWithLimit();
				meshFilter.sharedMesh.Optimize();

				meshRenderer.sharedMaterial = Resources.Load(mesh.material, typeof(Material)) as Material;
				meshRenderer.castShadows = mesh.castShadows;
				meshRenderer.receiveShadows = mesh.recieveShadows;
				meshGo.isStatic = true;

				float meshMinHeight = meshRenderer.bounds.center.y - meshRenderer.bounds.extents.y;

				if (meshMinHeight < minSubMissionHeight) {
					minSubMissionHeight = meshMinHeight;
				}

				mats.AddIfNotContained(meshRenderer.material);

				index++;
			}

			MeshCollider meshCol = subMissionStage.AddComponent<MeshCollider>();

			// After the loop, index equals the number of render meshes, so this reads the entry
			// just past them.
			meshCol.sharedMesh = submissionMeshData[index].GetData<Mesh>() as Mesh;

			float meshHeight = meshCol.bounds.size.y;

			// Converts the lowest local y into world space through the submission's transform.
			minSubMissionHeight = subMission.transform.TransformPoint(0, minSubMissionHeight, 0).y;
			float allMinHeight = minSubMissionHeight + meshHeight;

			WbMemoryManager.CleanGarbageWithLimit();
			Close();
			return subMissionStage;
		}
		else
		{
			Close();
			return subMissionStage;
		}
	}

	/// <summary>
	/// Adds up profit over the selected indices, or over every submission when no list is given; an
	/// empty list gives 0. For example, profits 100, 200 and 300 with selection [0, 2] give 400.
	/// </summary>
	public int getProfit(List<int> selectedSubmissions = null)
	{
		int money = 0;
		int index = 0;
		foreach (var subMission in subMissions)
		{
			if (selectedSubmissions != null)
			{
				if (selectedSubmissions.Contains(index))
				{
					money += subMission.profit;
				}
			}
			else
				money += subMission.profit;

			++index;
		}
		return money;
	}

	/// <summary>
	/// Returns the internal dictionary itself, so callers see and share the same instance.
	/// </summary>
	public Dictionary<int, List<WbVehicleFunction>> getRequiredVehicleFunctions()
	{
		return requiredVehicleFunctions;
	}

	/// <summary>
	/// Takes the highest difficulty rather than a sum, starting from 0. For example, difficulties
	/// 2, 5 and 3 with selection [0, 2] give 3.
	/// </summary>
	public int getDifficulty(List<int> selectedSubmissions = null)
	{
		int difficulty = 0;
		int index = 0;
		foreach (var subMission in subMissions)
		{
			if (selectedSubmissions != null)
			{
				if (selectedSubmissions.Contains(index))
				{
					difficulty = Mathf.Max(difficulty, subMission.difficulty);
				}
			}
			else
				difficulty = Mathf.Max(difficulty, subMission.difficulty);

			++index;
		}
		return difficulty;
	}

	public WbMissionRequirements getMissionRequirements(List<int> selectedSubmissionIndices = null)
	{
		return null;
	}
}
