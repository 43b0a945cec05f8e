using UnityEngine;
using System;
using System.IO;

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

		// Null or streams shorter than 5 bytes are rejected with a logged error before anything is
		// read, so callers get null.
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

        // The fields must be read in exactly the order WriteTexture writes them. Any change to the
        // layout has to be made on both sides.
        Texture2D tex = new Texture2D(width, height, (TextureFormat)textureFormat, useMipMaps);
        tex.anisoLevel = reader.ReadUInt16();
        tex.filterMode = (FilterMode)(reader.ReadUInt16());
        tex.wrapMode = (TextureWrapMode)(reader.ReadUInt16());

        //Read the PNG encoded texture data as array of bytes directly.
        UInt32 length = reader.ReadUInt32();
        tex.LoadImage(reader.ReadBytes((Int32)length));

        // Closing the reader also closes the passed stream, so the caller cannot reuse it
        // afterwards.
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

        // The casts to UInt16 keep only the low 16 bits, so a width of 70000 would be stored as
        // 4464.
        writer.Write((UInt16)tex.width);
        writer.Write((UInt16)tex.height);
        writer.Write((UInt16)tex.format);
        // A mipmapCount of 1 means there is only the base level, so only textures with more than
        // one level store true.
        writer.Write((tex.mipmapCount > 1) ? true : false);
        writer.Write((UInt16)tex.anisoLevel);
        writer.Write((UInt16)(tex.filterMode));
        writer.Write((UInt16)(tex.wrapMode));


        //Save the PNG encoded texture data
        byte[] textureBytes = tex.EncodeToPNG();
        // The length prefix lets ReadTexture take exactly the PNG bytes.
        writer.Write((UInt32)textureBytes.Length);
        writer.Write(textureBytes);
  
        writer.BaseStream.Position = 0;
        writer.Close();

        // ToArray still works on a closed MemoryStream and returns the whole content, whatever
        // Position is.
        return stream.ToArray();
	}
    #endregion
}
