/*
 * Base class for uploading firmware images to a device over Modbus through a CsModbus wrapper. It
 * holds the steps the Ethernet, serial and serial-L151 uploaders combine: putting the device into
 * its bootloader (resetDeviceToBoot, EraseBootloader), checking an image header against a device
 * code signature (CheckFirmware), and splitting file bytes into register arrays (cpBytetoUInt16,
 * MemCopyBytesToMB) for writing. NumTxBytes is shared state: cpBytetoUInt16 adds to it, and
 * subclasses reset it and scale it into progress. Progress, positions, errors and the final result
 * reach callers only through the events declared here.
 */
using System;
using System.IO;
using System.Threading;
using ModbusLib;
using NModbus;

namespace Firmware
{

	public abstract class FirmwareUpload
	{
		public FirmwareUpload()
		{
		}

		public FirmwareUpload(CsModbus modbus, FirmwareUploadSettings settings)
		{
			_modbus = modbus;
			_settings = settings;
		}

		/// <summary>
		/// The upper 16 bits become the major number and the lower 16 bits a two-digit minor, so
		/// 0x00030005 gives "3.05" and 0x0001000C gives "1.12".
		/// </summary>
		public static string Codeversion2String(uint version)
		{
			var major = version >> 16;
			var minor = ((ushort)version).ToString("D2");
			return major + "." + minor;
		}

		/// <summary>
		/// Polls the code signature up to nTry times and sleeps timeout ms after each
		/// TimeoutException. It returns the milliseconds elapsed until the first answer, or 0 if
		/// every try timed out; other exceptions propagate.
		/// </summary>
		public int TryToConnect(int nTry, int timeout)
		{
			var start = DateTime.Now;
			while (nTry-- > 0)
			{
				try
				{
					_modbus.GetCodeSignature();
					var timespan = DateTime.Now - start;
					return (int)timespan.TotalMilliseconds;
				}
				catch (TimeoutException)
				{
					Thread.Sleep(timeout);
					continue;
				}
			}

			return 0;
		}

		/// <summary>
		/// The device may reboot before it answers this write, so InvalidOperationException,
		/// TimeoutException and SlaveException are swallowed; any other exception reaches the
		/// caller.
		/// </summary>
		public void resetDeviceToBoot()
		{
			try
			{
				_modbus.writeSecureRegister(SENSOR_UPDATE_MODE_SENS_ADDR, SENSOR_UPDATE_MODE);
			}
			catch (InvalidOperationException)
			{
				// do nothing, because the boot process started already
			}
			catch (TimeoutException)
			{
			}
			catch (SlaveException)
			{
			}
		}


		//   separate 1235 Byte Buffers into 2 Byte Arrays for Uint16 Modbusspace
		protected ushort[] cpBytetoUInt16(byte[] dat, ref int index)
		{
			// Returns the next block starting at index, at most 246 bytes (123 registers),
			// advances index past the bytes used and adds them to NumTxBytes. A 256-byte page
			// takes two calls: 246 bytes, then 10 bytes as 5 registers, leaving index at 256 so
			// the caller's loop ends.
			var BytestoTransfer = dat.Length - index;

			//   ceck if this is the last registerblock. Fill unused data (if neccessary) with padding byte
			if (BytestoTransfer >= MB_MAX_FRAME_DATA_LENGHT)
			{
				var regs = new ushort[MB_MAX_FRAME_DATA_LENGHT / 2];
				NumTxBytes += MB_MAX_FRAME_DATA_LENGHT;
				for (int i = 0; i < MB_MAX_FRAME_DATA_LENGHT / 2; i++)
				{
					regs[i] = ToUInt16(dat, index);
					index += 2;
				}

				return regs;
			}
			if (BytestoTransfer > 0)
			{
				// An odd tail needs one extra register: 5 remaining bytes give 3 registers, the
				// last holding the final byte plus a zero byte, while NumTxBytes counts only the 5
				// real bytes.
				var regs = new ushort[BytestoTransfer / 2 + (BytestoTransfer % 2)];
				NumTxBytes += BytestoTransfer;
				for (int i = 0; i < BytestoTransfer / 2; i++)
				{
					regs[i] = ToUInt16(dat, index);
					index += 2;
				}

				if (((BytestoTransfer % 2) == 1))
				{
					var tmpdat = new byte[2];
					tmpdat[0] = dat[index];
					tmpdat[1] = 0x00; // padding byte

					regs[BytestoTransfer / 2] = ToUInt16(tmpdat, 0);
					index++;
				}

				return regs;
			}
			index = dat.Length;
			return null;
		}

