using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;



/// <summary>
/// Static helpers for text round trips of values and for money, time and percent formatting.
/// Numbers are written and parsed with the current culture unless noted, so text written under one
/// culture may not read back under another.
/// </summary>
public class WbUtility
{
    // Class variables
    private const char CURRENCY_SYMBOL = '¢';
    private const string EXPERIENCE_SYMBOL = "XP";

    
    /// <summary>
    /// Both formats are built together on the first money call; null marks them as not yet built.
    /// </summary>
    public static NumberFormatInfo numberFormat = null;
    public static NumberFormatInfo numberFormatWithoutSymbol;

    // Static methods --------------------------------------------------------------------------------
    /// <summary>
    /// Checks if GameObject is in LayerMask.
    /// </summary>
    /// <param name="go">Gameobject to check</param>
    /// <param name="mask">LayerMask to check with</param>
    /// <returns>Returns true if GameObject is in Layer, false if not</returns>
    public static bool isInLayerMask(GameObject go, LayerMask mask)
    {
        // One bit per layer: an object on layer 8 matches when bit 1 << 8 = 256 is set in the
        // mask.
        return ((mask.value & (1 << go.layer)) > 0);
    }


    // Screenshot ======
    public static void captureScreenshot()
    {
    }


    #region Conversion

    // Tries to convert string into type (the separator for vectors is "/")
    /// <summary>
    /// Converts string staring a value of type t into an object
    /// </summary>
    /// <param name="value">String containing value</param>
    /// <param name="t">Type of the returned value</param>
    /// <returns>Returns the value as an object with the given type</returns>
    public static object getValue(string value, Type t)
    {
		// Try to match the type and convert it with the corresponding intrinsic methods

		if (t == typeof(string)) {
			// String
			return(value);
		} else if (t == typeof(bool)) {
			// Boolean
			return(Convert.ToBoolean(value));
		} else if (t == typeof(int)) {
			// Int
			return(Convert.ToInt32(value));
		} else if (t == typeof(float)) {
			// Float
			return(Convert.ToSingle(value));
		} else if (t == typeof(double)) {
			// Double
			return(Convert.ToDouble(value));
		} else if (t == typeof(Vector2)) {
			// Vector2
			return(convertToVector2(value));
		} else if (t == typeof(Vector3)) {
			// Vector3
			return(convertToVector3(value));
		} else if (t == typeof(Vector4)) {
			// Vector4
			return(convertToVector4(value));
        } else if (t == typeof(Quaternion)) {
            // Quaternion
            return (convertToQuaternion(value));
		} else if (t == typeof(Color)) {
			// Color
			return(convertToColor(value));
		} else if (t.IsEnum) {
            // Enum
            return (convertToEnum(value, t));
		} else if (t == typeof(float[])) {
			// Float Array
            return (convertToFloatArray(value));
		} else if (t == typeof(int[])) {
	        // Int Array
            return (convertToIntArray(value));
		} else if (t == typeof(bool[])) {
			// Boolean Array
            return (convertToBoolArray(value));
		} else if (t == typeof(Vector3[])) {
			// Vector3 Array
            return (convertToVector3Array(value));
		} else if (t == typeof(Vector2[])) {
			// Vector2 Array
            return (convertToVector2Array(value));
		} else if (t == typeof(Vector4[])) {
			// Vector4 Array
            return (convertToVector4Array(value));
		} else if (t == typeof(Color[])) {
			// Color Array
            return (convertToColorArray(value));
		} else if (t.IsGenericType) {
    		// Generic type
            Type args = t.GetGenericArguments()[0];
            // Only the first generic argument is looked at, so any generic type is read as a list
            // of that argument.
            if (args != null) {
                // Known element types have their own text formats; any other argument falls to the
                // XML element/parameter format below.
                if (args == typeof(string)) {
                    // String List
                    return (convertToStringList(value));
                } else if (args == typeof(bool)) {
                    // Boolean List
                    return (convertToBoolList(value));
                } else if (args == typeof(int)) {
                    // Int List
                    return (convertToIntList(value));
                } else if (args == typeof(float)) {
                    // Float List
                    return (convertToFloatList(value));
                } else if (args == typeof(Vector3)) {
                    // Vector3 List
                    return (convertToVector3List(value));
                } else if (args == typeof(Vector2)) {
                    // Vector2 List
                    return (convertToVector2List(value));
                } else if (args == typeof(Quaternion)) {
                    // Quaternion List
                    return (convertToQuaternionList(value));
                } else if (args.IsEnum) {
                    // Enum List
                    return (convertToEnumList(value, args));
                } else {
                    // IEnumerable (supports only IList?)
                    StringReader stringReader = new StringReader(value);
                    Type listType = typeof(List<>);
                    Type genericType = listType.MakeGenericType(args);
                    // The result is always a List<args>, built at run time from the argument type.
                    IList list = (IList)Activator.CreateInstance(genericType);


                    // Auto conformance lets the reader take the bare fragment the writer produces,
                    // which has no XML declaration.
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.ConformanceLevel = System.Xml.ConformanceLevel.Auto;
                    using (XmlReader reader = XmlReader.Create(stringReader, settings))
                    {
                        // MoveToContent stops on the root <list>, and the first Read moves past
                        // it, so the root is never taken as an element or parameter.
                        reader.MoveToContent();
                        object o = null;
                        while (reader.Read())
                        {
                            // The writer indents its output, so whitespace nodes between tags are
                            // expected and skipped.
                            if (reader.NodeType == XmlNodeType.Whitespace)
                            {
                                // ignore
                                continue;
                            }
                            else if (reader.NodeType == XmlNodeType.Element)
                            {
                                if (reader.Name == "element")
                                {
                                    o = Activator.CreateInstance(args);
                                    t.GetMethod("Add").Invoke(list, new object[] { o });
                                }
                                else if (reader.Name == "parameter")
                                {
                                    // GetField(string) only finds public fields, matching the
                                    // public instance fields the writer emits as keys.
                                    FieldInfo fi = args.GetField(reader.GetAttribute("key"));
                                    // String fields are read as text because the writer escaped
                                    // them; other fields as inner XML because the writer wrote
                                    // them raw, so nested list markup is handed on intact.
                                    fi.SetValue(o, getValue(fi.FieldType == typeof(string) ? reader.ReadString() : reader.ReadInnerXml(), fi.FieldType));
                                    // For a value-type args, o is a boxed copy apart from the list
                                    // entry, so it is written back after every field; for
                                    // reference types this reassigns the same object.
                                    list[list.Count - 1] = o;
                                }
                            }
                        }
                        reader.Close();
                    }
                    return (list);
                }
            }
        } else if (t.IsSerializable) {
            // An unkown type, not matching any already supported
            // Try our best. It might work or not... who knows
            try {
                // The text is Base64 of BinaryFormatter output, as getString writes it. Invalid
                // Base64 throws FormatException, which the catch logs, and null is returned.
                byte[] bytes = Convert.FromBase64String(value);
                MemoryStream stream = new MemoryStream();
                BinaryFormatter formatter = new BinaryFormatter();
                // The binder rejects any type in the stream that is not t or reachable from t
                // through element types, generic arguments or serialized fields; a rejection also
                // lands in the catch.
                formatter.Binder = new ExpectedTypeBinder(t);
                stream.Write(bytes, 0, bytes.Length);
                // Deserialize reads from the current position, so the stream is rewound after
                // writing.
                stream.Seek(0, SeekOrigin.Begin);
                return (formatter.Deserialize(stream));
            } catch (Exception e) {
                Debug.LogError("Error in Wbutility: " + e.Message + "\n" + e.InnerException);
            }
        }

