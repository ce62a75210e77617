/*
 * Builds flash files in a temporary folder and runs ProgramFile and each firmware uploader against
 * a StandIn sensor that logs every Modbus write. FlashFile makes files whose header and word sum
 * the readers accept. Registers turns a file into the register stream an upload should send. Sent
 * and Addresses split the StandIn's write log by address, so each test can compare both the call
 * sequence and the payload. Events captures the uploader's events, so steps, progress counts and
 * errors are checked alongside the writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Firmware;
using SensorData;
using Xunit;

namespace SensorService.Tests
{
    public class FirmwareTests : IDisposable
    {
        private const uint FoSignature = 0x0502;
        /// <summary>
        /// xUnit constructs the class once per test, so each test gets a fresh folder, and Dispose
        /// removes it again.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("firmware").FullName;

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>A flash file: a byte pattern with the header at the offset, its 32-bit word sum zero.</summary>
        internal string FlashFile(string name, int size, int headerOffset, uint signature, uint length = 0)
        {
            var data = new byte[size];
            // The i * 7 + 3 pattern keeps neighbouring bytes different, so a misplaced or
            // byte-swapped register shows up in the payload comparisons.
            for (int i = 0; i < size; i++)
                data[i] = (byte)(i * 7 + 3);
            // The header window is 0x74 bytes: five 32-bit fields (20 bytes) plus text fields of
            // 16, 16, 16 and 48 bytes (96). BinaryWriter writes them little-endian, and the
            // fixed-size stream throws rather than write past the window.
            var header = new BinaryWriter(new MemoryStream(data, headerOffset, 0x74));
            // A nonzero length lets a test give a header length that disagrees with the real file
            // size.
            header.Write(length == 0 ? (uint)size : length);
            // The checksum field stays zero while the sum is taken and is overwritten below.
            header.Write(0u);
            header.Write(signature);
            header.Write(0x00010005u);
            header.Write(1700000000u);
            foreach (var (text, chars) in new[] { ("FO-App", 16), ("Jan 02 2024", 16), ("12:00:00", 16), ("(c) test", 48) })
                header.Write(Encoding.ASCII.GetBytes(text.PadRight(chars, '\0')));
            // The sum runs over every little-endian 32-bit word, so size must be a multiple of 4
            // or ToUInt32 runs past the end. Writing 0 - sum into the zeroed checksum field makes
            // the wrapped total exactly zero.
            uint sum = 0;
            for (int i = 0; i < size; i += 4)
                sum += BitConverter.ToUInt32(data, i);
            BitConverter.TryWriteBytes(data.AsSpan(headerOffset + 4), 0u - sum);
            return Write(name, data);
        }

        private string Write(string name, byte[] data)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        /// <summary>The file's bytes as the uploaders send them: two a register, high byte first, zero padded.</summary>
        private static ushort[] Registers(string path, int paddedSize)
        {
            // paddedSize must be at least the file length, or CopyTo throws. The extra bytes stay
            // zero, as in a padded last page. For example, a 1100-byte file padded to 1536 bytes
            // ends in 436 zero bytes and gives 768 registers.
            var data = new byte[paddedSize];
            File.ReadAllBytes(path).CopyTo(data, 0);
            return Enumerable.Range(0, paddedSize / 2).Select(i => (ushort)(data[2 * i] << 8 | data[2 * i + 1])).ToArray();
        }

        /// <summary>
        /// skip drops the same number of leading registers from every matching write, for writes
        /// that carry address words before the data.
        /// </summary>
        private static ushort[] Sent(StandIn standIn, ushort address, int skip = 0) =>
            standIn.Sensor.Writes.Where(w => w.Address == address).SelectMany(w => w.Data.Skip(skip)).ToArray();

        /// <summary>
        /// Joins the addresses of all writes in order, so one string compares the whole call
        /// sequence.
        /// </summary>
        private static string Addresses(StandIn standIn) => string.Join(" ", standIn.Sensor.Writes.Select(w => w.Address));

        /// <summary>What a caller sees through the uploader's events.</summary>
        private sealed class Events
        {
            public readonly List<int> Progress = new List<int>();
            public readonly List<Exception> Errors = new List<Exception>();
            public readonly List<bool> Results = new List<bool>();
            public readonly List<string> Steps = new List<string>();
            public readonly List<int> BytePositions = new List<int>();

            public Events(FirmwareUpload upload)
            {
                upload.ReportUploadProgress += Progress.Add;
                upload.ReportUpdateException += Errors.Add;
                upload.ReportUploadResult += Results.Add;
                upload.ReportEnterBootloaderEvent += state => Steps.Add("boot " + state);
                upload.ReportFlashEraseEvent += state => Steps.Add("erase " + state);
                upload.ReportUpdateDataBytePos += BytePositions.Add;
            }
        }

        [Fact]
        public void ProgramFileReadsTheHeaderAndRejectsCorruptFiles()
        {
            var file = new ProgramFile();
            file.Read(FlashFile("app.bin", 512, 0x100, FoSignature), 0x100);
            Assert.Equal((512u, FoSignature, "1.05", "FO-App", "(c) test"),
                (file.Header.Length, file.Header.CodeSignature, file.Header.CodeVersionString, file.Header.ProjectName, file.Header.CopyRight));
            // The header's timestamp 1700000000 is expected to read as this date.
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20), file.Header.PackDateW);

            byte[] wrongSum = File.ReadAllBytes(FlashFile("sum.bin", 512, 0x100, FoSignature));
            wrongSum[0] ^= 1;
            // The first file ends at 0x120, before the 0x74-byte header at 0x100 does. The second
            // keeps a zero sum but claims 1024 bytes for a 512-byte file. The third has one
            // flipped bit, so its word sum is no longer zero.
            var corrupt = new[]
            {
                (Write("small.bin", new byte[0x120]), "too small"),
                (FlashFile("length.bin", 512, 0x100, FoSignature, 1024), "length"),
                (Write("sum.bin", wrongSum), "crc"),
            };
            foreach (var (path, reason) in corrupt)
                Assert.Contains(reason, Assert.Throws<InvalidFlashFileException>(() => new ProgramFile().Read(path, 0x100)).Message);
        }

        [Fact]
        public void SerialUploadReconnectsErasesAndWritesEachPage()
        {
            using var standIn = StandIn.Rtu();
            standIn.Sensor.Preset(60014, (ushort)FoSignature, 0);   // the bootloader's word order: low word first
            var settings = new FirmwareUploadSettings { HeaderOffset = 0x100, Baudrate = 115200, WordOrder = eMbWordOrder.WORD_ORDER_LE, Pagesize = 512, StartPage = 4 };
            var upload = new FirmwareUploadSerial(standIn.Modbus, standIn.SerialPort, settings);
            var events = new Events(upload);
            Directory.CreateDirectory(Path.Combine(_folder, "BOOT"));   // an application file in a folder named like a bootloader file
            // 1100 bytes at 512 bytes a page give three pages, numbered from StartPage 4.
            string path = FlashFile(Path.Combine("BOOT", "FO_App.bin"), 1100, 0x100, FoSignature);

            upload.Upload(path);

            Assert.Empty(events.Errors);
            Assert.Equal(new[] { true }, events.Results);
            Assert.Equal(new[] { "boot True", "boot False", "erase True", "erase False" }, events.Steps);
            Assert.Equal(9, events.Progress.Count);   // one a data write
            Assert.Equal((115200, true), (standIn.SerialPort.BaudRate, standIn.SerialPort.IsOpen));
            string page = "61010 61020 61020 61020 61030";
            // Expected order: 60040 and 64452, then 61000 once, then five writes per page, then
            // 64452 again. No 60496 or 63000 writes appear, so the folder name did not turn this
            // into a boot upload.
            Assert.Equal($"60040 64452 61000 {page} {page} {page} 64452", Addresses(standIn));
            // 61000 is expected to receive 4 * 512 = 2048 followed by 3, the number of pages.
            Assert.Equal(new ushort[] { 4 * 512, 3 }, Sent(standIn, 61000));
            Assert.Equal(new ushort[] { 4, 5, 6 }, Sent(standIn, 61030));
            // The three 61020 writes of each page together carry the whole file, with its last
            // page zero-padded up to 1536 bytes.
            Assert.Equal(Registers(path, 3 * 512), Sent(standIn, 61020));
        }

        [Fact]
        public void SerialUploadOfABootFileWritesTheBootloaderFlash()
        {
            using var standIn = StandIn.Rtu();
            var upload = new FirmwareUploadSerial(standIn.Modbus, standIn.SerialPort, new FirmwareUploadSettings { HeaderOffset = 0x100 });
            var events = new Events(upload);
            string path = FlashFile("FO_BOOT.bin", 500, 0x100, FoSignature);

            upload.Upload(path);

            Assert.Empty(events.Errors);
            Assert.Equal(new[] { true }, events.Results);
            // 500 bytes go to 63000 in 240-byte pieces, so there are three writes, 720 bytes once
            // padded.
            Assert.Equal("60040 60496 63000 63000 63000 60042", Addresses(standIn));
            Assert.Equal(new ushort[] { 0x4F50, 0x454E }, Sent(standIn, 60496));
            // Each 63000 write starts with two words, 0x0800 and then the byte offset, which grows
            // by 240 per write.
            Assert.Equal(new ushort[] { 0x0800, 0, 0x0800, 240, 0x0800, 480 },
                standIn.Sensor.Writes.Where(w => w.Address == 63000).SelectMany(w => w.Data.Take(2)));
            // Skipping those two words per write leaves only file data to compare.
            Assert.Equal(Registers(path, 720), Sent(standIn, 63000, 2));
            Assert.Equal(3, events.Progress.Count);
        }

        [Fact]
        public void SerialL151UploadChecksTheSignatureInTheFileAndWritesEachSector()
        {
            using var standIn = StandIn.Rtu();
            // This preset puts the signature in the second register, the reverse of the serial
            // test's preset.
            standIn.Sensor.Preset(60014, 0, (ushort)FoSignature);
            var upload = new FirmwareUploadSerialL151(standIn.Modbus, standIn.SerialPort, new FirmwareUploadSettings());
            var events = new Events(upload);
            // L151 finds the signature at byte 260: a header at 0xFC puts it there
            string path = FlashFile("FO_L151.bin", 0x1000 + 0x100, 0xFC, FoSignature);

            upload.Upload(path);

            Assert.Empty(events.Errors);
            Assert.Equal(new[] { true }, events.Results);
            Assert.Equal(new[] { "boot True", "boot False", "erase True", "erase False" }, events.Steps);
            // Each sector takes one 61010 write, seventeen 61020 writes and one 61030 write, so
            // two sectors give 34 progress events.
            string sector = "61010" + string.Concat(Enumerable.Repeat(" 61020", 17)) + " 61030";
            Assert.Equal($"64452 61000 {sector} {sector} 64452", Addresses(standIn));
            Assert.Equal(34, events.Progress.Count);
            // With default settings, 61000 is expected to receive a single value, 32.
            Assert.Equal(new ushort[] { 32 }, Sent(standIn, 61000));
            Assert.Equal(new ushort[] { 2, 3 }, Sent(standIn, 61030));
            Assert.Equal(Registers(path, 0x2000), Sent(standIn, 61020));
        }

        [Fact]
        public void EthernetUploadErasesAndWritesTheExternalFlash()
        {
            using var standIn = StandIn.Tcp();
            standIn.Sensor.Preset(60016, 0, (ushort)FoSignature);
            // With 256-byte blocks, a 600-byte file needs three external-flash blocks.
            var upload = new FirmwareUploadEthernet(standIn.Modbus, new FirmwareUploadSettings { HeaderOffset = 0x100, ExternalFlashBlocksize = 256 });
            var events = new Events(upload);
            string path = FlashFile("FO_App.bin", 600, 0x100, FoSignature);

            upload.Upload(path);

            Assert.Empty(events.Errors);
            Assert.Equal(new[] { true }, events.Results);
            Assert.Equal("63400 63400 63400 63200 63200 63200 60040 64452", Addresses(standIn));
            // Each erase write is three registers: 0, the block's byte offset (0, 256 or 512),
            // then 1.
            Assert.Equal(new ushort[] { 0, 0, 1, 0, 256, 1, 0, 512, 1 }, Sent(standIn, 63400));
            // Each 63200 write is 122 registers. Dropping the first two of each leaves 120 data
            // registers (240 bytes), so three writes cover the 720-byte padded file.
            Assert.Equal(Registers(path, 720), Sent(standIn, 63200).Where((_, i) => i % 122 >= 2));
            // The reported byte positions are the file offsets of the three data writes.
            Assert.Equal(new[] { 0, 240, 480 }, events.BytePositions);
            Assert.Equal(3, events.Progress.Count);
        }

        [Fact]
        public void AFileForAnotherSensorIsReportedAndNothingIsWritten()
        {
            using var standIn = StandIn.Tcp();
            // 0x0501 differs from the file's 0x0502 signature.
            standIn.Sensor.Preset(60016, 0, 0x0501);
            var upload = new FirmwareUploadEthernet(standIn.Modbus, new FirmwareUploadSettings { HeaderOffset = 0x100, ExternalFlashBlocksize = 256 });
            var events = new Events(upload);

            upload.Upload(FlashFile("FO_App.bin", 600, 0x100, FoSignature));

            Assert.IsType<InvalidFlashFileException>(Assert.Single(events.Errors));
            Assert.Equal(new[] { false }, events.Results);
            // The write log is empty, so the mismatch is reported before anything is erased.
            Assert.Empty(standIn.Sensor.Writes);
        }
    }
}
