using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Bytes of builtin types and basic datatypes (enums, int, float, bool, string, Vector2/3/4, Quaternion, Color, Rect, Bounds);
/// other classes go through the protobuf serializer of WbSerializeManager.
/// </summary>
public static class WbBuiltinTypeSerializer
{
	public static byte[] Write(object data)
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
		if (data is Enum) writer.Write(Convert.ToInt64(data));
		else if (data is string) writer.Write((string)data);
		else if (data is bool) writer.Write((bool)data);
		else if (data is int) writer.Write((int)data);
		else if (data is long) writer.Write((long)data);
		else if (data is float) writer.Write((float)data);
		else if (data is double) writer.Write((double)data);
		else if (data is Vector2) WriteFloats(writer, ((Vector2)data).x, ((Vector2)data).y);
		else if (data is Vector3) WriteFloats(writer, ((Vector3)data).x, ((Vector3)data).y, ((Vector3)data).z);
		else if (data is Vector4) WriteFloats(writer, ((Vector4)data).x, ((Vector4)data).y, ((Vector4)data).z, ((Vector4)data).w);
		else if (data is Quaternion) WriteFloats(writer, ((Quaternion)data).x, ((Quaternion)data).y, ((Quaternion)data).z, ((Quaternion)data).w);
		else if (data is Color) WriteFloats(writer, ((Color)data).r, ((Color)data).g, ((Color)data).b, ((Color)data).a);
		else if (data is Rect) WriteFloats(writer, ((Rect)data).x, ((Rect)data).y, ((Rect)data).width, ((Rect)data).height);
		else if (data is Bounds) WriteBounds(writer, (Bounds)data, false);
		else return WbSerializeManager.SerializeBinary(data);
		writer.Flush();
		return stream.ToArray();
	}

	public static object Read<T>(Stream stream)
	{
		Type type = typeof(T);
		BinaryReader reader = new BinaryReader(stream, Encoding.UTF8);
		if (type.IsEnum) return Enum.ToObject(type, reader.ReadInt64());
		if (type == typeof(string)) return reader.ReadString();
		if (type == typeof(bool)) return reader.ReadBoolean();
		if (type == typeof(int)) return reader.ReadInt32();
		if (type == typeof(long)) return reader.ReadInt64();
		if (type == typeof(float)) return reader.ReadSingle();
		if (type == typeof(double)) return reader.ReadDouble();
		if (type == typeof(Vector2)) return new Vector2(reader.ReadSingle(), reader.ReadSingle());
		if (type == typeof(Vector3)) return ReadVector3(reader);
		if (type == typeof(Vector4)) return new Vector4(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		if (type == typeof(Quaternion)) return new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		if (type == typeof(Color)) return new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		if (type == typeof(Rect)) return new Rect(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		if (type == typeof(Bounds)) return new Bounds(ReadVector3(reader), ReadVector3(reader));
		return WbSerializeManager.Deserialize<T>(stream, true, false);
	}

	/// <summary>
	/// Writes the center and the size of the bounds (or the extents, if asExtents), as WbMeshSerializer reads them.
	/// </summary>
	public static void WriteBounds(BinaryWriter writer, Bounds bounds, bool asExtents)
	{
		Vector3 second = asExtents ? bounds.extents : bounds.size;
		WriteFloats(writer, bounds.center.x, bounds.center.y, bounds.center.z, second.x, second.y, second.z);
	}

	static Vector3 ReadVector3(BinaryReader reader)
	{
		return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
	}

	static void WriteFloats(BinaryWriter writer, params float[] values)
	{
		foreach (float value in values)
		{
			writer.Write(value);
		}
	}
}
