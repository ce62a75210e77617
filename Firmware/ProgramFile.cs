/*
 * Reads the header of a firmware image and checks the file before upload. Read parses a fixed
 * 0x74-byte header at a caller-given offset into Header, then runs Verify, which requires the file
 * to be at least Header.Length long and its 32-bit word sum to come out zero. Any failure throws
 * InvalidFlashFileException. ReadCodeSigBoot reads a single signature word from a fixed position
 * in a bootloader image.
 */
using System;
using System.IO;

namespace Firmware
{
	public class ProgramFile
	{
		public class HeaderInfomation
		{
			public uint Length;				//total file length in bytes
			public uint Crc;				//crc32 over whole file
			public uint CodeSignature;      //application friendly signature (fixed constant)
			public uint CodeVersion;		//version of FW
			public string CodeVersionString;
			public uint PackDate;			//unix timestamp for packing date
			public DateTime PackDateW;
			public string ProjectName;		//mostly "MeterBus" or "MeterBus-Bootloader"
			public string CompileDate;		//typically contains VERSION_DATE
			public string CompileTime;		//typically contains VERSION_TIME
			public string CopyRight;		//build string
		}


		public HeaderInfomation Header = new HeaderInfomation();

		const int HEADER_SIZE = 0x74;

		void ReadHeader(string filePath, int headerOffset)
		{
			// The header is read into data from index 0, so parsing starts at the first header
			// byte. Five 4-byte values plus strings of 16, 16, 16 and 48 bytes make up exactly
			// 0x74 (116) bytes.
			var data = new byte[headerOffset + HEADER_SIZE];
			int index = 0;

			using (FileStream FHandle = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				// The file must be strictly longer than headerOffset + 116 bytes.
				if (FHandle.Length > (headerOffset + HEADER_SIZE))
				{
					FHandle.Position = headerOffset;
					FHandle.Read(data, 0, HEADER_SIZE);
				}
				else
					throw new InvalidFlashFileException("corrupt flash file.... (file is too small)");
			}
			Header.Length = ReadU32(data, ref index);
			Header.Crc = ReadU32(data, ref index);
			Header.CodeSignature = ReadU32(data, ref index);
			Header.CodeVersion = ReadU32(data, ref index);
			Header.CodeVersionString = ToVersionString(Header.CodeVersion);
			Header.PackDate = ReadU32(data, ref index);
			Header.PackDateW = ToCSharpTime(Header.PackDate);
			Header.ProjectName = ReadString(data, ref index, 0x10);     //16 Char! (0x10)
			Header.CompileDate = ReadString(data, ref index, 0x10);     //16 Char! (0x10)
			Header.CompileTime = ReadString(data, ref index, 0x10);     //16 Char! (0x10)
			Header.CopyRight = ReadString(data, ref index, 0x30);     //48 Char! (0x30)

		}

		public void Read(string filePath, int headerOffset)
		{
			ReadHeader(filePath, headerOffset);
			Verify(filePath);
		}

		public uint ReadCodeSigBoot(string filePath)
		{
			// Reads the 4 bytes at 0x130 in host byte order. A shorter file leaves zeros in the
			// unread part of the buffer.
			var data = new byte[0x134];			//0x134 = 308 byte
			int Offset = 0x130;					//cod sig beginnt bei 0x130 = 304
			using (var fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				fs.Read(data, 0, 0x134);

			return ReadU32(data, ref Offset);
		}

		private void Verify(string filePath)
		{
			var result = false;
			using (FileStream FHandle = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				// The file may be longer than Header.Length. CalcCrc sums the whole file from
				// position 0, because this handle is freshly opened.
				if (FHandle.Length >= Header.Length)
				{
					uint Crc;

					Crc = CalcCrc(FHandle);
					if (Crc == 0) result = true;
				}
				else
					throw new InvalidFlashFileException("corrupt flash file.... (header length does not match file length)");
			}

			if (result == false)
				throw new InvalidFlashFileException("corrupt flash file.... (crc not correct)");
		}

		/// <summary>
		/// Adds every 4-byte word in host byte order with unsigned wraparound. Tail bytes are
		/// masked in: a 10-byte file adds two full words, then the last 2 bytes masked with
		/// 0x0000ffff.
		/// </summary>
		private uint CalcCrc(FileStream fs)
		{
			var data = new byte[4];
			var lastSectorSize = (int)(fs.Length % 0x04);    //number of bytes minus full uint32

			var lastSector = fs.Length - lastSectorSize;
			uint crc = 0;
			while (lastSector != fs.Position)
			{
				fs.Read(data, 0, 4);
				crc += BitConverter.ToUInt32(data, 0);
			}

			if (lastSectorSize > 0)
			{
				Array.Clear(data, 0, data.Length);			//Buffer löschen
				fs.Read(data, 0, lastSectorSize);
				uint tmp = 0;
				switch (lastSectorSize)
				{
					case 1:
						tmp = 0x000000ff;
						break;
					case 2:
						tmp = 0x0000ffff;
						break;
					case 3:
						tmp = 0x00ffffff;
						break;
				}
				crc += BitConverter.ToUInt32(data, 0) & tmp;
			}
			return crc;
		}

		protected uint ReadU32(byte[] data, ref int idx)
		{
			var val = BitConverter.ToUInt32(data, idx);
			idx += 4;
			return val;
		}

		//UnixTime: Seconds since 01/01/1970
		protected static DateTime ToCSharpTime(ulong unixTime)
		{
			// The result has Unspecified kind, and its time is measured from the 1970 epoch
			// without a time-zone conversion.
			return new DateTime(1970, 1, 1).AddSeconds(unixTime);
		}

		protected static string ToVersionString(uint version)
		{
			var version0 = (version >> 16).ToString();
			var version1 = (version & 0xFFFF).ToString("D2");
			return version0 + "." + version1;
		}

		/// <summary>
		/// Each byte maps directly to one char, and the string ends at the first zero byte, so
		/// "ABC\0..." gives "ABC". idx always advances by the full size.
		/// </summary>
		private static string ReadString(byte[] data, ref int idx, int size)
		{
			var charData = new char[size];
			for (int i = 0; i < size; i++)
				charData[i] = (char)data[idx++];

			var tmp = new string(charData);
			var end = tmp.IndexOf((char)0);
			return end < 0 ? tmp : tmp.Substring(0, end);
		}
	}
}
