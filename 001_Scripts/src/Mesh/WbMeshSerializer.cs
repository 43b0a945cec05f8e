/*
 * Converts Unity meshes to and from a compact binary layout. The layout is a 9-byte header (vertex
 * count, index count and a flag byte), then the per-vertex arrays the flags announce, the triangle
 * indices and the bounds. WriteMeshComplete builds the bytes from a mesh's arrays in one fixed
 * order. ReadMeshBuffered walks a stream in that same order, so both sides must list the sections
 * identically. The reader stages raw bytes and floats in two static buffers that every read
 * shares; it grows them to fit the current mesh and never shrinks them. The writer allocates a
 * fresh byte chunk per array instead.
 */
using UnityEngine;
using System;
using System.IO;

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
    /// <summary>
    /// Float staging for the buffered Vector2, Vector3 and Vector4 reads. It starts null, and
    /// ReadMeshBuffered sizes it through ResizeBuffer before any array is read, so the buffered
    /// readers depend on that call order.
    /// </summary>
    private static float[] FloatBuffer;
    /// <summary>
    /// Raw byte staging shared by all buffered reads. 1*4000*1024 is 4,096,000 bytes, which already
    /// exceeds the largest size ReadMeshBuffered can request under its count limits (192000*12 =
    /// 2,304,000).
    /// </summary>
    private static byte[] ByteBuffer = new byte[1*4000*1024];

    //-----------------------------------------------------------------
    #region Flags
    [Flags]
    public enum MeshData
    {
        /// <summary>
        /// Each member is a single bit of the header's flag byte. The value 1 has no member here:
        /// the writer always sets it and the reader never tests it.
        /// </summary>
        Normals  = 2,
        Tangents = 4,
        UV       = 8,
        UV1      = 16,
        UV2      = 32,
        Colors   = 64,
        /// <summary>
        /// The top bit of a byte, so every flag survives the (byte) and (MeshData) casts.
        /// </summary>
        Bounds   = 128,
    }
    //-------------------------------------------------------------
    /// <summary>
    /// Checks if the Values contain certain Flags.
    /// </summary>
    public static bool Contains(this WbMeshSerializer.MeshData e1, WbMeshSerializer.MeshData e2)
    {
        // True when the two masks share at least one bit, so with a single-flag e2 it tests that
        // flag; e.g. (UV | Colors) against UV gives 8 & 8 = 8, which is > 0.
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
        // The overload may replace the reference with null on invalid input, so callers must check
        // the returned mesh for null.
        ReadMeshBuffered(stream, ref mesh);

        return mesh;
    }
    //-------------------------------------------------------------
    public static void ReadMeshBuffered(Stream stream, ref Mesh mesh)
    {
        // Rejects a null stream or one too short to hold a header; reading stream.Length requires
        // a seekable stream.
        if (stream == null || stream.Length < 5)
        {
            Debug.LogError("Invalid mesh file!");
            mesh = null;
            return;
        }

        BinaryReader buf = new BinaryReader(stream);
        // Header bytes: Int32 vertex count at offset 0, Int32 index count at offset 4, flag byte
        // at offset 8, all in the machine's byte order, the same order BitConverter.GetBytes uses
        // when writing.
        byte[] header = buf.ReadBytes(9);

        int vertexCount = BitConverter.ToInt32(header, 0);
        int triangleCount = BitConverter.ToInt32(header, 4);
        MeshData meshData = (MeshData)header[8];

        // These limits equal the writer's own, so any mesh the writer accepted passes here;
        // exceeding either leaves mesh null and reads nothing further.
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

        // Byte staging size for the largest buffered read. E.g. 1000 vertices and 3000 indices
        // without tangents compare 36000 against 12000 and pick 36000.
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

        // ByteBuffer only grows, so after a large mesh, later reads keep using the larger array.
        if (ByteBuffer == null)
        {
            ByteBuffer = new byte[bytesSize];
        }
        else if (ByteBuffer.Length < bytesSize)
        {
            Array.Resize<byte>(ref ByteBuffer, bytesSize);
        }

        // Tangent reads need 4 floats per vertex, otherwise 3 cover the Vector3 and Vector2 reads;
        // e.g. 500 vertices with tangents give 2000 floats.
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
        // Sections must be consumed in exactly the writer's order, because the stream has no
        // offsets or markers between them.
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
            // Tangents take 16 bytes per vertex, four floats in x, y, z, w order.
            mesh.tangents = ReadVector4Array(buf, vertexCount, true);
        }
        
        // UV
        if (meshData.Contains(MeshData.UV))
        {
            // uv1 and uv2 are handled only inside this branch, so they are considered only when
            // the UV flag is also set.
            Vector2[] UV = new Vector2[vertexCount];
            ReadVector2Array(buf, vertexCount, UV);
            mesh.uv = UV;

            // UV1 
            if (meshData.Contains(MeshData.UV1))
            {
                // UV1 data is stepped over, not read: 8 bytes per vertex, e.g. 1000 vertices
                // advance the position by 8000. Moving Position this way needs a seekable stream.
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
            // Colors take 4 bytes per vertex, one per channel.
            mesh.colors32 = ReadColor32Array(buf, vertexCount, true);
        }
        
        // Triangles
        mesh.triangles = ReadIntArray(buf, triangleCount, true);

        // Bounds
        if (meshData.Contains(MeshData.Bounds))
        {
            // Six 4-byte floats: center x, y, z at offsets 0 to 8, then size x, y, z at offsets 12
            // to 20.
            byte[] boundData = buf.ReadBytes(6 * 4);

            mesh.bounds = new Bounds
                (
                new Vector3(BitConverter.ToSingle(boundData, 0), BitConverter.ToSingle(boundData, 4), BitConverter.ToSingle(boundData, 8)),
                new Vector3(BitConverter.ToSingle(boundData, 12), BitConverter.ToSingle(boundData, 16), BitConverter.ToSingle(boundData, 20))
                );
        }
        else
        {
            // Without stored bounds, they are computed from the vertices assigned above.
            mesh.RecalculateBounds();
            mesh.Optimize();
        }
    }
    //-----------------------------------------------------------------
    private static void ResizeBuffer<T>(ref T[] buffer, int newLength)
    {
        // Allocates when the buffer is null, and grows it with Array.Resize (which keeps existing
        // contents) when too short. A longer buffer is left as is, so callers must pass explicit
        // lengths rather than rely on buffer.Length.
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
        // The non-buffered variants read through ReadBytes into freshly allocated arrays and leave
        // the shared buffers untouched.
        int[] array = new int[length];
        Buffer.BlockCopy(buf.ReadBytes(length * 4), 0, array, 0, length * 4);

        return array;
    }
    //-----------------
    private static int[] ReadIntArray(BinaryReader buf, int length, bool useBuffer)
    {
        int[] array = new int[length];
        // The bool only selects this overload and its value is never read. Bytes land at the start
        // of ByteBuffer and are then copied as raw Int32 values.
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
        // Only the first length*8 bytes of ByteBuffer belong to this call; the rest holds
        // leftovers from earlier reads.
        buf.Read(ByteBuffer, 0, length * 2 * 4);

        Buffer.BlockCopy(ByteBuffer, 0, FloatBuffer, 0, length * 2 * 4);

        Vector2 vector = new Vector2();
        for (int i = 0; i < length; i++)
        {
            // Floats are interleaved x, y per element, so element i sits at indices 2i and 2i+1.
            vector.x = FloatBuffer[i * 2];
            vector.y = FloatBuffer[i * 2 + 1];
            secondBuffer[i] = vector;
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
        // Fills the caller's array in place instead of allocating one, reading length*12 bytes
        // into the front of ByteBuffer.
        buf.Read(ByteBuffer, 0, length * 3 * 4);

        Buffer.BlockCopy(ByteBuffer, 0, FloatBuffer, 0, length * 3 * 4);

        Vector3 vector = new Vector3();
        for (int i = 0; i < length; i++)
        {
            // Element i's x, y, z sit at 3i, 3i+1 and 3i+2; e.g. element 2 uses floats 6, 7 and 8.
            vector.x = FloatBuffer[i * 3];
            vector.y = FloatBuffer[i * 3 + 1];
            vector.z = FloatBuffer[i * 3 + 2];
            secondBuffer[i] = vector;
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

        // FloatBuffer holds 4 floats per vertex only because ReadMeshBuffered sized it that way
        // when the Tangents flag is set.
        Buffer.BlockCopy(ByteBuffer, 0, FloatBuffer, 0, length * 4 * 4);

        Vector4 vector = new Vector4();
        for (int i = 0; i < length; i++)
        {
            vector.x = FloatBuffer[i * 4];
            vector.y = FloatBuffer[i * 4 + 1];
            vector.z = FloatBuffer[i * 4 + 2];
            vector.w = FloatBuffer[i * 4 + 3];
            // Reusing one Vector4 is fine because assigning a struct stores a copy in the array.
            vec4Array[i] = vector;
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
            // Each color is 4 consecutive bytes, r, g, b, a, taken without conversion.
            cArray[i] = new Color32(chunk[i * 4], chunk[i * 4 + 1], chunk[i * 4 + 2], chunk[i * 4 + 3]);
        }
        return cArray;
    }
    //-----------------
    private static Color32[] ReadColor32Array(BinaryReader buf, int length, bool useBuffer)
    {
        Color32[] cArray = new Color32[length];
        // Colors need no float staging; the channels are taken straight from ByteBuffer.
        buf.Read(ByteBuffer, 0, length * 4);

        Color32 color = new Color32();
        for (int i = 0; i < length; i++)
        {
            color.r = ByteBuffer[i * 4];
            color.g = ByteBuffer[i * 4 + 1];
            color.b = ByteBuffer[i * 4 + 2];
            color.a = ByteBuffer[i * 4 + 3];
            cArray[i] = color;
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
		// A null mesh yields null rather than an empty byte array.
		if (mesh == null) 
        {
			Debug.LogError("No mesh given!");
			return null;
		}
        // Optimize runs before the arrays are fetched, so the written vertices and indices are in
        // the optimized order and stay consistent with each other.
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
		// Bit value 1 is set on every write, whatever the mesh contains.
		byte meshData = 1;
		// A flag is set only for an array with data. An empty array also writes zero bytes below,
		// so the header and the body agree on which sections exist.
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
        // Bounds are always flagged because they are always written at the end.
        meshData |= (byte)MeshData.Bounds;

        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        
        // GetBytes yields the counts in machine byte order, which the reader's
        // BitConverter.ToInt32 reverses.
        writer.Write(BitConverter.GetBytes(vertices.Length));
        writer.Write(BitConverter.GetBytes(triangles.Length));
        writer.Write(meshData);

        // Same section order as the reader: positions, normals, tangents, uv, uv1, uv2, colors,
        // indices.
        WriteVector3Array(vertices, writer);
        WriteVector3Array(normals, writer);
        WriteVector4Array(tangents, writer);
        WriteVector2Array(uv, writer);
        WriteVector2Array(uv1, writer);
        WriteVector2Array(uv2, writer);
        WriteColor32Array(colors, writer);
        WriteIntArray(triangles, writer);
        
        // Bounds are recomputed after the arrays were captured, so they are derived from the
        // mesh's current vertices.
        mesh.RecalculateBounds();
        mesh.Optimize();

        // When the Bounds flag is set, the reader takes the final 24 bytes as center then size.
        WbBuiltinTypeSerializer.WriteBounds(writer, mesh.bounds, false);
        // ToArray returns the stream's whole contents regardless of Position, and it still works
        // after Close has closed the underlying MemoryStream.
        writer.BaseStream.Position = 0;
        writer.Close();

        return stream.ToArray();
	}
    private static void WriteIntArray(int[] arr, BinaryWriter buf)
    {
        // Builds the whole array's bytes in one chunk so the writer gets a single Write call;
        // element i occupies bytes 4i to 4i+3.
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
        // Eight bytes per element, x first; e.g. element 3 occupies bytes 24 to 31, with y
        // starting at 28.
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
        // Twelve bytes per element in x, y, z order; e.g. element 2 occupies bytes 24 to 35,
        // matching the reader's 3i float indexing.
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
        // Sixteen bytes per element in x, y, z, w order, which the tangent reader splits back into
        // four floats.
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
        // One byte per channel, in r, g, b, a order, as ReadColor32Array expects.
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
