/*
 * Uploads an image over a serial line to a device whose bootloader works in 4096-byte sectors
 * numbered from 2. Upload reboots the device into the bootloader, waits 7 s and reads its code
 * signature. It then checks that signature against bytes inside the first sector, erases the
 * needed 256-byte pages, and sends each sector as select, buffer-fill and store commands through
 * WriteSectorAddress and the base cpBytetoUInt16. A final partial sector is zero-padded and sent
 * whole. UploadPrepare and UploadProcess are not supported here.
 */
using System;
using System.IO;
using System.Threading;
using ModbusLib;
using System.IO.Ports;

namespace Firmware
{
	public class FirmwareUploadSerialL151 : FirmwareUpload
	{
		public FirmwareUploadSerialL151()
		{
		}

		public FirmwareUploadSerialL151(CsModbus modbus, SerialPort serialPort, FirmwareUploadSettings settings) :
			base(modbus, settings)
		{
			_serialPort = serialPort;
		}

		public override void UploadPrepare(int ReadTOut = 0, int WriteTOut = 0)
		{
			throw new NotSupportedException();
		}

		public override bool UploadProcess(string filePath, int ReadTOut = 0, int WriteTOut = 0)
		{
			throw new NotSupportedException();
		}

		public override void Upload(string filePath, int ReadTOut = 0, int WriteTOut = 0)
		{
			uint codesignature;
			var i = 0;
			var sector = 0;
			int lastSector;
			var sectorData = new byte[SECTOR_BYTE_SIZE];
			var lastSectorSize = 0;
			bool firstFlash = true;
			byte[] CodeSig;
			var SectorAddress = new ushort[1];
			var pages = new ushort[1];
			NumTxBytes = 0;
			bool updateOk = true;


			try
			{
				var fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
				try
				{
					OnEnterBootloader(true);

					var percent = (double)1 / fs.Length * 100;

					lastSector = (int)(fs.Length / SECTOR_BYTE_SIZE);
					lastSectorSize = (int)(fs.Length % SECTOR_BYTE_SIZE);

					resetDeviceToBoot();
					Thread.Sleep(7000);
					codesignature = _modbus.GetCodeSignature();

					OnEnterBootloader(false);

					OnReportFlashErase(true);


					while (sector < lastSector)
					{
						SectorAddress[0] = (ushort)(sector + SECTOR_OFFSET);

						OnUpdateSectorPos(SectorAddress[0] - 1);
						fs.Read(sectorData, 0, SECTOR_BYTE_SIZE);

						// Runs inside the full-sector loop, so a file smaller than 4096 bytes
						// skips both the signature check and the erase command.
						if (firstFlash) // check if application fits to device
						{
							// The four bytes at offset 260 of the first sector must equal the
							// signature's BitConverter bytes, which are little-endian on a
							// little-endian host. On a mismatch the device is reset again and the
							// upload stops.
							var SigAdress = 260;
							firstFlash = false;
							CodeSig = BitConverter.GetBytes(codesignature);
							int j;
							for (j = 0; j < 4; j++)
							{
								if (CodeSig[j] != sectorData[SigAdress])
								{
									resetDeviceToBoot();
									throw new InvalidFlashFileException("Chosen file does not fit to device...");
								}

								SigAdress++;
							}

							// A sector holds 16 pages of 256 bytes, and a partial last sector adds
							// a whole 16 pages: a 10000-byte file gives 2 sectors plus 1808 bytes,
							// so 48 pages.
							pages[0] = (ushort)(lastSector * SECTOR_BYTE_SIZE / PAGE_BYTE_SIZE);
							if (lastSectorSize != 0)
								pages[0] += 16;

							WriteSectorAddress(BOOTMENUERASEFLASHMAGICWORD, pages);	// the bootloader requires the pagecount also...
							Thread.Sleep(5);
						}
						i = 0;

						WriteSectorAddress(BOOTMENURECVBOOTMAGICWORD, SectorAddress);										//zu schreibende Boot-Sector addresse

						// A 4096-byte sector goes out as 16 blocks of 246 bytes plus one block of
						// 160 bytes.
						while (i < sectorData.Length)             //daten zum speicher mit magigwort zuschreiben
						{
							OnUpdateDataBytePos(i);
							var dataBuffer = cpBytetoUInt16(sectorData, ref i);

							OnUpdateProgress((int)(percent * NumTxBytes));
							_modbus.Interface.WriteMultipleRegisters(BOOTMENURECVRAMBUFFER, dataBuffer); 					//Datenpakete schreiben
						}
						WriteSectorAddress(BOOTMENUSTOREBUFTOFLASHMAGICWORD, SectorAddress);                             //schreibbuffer in sector schreiben (so das auch daten verified werden)

						sector++;
					}
					OnReportFlashErase(false);



					if (lastSectorSize > 0)
					{
						OnUpdateSectorPos(SectorAddress[0]);
						SectorAddress[0] = (ushort)(lastSector + SECTOR_OFFSET);    //letzte Flashsectoradresse

						for (var j = 0; j < SECTOR_BYTE_SIZE; j++) sectorData[j] = 0x00;   //buffer löschen

						fs.Read(sectorData, 0, lastSectorSize);
						i = 0;

						WriteSectorAddress(BOOTMENURECVBOOTMAGICWORD, SectorAddress);                                    //zu schreibende Boot-Sector addresse


						while (i < sectorData.Length)             //daten zum speicher mit magigwort zuschreiben
						{
							OnUpdateDataBytePos(i);
							var dataBuffer = cpBytetoUInt16(sectorData, ref i);
							_modbus.Interface.WriteMultipleRegisters(BOOTMENURECVRAMBUFFER, dataBuffer); 					//Datenpakete schreiben
							OnUpdateProgress((int)(percent * NumTxBytes));
						}
						WriteSectorAddress(BOOTMENUSTOREBUFTOFLASHMAGICWORD, SectorAddress);                             //schreibbuffer in sector schreiben (so das auch daten verified werden)
					}
					resetDeviceToBoot();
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

			OnUpdateResult(updateOk);
		}

		private void WriteSectorAddress(ushort address, ushort[] SectorAddress)
		{
			var oldTimeout = _modbus.Interface.GetReadTimeout();
			// Bootloader commands may take longer to answer than a normal request, so a 5 s read
			// timeout applies to this write only and is restored afterwards.
			_modbus.Interface.SetReadTimeout(5000);

			try
			{
				_modbus.Interface.WriteMultipleRegisters(address, SectorAddress);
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

		SerialPort _serialPort;

		const int SECTOR_BYTE_SIZE = 0x1000;
		const int PAGE_BYTE_SIZE = 0x100;
		const byte SECTOR_OFFSET = 2;

	}
}