        // Null when no branch applies, such as a non-generic type that is not serializable, or
        // when binary reading failed.
        return (null);
    }

    // Tries to convert a value into a string
    /// <summary>
    /// Tries to get a string from a given object/value
    /// </summary>
    /// <param name="value">Value</param>
    /// <returns>Returns a string from "value"</returns>
    public static string getString(object value)
    {
        // value must not be null, as GetType would throw. Boxed primitives go through
        // Convert.ToString with the current culture, matching the Convert.To calls used when
        // reading. Color is always written with alpha so it reads back through the four-part
        // branch.
        Type t = value.GetType();
        if (t == typeof(string)) {
            // String
            return (Convert.ToString(value));
        } else if (t == typeof(bool)) {
            // Boolean
            return (Convert.ToString(value));
        } else if (t == typeof(int)) {
            // Int
            return (Convert.ToString(value));
        } else if (t == typeof(float)) {
            // Float
            return (Convert.ToString(value));
        } else if (t == typeof(double)) {
            // Double
            return (Convert.ToString(value));
        } else if (t == typeof(Vector2)) {
            // Vector2
            return (convertFromVector2((Vector2)value));
        } else if (t == typeof(Vector3)) {
            // Vector3
            return (convertFromVector3((Vector3)value));
        } else if (t == typeof(Vector4)) {
            // Vector4
            return (convertFromVector4((Vector4)value));
        } else if (t == typeof(Quaternion)) {
            // Quaternion
            return (convertFromQuaternion((Quaternion)value));
        } else if (t == typeof(Color)) {
            // Color
            return (convertFromColor((Color)value, true));
        } else if (t.IsEnum) {
            // Enum
            return (convertFromEnum(value));
        } else if (t == typeof(float[])) {
            // Float Array
            return (convertFromFloatArray((float[])value));
        } else if (t == typeof(int[])) {
            // Int Array
            return (convertFromIntArray((int[])value));
        } else if (t == typeof(bool[])) {
            // Boolean Array
            return (convertFromBoolArray((bool[])value));
        } else if (t == typeof(Vector3[])) {
            // Vector3 Array
            return (convertFromVector3Array((Vector3[])value));
        } else if (t == typeof(Vector2[])) {
            // Vector2 Array
            return (convertFromVector2Array((Vector2[])value));
        } else if (t == typeof(Vector4[])) {
            // Vector4 Array
            return (convertFromVector4Array((Vector4[])value));
        } else if (t == typeof(Color[])) {
            // Color Array
            return (convertFromColorArray((Color[])value));
        } else if (t.IsGenericType) {
            // Generic type
            Type args = t.GetGenericArguments()[0];
            // As in getValue, only the first generic argument decides the format.
            if (args != null) {
                if (args == typeof(string)) {
                    // String List
                    return (convertFromStringList((List<string>)value));
                } else if (args == typeof(bool)) {
                    // Boolean List
                    return (convertFromBoolList((List<bool>)value));
                } else if (args == typeof(int)) {
                    // Int List
                    return (convertFromIntList((List<int>)value));
                } else if (args == typeof(float)) {
                    // Float List
                    return (convertFromFloatList((List<float>)value));
                } else if (args == typeof(Vector3)) {
                    // Vector3 List
                    return (convertFromVector3List((List<Vector3>)value));
                } else if (args == typeof(Vector2)) {
                    // Vector2 List
                    return (convertFromVector2List((List<Vector2>)value));
                } else if (args == typeof(Quaternion)) {
                    // Quaternion List
                    return (convertFromQuaternionList((List<Quaternion>)value));
                } else if (args.IsEnum) {
                    // Enum List (basically serialisation)
                    return (convertFromEnumList(value));
                } else {
                    // IEnumerable (supports only IList?)
                    StringBuilder builder = new StringBuilder();
                    // Same settings as the enum, quaternion and string list writers: no
                    // declaration, indented, Auto conformance, so the result is a bare fragment.
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Encoding = Encoding.Unicode;
                    settings.ConformanceLevel = ConformanceLevel.Auto;
                    settings.OmitXmlDeclaration = true;
                    settings.Indent = true;
                    using (XmlWriter writer = XmlWriter.Create(builder, settings))
                    {
                        // List<T> implements ICollection, so its items are enumerated in list
                        // order.
                        ICollection collection = value as ICollection;
                        writer.WriteStartElement("list");
                        foreach (object o in collection)
                        {
                            writer.WriteStartElement("element");
                            // Only public instance fields are written; properties and private
                            // fields do not survive the round trip.
                            FieldInfo[] fi = args.GetFields(BindingFlags.Instance | BindingFlags.Public);
                            foreach (FieldInfo f in fi)
                            {
                                // Fields marked NotSerializedInMission are left out; on reading
                                // they keep their constructor values.
                                object[] attribs = f.GetCustomAttributes(typeof(NotSerializedInMission), false);
                                if(attribs.Length > 0) continue;
                                object fiValue = f.GetValue(o);
                                // Null fields are skipped rather than written empty, so reading
                                // leaves them as constructed.
                                if(fiValue == null) continue;
                                // Each field goes through getString recursively, so a field
                                // holding a list becomes nested XML.
                                string fiValueString = getString(fiValue);
                                writer.WriteStartElement("parameter");
                                writer.WriteAttributeString("key", f.Name);
                                // Strings are escaped with WriteString; everything else is written
                                // raw so nested XML stays markup. getValue undoes this with
                                // ReadString versus ReadInnerXml.
                                if (f.FieldType == typeof(string)) { writer.WriteString(fiValueString); } else { writer.WriteRaw(fiValueString); }
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                        writer.Close();
                    }
                    return (builder.ToString());
                }
            }
        } else if (t.IsSerializable) {
            // An unkown type, not matching any already supported
            // Try our best. It might work or not... who knows
            try {
                // The BinaryFormatter stream is turned into Base64 so it can sit inside text;
                // getValue reverses this. A failure is logged and string.Empty returned.
                BinaryFormatter formatter = new BinaryFormatter();
                MemoryStream stream = new MemoryStream();
                formatter.Serialize(stream, value);
                return Convert.ToBase64String(stream.ToArray());
            } catch (Exception e) {
                Debug.LogError("Error in WbUtility: " + e.Message + "\n" + e.InnerException);
            }
        }
        // string.Empty for a type no branch handles or a failed serialization.
        return (string.Empty);
    }

    /// <summary>
    /// Lets the binary formatter create only the expected type and the types that its serialized fields declare
    /// </summary>
    private class ExpectedTypeBinder : SerializationBinder
    {
        /// <summary>
        /// The type the caller asked for; the root of the type graph checked in BindToType.
        /// </summary>
        private Type expected;

        public ExpectedTypeBinder(Type expected)
        {
            this.expected = expected;
        }

        /// <summary>
        /// Called for every type named in the stream, including the types of nested fields and
        /// elements.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // The assembly-qualified name is resolved with Type.GetType; a type that cannot be
            // loaded gives null and is rejected.
            Type found = Type.GetType(typeName + ", " + assemblyName);
            // A fresh seen list per call, so each lookup walks the graph from expected again.
            if (found == null || !isDeclared(expected, found, new List<Type>())) {
                throw new SerializationException("Type " + typeName + " is not expected in a value of " + expected);
            }
            return (found);
        }

        /// <summary>
        /// Depth-first walk over array element types, generic arguments and every instance field,
        /// public or private, not marked NonSerialized. Matching is exact, so an object of a
        /// derived type held in a field of its base type is rejected unless the derived type is
        /// declared somewhere.
        /// </summary>
        private static bool isDeclared(Type t, Type found, List<Type> seen)
        {
            if (t == found) {
                return (true);
            }
            // seen stops the walk on types that refer back to themselves, such as a node holding a
            // list of its own type.
            if (seen.Contains(t)) {
                return (false);
            }
            seen.Add(t);
            if (t.HasElementType && isDeclared(t.GetElementType(), found, seen)) {
                return (true);
            }
            foreach (Type arg in t.GetGenericArguments()) {
                if (isDeclared(arg, found, seen)) {
                    return (true);
                }
            }
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                if (!f.IsNotSerialized && isDeclared(f.FieldType, found, seen)) {
                    return (true);
                }
            }
            return (false);
        }
    }

