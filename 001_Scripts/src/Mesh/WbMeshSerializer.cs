//-----------------------------------------------------------------
// Objects To Meshes
//-----------------------------------------------------------------
using UnityEngine;
using UnityEditor;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;


//-----------------------------------------------------------------
public static class WbMeshCombiner
{
    //-----------------------------------------------------------------
    #region Debug Error with GameObject Path
    /// <summary>
    /// Creates an extra Debug Error that first gives you the Path of the Object in the Hirachy.
    /// </summary>
    private static void DebugError(GameObject go, string error)
    {
        List<string> debugStrings = new List<string>();

        while (go.transform.parent != null)
        {
            debugStrings.Add(go.name);
            go = go.transform.parent.gameObject;
        }
        debugStrings.Add(go.name);

        debugStrings.Reverse();
        string debugString = string.Empty;

        foreach (string s in debugStrings)
        {
            debugString += s + ".";
        }
        Debug.LogError(debugString + " : " + error);
    }
    #endregion
    //-----------------------------------------------------------------
    #region GetCombinedMeshes
    /// <summary>
    /// Creates a Combined Meshes from a given List of Objects.
    /// </summary>
    public static List<WbSceneObjectMesh> GetCombinedMeshes(GameObject mainGo, List<WbSceneObjectMesh> fMeshes, MeshFilter[] mFilters = null)
    {
        bool useOld = true;

        MeshFilter[] mfs = new MeshFilter[0];

        if (mFilters == null)
        {
            mfs = mainGo.GetComponentsInChildren<MeshFilter>(false);
        }
        else
        {
            mfs = mFilters;
        }

        #region NoShadow/NoRecieve
        List<Material> materialList = new List<Material>();
        List<string> materialPaths = new List<string>();
        List<List<CombineInstance>> combineInstances = new List<List<CombineInstance>>();
        #endregion
        
        #region NoShadow/Recieve
        List<Material> materialList2 = new List<Material>();
        List<string> materialPaths2 = new List<string>();
        List<List<CombineInstance>> combineInstances2 = new List<List<CombineInstance>>();
        #endregion

        #region Shadow/NoRecieve
        List<Material> materialList3 = new List<Material>();
        List<string> materialPaths3 = new List<string>();
        List<List<CombineInstance>> combineInstances3 = new List<List<CombineInstance>>();
        #endregion

        #region Shadow/Recieve
        List<Material> materialList4 = new List<Material>();
        List<string> materialPaths4 = new List<string>();
        List<List<CombineInstance>> combineInstances4 = new List<List<CombineInstance>>();
        #endregion

        // Amount of Game Objects that are located under given GameObject ...
        int c = 0;
        // Index of material in material list  of each type (noshadow&norecieve, noshadow&recieve, shadow&norecieve, shadow&recieve) ...
        int index = 0;

        //*******************************************************************
        // Iterate through MeshFilters ...
        foreach (MeshFilter aMeshFilter in mfs)
        {
            GameObject meshObject = aMeshFilter.gameObject;

            //if mainGo continue
            if (meshObject == mainGo)
            {
                c++;
                continue;
            }
            if (meshObject.tag == "VegetationTree")
            {
                c++;
                continue;
            }
            GameObject meshPrefab = PrefabUtility.FindPrefabRoot(meshObject);
            if (meshObject.activeSelf == false)
            {
                continue;
            }

            //get the mesh renderer of it
            MeshRenderer meshRenderer = aMeshFilter.GetComponent<MeshRenderer>();
            if (!meshRenderer)
            {
                Debug.LogWarning("No MeshRenderer found!");
                continue;
            }
            //****************************************************************
            // Create CombineInstance of each submesh with its material ...
            int subMeshCount = aMeshFilter.sharedMesh != null ? aMeshFilter.sharedMesh.subMeshCount : 1;
            for (int subMesh = 0; subMesh < subMeshCount && subMesh < meshRenderer.sharedMaterials.Length; subMesh++)
            {
            Material subMeshMaterial = meshRenderer.sharedMaterials[subMesh];
            CombineInstance c1;
            c1 = new CombineInstance();
            c1.transform = meshRenderer.transform.localToWorldMatrix;
            c1.mesh = aMeshFilter.sharedMesh;
            c1.subMeshIndex = subMesh;

            //******************************************************************
            // Sort materials ...
            if (meshRenderer.castShadows == true && meshRenderer.receiveShadows == true)
            {
                //  Create materials ...
                if (materialList4.Contains(subMeshMaterial) == false)
                {
                    string materialPath = AssetDatabase.GetAssetPath(subMeshMaterial);
                    int resIndex = materialPath.IndexOf("Resources");
                    int matIndex = materialPath.IndexOf(".mat");
                    if (resIndex > 0 && matIndex > 0)
                    {
                        materialPath = materialPath.Substring(resIndex + 10, matIndex - (resIndex + 10));
                        materialPaths4.Add(materialPath);
                    }
                    else
                    {
                        materialPaths4.Add(string.Empty);
                        DebugError(meshRenderer.gameObject, "Could not find Material Path of Material '" + subMeshMaterial.name + " in Site " + mainGo.name);
                        Debug.LogError("Please Reload the State, move the material in a resources folder and resave"); 
                    }
                    materialList4.Add(subMeshMaterial);
                    combineInstances4.Add(new List<CombineInstance>());
                }
                index = materialList4.IndexOf(subMeshMaterial);
                combineInstances4[index].Add(c1);
                c++;
            }
           
            if (meshRenderer.castShadows == true && meshRenderer.receiveShadows == false)
            {
                //  Create materials ...
                if (materialList3.Contains(subMeshMaterial) == false)
                {
                    string materialPath = AssetDatabase.GetAssetPath(subMeshMaterial);
                    int resIndex = materialPath.IndexOf("Resources");
                    int matIndex = materialPath.IndexOf(".mat");
                    if (resIndex > 0 && matIndex > 0)
                    {
                        materialPath = materialPath.Substring(resIndex + 10, matIndex - (resIndex + 10));
                        materialPaths3.Add(materialPath);
                    }
                    else
                    {
                        materialPaths3.Add(string.Empty);
                        DebugError(meshRenderer.gameObject, "Could not find Material Path of Material '" + subMeshMaterial.name + " in Site " + mainGo.name);
                        Debug.LogError("Please Reload the State, move the material in a resources folder and resave");
                    }
                    materialList3.Add(subMeshMaterial);
                    combineInstances3.Add(new List<CombineInstance>());
                }
                index = materialList3.IndexOf(subMeshMaterial);
                combineInstances3[index].Add(c1);
                c++;
            }

            if (meshRenderer.castShadows == false && meshRenderer.receiveShadows == true)
            {
                //  Create materials ...
                if (materialList2.Contains(subMeshMaterial) == false)
                {
                    string materialPath = AssetDatabase.GetAssetPath(subMeshMaterial);
                    int resIndex = materialPath.IndexOf("Resources");
                    int matIndex = materialPath.IndexOf(".mat");
                    if (resIndex > 0 && matIndex > 0)
                    {
                        materialPath = materialPath.Substring(resIndex + 10, matIndex - (resIndex + 10));
                        materialPaths2.Add(materialPath);
                    }
                    else
                    {
                        materialPaths2.Add(string.Empty);
                        DebugError(meshRenderer.gameObject, "Could not find Material Path of Material '" + subMeshMaterial.name + " in Site " + mainGo.name);
                        Debug.LogError("Please Reload the State, move the material in a resources folder and resave");
                    }
                    materialList2.Add(subMeshMaterial);
                    combineInstances2.Add(new List<CombineInstance>());
                }
                index = materialList2.IndexOf(subMeshMaterial);
                combineInstances2[index].Add(c1);
                c++;
            }

            if (meshRenderer.castShadows == false && meshRenderer.receiveShadows == false)
            {
                //  Create materials ...
                if (materialList.Contains(subMeshMaterial) == false)
                {
                    string materialPath = AssetDatabase.GetAssetPath(subMeshMaterial);
                    int resIndex = materialPath.IndexOf("Resources");
                    int matIndex = materialPath.IndexOf(".mat");
                    if (resIndex > 0 && matIndex > 0)
                    {
                        materialPath = materialPath.Substring(resIndex + 10, matIndex - (resIndex + 10));
                        materialPaths.Add(materialPath);
                    }
                    else
                    {
                        materialPaths.Add(string.Empty);
                        DebugError(meshRenderer.gameObject, "Could not find Material Path of Material '" + subMeshMaterial.name + " in Site " + mainGo.name);
                        Debug.LogError("Please Reload the State, move the material in a resources folder and resave");
                    }
                    materialList.Add(subMeshMaterial);
                    combineInstances.Add(new List<CombineInstance>());
                }
                index = materialList.IndexOf(subMeshMaterial);
                combineInstances[index].Add(c1);
                c++;
            }
            }
        }
        // Meshes of type NoShadow-NoRecieve ...

        #region NoShadow/NoRecieve
        Mesh[] meshes = new Mesh[materialList.Count];
       
        for (int i = 0; i < materialList.Count; i++)
        {

            CombineInstance[] comb = combineInstances[i].ToArray();
            meshes[i] = new Mesh();
            meshes[i].CombineMeshes(comb, true, true);

            WbSceneObjectMesh objectMesh = new WbSceneObjectMesh();
            objectMesh.material = materialPaths[i];
            objectMesh.mesh = meshes[i];
            objectMesh.castShadows = false;
            objectMesh.recieveShadows = false;

            if (fMeshes == null)
                fMeshes = new List<WbSceneObjectMesh>();
            if (objectMesh != null)
                fMeshes.Add(objectMesh);
        }

        //  Destroy meshes ...
        if (!useOld)
        {
            foreach (Mesh aMesh in meshes)
            {
                aMesh.Clear();
                UnityEngine.Object.DestroyImmediate(aMesh);
            }
        }
        #endregion

        #region Shadow/Recieve
        // Meshes of type Shadow-Recieve ...
        meshes = new Mesh[materialList4.Count];

        for (int i = 0; i < materialList4.Count; i++)
        {

            CombineInstance[] comb = combineInstances4[i].ToArray();
            meshes[i] = new Mesh();
            meshes[i].CombineMeshes(comb, true, true);

            WbSceneObjectMesh objectMesh = new WbSceneObjectMesh();
            objectMesh.material = materialPaths4[i];
            objectMesh.mesh = meshes[i];
            objectMesh.castShadows = true;
            objectMesh.recieveShadows = true;

            if (fMeshes == null)
                fMeshes = new List<WbSceneObjectMesh>();
            if (objectMesh != null)
                fMeshes.Add(objectMesh);
        }

        //  Destroy meshes ...
        if (!useOld)
        {
            foreach (Mesh aMesh in meshes)
            {
                aMesh.Clear();
                UnityEngine.Object.DestroyImmediate(aMesh);
            }
        }
        #endregion

        #region Shadow/NoRecieve
        // Meshes of type Shadow-NoRecieve ...

        meshes = new Mesh[materialList3.Count];

        for (int i = 0; i < materialList3.Count; i++)
        {

            CombineInstance[] comb = combineInstances3[i].ToArray();
            meshes[i] = new Mesh();
            meshes[i].CombineMeshes(comb, true, true);

            WbSceneObjectMesh objectMesh = new WbSceneObjectMesh();
            objectMesh.material = materialPaths3[i];
            objectMesh.mesh = meshes[i];
            objectMesh.castShadows = true;
            objectMesh.recieveShadows = false;

            if (fMeshes == null)
                fMeshes = new List<WbSceneObjectMesh>();
            if (objectMesh != null)
                fMeshes.Add(objectMesh);
        }

        //  Destroy meshes ...
        if (!useOld)
        {
            foreach (Mesh aMesh in meshes)
            {
                aMesh.Clear();
                UnityEngine.Object.DestroyImmediate(aMesh);
            }
        }
        #endregion

        #region NoShadow/Recieve
        // Meshes of type NoShadow-Recieve ...
        meshes = new Mesh[materialList2.Count];

        for (int i = 0; i < materialList2.Count; i++)
        {

            CombineInstance[] comb = combineInstances2[i].ToArray();
            meshes[i] = new Mesh();
            meshes[i].CombineMeshes(comb, true, true);

            WbSceneObjectMesh objectMesh = new WbSceneObjectMesh();
            objectMesh.material = materialPaths2[i];
            objectMesh.mesh = meshes[i];
            objectMesh.castShadows = false;
            objectMesh.recieveShadows = true;

            if (fMeshes == null)
                fMeshes = new List<WbSceneObjectMesh>();
            if (objectMesh != null)
                fMeshes.Add(objectMesh);
        }
        //  Destroy meshes ...
        if (!useOld)
        {
            foreach (Mesh aMesh in meshes)
            {
                aMesh.Clear();
                UnityEngine.Object.DestroyImmediate(aMesh);
            }
        }
        #endregion

        return fMeshes;
    }
    #endregion
}

