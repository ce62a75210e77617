/*
 * Uploads an image over a serial line to a device bootloader that is driven through the BOOTMENU
 * command registers. UploadPrepare enters the bootloader. UploadProcess then reopens the port with
 * the bootloader's baud rate and word order, checks the file against the bootloader's code
 * signature, erases the needed pages, and sends each page as select, buffer-fill and store
 * commands. Upload chooses between this path and the base UpdateBootloader by file name. The
 * optional read and write timeouts are saved in UploadPrepare and restored in UploadProcess, so
 * the two must be called in that order with the same values.
 */
using System;
using System.IO;
using ModbusLib;
using SensorData;
using System.IO.Ports;
using System.Threading;

namespace Firmware
{
	public class FirmwareUploadSerial : FirmwareUpload
	{
		public FirmwareUploadSerial()
		{
		}

		public FirmwareUploadSerial(CsModbus modbus, SerialPort serialPort, FirmwareUploadSettings settings) :
			base(modbus, settings)
		{
			_serialPort = serialPort;
		}

		public override void UploadPrepare(int ReadTOut = 0, int WriteTOut = 0)
		{
			OnEnterBootloader(true);

			// Timeouts are overridden only when both are positive; otherwise the interface keeps
			// its current values and the backups stay unset.
			if (ReadTOut > 0 && WriteTOut > 0)
			{
				ReadTOut_backup = _modbus.Interface.GetReadTimeout();
				WriteTOut_backup = _modbus.Interface.GetWriteTimeout();
				_modbus.Interface.SetReadTimeout(ReadTOut);
				_modbus.Interface.SetWriteTimeout(WriteTOut);
			}
			try
			{
				_modbus.setFactoryMode();
				resetDeviceToBoot();
			}
			catch
			{
			}
		}