    #region convertTo

    /// <summary>
    /// Converts given string into Vector2 WHERE string is "x/y"
    /// </summary>
    /// <param name="vec">String in form of "x/y"</param>
    /// <returns>Returns a Vector2</returns>
    public static Vector2 convertToVector2(string vec)
    {
        // Anything other than exactly two parts leaves (0, 0); a bad number or null string also
        // gives Vector2.zero. E.g. "1.5/2" gives (1.5, 2) under a culture using '.' as decimal
        // separator.
        try {
            Vector2 vector = new Vector2();
            string[] items = vec.Split('/');
            if (items.Length == 2) {
                vector.x = Convert.ToSingle(items[0]);
                vector.y = Convert.ToSingle(items[1]);
            }
            return (vector);
        } catch (Exception) {
            return (Vector2.zero);
        }
    }

    /// <summary>
    /// Converts given vector into a string of form "x/y"
    /// </summary>
    /// <param name="vec">Vector</param>
    /// <returns>Returns a string of form "x/y"</returns>
    public static string convertFromVector2(Vector2 vec)
    {
        // float.ToString uses the current culture, so 1.5 may come out as "1,5"; the '/' separator
        // does not clash with a decimal comma.
        return (vec.x + "/" + vec.y);
    }


    /// <summary>
    /// Converts given string into Vector3 WHERE string is "x/y/z"
    /// </summary>
    /// <param name="vec">String in form of "x/y/z"</param>
    /// <returns>Returns a Vector3</returns>
    public static Vector3 convertToVector3(string vec)
    {
        // Exactly three parts, otherwise the zero vector; e.g. "1/2/3" gives (1, 2, 3).
        try {
            Vector3 vector = new Vector3();
            string[] items = vec.Split('/');
            if (items.Length == 3) {
                vector.x = Convert.ToSingle(items[0]);
                vector.y = Convert.ToSingle(items[1]);
                vector.z = Convert.ToSingle(items[2]);
            }
            return (vector);
        } catch (Exception) {
            return (Vector3.zero);
        }
    }

    /// <summary>
    /// Converts given vector into a string of form "x/y/z"
    /// </summary>
    /// <param name="vec">Vector</param>
    /// <returns>Returns a string of form "x/y/z"</returns>
    public static string convertFromVector3(Vector3 vec)
    {
        return (vec.x + "/" + vec.y + "/" + vec.z);
    }

    /// <summary>
    /// Converts given vector into a string of form "x/y/z/w"
    /// </summary>
    /// <param name="vec">Vector</param>
    /// <returns>Returns a string of form "x/y/z/w"</returns>
    public static string convertFromVector4(Vector4 vec)
    {
        return (vec.x + "/" + vec.y + "/" + vec.z + "/" + vec.w);
    }

    /// <summary>
    /// Converts given string into Vector4 WHERE string is "x/y/z/w"
    /// </summary>
    /// <param name="vec">String in form of "x/y/z/w"</param>
    /// <returns>Returns a Vector4</returns>
    public static Vector4 convertToVector4(string vec)
    {
        // Exactly four parts, otherwise the zero vector; e.g. "1/2/3/4" gives (1, 2, 3, 4).
        try {
            Vector4 vector = new Vector4();
            string[] items = vec.Split('/');
            if (items.Length == 4) {
                vector.x = Convert.ToSingle(items[0]);
                vector.y = Convert.ToSingle(items[1]);
                vector.z = Convert.ToSingle(items[2]);
                vector.w = Convert.ToSingle(items[3]);
            }
            return (vector);
        } catch (Exception) {
            return (Vector4.zero);
        }
    }

    /// <summary>
    /// Converts given quaternion into a string of form "x/y/z/w"
    /// </summary>
    /// <param name="quat">Quaternion</param>
    /// <returns>Returns a string of form "x/y/z/w"</returns>
    public static string convertFromQuaternion(Quaternion quat)
    {
        return (quat.x + "/" + quat.y + "/" + quat.z + "/" + quat.w);
    }

    /// <summary>
    /// Converts given string into Quaternion WHERE string is "x/y/z/w"
    /// </summary>
    /// <param name="vec">String in form of "x/y/z/w"</param>
    /// <returns>Returns a Quaternion</returns>
    public static Quaternion convertToQuaternion(string vec)
    {
        // A wrong part count leaves all four components 0; only a parse failure or a null string
        // returns Quaternion.identity.
        try {
            Quaternion quaternion = new Quaternion();
            string[] items = vec.Split('/');
            if (items.Length == 4) {
                quaternion.x = Convert.ToSingle(items[0]);
                quaternion.y = Convert.ToSingle(items[1]);
                quaternion.z = Convert.ToSingle(items[2]);
                quaternion.w = Convert.ToSingle(items[3]);
            }
            return (quaternion);
        } catch (Exception) {
            return (Quaternion.identity);
        }
    }

