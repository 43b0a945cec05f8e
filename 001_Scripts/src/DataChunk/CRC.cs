using System.IO.Hashing;

public static class CRC
{
	public static uint CRC32(byte[] data)
	{
		return Crc32.HashToUInt32(data);
	}
}
