/*
 * Settings of the program that are kept between runs (an XML file in the user's application data
 * folder, written on each change): the manual calibration's wait and sample time (seconds) and the
 * folder of the last calibration file.
 */
using System;
using System.IO;
using Utilities;

namespace Sensor_Service_Software.Settings
{
    public class ProgramSettings : Settings<ProgramSettings>
    {
        private static ProgramSettings _instance;
        private int _CalibWaitTime = 300;
        private int _CalibSampleTime = 30;
        private string _CalibrationPath = string.Empty;

        private static readonly string FilePath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Sensor_Service_Software", "ProgramSettings.xml");

        public static ProgramSettings Instance
        {
            get
            {
                if (_instance == null)
                    _instance = File.Exists(FilePath) ? Load(FilePath, FileAccess.Read) : new ProgramSettings();
                return _instance;
            }
        }

        public int CalibWaitTime
        {
            get { return _CalibWaitTime; }
            set { _CalibWaitTime = value; Store(); }
        }

        public int CalibSampleTime
        {
            get { return _CalibSampleTime; }
            set { _CalibSampleTime = value; Store(); }
        }

        public string CalibrationPath
        {
            get { return _CalibrationPath; }
            set { _CalibrationPath = value; Store(); }
        }

        private void Store()
        {
            if (this != _instance)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            Save(FilePath);
        }
    }
}
