/*
 * Copies one stream into another in 32 KB chunks until Read returns zero.
 */
using System.IO;

public static class WbStreamExtensions
{
	public static void CopyStream(this Stream input, Stream output)
	{
		var buffer = new byte[32*1024];
		int read;
		while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
			output.Write(buffer, 0, read);
	}
}
