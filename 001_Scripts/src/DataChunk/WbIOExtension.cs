using System;

public static class WbIOExtension
{
	/// <summary>
	/// Concatenates the arrays in argument order into one new array. A null entry throws.
	/// </summary>
	public static byte[] Combine(params byte[][] arrays)
	{
		int length = 0;
		foreach (byte[] array in arrays)
			length += array.Length;
		byte[] result = new byte[length];
		int offset = 0;
		foreach (byte[] array in arrays)
		{
			Buffer.BlockCopy(array, 0, result, offset, array.Length);
			offset += array.Length;
		}
		return result;
	}
}