// Binary mesh format ...
// vertices 4 Bytes
// triangle indices 4 Bytes
// mesh props 1 Byte
// vertices list 
// normals list
// tangents list
// uv list
// uv1 list
// uv2 list
// colors list
// triangles
// bounds xyz center, xyz size
//-----------------------------------------------------------------
public static class WbMeshSerializer
{
    private static float[] FloatBuffer;
    private static byte[] ByteBuffer = new byte[1*4000*1024];

    //-----------------------------------------------------------------
    #region Flags
    [Flags]
    public enum MeshData
    {
        Normals  = 2,
        Tangents = 4,
        UV       = 8,
        UV1      = 16,
        UV2      = 32,
        Colors   = 64,
        Bounds   = 128,
    }
    //-------------------------------------------------------------
    /// <summary>
    /// Checks if the Values contain certain Flags.
    /// </summary>
    public static bool Contains(this WbMeshSerializer.MeshData e1, WbMeshSerializer.MeshData e2)
    {
        return (e1 & e2) > 0;
    }
    #endregion
    //-----------------------------------------------------------------
    #region Read
    //-------------------------------------------------------------
    /// <summary>
	/// Deserializes the mesh from a largely optimized stream.
	/// -Structure in packages/letters-
	/// Int32 'v' "length of vertex array"
	/// Int32 't' "length of triangle index array"
	/// byte o "optional*1 , normals*2 , tangents*4 , uv*8 , uv1*16 , uv2*32 , colors*64 , bounds*128"
	/// 'v'*Vector3 - vertex array
	/// optional 'v'*Vector3 - normals, if bit 1 is set in byte o
	/// optional 'v'*Vector4 - tangents, if bit 2 is set in byte o
	/// optional 'v'*Vector2 - uv, if bit 3 is set in byte o
	/// optional 'v'*Vector2 - uv1 (skipped), if bits 3 and 4 are set in byte o
	/// optional 'v'*Vector2 - uv2, if bits 3 and 5 are set in byte o
	/// optional 'v'*Color32 - if bit 6 is set in byte o
	/// 't'*Int32 - array with triangle indices
	/// optional Bounds - if bit 7 is set in byte o
	/// </summary>
	/// <param name="stream">The stream to read the serialized mesh from. May not be <value>null</value> or of length 0.</param>
	/// <returns>The <see cref="UnityEngine.Mesh"/> readout from the contents of the stream.</returns>
    public static Mesh ReadMeshBuffered(Stream stream)
    {
        Mesh mesh = new Mesh();
        ReadMeshBuffered(stream, ref mesh);

        return mesh;
    }
    //-------------------------------------------------------------
    public static void ReadMeshBuffered(Stream stream, ref Mesh mesh)
    {
        if (stream == null || stream.Length < 5)
        {
            Debug.LogError("Invalid mesh file!");
            mesh = null;
            return;
        }

        BinaryReader buf = new BinaryReader(stream);
        byte[] header = buf.ReadBytes(9);

        int vertexCount = BitConverter.ToInt32(header, 0);
        int triangleCount = BitConverter.ToInt32(header, 4);
        MeshData meshData = (MeshData)header[8];

        if (vertexCount < 0 || vertexCount > 64000)
        {
            Debug.LogError("Invalid vertex count in the mesh data!");
            mesh = null;
            return;
        }
        if (triangleCount < 0 || triangleCount > 192000)
        {
            Debug.LogError("Invalid triangle count in the mesh data!");
            mesh = null;
            return;
        }

        int bytesSize = 0;
        if (meshData.Contains(MeshData.Tangents))
        {
            if (triangleCount * 3 * 4 > vertexCount * 4 * 4)
            {
                bytesSize = triangleCount * 3 * 4;
            }
            else
            {
                bytesSize = vertexCount * 3 * 4;
            }
        }
        else
        {
            if (triangleCount * 3 * 4 > vertexCount * 3 * 4)
            {
                bytesSize = triangleCount * 3 * 4;
            }
            else
            {
                bytesSize = vertexCount * 3 * 4;
            }
        }

        if (ByteBuffer == null)
        {
            ByteBuffer = new byte[bytesSize];
        }
        else if (ByteBuffer.Length < bytesSize)
        {
            Array.Resize<byte>(ref ByteBuffer, bytesSize);
        }

        if (meshData.Contains(MeshData.Tangents))
        {
            ResizeBuffer(ref FloatBuffer, vertexCount * 4);
        }
        else
        {
            ResizeBuffer(ref FloatBuffer, vertexCount * 3);
        }

        // Vertices
        Vector3[] vertices = new Vector3[vertexCount];
        ReadVector3Array(buf, vertexCount, vertices);
        mesh.vertices = vertices;
        
        // Normals
        if (meshData.Contains(MeshData.Normals))
        {
            ReadVector3Array(buf, vertexCount, vertices);
            mesh.normals = vertices;
        }
        
        // Tangents
        if (meshData.Contains(MeshData.Tangents))
        {
            mesh.tangents = ReadVector4Array(buf, vertexCount, true);
        }
        
        // UV
        if (meshData.Contains(MeshData.UV))
        {
            Vector2[] UV = new Vector2[vertexCount];
            ReadVector2Array(buf, vertexCount, UV);
            mesh.uv = UV;

            // UV1 
            if (meshData.Contains(MeshData.UV1))
            {
                buf.BaseStream.Position += vertexCount * 8;
            }

            // UV2 
            if (meshData.Contains(MeshData.UV2))
            {
                ReadVector2Array(buf, vertexCount, UV);
                mesh.uv2 = UV;
            }
        }
        
        // Colors
        if (meshData.Contains(MeshData.Colors))
        {
            mesh.colors32 = ReadColor32Array(buf, vertexCount, true);
        }
        
        // Triangles
        mesh.triangles = ReadIntArray(buf, triangleCount, true);

        // Bounds
        if (meshData.Contains(MeshData.Bounds))
        {
            byte[] boundData = buf.ReadBytes(6 * 4);

            mesh.bounds = new Bounds
                (
                new Vector3(BitConverter.ToSingle(boundData, 0), BitConverter.ToSingle(boundData, 4), BitConverter.ToSingle(boundData, 8)),
                new Vector3(BitConverter.ToSingle(boundData, 12), BitConverter.ToSingle(boundData, 16), BitConverter.ToSingle(boundData, 20))
                );
        }
        else
        {
            mesh.RecalculateBounds();
            mesh.Optimize();
        }
    }
    //-----------------------------------------------------------------
    private static void ResizeBuffer<T>(ref T[] buffer, int newLength)
    {
        if (buffer == null)
        {
            buffer = new T[newLength];
        }
        else if (buffer.Length < newLength)
        {
            Array.Resize<T>(ref buffer, newLength);
        }
    }
    //-----------------------------------------------------------------
    #region BufferedRead
    private static int[] ReadIntArray(BinaryReader buf, int length)
    {
        int[] array = new int[length];
        Buffer.BlockCopy(buf.ReadBytes(length * 4), 0, array, 0, length * 4);

        return array;
    }
    //-----------------
    private static int[] ReadIntArray(BinaryReader buf, int length, bool useBuffer)
    {
        int[] array = new int[length];
        buf.Read(ByteBuffer, 0, length * 4);
        Buffer.BlockCopy(ByteBuffer, 0, array, 0, length * 4);

        return array;
    }
    //-----------------------------------------------------------------
    private static Vector2[] ReadVector2Array(BinaryReader buf, int length)
    {
        Vector2[] vec2Array = new Vector2[length];
        float[] floatArray = new float[length * 2];
        Buffer.BlockCopy(buf.ReadBytes(length * 2 * 4), 0, floatArray, 0, length * 2  * 4);

        for (int i = 0; i < length; i ++)
        {
            vec2Array[i] = new Vector2(floatArray[i*2], floatArray[i*2+1]);
        }
        return vec2Array;
    }
    //-----------------
    private static void ReadVector2Array(BinaryReader buf, int length, Vector2[] secondBuffer)
    {
        buf.Read(ByteBuffer, 0, length * 2 * 4);

        Buffer.BlockCopy(ByteBuffer, 0, FloatBuffer, 0, length * 2 * 4);

        Vector2 lol = new Vector2();
        for (int i = 0; i < length; i++)
        {
            lol.x = FloatBuffer[i * 2];
            lol.y = FloatBuffer[i * 2 + 1];
            secondBuffer[i] = lol;
        }
    }
    //-----------------------------------------------------------------
    private static Vector3[] ReadVector3Array(BinaryReader buf, int length)
    {
        Vector3[] vec3Array = new Vector3[length];
        float[] floatArray = new float[length * 3];
        Buffer.BlockCopy(buf.ReadBytes(length * 3 * 4), 0, floatArray, 0, length * 3 * 4);

        for (int i = 0; i < length; i++)
        {
            vec3Array[i] = new Vector3(floatArray[i * 3], floatArray[i * 3 + 1], floatArray[i * 3 + 2]);
        }
        return vec3Array;
    }
    //-----------------
    private static void ReadVector3Array(BinaryReader buf, int length, Vector3[] secondBuffer)
    {
        buf.Read(ByteBuffer, 0, length * 3 * 4);

        Buffer.BlockCopy(ByteBuffer, 0, FloatBuffer, 0, length * 3 * 4);

        Vector3 lol = new Vector3();
        for (int i = 0; i < length; i++)
        {
            lol.x = FloatBuffer[i * 3];
            lol.y = FloatBuffer[i * 3 + 1];
            lol.z = FloatBuffer[i * 3 + 2];
            secondBuffer[i] = lol;
        }
    }
    //-----------------------------------------------------------------
    private static Vector4[] ReadVector4Array(BinaryReader buf, int length)
    {
        Vector4[] vec4Array = new Vector4[length];
        float[] floatArray = new float[length * 4];
        Buffer.BlockCopy(buf.ReadBytes(length * 4 * 4), 0, floatArray, 0, length * 4 * 4);

        for (int i = 0; i < length; i++)
        {
            vec4Array[i] = new Vector4(floatArray[i * 4], floatArray[i * 4 + 1], floatArray[i * 4 + 2], floatArray[i * 4 + 3]);
        }
        return vec4Array;
    }
    //-----------------
    private static Vector4[] ReadVector4Array(BinaryReader buf, int length, bool useBuffer)
    {
        Vector4[] vec4Array = new Vector4[length];
        buf.Read(ByteBuffer, 0, length * 4 * 4);

        Buffer.BlockCopy(ByteBuffer, 0, FloatBuffer, 0, length * 4 * 4);

        Vector4 lol = new Vector4();
        for (int i = 0; i < length; i++)
        {
            lol.x = FloatBuffer[i * 4];
            lol.y = FloatBuffer[i * 4 + 1];
            lol.z = FloatBuffer[i * 4 + 2];
            lol.w = FloatBuffer[i * 4 + 3];
            vec4Array[i] = lol;
        }
        return vec4Array;
    }
    //-----------------------------------------------------------------
    private static Color32[] ReadColor32Array(BinaryReader buf, int length)
    {
        Color32[] cArray = new Color32[length];
        byte[] chunk = buf.ReadBytes(length * 4);

        for (int i = 0; i < length; i++)
        {
            cArray[i] = new Color32(chunk[i * 4], chunk[i * 4 + 1], chunk[i * 4 + 2], chunk[i * 4 + 3]);
        }
        return cArray;
    }
    //-----------------
    private static Color32[] ReadColor32Array(BinaryReader buf, int length, bool useBuffer)
    {
        Color32[] cArray = new Color32[length];
        buf.Read(ByteBuffer, 0, length * 4);

        Color32 lol = new Color32();
        for (int i = 0; i < length; i++)
        {
            lol.r = ByteBuffer[i * 4];
            lol.g = ByteBuffer[i * 4 + 1];
            lol.b = ByteBuffer[i * 4 + 2];
            lol.a = ByteBuffer[i * 4 + 3];
            cArray[i] = lol;
        }
        return cArray;
    }
    #endregion
    //-----------------------------------------------------------------
	/// <summary>
	/// Serializes the givin mesh into an optimized byte[] for paket storage.
	/// -Structure in packages/letters-
	/// Int32 'v' "length of vertex array"
	/// Int32 't' "length of triangle index array"
	/// byte o "optional*1 , normals*2 , tangents*4 , uv*8 , uv1*16 , uv2*32 , colors*64 , bounds*128"
	/// 'v'*Vector3 - vertex array
	/// normals, tangents, uv, uv1, uv2 and colors - each written only if present in the mesh
	/// 't'*Int32 - array with triangle indices
	/// Bounds - center and size
	/// </summary>
	/// <param name="mesh">The <see cref="UnityEngine.Mesh"/> to serialize.</param>
	/// <returns>A serialized copy of the given <see cref="UnityEngine.Mesh"/> as an <see cref="System.Array"/> of <see cref="System.Byte"/>.</returns>
    public static byte[] WriteMeshComplete(Mesh mesh) 
    {
		if (mesh == null) 
        {
			Debug.LogError("No mesh given!");
			return null;
		}
        mesh.Optimize();

		Vector3[] vertices = mesh.vertices;
		Vector3[] normals = mesh.normals;
		Vector4[] tangents = mesh.tangents;
		Vector2[] uv = mesh.uv;
        Vector2[] uv1 = mesh.uv1;
        Vector2[] uv2 = mesh.uv2;
		Color32[] colors = mesh.colors32;
		int[] triangles = mesh.triangles;

		if (vertices.Length < 0 || vertices.Length > 64000) 
        {
            Debug.LogError("Invalid vertex count in the mesh data! Too many Verteces : " + vertices.Length.ToString());
			mesh = null;
			return null;
		}
		if (triangles.Length < 0 || triangles.Length > 192000) 
        {
            Debug.LogError("Invalid triangle count in the mesh data! Too many Triangles : " + triangles.Length.ToString());
			mesh = null;
			return null;
		}
		byte meshData = 1;
		if (normals.Length > 0) 
        {
			meshData |= (byte)MeshData.Normals;
		}
		if (tangents.Length > 0) 
        {
			meshData |= (byte)MeshData.Tangents;
        }
		if (uv.Length > 0) 
        {
			meshData |= (byte)MeshData.UV;
        }
		if (uv1.Length > 0)
        {
			meshData |= (byte)MeshData.UV1;
        }
        if (uv2.Length > 0)
        {
			meshData |= (byte)MeshData.UV2;
        }
		if (colors.Length > 0)
		{
		    meshData |= (byte)MeshData.Colors;
        }
        meshData |= (byte)MeshData.Bounds;

        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        
        int numEle1 = vertices.Length;
        int numEle2 = triangles.Length;
        writer.Write(BitConverter.GetBytes(numEle1));
        writer.Write(BitConverter.GetBytes(numEle2));
        writer.Write(meshData);

        WriteVector3Array(vertices, writer);
        WriteVector3Array(normals, writer);
        WriteVector4Array(tangents, writer);
        WriteVector2Array(uv, writer);
        WriteVector2Array(uv1, writer);
        WriteVector2Array(uv2, writer);
        WriteColor32Array(colors, writer);
        WriteIntArray(triangles, writer);
        
        mesh.RecalculateBounds();
        mesh.Optimize();

        WbBuiltinTypeSerializer.WriteBounds(writer, mesh.bounds, false);
        writer.BaseStream.Position = 0;
        writer.Close();

        return stream.ToArray();
	}
    private static void WriteIntArray(int[] arr, BinaryWriter buf)
    {
        byte[] chunk = new byte[arr.Length * 4];
        for (int i = 0; i < arr.Length; i++)
        {
            byte[] temp = BitConverter.GetBytes(arr[i]);
            chunk[i * 4] = temp[0];
            chunk[i * 4 + 1] = temp[1];
            chunk[i * 4 + 2] = temp[2];
            chunk[i * 4 + 3] = temp[3];
        }
        buf.Write(chunk);
    }
    //-----------------------------------------------------------------
    #region Write
    private static void WriteVector2Array(Vector2[] arr, BinaryWriter buf)
    {
        byte[] chunk = new byte[arr.Length * 8];
        for (int i = 0; i < arr.Length; i++)
        {
            byte[] temp1 = BitConverter.GetBytes(arr[i].x);
            byte[] temp2 = BitConverter.GetBytes(arr[i].y);
            chunk[i * 8] = temp1[0];
            chunk[i * 8 + 1] = temp1[1];
            chunk[i * 8 + 2] = temp1[2];
            chunk[i * 8 + 3] = temp1[3];
            chunk[i * 8 + 4] = temp2[0];
            chunk[i * 8 + 5] = temp2[1];
            chunk[i * 8 + 6] = temp2[2];
            chunk[i * 8 + 7] = temp2[3];
        }
        buf.Write(chunk);
    }
    private static void WriteVector3Array(Vector3[] arr, BinaryWriter buf)
    {
        byte[] chunk = new byte[arr.Length * 12];
        for (int i = 0; i < arr.Length; i++)
        {
            byte[] temp1 = BitConverter.GetBytes(arr[i].x);
            byte[] temp2 = BitConverter.GetBytes(arr[i].y);
            byte[] temp3 = BitConverter.GetBytes(arr[i].z);
            chunk[i * 12] = temp1[0];
            chunk[i * 12 + 1] = temp1[1];
            chunk[i * 12 + 2] = temp1[2];
            chunk[i * 12 + 3] = temp1[3];
            chunk[i * 12 + 4] = temp2[0];
            chunk[i * 12 + 5] = temp2[1];
            chunk[i * 12 + 6] = temp2[2];
            chunk[i * 12 + 7] = temp2[3];
            chunk[i * 12 + 8] = temp3[0];
            chunk[i * 12 + 9] = temp3[1];
            chunk[i * 12 + 10] = temp3[2];
            chunk[i * 12 + 11] = temp3[3];
        }
        buf.Write(chunk);
    }
    private static void WriteVector4Array(Vector4[] arr, BinaryWriter buf)
    {
        byte[] chunk = new byte[arr.Length * 16];
        for (int i = 0; i < arr.Length; i++)
        {
            byte[] temp1 = BitConverter.GetBytes(arr[i].x);
            byte[] temp2 = BitConverter.GetBytes(arr[i].y);
            byte[] temp3 = BitConverter.GetBytes(arr[i].z);
            byte[] temp4 = BitConverter.GetBytes(arr[i].w);
            chunk[i * 16] = temp1[0];
            chunk[i * 16 + 1] = temp1[1];
            chunk[i * 16 + 2] = temp1[2];
            chunk[i * 16 + 3] = temp1[3];
            chunk[i * 16 + 4] = temp2[0];
            chunk[i * 16 + 5] = temp2[1];
            chunk[i * 16 + 6] = temp2[2];
            chunk[i * 16 + 7] = temp2[3];
            chunk[i * 16 + 8] = temp3[0];
            chunk[i * 16 + 9] = temp3[1];
            chunk[i * 16 + 10] = temp3[2];
            chunk[i * 16 + 11] = temp3[3];
            chunk[i * 16 + 12] = temp4[0];
            chunk[i * 16 + 13] = temp4[1];
            chunk[i * 16 + 14] = temp4[2];
            chunk[i * 16 + 15] = temp4[3];
        }
        buf.Write(chunk);
    }
    private static void WriteColor32Array(Color32[] arr, BinaryWriter buf)
    {
        byte[] chunk = new byte[arr.Length * 4];
        for (int i = 0; i < arr.Length; i++)
        {
            chunk[i * 4] = arr[i].r;
            chunk[i * 4 + 1] = arr[i].g;
            chunk[i * 4 + 2] = arr[i].b;
            chunk[i * 4 + 3] = arr[i].a;
        }
        buf.Write(chunk);
    }
    #endregion
    #endregion
}
//****************************************************
public static class WbTextureSerializer
{
    //-----------------------------------------------------------------
    #region Deserialisation
    /// <summary>
    /// Deserializes the texture from a largely optimized stream.
    /// -Structure in packages/letters-
    /// UShort 'w' "width of the texture"
    /// UShort 'h' "height of the texture"
    /// UShort 'f' "format of the texture"
    /// Bool 'm' "uses mipmaps"
    /// UShort 'a' "aniso level of the texture"
    /// UShort 'i' "filter mode of the texture"
    /// UShort 'j' "wrap mode of the texture"
    /// UInt 'l' "length of the image data"
    /// 'l'*Bytes - PNG encoded image
    /// </summary>
    /// <param name="stream">The stream to read the serialized texture from. May not be <value>null</value> or of length 0.</param>
    /// <returns>The <see cref="UnityEngine.Texture2D"/> readout from the contents of the stream.</returns>
	public static Texture2D ReadTexture(Stream stream)
	{

		if (stream == null || stream.Length < 5)
		{
			Debug.LogError("Invalid Texture file!");
			return null;
		}

        BinaryReader reader = new BinaryReader(stream);
        ushort width = reader.ReadUInt16();
        ushort height = reader.ReadUInt16();
        ushort textureFormat = reader.ReadUInt16();
        bool useMipMaps = reader.ReadBoolean();

        Texture2D tex = new Texture2D(width, height, (TextureFormat)textureFormat, useMipMaps);
        tex.anisoLevel = reader.ReadUInt16();
        tex.filterMode = (FilterMode)(reader.ReadUInt16());
        tex.wrapMode = (TextureWrapMode)(reader.ReadUInt16());

        //Read the PNG encoded texture data as array of bytes directly.
        UInt32 length = reader.ReadUInt32();
        tex.LoadImage(reader.ReadBytes((Int32)length));

        reader.Close();
        tex.Apply();

		return tex;
	}
  
