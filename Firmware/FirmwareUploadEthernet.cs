/*
 * Uploads an image over Ethernet into the device's external flash. Upload first checks the file
 * header against the application's code signature. It then erases every external-flash block the
 * file touches and writes the file in 240-byte packages from address 0, with that phase covering
 * the first 50 percent of progress. Finally it switches to factory mode, asks the device to reboot
 * into its bootloader, and reports the result event. UploadPrepare and UploadProcess are not
 * supported here.
 */
using System;
using System.IO;
using System.Threading;
using ModbusLib;
using NModbus;
using System.IO.Ports;

namespace Firmware
{
	public class FirmwareUploadEthernet : FirmwareUpload
	{
		public FirmwareUploadEthernet(CsModbus modbus, FirmwareUploadSettings settings) : base(modbus, settings)
		{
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
			bool updateOk = true;
			int pos = 0;
			int lastSector;
			uint address = 0;
			ushort[] rawData = new ushort[PACKAGE_DATA_SIZE / 2];
			double percent;
			uint waitSteps = 0;

			try
			{
				OnEnterBootloader(true);
				CheckFirmware(filePath, _modbus.GetCodeSignatureApp());
				OnEnterBootloader(false);

				OnReportFlashErase(true);
				var fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
				try
				{
					// Scaled to 50, so writing a 480-byte file ends at 50 percent and the
					// reconnect wait supplies the rest.
					percent = (double)1 / fs.Length * 50;

					var packages = fs.Length / PACKAGE_DATA_SIZE;
					if (fs.Length % PACKAGE_DATA_SIZE > 0)
						packages++;
					var data = new byte[packages * PACKAGE_DATA_SIZE];
					fs.Read(data, 0, (int)fs.Length);

					// One erase per block: with a 4096-byte block size, a 5000-byte file erases
					// blocks at addresses 0 and 4096.
					lastSector = (int)(fs.Length / _settings.ExternalFlashBlocksize);
					if (fs.Length % _settings.ExternalFlashBlocksize != 0) lastSector++;

					if (lastSector > 0)
					{
						for (uint i = 0; i < lastSector; i++)
						{
							address = i * (uint)_settings.ExternalFlashBlocksize;
							_modbus.EraseExtFlash(address, 1);
						}
					}
					OnReportFlashErase(false);
					address = 0;

					while (pos < packages * PACKAGE_DATA_SIZE)
					{
						MemCopyBytesToMB(ref rawData, 0, ref data, pos, PACKAGE_DATA_SIZE);
						_modbus.WriteExtFlash(address, rawData);

						OnUpdateDataBytePos(pos);
						OnUpdateSectorPos(pos);

						pos += PACKAGE_DATA_SIZE;
						address += PACKAGE_DATA_SIZE;

						OnUpdateProgress((int)(percent * pos));
					}
					_modbus.setFactoryMode();

					// resetDeviceToBoot already swallows the usual reboot exceptions, so this wait
					// branch runs only when some other exception escapes it. After a normal
					// return, the method goes straight to the result event.
					try
					{
						resetDeviceToBoot();
					}
					catch
					{
						// WaitTime for external Device BlueNet
						DateTime startTime = DateTime.Now;
						TimeSpan runtime;
						int sWaitConnction = 30;
						int progessComplete = (int)(percent * pos); // rest of progress 
						double progPerStep = (double)1 / sWaitConnction * 50;

						waitSteps = 0;
						// Waits up to 30 one-second steps for the link to drop, adding 50/30
						// (about 1.67) percent per step on top of the writing progress.
						while (_modbus.Interface.GetConnectionStatus() && waitSteps < sWaitConnction)
						{
							Thread.Sleep(1000);
							waitSteps++;
							OnUpdateProgress((int)(progessComplete + progPerStep * waitSteps));
						}

						startTime = DateTime.Now;

						// Ends when the link is back, when waitSteps reaches 50, or after 20 s;
						// only the last case marks the upload as failed.
						while (!_modbus.Interface.GetConnectionStatus() && waitSteps < 50)
						{
							runtime = DateTime.Now - startTime;
							if (runtime.TotalSeconds > 20)
							{
								updateOk = false;
								break;// can't reconnect within 20sec
							}

							waitSteps++;
							OnUpdateProgress((int)(progessComplete + progPerStep * waitSteps));
						}

						// jump to 100%
						OnUpdateProgress(100);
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

			OnUpdateResult(updateOk);
		}

		const int PACKAGE_DATA_SIZE = 240;
	}
}