		/// <summary>
		/// USHORT_UNION makes dat[index] the high byte and dat[index+1] the low byte, so on a
		/// little-endian host 0x12, 0x34 gives 0x1234.
		/// </summary>
		protected ushort ToUInt16(byte[] dat, int index)
		{
			var tmp = new USHORT_UNION();
			var i = index;
			tmp.byteVal0 = dat[i++];
			tmp.byteVal1 = dat[i];
			return tmp.ushortVal;
		}


		/// <summary>
		/// ProgramFile.Read also verifies the file checksum, so a corrupt file throws
		/// InvalidFlashFileException before the signatures are compared.
		/// </summary>
		public void CheckFirmware(string firmwarePath, uint signature)
		{
			var pf = new ProgramFile();
			pf.Read(firmwarePath, _settings.HeaderOffset);

			if (signature != pf.Header.CodeSignature)
				throw new InvalidFlashFileException("Chosen file does not fit to device...");
		}

		/// <summary>
		/// Copies n / 4 groups of four bytes into two registers each, in ToUInt16 byte order. For
		/// example, n = 240 fills 120 registers, and bytes left over from n modulo 4 are not
		/// copied.
		/// </summary>
		protected void MemCopyBytesToMB(ref ushort[] des, int idxD, ref byte[] Src, int idxS, uint n)
		{
			for (var i = 0; i < (n / 4); i++)
			{
				des[idxD] = ToUInt16(Src, idxS);
				idxS += 2;
				des[idxD + 1] = ToUInt16(Src, idxS);
				idxS += 2;
				idxD += 2;
			}
		}


		/// <summary>
		/// The bootloader erase may take up to 7 s to answer, so the read timeout is raised for
		/// this one write and restored in finally, even if the write throws.
		/// </summary>
		public void EraseBootloader()
		{
			const int timeout = 7000; //7 Sekunden maximrelevanztime von msp430
			var oldTimeout = _modbus.Interface.GetReadTimeout();
			_modbus.Interface.SetReadTimeout(timeout);
			try
			{
				_modbus.writeSecureRegister(SENSOR_BOOT_MODE_SENS_ADDR, SENSOR_BOOT_MODE);
			}
			catch (InvalidOperationException)
			{
				// This exception is fired, because the sensor will erase the bootloader and therefor the reset packet is not answered.
			}
			finally
			{
				_modbus.Interface.SetReadTimeout(oldTimeout);
			}
		}

		/// <summary>
		/// setFactoryMode and EraseBootloader run outside the try, so their exceptions reach the
		/// caller rather than ReportUpdateException. resetDevice runs whether the write loop
		/// succeeded or failed.
		/// </summary>
		public bool UpdateBootloader(string filePath)
		{
			_modbus.setFactoryMode();
			EraseBootloader();

			bool updateOk = true;
			var pos = 0;
			uint Flash_Address = 0;
			const int numReg = 120;
			var ubData = new ushort[numReg];

			try
			{
				var fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
				try
				{
					var length = fs.Length;
					var percent = (double)1 / length * 100;

					//it´s a ration between the last sector and the file
					//allocate the needed memory
					var lastSector = length / 240;
					//wenn der firmwarefile nicht durch 240 ohne rest teilbar ist muss ein weiterer durchlauf gestartet werden
					if (length % 240 > 0) lastSector++;
					// The buffer is zero-padded to whole 240-byte blocks: a 500-byte file gives
					// lastSector 3 and 720 bytes, of which the last 220 stay zero.
					var data = new byte[lastSector * 240];
					fs.Read(data, 0, (int)fs.Length);

					Flash_Address = FLASHADRESS_BOOTLOADER; // Bootloader

					while (pos < lastSector * 240)
					{
						//daten in Modbusframegröße portionieren
						MemCopyBytesToMB(ref ubData, 0, ref data, pos, 240);
						//daten in flash schreiben
						_modbus.WriteFlash(Flash_Address, ubData);

						pos += 240;
						Flash_Address += 240;

						OnUpdateDataBytePos(pos);
						OnUpdateProgress((int)(percent * pos));
					}
				}
				finally
				{
					if (fs != null)
						fs.Dispose();
				}
			}
			catch (Exception ex)
			{
				updateOk = false;
				OnUpdateException(ex);
			}

			_modbus.resetDevice();
			return updateOk;
		}

