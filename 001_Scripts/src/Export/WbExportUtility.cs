/*
 * Converts values between runtime objects and the strings stored in export definitions. getString
 * turns a value into text by its exact runtime type, and getValue parses text back for a requested
 * Type; each hands off to a matching pair of convertTo/convertFrom helpers. Vectors, quaternions
 * and colours put '/' between components, float and bool arrays use spaces, int arrays use ':',
 * and vector and colour arrays put ';' between elements and spaces inside them. Numbers go through
 * ToString and Convert with the current culture, so a value reads back correctly only when both
 * sides format numbers the same way.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Small class wrapping static Helper methods. 
/// </summary>
public class WbExportUtility
{
	/// <summary>
	/// Gets the value from the string for a specific type.
	/// It is more or less the inverse operation of getString.
	/// </summary>
	/// <param name="value">Value.</param>
	/// <param name="t">Type.</param>
	public static object getValue(string value, Type t)
	{
		// General types.
		if (t == typeof(string))
		{
			return value;
		}
		
		if (t == typeof(bool))
		{
			// Convert.ToBoolean reads "True" or "False" in any letter case, which matches what
			// getString writes for a bool.
			return Convert.ToBoolean(value);
		}
		
		if (t == typeof(int))
		{
			return Convert.ToInt32(value);
		}

		if (t == typeof(UInt32))
		{
			return Convert.ToUInt32(value);
		}
		
		if (t == typeof(float))
		{
			return Convert.ToSingle(value);
		}

		if (t == typeof(double))
		{
			return Convert.ToDouble(value);
		}
		
		// Unity3d types.
		if (t == typeof(Vector2))
		{
			return convertToVector2(value);
		}
		
		if (t == typeof(Vector3))
		{
			return convertToVector3(value);
		}
		
		if (t == typeof(Vector4))
		{
			return convertToVector4(value);
		}

		if (t == typeof(Quaternion))
		{
			return convertToQuaternion(value);
		}
		
		if (t == typeof(Color))
		{
			return convertToColor(value);
		}
		
		// Enum
		if (t.IsEnum)
		{
			// Enums are parsed by member name, the form that convertFromEnum writes.
			return convertToEnum(value, t);
		}
		
		// Complex types.
		if (t == typeof(float[]))
		{
			return convertToFloatArray(value);
		}
		
		if (t == typeof(int[]))
		{
			return convertToIntArray(value);
		}
		
		if (t == typeof(bool[]))
		{
			return convertToBoolArray(value);
		}
		
		if (t == typeof(Vector3[]))
		{
			return convertToVector3Array(value);
		}
		
		if (t == typeof(Vector2[]))
		{
			return convertToVector2Array(value);
		}
		
		if (t == typeof(Vector4[]))
		{
			return convertToVector4Array(value);
		}
		
		if (t == typeof(Color[]))
		{
			return convertToColorArray(value);
		}
		
		// Any type not listed above, such as double[] or a nested class, logs an error and yields
		// null, so callers must handle a null result.
		Debug.LogError("Type " + t.ToString() + " not known");
		return null;
	}
	
	/// <summary>
	/// Gets the string for a specific value (any type)
	/// This is need to write the value to XML.
	/// </summary>
	/// <param name="value">Value.</param>
	public static string getString(object value)
	{
		if (value == null)
		{
			// A null value is written as the literal text NULL, and getValue gives no special
			// meaning to that text.
			return "NULL";
		}
		
		// Each branch compares the exact runtime type, so a boxed value matches only its own type.
		// The number and bool branches rely on Convert.ToString, so true becomes "True".
		if (value.GetType() == typeof(string))
		{
			return Convert.ToString(value);
		}
		
		if (value.GetType() == typeof(bool))
		{
			return Convert.ToString(value);
		}

		if (value.GetType() == typeof(int))
		{
			return Convert.ToString(value);
		}
		
		if (value.GetType() == typeof(float))
		{
			return Convert.ToString(value);
		}

		if (value.GetType() == typeof(double))
		{
			return Convert.ToString(value);
		}

		if (value.GetType() == typeof(Vector2))
		{
			return convertFromVector2((Vector2) value);
		}
		
		if (value.GetType() == typeof(Vector3))
		{
			return convertFromVector3((Vector3) value);
		}
		
		if (value.GetType() == typeof(Vector4))
		{
			return convertFromVector4((Vector4) value);
		}
		
		if (value.GetType() == typeof(Quaternion))
		{
			return convertFromQuaternion((Quaternion) value);
		}
		
		if (value.GetType() == typeof(Color))
		{
			// Colours are always written with alpha, as four parts: (1, 0, 0, 0.5) becomes
			// "1/0/0/0.5".
			return convertFromColor((Color) value, true);
		}
		
		if (value.GetType().IsEnum)
		{
			return convertFromEnum(value);
		}
		
		// Complex types.
		if (value.GetType() == typeof(float[]))
		{
			return convertFromFloatArray((float[]) value);
		}
		
		if (value.GetType() == typeof(int[]))
		{
			return convertFromIntArray((int[]) value);
		}
		
		if (value.GetType() == typeof(bool[]))
		{
			return convertFromBoolArray((bool[]) value);
		}
		
		if (value.GetType() == typeof(Vector3[]))
		{
			return convertFromVector3Array((Vector3[]) value);
		}
		
		if (value.GetType() == typeof(Vector2[]))
		{
			return convertFromVector2Array((Vector2[]) value);
		}
		
		if (value.GetType() == typeof(Vector4[]))
		{
			return convertFromVector4Array((Vector4[]) value);
		}
		
		if (value.GetType() == typeof(Color[]))
		{
			return convertFromColorArray((Color[]) value);
		}
		
		// UInt32 cannot be caught by the int branch, because every match is on the exact type.
		if (value.GetType() == typeof(UInt32))
		{
			return Convert.ToString(value);
		}

		Debug.LogError("Type " + value.GetType().ToString() + " not known");
		return null;
	}
	
	// Converter functions functions
	public static Vector2 convertToVector2(string vec)
	{
		// A string with any count of parts other than two leaves the vector at zero, and a part
		// that fails to parse throws and is caught, which also gives zero. So "1.5/2" gives (1.5,
		// 2) and "1/2/3" gives (0, 0).
		try
		{
			Vector2 ret = new Vector2();
			string[] parts = vec.Split('/');
			
			if (parts.Length == 2)
			{
				ret.x = Convert.ToSingle(parts[0]);
				ret.y = Convert.ToSingle(parts[1]);
			}
			return ret;
		}
		catch (Exception)
		{
			return Vector2.zero;
		}
	}
	
	public static string convertFromVector2(Vector2 vec)
	{
		// Inverse of convertToVector2: (1.5, 2) becomes "1.5/2".
		return vec.x.ToString() + "/" + vec.y.ToString();
	}
	
	public static Vector3 convertToVector3(string vec)
	{
		// Same rules as convertToVector2 but with three parts: a wrong part count or a parse
		// failure gives Vector3.zero.
		try
		{
			Vector3 ret = new Vector3();
			string[] parts = vec.Split('/');
		
			if (parts.Length == 3)
			{
				ret.x = Convert.ToSingle(parts[0]);
				ret.y = Convert.ToSingle(parts[1]);
				ret.z = Convert.ToSingle(parts[2]);
			}
			return ret;
		}
		catch (Exception)
		{
			return Vector3.zero;
		}
	}
	
	public static string convertFromVector4(Vector4 vec)
	{
		return vec.x.ToString() + "/" + vec.y.ToString() + "/" + vec.z.ToString() + "/" + vec.w.ToString();
	}
	
	public static Vector4 convertToVector4(string vec)
	{
		// Needs exactly four '/'-separated parts, otherwise it gives zero.
		try
		{
			Vector4 ret = new Vector4();
			string[] parts = vec.Split('/');
		
			if (parts.Length == 4)
			{
				ret.x = Convert.ToSingle(parts[0]);
				ret.y = Convert.ToSingle(parts[1]);
				ret.z = Convert.ToSingle(parts[2]);
				ret.w = Convert.ToSingle(parts[3]);
			}
			return ret;
		}
		catch (Exception)
		{
			return Vector4.zero;
		}
	}
	
	public static string convertFromQuaternion(Quaternion quat)
	{
		return quat.x.ToString() + "/" + quat.y.ToString() + "/" + quat.z.ToString() + "/" + quat.w.ToString();
	}
	
	public static Quaternion convertToQuaternion(string vec)
	{
		// A wrong part count returns the all-zero quaternion created on the first line, while a
		// parse failure returns identity instead. "0/0/0/1" gives identity either way.
		try
		{
			Quaternion ret = new Quaternion();
			string[] parts = vec.Split('/');
		
			if (parts.Length == 4)
			{
				ret.x = Convert.ToSingle(parts[0]);
				ret.y = Convert.ToSingle(parts[1]);
				ret.z = Convert.ToSingle(parts[2]);
				ret.w = Convert.ToSingle(parts[3]);
			}
			return ret;
		}
		catch (Exception)
		{
			return Quaternion.identity;
		}
	}
	
	public static string convertFromVector3(Vector3 vec)
	{
		return vec.x.ToString() + "/" + vec.y.ToString() + "/" + vec.z.ToString();
	}
	
	public static Color convertToColor(string color)
	{
		// Three parts give an opaque colour with alpha 1, and four parts set alpha as well. Any
		// other count returns the all-zero colour (transparent black), and a parse failure returns
		// white.
		try
		{
			Color ret = new Color();
			string[] parts = color.Split('/');
			
			if (parts.Length == 3)
			{
				ret.r = Convert.ToSingle(parts[0]);
				ret.g = Convert.ToSingle(parts[1]);
				ret.b = Convert.ToSingle(parts[2]);
				ret.a = 1.0f;
			}
			
			if (parts.Length == 4)
			{
				ret.r = Convert.ToSingle(parts[0]);
				ret.g = Convert.ToSingle(parts[1]);
				ret.b = Convert.ToSingle(parts[2]);
				ret.a = Convert.ToSingle(parts[3]);
			}
			return ret;
		}
		catch (Exception)
		{
			return Color.white;
		}
	}
	
	public static string convertFromColor(Color color, bool alpha)
	{
		// With alpha false only r/g/b is written, and convertToColor reads such a three-part
		// string back with alpha 1.
		if (alpha)
		{
			return color.r.ToString() + "/" + color.g.ToString() + "/" + color.b.ToString() + "/" + color.a.ToString();
		}
		else
		{
			return color.r.ToString() + "/" + color.g.ToString() + "/" + color.b.ToString();
		}
	}
	
	public static float[] convertToFloatArray(string data)
	{
		List<float> ret = new List<float>();
		
		// Values are separated by spaces and empty entries are dropped, so "1  2 " gives [1, 2].
		// An entry that cannot be parsed throws out of this method.
		string[] parts = data.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
		
		for (int i = 0; i < parts.Length; i++)
		{
			ret.Add(Convert.ToSingle(parts[i]));	
		}
		
		return ret.ToArray();
	}
	
	public static string convertFromFloatArray(float[] data)
	{
		string ret = string.Empty;
		
		for (int i = 0; i < data.Length; i++)
		{
			// A space goes between values but not after the last one, so [1, 2.5] becomes "1 2.5";
			// an empty array gives an empty string.
			ret += Convert.ToString(data[i]) + ((i < (data.Length-1))?(" "):(string.Empty));
		}
		
		return ret;
	}
	
	public static int[] convertToIntArray(string data)
	{
		List<int> ret = new List<int>();
		
		// Integers are separated by ':' and empty pieces are skipped, so "" gives an empty array
		// and "3::4" gives [3, 4].
		string[] parts = data.Split(':');
		
		for (int i = 0; i < parts.Length; i++)
		{
			if (!parts[i].Equals(string.Empty))
			{
				ret.Add(Convert.ToInt32(parts[i]));	
			}
		}
		
		return ret.ToArray();
	}
	
	public static string convertFromIntArray(int[] data)
	{
		// [3, 4] becomes "3:4", the format convertToIntArray reads.
		return string.Join(":", Array.ConvertAll(data, x => x.ToString()));
	}
	
	public static bool[] convertToBoolArray(string data)
	{
		List<bool> ret = new List<bool>();
		
		string[] parts = data.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
		
		for (int i = 0; i < parts.Length; i++)
		{
			// Only the exact text "1" reads as true; "0", "true" or anything else reads as false.
			ret.Add(parts[i].Equals("1")?true:false);	
		}
		
		return ret.ToArray();
	}
	
	public static string convertFromBoolArray(bool[] data)
	{
		StringBuilder sb = new StringBuilder();

		for (int i = 0; i < data.Length; i++)
		{
			// Each bool is written as 1 or 0 with spaces between, so [true, false] becomes "1 0".
			sb.Append((data[i]?(1):(0)) + ((i < (data.Length-1))?(" "):(string.Empty)));
		}
		
		return sb.ToString();
	}

	public static string convertFromVector2Array(Vector2[] data)
	{
		StringBuilder sb = new StringBuilder();

		for(int i = 0; i < data.Length; i++)
		{
			// Components are separated by a space and vectors by ';', so [(1, 2), (3, 4)] becomes
			// "1 2;3 4".
			sb.Append(data[i].x.ToString() + " " + data[i].y.ToString() + (i < (data.Length-1) ? (";") : (string.Empty)));
		}

		return sb.ToString();
	}

	public static Vector2[] convertToVector2Array(string data)
	{
		// An empty string must return early, because splitting it gives one empty piece and
		// float.Parse would throw on that piece.
		if(data.Length == 0)
		{
			return new Vector2[0];
		}

		List<Vector2> ret = new List<Vector2>();
		
		string[] parts = data.Split(';');
		
		for (int i = 0; i < parts.Length; i++)
		{
			// Each piece must start with two numbers separated by single spaces. A missing
			// component or a trailing ';' throws from float.Parse or the indexer, and nothing here
			// catches it.
			string[] newParts = parts[i].Split(' ');
			Vector2 cordsInVector = new Vector2();

			cordsInVector.x = float.Parse(newParts[0]);
			cordsInVector.y = float.Parse(newParts[1]);

			ret.Add(cordsInVector);
		}
		
		return ret.ToArray();
	}

	public static string convertFromVector3Array(Vector3[] data)
	{
		StringBuilder sb = new StringBuilder();

		for(int i = 0; i < data.Length; i++)
		{
			// Same layout as the Vector2 array with a third component: (1, 2, 3) becomes "1 2 3".
			sb.Append(data[i].x.ToString() + " " + data[i].y.ToString() + " " + Convert.ToString(data[i].z) + (i < (data.Length-1) ? (";") : (string.Empty)));
		}

		return sb.ToString();
	}

	public static Vector3[] convertToVector3Array(string data)
	{
		// An empty string gives an empty array for the same reason as in convertToVector2Array.
		if(data.Length == 0)
		{
			return new Vector3[0];
		}

		List<Vector3> ret = new List<Vector3>();
		
		string[] parts = data.Split(';');
		
		for (int i = 0; i < parts.Length; i++)
		{
			string[] newParts = parts[i].Split(' ');
			Vector3 cordsInVector = new Vector3();

			cordsInVector.x = float.Parse(newParts[0]);
			cordsInVector.y = float.Parse(newParts[1]);
			cordsInVector.z = float.Parse(newParts[2]);

			ret.Add(cordsInVector);
		}
		
		return ret.ToArray();
	}

	public static string convertFromVector4Array(Vector4[] data)
	{
		StringBuilder sb = new StringBuilder();

		for(int i = 0; i < data.Length; i++)
		{
			// Four space-separated components per vector, with ';' between vectors.
			sb.Append(data[i].x.ToString() + " " + data[i].y.ToString() + " " + data[i].z.ToString() + " " + data[i].w.ToString() + (i < (data.Length-1) ? (";") : (string.Empty)));
		}

		return sb.ToString();
	}

	public static Vector4[] convertToVector4Array(string data)
	{
		// An empty string gives an empty array; each other piece must hold four numbers or parsing
		// throws.
		if(data.Length == 0)
		{
			return new Vector4[0];
		}

		List<Vector4> ret = new List<Vector4>();
		
		string[] parts = data.Split(';');
		
		for (int i = 0; i < parts.Length; i++)
		{
			string[] newParts = parts[i].Split(' ');
			Vector4 cordsInVector = new Vector4();

			cordsInVector.x = float.Parse(newParts[0]);
			cordsInVector.y = float.Parse(newParts[1]);
			cordsInVector.z = float.Parse(newParts[2]);
			cordsInVector.w = float.Parse(newParts[3]);

			ret.Add(cordsInVector);
		}
		
		return ret.ToArray();
	}

	public static string convertFromColorArray(Color[] data)
	{
		StringBuilder sb = new StringBuilder();

		for(int i = 0; i < data.Length; i++)
		{
			// Each colour is written with alpha, and colours are joined by ';', as in
			// "1/0/0/1;0/0/1/1".
			sb.Append(convertFromColor(data[i], true) + (i < (data.Length-1) ? (";") : (string.Empty)));
		}

		return sb.ToString();
	}

	public static Color[] convertToColorArray(string data)
	{
		if(data.Length == 0)
		{
			return new Color[0];
		}

		List<Color> ret = new List<Color>();
		
		string[] parts = data.Split(';');
		
		for (int i = 0; i < parts.Length; i++)
		{
			// Each piece goes through convertToColor, so a bad piece becomes white or all-zero
			// rather than throwing.
			ret.Add(convertToColor(parts[i]));
		}
		
		return ret.ToArray();
	}
	
	public static object convertToEnum(string enumName, Type t)
	{
		try
		{
			// Enum.Parse matches member names with case sensitivity and also accepts numeric text.
			// If parsing fails, the error is logged and the enum's zero value is returned through
			// Activator.CreateInstance.
			return Enum.Parse(t, enumName);
		}
		catch (Exception)
		{
			Debug.LogError("Enum could not be parsed. This is probably because of an error before.");
			return Activator.CreateInstance(t);
		}
	}
	
	public static string convertFromEnum(object enumValue)
	{
		// Convert.ToString gives the member name, which convertToEnum parses back.
		return Convert.ToString(enumValue);
	}
	
	public static string convertToUnicode(string text)
	{
		if (text.Equals(string.Empty))
		{
			return text;
		}
		
		// Each character is written as its decimal UTF-16 code with '#' before and after it, so
		// "AB" becomes "#65#66#". An empty string stays empty.
		StringBuilder sb = new StringBuilder("#");
		
		foreach (char c in text.ToCharArray())
		{
			sb.Append((int) c);
			sb.Append('#');
		}
		
		return sb.ToString();
	}
	
	public static string convertFromUnicode(string text)
	{
		StringBuilder sb = new StringBuilder();
		
		// Splitting on '#' yields empty pieces at both ends, and those are skipped. Every other
		// piece is parsed as a character code, so "#65#66#" gives "AB".
		string[] s = text.Split('#');
		foreach (string ss in s)
		{
			if (ss.Trim().Equals(string.Empty))
			{
				continue;
			}
			sb.Append((char) Convert.ToInt32(ss.Trim()));
		}
		
		return sb.ToString();
	}
	
	public static bool checkSerializationOfType(Type t)
	{
		// Returns true only for enums, string, Vector2, Vector3, Vector4, Quaternion, bool, float,
		// int and Color. Arrays, double and UInt32 give false.
		if (
		    (t.IsEnum) ||
		    (t == typeof(String)) ||
		    (t == typeof(Vector3)) ||
		    (t == typeof(Vector2)) ||
		    (t == typeof(Vector4)) ||
		    (t == typeof(Quaternion)) ||
		    (t == typeof(bool)) ||
		    (t == typeof(float)) ||
		    (t == typeof(int)) ||
		    (t == typeof(Color))
		   )
		{
			return true;
		}
		
		return false;
	}
}
