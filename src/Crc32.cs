using System;

namespace MacMBoxExport
{
	// CRC-32 as ZIP writes it (polynomial 0xEDB88320, reflected, start and final xor 0xFFFFFFFF)
	public static class Crc32
	{
		static readonly uint[] Table = CreateTable();

		static uint[] CreateTable()
		{
			uint[] table = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++)
				{
					c = ((c & 1) != 0) ? (0xEDB88320 ^ (c >> 1)) : (c >> 1);
				}
				table[i] = c;
			}
			return table;
		}

		public static uint CountCrc(byte[] data)
		{
			uint crc = 0xFFFFFFFF;
			for (int i = 0; i < data.Length; i++)
			{
				crc = Table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc ^ 0xFFFFFFFF;
		}
	}
}