		public override bool UploadProcess(string filePath, int ReadTOut = 0, int WriteTOut = 0)
		{
			bool UpdateOk = true;
			var pos = 0;
			var lastSector = 0;
			var lastPageCount = 0;

			ushort[] ubRegData = new ushort[1];
			var frame = new byte[_settings.Pagesize];

			NumTxBytes = 0;
			baudrate = _serialPort.BaudRate;
			Wordorder = _modbus.WordOrder;
			try
			{
				var fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
				try
				{
					var percent = (double)1 / fs.Length * 100;

					lastSector = (int)(fs.Length / _settings.Pagesize);
					lastPageCount = (int)(fs.Length % _settings.Pagesize);

					// The serial port passed in by the caller is closed and reopened here at
					// _settings.Baudrate, so the caller's port is left at the bootloader speed.
					if (_serialPort.IsOpen) _serialPort.Close();

					_modbus.WordOrder = _settings.WordOrder;
					_serialPort.BaudRate = _settings.Baudrate;
					_serialPort.Open();

					//es kann vorkommen dass der msp nicht erreichbar ist weil die Baudrate als BL noch nicht eingestellt ist.

					TryToConnect(10, 500); //hinweiss: wordorder ist nach connect wieder default
					if (ReadTOut > 0 && WriteTOut > 0)
						Thread.Sleep(3000);
					else
						Thread.Sleep(1500); //200Baud und hälfte usw //writemulties bestätigen erst wenn FLASH oder RAM funktion komplett abgeschlossen sind

					CheckFirmware(filePath, _modbus.GetCodeSignature());

					OnEnterBootloader(false);

					OnReportFlashErase(true);
					// Partial pages count as whole pages: a 1300-byte file with a 512-byte
					// Pagesize gives 2 full pages plus 276 bytes, so 3 pages are erased from
					// StartPage.
					ushort erasenumber = (ushort)lastSector;
					if (lastPageCount > 0) erasenumber++;

					ErasePages((ushort)_settings.StartPage, erasenumber);
					OnReportFlashErase(false);

					while (pos < lastSector)
					{
						ubRegData[0] = (ushort)(pos + _settings.StartPage);    //Flash Page to write
						OnUpdateSectorPos(ubRegData[0] - 1);
						fs.Read(frame, 0, _settings.Pagesize);
						// Each page is sent as three steps: select the page number, stream the
						// bytes into the RAM buffer in blocks of up to 246, then store the buffer
						// to that page.
						_modbus.Interface.WriteMultipleRegisters(BOOTMENURECVBOOTMAGICWORD, ubRegData);
						int PTR = 0;
						while (PTR < frame.Length)
						{
							OnUpdateDataBytePos(PTR);
							var aData = cpBytetoUInt16(frame, ref PTR);
							OnUpdateProgress((int)(percent * NumTxBytes));
							_modbus.Interface.WriteMultipleRegisters(BOOTMENURECVRAMBUFFER, aData);
						}
						_modbus.Interface.WriteMultipleRegisters(BOOTMENUSTOREBUFTOFLASHMAGICWORD, ubRegData);
						pos++;
					}
					if (lastPageCount > 0)
					{
						OnUpdateSectorPos(ubRegData[0]);
						ubRegData[0] = (ushort)(pos + _settings.StartPage);    //letzter Flash Block Adresse

						int i;
						// The last page is zero-filled to the full Pagesize and sent whole, so
						// NumTxBytes also counts the padding.
						for (i = 0; i < _settings.Pagesize; i++)
						{
							frame[i] = 0x00;   //buffer löschen
						}
						fs.Read(frame, 0, lastPageCount);
						_modbus.Interface.WriteMultipleRegisters(BOOTMENURECVBOOTMAGICWORD, ubRegData);
						int PTR = 0;
						while (PTR < frame.Length)
						{
							var aData = cpBytetoUInt16(frame, ref PTR);
							_modbus.Interface.WriteMultipleRegisters(BOOTMENURECVRAMBUFFER, aData);
							OnUpdateProgress((int)(percent * NumTxBytes));
						}
						_modbus.Interface.WriteMultipleRegisters(BOOTMENUSTOREBUFTOFLASHMAGICWORD, ubRegData);
					}
					resetDeviceToBoot();

					if (ReadTOut > 0 && WriteTOut > 0)
					{
						_modbus.Interface.SetReadTimeout(ReadTOut_backup);
						_modbus.Interface.SetWriteTimeout(WriteTOut_backup);
					}
					else
						_modbus.Interface.SetReadTimeout(1000);
				}
				finally
				{
					if (fs != null)
						fs.Dispose();
				}
			}
			catch (Exception ex)
			{
				UpdateOk = false;
				OnUpdateException(ex);
			}
			finally
			{
				// This restore repeats the one in the try so the timeouts are reset even after an
				// exception. Without caller timeouts, the read timeout is set to 1000 ms.
				Thread.Sleep(500);
				if (ReadTOut > 0 && WriteTOut > 0)
				{
					_modbus.Interface.SetReadTimeout(ReadTOut_backup);
					_modbus.Interface.SetWriteTimeout(WriteTOut_backup);
				}
				else
					_modbus.Interface.SetReadTimeout(1000);
			}

			return UpdateOk;
		}

		public override void Upload(string filePath, int ReadTOut = 0, int WriteTOut = 0)
		{
			var res = false;
			// The name test is case-sensitive: any file name containing "BOOT" goes to
			// UpdateBootloader instead of the prepare and process steps. The result event fires on
			// both paths.
			if (!Path.GetFileName(filePath).Contains(BOOT_FNAME))
			{
				UploadPrepare(ReadTOut, WriteTOut);
				res = UploadProcess(filePath, ReadTOut, WriteTOut);
			}
			else
			{
				res = UpdateBootloader(filePath);
			}
			OnUpdateResult(res);
		}

		private void ErasePages(ushort startAddress, ushort number)
		{
			const int TIMEOUT = 7000; //7 Sekunden maximrelavanztime von msp
			var oldTimeout = _modbus.Interface.GetReadTimeout();
			_modbus.Interface.SetReadTimeout(TIMEOUT);
			ushort[] ubRegData = new ushort[2];

			// The start is sent as a byte address truncated to 16 bits; for example, StartPage 8
			// with a 512-byte Pagesize gives 4096.
			ubRegData[0] = (ushort)(startAddress * _settings.Pagesize);
			ubRegData[1] = number;

			try
			{
				_modbus.Interface.WriteMultipleRegisters(BOOTMENUERASEFLASHMAGICWORD, ubRegData);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				_modbus.Interface.SetReadTimeout(oldTimeout);
			}
		}

		const string BOOT_FNAME = "BOOT";

		SerialPort _serialPort;
		int ReadTOut_backup;
		int WriteTOut_backup;
		eMbWordOrder Wordorder;
		int baudrate;
	}
}
