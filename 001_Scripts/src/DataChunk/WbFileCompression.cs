/*
 * Turns DataInfo flag bits into a function that wraps a stream for Deflate or GZip compression or
 * decompression, or hands it back unchanged. Callers get the delegate from Compress or DeCompress
 * with the same flags on write and read, then pass their stream through it.
 */
using System.IO;
using System.IO.Compression;
using System.Security;
using ProtoBuf;
using UnityEngine;

public static class WbFileCompression
{
	public delegate Stream FileCompression(Stream Stream);

	

	public static FileCompression Compress(DataInfo compressionInfo)
	{
		if ((compressionInfo & DataInfo.Compressed) > 0)
		{
			// Deflate is tested before GZip, so flags holding both pick Deflate; without the
			// Compressed bit, neither codec bit matters.
			if ((compressionInfo & DataInfo.Deflate) > 0)
			{
				return CompressDeflate;
			}

			if ((compressionInfo & DataInfo.GZip) > 0)
			{
				return CompressGZip;
			}
		}

		return None;
	}

	public static FileCompression DeCompress(DataInfo compressionInfo)
	{
		if ((compressionInfo & DataInfo.Compressed) > 0)
		{
			if ((compressionInfo & DataInfo.Deflate) > 0)
			{
				return DecompressDeflate;
			}

			if ((compressionInfo & DataInfo.GZip) > 0)
			{
				return DecompressGZip;
			}
		}

		return None;
	}

	private static Stream None(Stream inputStream)
	{
		return inputStream;
	}

	private static Stream CompressDeflate(Stream inputStream)
	{
		return new DeflateStream(inputStream, CompressionMode.Compress);
	}

	private static Stream DecompressDeflate(Stream inputStream)
	{
		return new DeflateStream(inputStream, CompressionMode.Decompress);
	}

	private static Stream CompressGZip(Stream inputStream)
	{
		return new GZipStream(inputStream, CompressionMode.Compress);
	}

	private static Stream DecompressGZip(Stream inputStream)
	{
		return new GZipStream(inputStream, CompressionMode.Decompress);
	}
}