    /// <summary>
    /// Converts given string into Color WHERE string is "r/g/b/a".
    /// If no alpha value is given, 1 will be used.
    /// </summary>
    /// <param name="color">String in form of "r/g/b/a" or "r/g/b"</param>
    /// <returns>Returns a Color</returns>
    public static Color convertToColor(string color)
    {
        // Three parts give alpha 1, four parts take alpha as written, any other count leaves all
        // channels 0; a parse failure gives white. E.g. "1/0/0" gives (1, 0, 0, 1).
        try {
            Color col = new Color();
            string[] items = color.Split('/');
            if (items.Length == 3) {
                col.r = Convert.ToSingle(items[0]);
                col.g = Convert.ToSingle(items[1]);
                col.b = Convert.ToSingle(items[2]);
                col.a = 1f;
            }
            if (items.Length == 4) {
                col.r = Convert.ToSingle(items[0]);
                col.g = Convert.ToSingle(items[1]);
                col.b = Convert.ToSingle(items[2]);
                col.a = Convert.ToSingle(items[3]);
            }
            return (col);
        } catch (Exception) {
            return (Color.white);
        }
    }

    /// <summary>
    /// Converts given color into a string of form "r/g/b/a" if alpha is true,
    /// "r/g/b" else
    /// </summary>
    /// <param name="color">Color</param>
    /// <param name="alpha">true to use alpha value</param>
    /// <returns>Returns a string of form "r/g/b/a" or "r/g/b"</returns>
    public static string convertFromColor(Color color, bool alpha)
    {
        // getString always passes true, so stored colors carry alpha.
        if (alpha) {
            return (color.r + "/" + color.g + "/" + color.b + "/" + color.a);
        } else {
            return (color.r + "/" + color.g + "/" + color.b);
        }
    }

    /// <summary>
    /// Converts given string into a Float Array WHERE string is having the form of "num num+1 ... num+(i-1) num+i" with i as number of elements
    /// </summary>
    /// <param name="data">String in form of "num num+1 ... num+(i-1) num+i"</param>
    /// <returns>Returns a Float Array</returns>
    public static float[] convertToFloatArray(string data)
    {
        // An empty string gives an empty array. Items are split on single spaces without dropping
        // empties, so a doubled or trailing space makes Convert.ToSingle throw; null data throws
        // as well.
        if(data.Length == 0) {
            return new float[0];
        } else {
            List<float> results = new List<float>();
            string[] items = data.Split(' ');
            for (int i = 0; i < items.Length; i++) {
                results.Add(Convert.ToSingle(items[i]));
            }
            return (results.ToArray());
        }
    }

    /// <summary>
    /// Converts given array into a string WHERE string is having the form of "num num+1 ... num+(i-1) num+i" with i as number of elements
    /// </summary>
    /// <param name="data">Array</param>
    /// <returns>Returns a string in form of "num num+1 ... num+(i-1) num+i"</returns>
    public static string convertFromFloatArray(float[] data)
    {
        // E.g. {1, 2.5} gives "1 2.5" under a '.' culture, with no trailing separator.
        string textData = string.Empty;
        for (int i = 0; i < data.Length; i++) {
            textData += Convert.ToString(data[i]) + ((i < data.Length - 1) ? " " : string.Empty);
        }
        return (textData);
    }


    /// <summary>
    /// Converts given string into a Int Array WHERE string is having the form of "num1:num2:...:num(i-1):numi" with i as number of elements
    /// </summary>
    /// <param name="data">String in form of "num1:num2:...:num(i-1):numi"</param>
    /// <returns>Returns an Int Array</returns>
    public static int[] convertToIntArray(string data)
    {
        // Empty items are skipped, so "" gives an empty array and "1::2:" gives {1, 2}. A
        // non-numeric item throws FormatException.
        List<int> results = new List<int>();
        string[] items = data.Split(':');
        for (int i = 0; i < items.Length; i++) {
            if (items[i] != string.Empty) { results.Add(Convert.ToInt32(items[i])); }
        }
        return (results.ToArray());
    }

    /// <summary>
    /// Converts an Int-Array into a string
    /// </summary>
    /// <param name="data">Array</param>
    /// <returns>Returns a string in form of "num1:num2:...:num(i-1):numi"</returns>
    public static string convertFromIntArray(int[] data)
    {
        // E.g. {4, 7} gives "4:7"; an empty array gives "".
        StringBuilder textData = new StringBuilder();
        for (int i = 0; i < data.Length; i++) {
            textData.Append(data[i] + ((i < data.Length - 1) ? ":" : string.Empty));
        }
        return (textData.ToString());
    }

