/*
 * Per-device upload parameters that the uploaders and header parsing read.
 */
using SensorData;

namespace Firmware
{
	public class FirmwareUploadSettings
	{
		public int HeaderOffset;


		public int Baudrate;
		public eMbWordOrder WordOrder;
		public int Pagesize;
		public int StartPage;

		public int ExternalFlashBlocksize;
	}
}
