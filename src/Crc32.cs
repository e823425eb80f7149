/// <summary>
/// Standard CRC-32 (as in zip), used for weapon ids.
/// </summary>
public static class Crc32
{
	public static uint Compute(byte[] data)
	{
		return System.IO.Hashing.Crc32.HashToUInt32(data);
	}
}