    /// <summary>
    /// Converts string into Bool Array
    /// </summary>
    /// <param name="data">String</param>
    /// <returns>Returns a Bool Array</returns>
    public static bool[] convertToBoolArray(string data)
    {
        // Only the exact text "1" is true; "0", "true" or anything else is false. Runs of spaces
        // are tolerated.
        List<bool> results = new List<bool>();
        string[] items = data.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < items.Length; i++) {
            results.Add(items[i].Equals("1") ? true : false);
        }
        return (results.ToArray());
    }

    /// <summary>
    /// Converts Array into a string
    /// </summary>
    /// <param name="data">Array</param>
    /// <returns>Returns a string</returns>
    public static string convertFromBoolArray(bool[] data)
    {
        // Written as 1 and 0, e.g. {true, false} gives "1 0".
        StringBuilder textData = new StringBuilder();
        for (int i = 0; i < data.Length; i++) {
            textData.Append((data[i] ? 1 : 0) + ((i < data.Length - 1) ? " " : string.Empty));
        }
        return (textData.ToString());
    }

    /// <summary>
    /// Converts given string into a Color Array WHERE string is having the form of "r g b a;r g b a" with "r g b a" being one value
    /// </summary>
    /// <param name="data">String in form of "r g b a;r g b a"</param>
    /// <returns>Returns a Color Array</returns>
    public static Color[] convertToColorArray(string data)
    {
        // Colors are separated by ';' and channels by single spaces; empty parts between ';' are
        // dropped, but each remaining part needs at least four numbers or indexing throws.
        List<Color> results = new List<Color>();
        string[] items = data.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < items.Length; i++) {
            string[] values = items[i].Split(' ');
            Color col = new Color();
            col.r = float.Parse(values[0]);
            col.g = float.Parse(values[1]);
            col.b = float.Parse(values[2]);
            col.a = float.Parse(values[3]);
            results.Add(col);
        }
        return (results.ToArray());
    }

    /// <summary>
    /// Converts given Color Array into a string of form "r g b a;r g b a" with "r g b a" being one value
    /// </summary>
    /// <param name="data">Color Array</param>
    /// <returns>Returns a string in form of "r g b a;r g b a"</returns>
    public static string convertFromColorArray(Color[] data)
    {
        // E.g. one opaque red gives "1 0 0 1"; two colors are joined by ';' with no trailing
        // separator.
        StringBuilder textData = new StringBuilder();
        for (int i = 0; i < data.Length; i++) {
            textData.Append(data[i].r + " " + data[i].g + " " + data[i].b + " " + data[i].a + ((i < data.Length - 1) ? ";" : string.Empty));
        }
        return (textData.ToString());
    }

    /// <summary>
    /// Converts given Vector2 Array into a string of form "x y;x y" with "x y" being one Vector2
    /// </summary>
    /// <param name="data">Vector2 Array</param>
    /// <returns>Returns a string in form of "x y;x y"</returns>
    public static string convertFromVector2Array(Vector2[] data)
    {
        // E.g. {(1, 2), (3, 4)} gives "1 2;3 4".
        StringBuilder textData = new StringBuilder();
        for (int i = 0; i < data.Length; i++) {
            textData.Append(data[i].x + " " + data[i].y + ((i < data.Length - 1) ? ";" : string.Empty));
        }
        return (textData.ToString());
    }

    /// <summary>
    /// Converts given string into a Vector2 Array WHERE string is having the form of "x y;x y" with "x y" being one Vector2
    /// </summary>
    /// <param name="data">String in form of "x y;x y"</param>
    /// <returns>Returns a Vector2 Array</returns>
    public static Vector2[] convertToVector2Array(string data)
    {
        // Empty gives an empty array; otherwise every ';' part must hold two space-separated
        // numbers, so a trailing ';' leaves an empty part that fails to parse.
        if(data.Length == 0) {
            return new Vector2[0];
        } else {
            List<Vector2> results = new List<Vector2>();
            string[] items = data.Split(';');
            for (int i = 0; i < items.Length; i++) {
                string[] values = items[i].Split(' ');
                Vector2 vector = new Vector2();
                vector.x = float.Parse(values[0]);
                vector.y = float.Parse(values[1]);
                results.Add(vector);
            }
            return (results.ToArray());
        }
    }

    /// <summary>
    /// Converts given Vector3 Array into a string of form "x y z;x y z" with "x y z" being one Vector3
    /// </summary>
    /// <param name="data">Vector3 Array</param>
    /// <returns>Returns a string in form of "x y z;x y z"</returns>
    public static string convertFromVector3Array(Vector3[] data)
    {
        // E.g. {(1, 2, 3)} gives "1 2 3"; Convert.ToString on z uses the same culture as the
        // concatenated x and y.
        StringBuilder textData = new StringBuilder();
        for (int i = 0; i < data.Length; i++) {
            textData.Append(data[i].x + " " + data[i].y + " " + Convert.ToString(data[i].z) + ((i < data.Length - 1) ? ";" : string.Empty));
        }
        return (textData.ToString());
    }

    /// <summary>
    /// Converts given string into a Vector3 Array WHERE string is having the form of "x y z;x y z" with "x y z" being one Vector3
    /// </summary>
    /// <param name="data">String in form of "x y z;x y z"</param>
    /// <returns>Returns a Vector3 Array</returns>
    public static Vector3[] convertToVector3Array(string data)
    {
        // Empty gives an empty array; otherwise every ';' part must hold three space-separated
        // numbers.
        if(data.Length == 0) {
            return new Vector3[0];
        } else {
            List<Vector3> results = new List<Vector3>();
            string[] items = data.Split(';');
            for (int i = 0; i < items.Length; i++) {
                string[] values = items[i].Split(' ');
                Vector3 vector = new Vector3();
                vector.x = float.Parse(values[0]);
                vector.y = float.Parse(values[1]);
                vector.z = float.Parse(values[2]);
                results.Add(vector);
            }
            return (results.ToArray());
        }
    }

    /// <summary>
    /// Converts given Vector4 Array into a string of form "x y z w;x y z w" with "x y z w" being one Vector4
    /// </summary>
    /// <param name="data">Vector4 Array</param>
    /// <returns>Returns a string in form of "x y z w;x y z w"</returns>
    public static string convertFromVector4Array(Vector4[] data)
    {
        // E.g. {(1, 2, 3, 4)} gives "1 2 3 4".
        StringBuilder textData = new StringBuilder();
        for (int i = 0; i < data.Length; i++) {
            textData.Append(data[i].x + " " + data[i].y + " " + data[i].z + " " + data[i].w + ((i < data.Length - 1) ? ";" : string.Empty));
        }
        return (textData.ToString());
    }

    /// <summary>
    /// Converts given string into a Vector4 Array WHERE string is having the form of "x y z w;x y z w" with "x y z w" being one Vector4
    /// </summary>
    /// <param name="data">String in form of "x y z w;x y z w"</param>
    /// <returns>Returns a Vector4 Array</returns>
    public static Vector4[] convertToVector4Array(string data)
    {
        // Empty gives an empty array; otherwise every ';' part must hold four space-separated
        // numbers.
        if(data.Length == 0) {
            return new Vector4[0];
        } else {
            List<Vector4> results = new List<Vector4>();
            string[] items = data.Split(';');
            for (int i = 0; i < items.Length; i++) {
                string[] values = items[i].Split(' ');
                Vector4 vector = new Vector4();
                vector.x = float.Parse(values[0]);
                vector.y = float.Parse(values[1]);
                vector.z = float.Parse(values[2]);
                vector.w = float.Parse(values[3]);
                results.Add(vector);
            }
            return (results.ToArray());
        }
    }

    #endregion convertTo

    /// <summary>
    /// Converts given List of Vector3 into a string WHERE string is having the form of "x y z;x y z" with "x y z" being one Vector3
    /// </summary>
    /// <param name="value">List<Vector3></param>
    /// <returns>Returns a string</returns>
    public static string convertFromVector3List(List<Vector3> value)
    {
        // Same text as convertFromVector3Array; counter stands in for an index because foreach
        // gives none.
        StringBuilder builder = new StringBuilder();
        int counter = 0;
        foreach (Vector3 vec in value) {
            builder.Append(vec.x + " " + vec.y + " " + Convert.ToString(vec.z) + ((counter < value.Count - 1) ? ";" : string.Empty));
            counter++;
        }
        return (builder.ToString());
    }

    /// <summary>
    /// Converts given string into a List of Vector3 WHERE string is having the form of "x y z;x y z" with "x y z" being one Vector3
    /// </summary>
    /// <param name="value">String</param>
    /// <returns>Returns a List of Vector3</returns>
    public static List<Vector3> convertToVector3List(string value)
    {
        // Null or empty gives an empty list, while the array reader throws on null.
        List<Vector3> results = new List<Vector3>();
        if (string.IsNullOrEmpty(value)) {
            return (results);
        } else {
            string[] items = value.Split(';');
            for (int i = 0; i < items.Length; i++) {
                string[] values = items[i].Split(' ');
                Vector3 vector = new Vector3();
                vector.x = float.Parse(values[0]);
                vector.y = float.Parse(values[1]);
                vector.z = float.Parse(values[2]);
                results.Add(vector);
            }
            return (results);
        }
    }

    /// <summary>
    /// Converts List of Vector2 into a string WHERE string is having the form of "x y;x y" with "x y" being one Vector2
    /// </summary>
    /// <param name="value">List<Vector2></param>
    /// <returns>Returns a String</returns>
    public static string convertFromVector2List(List<Vector2> value)
    {
        // Same text as convertFromVector2Array, e.g. "1 2;3 4".
        StringBuilder builder = new StringBuilder();
        int counter = 0;
        foreach (Vector2 vec in value) {
            builder.Append(vec.x + " " + vec.y + ((counter < value.Count - 1) ? ";" : string.Empty));
            counter++;
        }
        return (builder.ToString());
    }

    /// <summary>
    /// Converts string into a List of Vector2 WHERE string is having the form of "x y;x y" with "x y" being one Vector2
    /// </summary>
    /// <param name="value">String</param>
    /// <returns>Returns a List of Vector2</returns>
    public static List<Vector2> convertToVector2List(string value)
    {
        // Null or empty gives an empty list; each ';' part needs two space-separated numbers.
        List<Vector2> results = new List<Vector2>();
        if (string.IsNullOrEmpty(value)) {
            return (results);
        } else {
            string[] items = value.Split(';');
            for (int i = 0; i < items.Length; i++) {
                string[] values = items[i].Split(' ');
                Vector2 vector = new Vector2();
                vector.x = float.Parse(values[0]);
                vector.y = float.Parse(values[1]);
                results.Add(vector);
            }
            return (results);
        }
    }

    /// <summary>
    /// Converts string into a List of Bool WHERE string is having the form of "0 1 0 1 0" with 1/0 being one Bool
    /// </summary>
    /// <param name="data">String</param>
    /// <returns>Returns a List of Bool</returns>
    public static List<bool> convertToBoolList(string data)
    {
        // Trimming and dropping empty entries lets leading, trailing or repeated spaces pass; only
        // "1" is true. Null data throws.
        data = data.Trim();
        List<bool> results = new List<bool>();
        string[] items = data.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < items.Length; i++) {
            results.Add(items[i].Equals("1") ? true : false);
        }
        return (results);
    }

    /// <summary>
    /// Converts List of Bool into a string
    /// </summary>
    /// <param name="data">List<Bools></param>
    /// <returns>Returns a string</returns>
    public static string convertFromBoolList(List<bool> data)
    {
        StringBuilder textData = new StringBuilder();
        for (int i = 0; i < data.Count; i++) {
            textData.Append((data[i] ? 1 : 0) + ((i < data.Count - 1) ? " " : string.Empty));
        }
        return (textData.ToString().Trim());
    }

    /// <summary>
    /// Converts string into a List of Int WHERE string is having the form of "num:num+1: ... :num+(i-1):num+i" with i as the number of Int s
    /// </summary>
    /// <param name="data">String</param>
    /// <returns>Returns a List of Int</returns>
    public static List<int> convertToIntList(string data)
    {
        // Same rules as convertToIntArray: empty items are skipped, so "" gives an empty list.
        List<int> results = new List<int>();
        string[] items = data.Split(':');
        for (int i = 0; i < items.Length; i++) {
            if (items[i] != string.Empty) { results.Add(Convert.ToInt32(items[i])); }
        }
        return (results);
    }

    /// <summary>
    /// Converts List of Int s into a string
    /// </summary>
    /// <param name="data">List<int></param>
    /// <returns>Returns a string</returns>
    public static string convertFromIntList(List<int> data)
    {
        StringBuilder list = new StringBuilder();
        int counter = 0;
        foreach (int i in data) {
            list.Append(i + ((counter < data.Count - 1) ? ":" : string.Empty));
            counter++;
        }
        return (list.ToString());
    }

    /// <summary>
    /// Converts string into a List of Float WHERE string is having the form of "num num+1 num+2 ... num+(i-1) num+i" with i as number of Floats
    /// </summary>
    /// <param name="data">String</param>
    /// <returns>Returns a List of Floats</returns>
    public static List<float> convertToFloatList(string data)
    {
        // Unlike convertToFloatArray, extra spaces are tolerated here because empty entries are
        // dropped.
        data = data.Trim();
        List<float> results = new List<float>();
        string[] items = data.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < items.Length; i++) {
            results.Add(Convert.ToSingle(items[i]));
        }
        return (results);
    }

    /// <summary>
    /// Converts List of Float s into a string
    /// </summary>
    /// <param name="data">List<float></param>
    /// <returns>Returns a string</returns>
    public static string convertFromFloatList(List<float> data)
    {
        string textData = string.Empty;
        for (int i = 0; i < data.Count; i++) {
            textData += Convert.ToString(data[i]) + ((i < data.Count - 1) ? " " : string.Empty);
        }
        return (textData.Trim());
    }

    /// <summary>
    /// Converts List of Enums into a string
    /// </summary>
    /// <param name="value">Enum List</param>
    /// <returns>Returns a string</returns>
    public static string convertFromEnumList(object value)
    {
        // Each enum is written by name, e.g. <list><value>A</value><value>B</value></list>,
        // indented.
        StringBuilder builder = new StringBuilder();
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Encoding = Encoding.Unicode;
        settings.ConformanceLevel = ConformanceLevel.Auto;
        settings.OmitXmlDeclaration = true;
        settings.Indent = true;
        IList enumerable = (IList)value;
        using (XmlWriter writer = XmlWriter.Create(builder, settings)) {
            writer.WriteStartElement("list");
            foreach (object o in enumerable) {
                writer.WriteStartElement("value");
                writer.WriteString(getString(o));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.Close();
        }
        return (builder.ToString());
    }

    /// <summary>
    /// Converts string into a List of Enums WHERE string is having the form of "<list><value>value0</value><value>value1</value></list>" with "value x" being one Enum
    /// </summary>
    /// <param name="value">String</param>
    /// <returns>Returns a List of Enums</returns>
    public static IList convertToEnumList(string value, Type genericType)
    {
        // Builds List<genericType> at run time so the result can be used where that list type is
        // expected.
        Type listType = typeof(List<>);
        Type constructedListType = listType.MakeGenericType(genericType);
        IList enumList = (IList)Activator.CreateInstance(constructedListType);
        StringReader stringReader = new StringReader(value);
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.ConformanceLevel = System.Xml.ConformanceLevel.Auto;
        using (XmlReader reader = XmlReader.Create(stringReader, settings)) {
            // MoveToContent lands on <list> and Read steps past it, so only child elements are
            // parsed. ReadString leaves the reader on the end tag.
            reader.MoveToContent();
            while (reader.Read()) {
                if (reader.NodeType == XmlNodeType.Element) {
                    // Each value goes through getValue, so an unknown name logs an error and
                    // yields the enum's zero value.
                    enumList.Add(getValue(reader.ReadString(), genericType));
                }
            }
            reader.Close();
        }
        return (enumList);
    }

    /// <summary>
    /// Converts List of Quaternions into a string
    /// </summary>
    /// <param name="value">List<Quaternion></param>
    /// <returns>Returns a string</returns>
    public static string convertFromQuaternionList(List<Quaternion> value)
    {
        StringBuilder builder = new StringBuilder();
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Encoding = Encoding.Unicode;
        settings.ConformanceLevel = ConformanceLevel.Auto;
        settings.OmitXmlDeclaration = true;
        settings.Indent = true;
        using (XmlWriter writer = XmlWriter.Create(builder, settings)) {
            writer.WriteStartElement("list");
            // Each <value> holds the "x/y/z/w" text from convertFromQuaternion.
            foreach (Quaternion o in value) {
                writer.WriteStartElement("value");
                writer.WriteString(getString(o));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.Close();
        }
        return (builder.ToString());
    }

    /// <summary>
    /// Converts string into a List of Quaternions WHERE string is having the form of "<list><value>value0</value><value>value1</value></list>" with "value x" being one Quaternion
    /// </summary>
    /// <param name="value">String</param>
    /// <returns>Returns a List of Quaternions</returns>
    public static List<Quaternion> convertToQuaternionList(string value)
    {
        List<Quaternion> quatList = new List<Quaternion>();
        StringReader stringReader = new StringReader(value);
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.ConformanceLevel = System.Xml.ConformanceLevel.Auto;
        using (XmlReader reader = XmlReader.Create(stringReader, settings)) {
            reader.MoveToContent();
            while (reader.Read()) {
                if (reader.NodeType == XmlNodeType.Element) {
                    // getValue for Quaternion always returns a quaternion, never null, so the
                    // unboxing cast cannot meet null.
                    quatList.Add((Quaternion)getValue(reader.ReadString(), typeof(Quaternion)));
                }
            }
            reader.Close();
        }
        return (quatList);
    }

    /// <summary>
    /// Converts string into a List of Strings WHERE string is having the form of "<list><value>string0</value><value>string1</value></list>" with "string x" being one string
    /// </summary>
    /// <param name="value">String</param>
    /// <returns>Returns a List of Strings</returns>
    public static List<string> convertToStringList(string value)
    {
        List<string> stringList = new List<string>();
        StringReader stringReader = new StringReader(value);
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.ConformanceLevel = System.Xml.ConformanceLevel.Auto;
        using (XmlReader reader = XmlReader.Create(stringReader, settings)) {
            reader.MoveToContent();
            while (reader.Read()) {
                if (reader.NodeType == XmlNodeType.Element) {
                    // ReadString unescapes what WriteString escaped, so text with '<' or '&' round
                    // trips. Any element, not only <value>, contributes its text.
                    stringList.Add(reader.ReadString());
                }
            }
            reader.Close();
        }
        return (stringList);
    }

    /// <summary>
    /// Converts List of strings into a string
    /// </summary>
    /// <param name="list">String List</param>
    /// <returns>Returns a string</returns>
    public static string convertFromStringList(List<string> list)
    {
        StringBuilder builder = new StringBuilder();
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Encoding = Encoding.Unicode;
        settings.ConformanceLevel = ConformanceLevel.Auto;
        settings.OmitXmlDeclaration = true;
        settings.Indent = true;
        using (XmlWriter writer = XmlWriter.Create(builder, settings)) {
            writer.WriteStartElement("list");
            foreach (string str in list) {
                writer.WriteStartElement("value");
                // WriteString escapes markup characters, which the reader turns back.
                writer.WriteString(str);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.Close();
        }
        return (builder.ToString());
    }

    /// <summary>
    /// Converts an enum name into its object using Enum.parse(t, "value")
    /// </summary>
    /// <param name="enumName">string value to parse</param>
    /// <param name="t">type of enum</param>
    /// <returns>Returns &lt;t&gt;</returns>
    public static object convertToEnum(string enumName, Type t)
    {
        try {
            // Enum.Parse is case-sensitive and also accepts numeric text and comma-separated flag
            // names, so "3" parses even when 3 has no named member.
            return (Enum.Parse(t, enumName));
        } catch (Exception) {
            Debug.LogError("Enum could not be parsed. This is probably because of an error before.");
            // Activator.CreateInstance on an enum type gives the value with underlying 0, whether
            // or not a member has that value.
            return (Activator.CreateInstance(t)); // this will create an invalid enum anyway
        }
    }

    /// <summary>
    /// Converts an enum into a string
    /// </summary>
    /// <param name="enumValue">enum to convert</param>
    /// <returns>Returns a string</returns>
    public static string convertFromEnum(object enumValue)
    {
        // Writes the member name, or the number for a value with no name.
        return (Convert.ToString(enumValue));
    }
    #endregion Conversion


    // -- Formatting -----------------------

    #region Formatting


	// Money ======

	/*
	 * Returns a formatted string for an amount of money.
	 */
	public static string getMoneyString(int value, WbMoneyColorMode colorMode)
	{
        // Checking one format is enough because initNumberFormats sets both together.
        if(numberFormat == null) {
            initNumberFormats();
        }

		// Zero is never tagged. With the de-DE pattern and no decimals, 1234 gives "1.234 ¢".
		if(colorMode == WbMoneyColorMode.Disabled || value == 0) {
			return value.ToString("C", numberFormat);
		}
		else {
			// Set color
			StringBuilder builder = new StringBuilder();
			// Negative mode tags even positive values; Auto picks the tag by sign. The closing tag
			// is appended after the amount.
			if(colorMode == WbMoneyColorMode.Negative || (colorMode == WbMoneyColorMode.Auto && value < 0)) {
				builder.Append("[d7001b]");
			}
			else if(colorMode == WbMoneyColorMode.Positive || (colorMode == WbMoneyColorMode.Auto && value > 0)) {
				builder.Append("[79d01b]");
			}

			// Set money
			builder.Append(value.ToString("C", numberFormat));

			// Reset color
		    builder.Append("[ffffff]");

		    return builder.ToString();
		}
	}


    public static string getMoneyString(float value, WbMoneyColorMode colorMode)
    {
        if(numberFormat == null) {
            initNumberFormats();
        }

        // The comparison is exact: 0.4f is not zero, so in Auto it gets the positive tag while
        // printing as "0 ¢" with no decimals.
        if(colorMode == WbMoneyColorMode.Disabled || value == 0) {
            return value.ToString("C", numberFormat);
        }
        else {
            // Set color
            StringBuilder builder = new StringBuilder();
            if(colorMode == WbMoneyColorMode.Negative || (colorMode == WbMoneyColorMode.Auto && value < 0)) {
                builder.Append("[d7001b]");
            }
            else if(colorMode == WbMoneyColorMode.Positive || (colorMode == WbMoneyColorMode.Auto && value > 0)) {
                builder.Append("[79d01b]");
            }

            // Set money
            builder.Append(value.ToString("C", numberFormat));

            // Reset color
            builder.Append("[ffffff]");

            return builder.ToString();
        }
    }


	/*
	 * Returns a string for an amount of money without the money symbol at the end.
	 */
	public static string getMoneyStringWithoutSymbol(int value)
	{
        // Same culture pattern with an empty symbol; the number is grouped with '.' and rounded to
        // whole units.
        if(numberFormatWithoutSymbol == null) {
            initNumberFormats();
        }

		return value.ToString("C", numberFormatWithoutSymbol);
	}


	/*
	 * Returns a string for an amount of money without the money symbol at the end.
	 */
	public static string getMoneyStringWithoutSymbol(float value)
	{
        if(numberFormatWithoutSymbol == null) {
            initNumberFormats();
        }

		return value.ToString("C", numberFormatWithoutSymbol);
	}

	// Experience =====

	public static string getExperienceString(int value)
	{
		// E.g. 250 gives "250 XP".
		StringBuilder builder = new StringBuilder();
		builder.Append(value);
		builder.Append(" ");
		builder.Append(EXPERIENCE_SYMBOL);
		return builder.ToString();
	}



	// Percentage =====

	/*
	 * Returns a formatted string for a percentage value.
	 * Expects a value between 0 and 1. E.g. 65% = 0.65
	 * The returned string will round off the decimal places
	 * and add the percentage symbol. E.g. 65.34%: -> 65 %
	 */
	public static string getPercentageString(float value)
	{
		// E.g. 0.6534 gives "65 %". Values above 1 are not clamped: 1.5 gives "150 %".
		StringBuilder builder = new StringBuilder();
		builder.Append((value * 100).ToString("F0"));
		builder.Append(" %");
		return builder.ToString();
	}



	// Time conversions =====

	/*
	 * Converts a value in minutes to a time string
	 * formatted in Hh MMmin.
	 */
	public static string getTimeStringMinutes(int minutes)
	{
		// E.g. 125 gives "2h 05min".
		return getTimeStringHMM(minutes);
	}
	
	
	/*
	 * Converts a value in seconds to a time string.
	 * Returns the string formatted in either H:MM:SS h
	 * or in MM:SS min.
	 */
	public static string getTimeStringSeconds(int seconds)
	{
		// Below one hour 3599 gives "59:59 min"; from 3600 on, 3600 gives "1:00:00 h".
		if(seconds < 3600) {
			return getTimeStringMMSS(seconds);
		}
		else {
			return getTimeStringHHMMSS(seconds);
		}
	}
	
	
	/*
	 * Converts a value in minutes to a time string
	 * fotmatted in Hh MMmin.
	 */
	private static string getTimeStringHMM(int minutes)
	{
		// Hours come from TotalHours, so whole days are folded into the hour count: 1500 minutes
		// gives "25h 00min".
		TimeSpan time = TimeSpan.FromMinutes(minutes);
		return String.Format("{0:F0}h {1:D2}min", Math.Floor(time.TotalHours), time.Minutes);
	}
	
	
	/*
	 * Converts a value in seconds to a time string
	 * fotmatted in MM:SS min.
	 */
	private static string getTimeStringMMSS(int seconds)
	{
		TimeSpan time = TimeSpan.FromSeconds(seconds);
		// Only called below 3600 seconds, so Minutes stays under 60 and no hours are dropped.
		return String.Format("{0:D2}:{1:D2} min", time.Minutes, time.Seconds);
	}
	
	
	/*
	 * Converts a value in seconds to a time string
	 * fotmatted in H:MM:SS h.
	 */
	private static string getTimeStringHHMMSS(int seconds)
	{
		TimeSpan time = TimeSpan.FromSeconds(seconds);
		// The floor of TotalHours keeps days in the hour count: 90061 seconds gives "25:01:01 h".
		return String.Format("{0:F0}:{1:D2}:{2:D2} h", Math.Floor(time.TotalHours), time.Minutes, time.Seconds);
	}


    // Helper functions
    private static void initNumberFormats() {
        // Clone gives a writable copy, so changing symbol and digits does not touch the culture's
        // own format object. CurrencyDecimalDigits 0 rounds amounts to whole units.
        numberFormat = (NumberFormatInfo)new CultureInfo("de-DE").NumberFormat.Clone();
        numberFormat.CurrencySymbol = CURRENCY_SYMBOL.ToString();
        numberFormat.CurrencyDecimalDigits = 0;

        numberFormatWithoutSymbol = (NumberFormatInfo)new CultureInfo("de-DE").NumberFormat.Clone();
		numberFormatWithoutSymbol.CurrencySymbol = string.Empty;
		numberFormatWithoutSymbol.CurrencyDecimalDigits = 0;
    }

    #endregion Formatting


    #region Unicode

    /// <summary>
    /// Each UTF-16 code unit becomes its decimal number between '#' marks: "Hi" gives "#72#105#".
    /// Empty stays empty; null throws.
    /// </summary>
    public static string convertToUnicode(string text)
    {
        if (text.Equals(string.Empty)) {
            return (text);
        }
        StringBuilder escapedText = new StringBuilder("#");
        foreach (char c in text.ToCharArray()) {
            escapedText.Append((int)c);
            escapedText.Append('#');
        }
        return (escapedText.ToString());
    }

    /// <summary>
    /// Splits on '#' and skips blank parts, so the outer marks and spaces around numbers are
    /// ignored; a non-numeric part throws.
    /// </summary>
    public static string convertFromUnicode(string text)
    {
        StringBuilder result = new StringBuilder();
        string[] items = text.Split('#');
        foreach (string item in items) {
            if (item.Trim().Equals(string.Empty)) {
                continue;
            }
            // Surrogate pairs were written as two numbers and are rebuilt in order, so characters
            // outside the Basic Multilingual Plane round trip.
            result.Append((char)Convert.ToInt32(item.Trim()));
        }
        return (result.ToString());
    }
    #endregion Unicode
}