		public delegate void ReportUpProgress(int prog);

		public event ReportUpProgress ReportUploadProgress;
		protected virtual void OnUpdateProgress(int prog)
		{
			ReportUploadProgress?.Invoke(prog); // prog is 0...100
		}

		public delegate void ReportSectorPos(int pos);

		public event ReportSectorPos ReportUpdateSectorPos;
		protected virtual void OnUpdateSectorPos(int pos)
		{
			if (ReportUpdateSectorPos != null)
				ReportUpdateSectorPos(pos); // pos is 0...n
		}


		public delegate void ReportDataBytePos(int pos);

		public event ReportDataBytePos ReportUpdateDataBytePos;
		protected virtual void OnUpdateDataBytePos(int pos)
		{
			if (ReportUpdateDataBytePos != null)
				ReportUpdateDataBytePos(pos);
		}

		public delegate void ReportException(Exception ex);

		public event ReportException ReportUpdateException;
		protected virtual void OnUpdateException(Exception ex)
		{
			ReportUpdateException?.Invoke(ex);
		}

		public delegate void ReportUpResult(bool res);

		public event ReportUpResult ReportUploadResult; //true = ok; false=error
		protected virtual void OnUpdateResult(bool res)
		{
			ReportUploadResult?.Invoke(res);
		}

		public delegate void ReportFlashErase(bool state);

		public event ReportFlashErase ReportFlashEraseEvent;
		protected virtual void OnReportFlashErase(bool state)
		{
			if (ReportFlashEraseEvent != null)
				ReportFlashEraseEvent(state); //true = enter erase state; false=leave erase state
		}

		public delegate void ReportEnterBootloader(bool state);

		public event ReportEnterBootloader ReportEnterBootloaderEvent;
		protected virtual void OnEnterBootloader(bool state)
		{
			if (ReportEnterBootloaderEvent != null)
				ReportEnterBootloaderEvent(state);
		}

		/// <summary>
		/// The explicit layout overlays both bytes on ushortVal, with byteVal0 at offset 1, so on a
		/// little-endian host byteVal0 is the high byte.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
		protected struct USHORT_UNION
		{
			[System.Runtime.InteropServices.FieldOffset(1)]
			public byte byteVal0;
			[System.Runtime.InteropServices.FieldOffset(0)]
			public byte byteVal1;
			[System.Runtime.InteropServices.FieldOffset(0)]
			public ushort ushortVal;
		}

		protected const byte MB_MAX_FRAME_DATA_LENGHT = 0xf6;  // 246 bytes data, 

		protected const ushort SENSOR_UPDATE_MODE_SENS_ADDR = 64452;
		protected const ulong SENSOR_UPDATE_MODE = 0;
		protected const ushort SENSOR_BOOT_MODE_SENS_ADDR = 60496;
		protected const uint SENSOR_BOOT_MODE = 0x4F50454E;
		protected const uint FLASHADRESS_BOOTLOADER = 0x08000000;

		/// <summary>
		/// Register addresses that the serial uploaders write to as bootloader commands: erase
		/// pages, select a page or sector, load the RAM buffer, and store the buffer to flash.
		/// </summary>
		protected const ushort BOOTMENUERASEFLASHMAGICWORD = 61000;
		protected const ushort BOOTMENURECVBOOTMAGICWORD = 61010;
		protected const ushort BOOTMENURECVRAMBUFFER = 61020;
		protected const ushort BOOTMENUSTOREBUFTOFLASHMAGICWORD = 61030;

		protected CsModbus _modbus;
		protected FirmwareUploadSettings _settings;

		/// <summary>
		/// Running count of payload bytes produced by cpBytetoUInt16; the serial uploaders reset it
		/// per upload and multiply it by their per-byte percentage.
		/// </summary>
		protected int NumTxBytes;

		public abstract void Upload(string filePath, int ReadTOut = 0, int WriteTOut = 0);

		public abstract void UploadPrepare(int ReadTOut = 0, int WriteTOut = 0);

		public abstract bool UploadProcess(string filePath, int ReadTOut = 0, int WriteTOut = 0);
	}
}