    /// <summary>
    /// Serializes the given Texture into an optimized <see cref="System.Array"/> of <see cref="System.Byte"/> for paket storage.
    /// -Structure in packages/letters-
    /// UShort 'w' "width of the texture"
    /// UShort 'h' "height of the texture"
    /// UShort 'f' "format of the texture"
    /// Bool 'm' "uses mipmaps"
    /// UShort 'a' "aniso level of the texture"
    /// UShort 'i' "filter mode of the texture"
    /// UShort 'j' "wrap mode of the texture"
    /// UInt 'l' "length of the image data"
    /// 'l'*Bytes - PNG encoded image
    /// </summary>
    /// <returns>A serialized copy of the given <see cref="UnityEngine.Texture2D"/> as an <see cref="System.Array"/> of <see cref="System.Byte"/>.</returns>
    public static byte[] WriteTexture(Texture2D tex) 
    {
		if (tex == null) 
        {
			Debug.LogError("No Texture2D given!");
			return null;
		}

        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);

        writer.Write((UInt16)tex.width);
        writer.Write((UInt16)tex.height);
        writer.Write((UInt16)tex.format);
        writer.Write((tex.mipmapCount > 1) ? true : false);
        writer.Write((UInt16)tex.anisoLevel);
        writer.Write((UInt16)(tex.filterMode));
        writer.Write((UInt16)(tex.wrapMode));


        //Save the PNG encoded texture data
        byte[] textureBytes = tex.EncodeToPNG();
        writer.Write((UInt32)textureBytes.Length);
        writer.Write(textureBytes);
  
        writer.BaseStream.Position = 0;
        writer.Close();

        return stream.ToArray();
	}
    #endregion
}


public class DataFileAttr : Attribute
{
    //---------------------------
    #region Members
    public DataListInfo dataListInfo      = DataListInfo.None;
    public DataInfo dataInfo              = DataInfo.None;

    public string Signature               = "Wbb";
    public int VersionMain                = 1;
    public int VersionSub                 = 1;
    #endregion
    //---------------------------
    #region DataFileAttr
    public DataFileAttr(string signature, int mainVersion, int subVersion)
    {
        this.Signature = signature;
        this.VersionMain = mainVersion;
        this.VersionSub = subVersion;
    }
    //---------------------------
    public DataFileAttr(string signature, int mainVersion, int subVersion, DataListInfo info)
    {
        this.Signature = signature;
        this.VersionMain = mainVersion;
        this.VersionSub = subVersion;

        this.dataListInfo = info;
    }
    //---------------------------
    public DataFileAttr(string signature, int mainVersion, int subVersion, DataListInfo info, DataInfo dataInfo)
    {
        this.Signature = signature;
        this.VersionMain = mainVersion;
        this.VersionSub = subVersion;

        this.dataListInfo = info;
        this.dataInfo = dataInfo;
    }
    #endregion
}

public class DataChunkAttr : Attribute
{
    public DataInfo dataInfo;
    public DataChunkAttr(DataInfo dataInfo)
    {
        this.dataInfo = dataInfo;
    }
}

//**********************************
