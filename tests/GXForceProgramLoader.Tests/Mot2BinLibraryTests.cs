/*
 * Checks Mot2BinLibrary against small Motorola S-record files that MotWriter builds in a temp
 * folder made for each test. Analyze loads the records that fall between a top and a bottom
 * address. Read hands the image out in chunks until EndOfData, and the length, sum and
 * bottom-address queries are checked against worked numbers. Separate tests cover records outside
 * the range, gaps, FF padding past the data, a bad checksum and the mode selected by Analyze's
 * extra size and flag arguments.
 */
using System;
using System.IO;
using System.Linq;
using Mot2Bin;
using Xunit;

namespace GXForceProgramLoader.Tests
{
    public class Mot2BinLibraryTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "mot2bin-" + Guid.NewGuid().ToString("N"));

        public Mot2BinLibraryTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        private string Mot(params string[] records)
        {
            // A new GUID per call lets one test write several files without clashes.
            string path = Path.Combine(m_Folder, Guid.NewGuid().ToString("N") + ".mot");
            // The records sit between a fixed header record and an S9 end record, as
            // MotWriter.Write also lays them out.
            File.WriteAllLines(path, new[] { "S00600004844521B" }.Concat(records).Concat(new[] { "S9030000FC" }));
            return path;
        }

        private static byte[] ReadAll(Mot2BinLibrary library, int size)
        {
            var image = new System.Collections.Generic.List<byte>();
            // Read pads with FF past the data, so the result is a whole number of chunks; six data
            // bytes read six at a time take one call.
            while (!library.EndOfData())
            {
                image.AddRange(library.Read(size));
            }
            return image.ToArray();
        }

        [Fact]
        public void AnalyzeLoadsTheRecordsAndReadHandsThemOutInChunks()
        {
            byte[] data = MotWriter.Pattern(32);
            var library = new Mot2BinLibrary();

            library.Analyze(MotWriter.Write(Path.Combine(m_Folder, "app.mot"), "S1", 0x1000, data), 0x1000, 0x1FFF);

            Assert.Equal(0x1000UL, library.GetDataTopAddress());
            // The length is the last address minus the top: 32 bytes at 0x1000 end at 0x101F, and
            // 0x101F - 0x1000 = 31.
            Assert.Equal(31UL, library.GetDataLength());
            Assert.Equal(data.Take(16), library.Read(16));
            Assert.False(library.EndOfData());
            Assert.Equal(data.Skip(16), library.Read(16));
            Assert.True(library.EndOfData());
        }

        [Fact]
        public void S1S2AndS3RecordsAllLoad()
        {
            var library = new Mot2BinLibrary();

            // The records have 2-, 3- and 4-byte addresses but are contiguous from 0x8000 to
            // 0x8005, so one 6-byte image comes out.
            library.Analyze(Mot(MotWriter.Record("S1", 0x8000, new byte[] { 1, 2 }),
                                MotWriter.Record("S2", 0x8002, new byte[] { 3, 4 }),
                                MotWriter.Record("S3", 0x8004, new byte[] { 5, 6 })), 0x8000, 0x80FF);

            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, ReadAll(library, 6));
        }

        [Fact]
        public void ARecordWithABadChecksumIsRefused()
        {
            string record = MotWriter.Record("S1", 0x8000, new byte[] { 1, 2 });
            // The correct checksum is ~(0x05 + 0x80 + 0x00 + 0x01 + 0x02) = ~0x88, ending in 77,
            // so the 00 put in its place does not match.
            string path = Mot(record.Substring(0, record.Length - 2) + "00");

            // Assert.Throws needs the exact type, so Analyze must throw a plain Exception here.
            Exception error = Assert.Throws<Exception>(() => new Mot2BinLibrary().Analyze(path, 0x8000, 0x80FF));
            Assert.Equal("Invalid mot file", error.Message);
        }

        [Fact]
        public void RecordsOutsideTheRangeAreLeftOutAndTheGapIsFF()
        {
            var library = new Mot2BinLibrary();

            // 0x0F00 is below the top address and 0x2000 is above the bottom address 0x1FFF, so
            // only the two middle records load; 0x1002 and 0x1003 become FF.
            library.Analyze(Mot(MotWriter.Record("S1", 0x0F00, new byte[] { 9, 9 }),
                                MotWriter.Record("S1", 0x1000, new byte[] { 1, 2 }),
                                MotWriter.Record("S1", 0x1004, new byte[] { 3, 4 }),
                                MotWriter.Record("S1", 0x2000, new byte[] { 9, 9 })), 0x1000, 0x1FFF);

            Assert.Equal(0x1000UL, library.GetDataTopAddress());
            Assert.Equal(new byte[] { 1, 2, 0xFF, 0xFF, 3, 4 }, ReadAll(library, 6));
        }

        [Fact]
        public void ReadPadsWithFFPastTheDataAndReadRewindStartsOver()
        {
            var library = new Mot2BinLibrary();
            library.Analyze(Mot(MotWriter.Record("S1", 0x1000, new byte[] { 1, 2, 3, 4 })), 0x1000, 0x1FFF);

            // Four data bytes fill half of an 8-byte read; the rest is FF and the data is then
            // used up.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0xFF, 0xFF, 0xFF, 0xFF }, library.Read(8));
            Assert.True(library.EndOfData());

            library.ReadRewind();
            Assert.False(library.EndOfData());
            Assert.Equal(new byte[] { 1, 2 }, library.Read(2));
        }

        [Fact]
        public void CorrectionDataGivesThePaddedLengthAndTheChecksums()
        {
            var library = new Mot2BinLibrary();
            // The added arguments 16 and true are what later make GetDataLength(true) report the
            // padded length of 16.
            library.Analyze(Mot(MotWriter.Record("S1", 0x1000, new byte[] { 0x00, 0x10, 0x20, 0x30, 0x40, 0x50 })), 0x1000, 0x1010, 16, true);

            // The 0xFF filling and padding add nothing: each byte counts as its complement.
            ushort expected = (ushort)new[] { 0x00, 0x10, 0x20, 0x30, 0x40, 0x50 }.Sum(b => 0xFF - b);
            Assert.Equal(16UL, library.GetDataLength(true));
            Assert.Equal(0x10UL, library.GetDataLength(0x1000, 0x1010));
            // The six complements are 0xFF, 0xEF, 0xDF, 0xCF, 0xBF and 0xAF; they add up to 1530 -
            // 240 = 1290, which is 0x50A.
            Assert.Equal(expected, library.GetChkSumValue());
            Assert.Equal(expected, library.GetSumValue(0x1000, 0x1010, 0x1000));
            // The range 0x1000 to 0x1002 takes only the first two bytes: 0xFF + 0xEF = 0x1EE.
            Assert.Equal((ushort)(0xFF - 0x00 + 0xFF - 0x10), library.GetSumValue(0x1000, 0x1002, 0x1000));

            // A record whose last byte lies on the bottom address.
            library.Analyze(Mot(MotWriter.Record("S1", 0x1008, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 })), 0x1000, 0x100F, 16, true);
            // The record covers 0x1008 to 0x100F, ending exactly on the bottom address, and still
            // loads in full.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, library.Read(8));
        }

        [Fact]
        public void CorrectionDataStopsAtTheFirstRecordOutsideTheRangeOnceDataWasSeen()
        {
            var library = new Mot2BinLibrary();

            library.Analyze(Mot(MotWriter.Record("S1", 0x0F00, new byte[] { 9, 9 }),
                                MotWriter.Record("S1", 0x1000, new byte[] { 1, 2 }),
                                MotWriter.Record("S1", 0x3000, new byte[] { 9, 9 }),
                                MotWriter.Record("S1", 0x1004, new byte[] { 3, 4 })), 0x1000, 0x2000, 16, true);

            Assert.Equal(0x1000UL, library.GetDataTopAddress());
            Assert.Equal(new byte[] { 1, 2, 0xFF, 0xFF }, library.Read(4));
            Assert.True(library.EndOfData());
        }

        [Fact]
        public void GetBottomAddrInUserAppGivesTheAddressAfterTheLastRecordInTheRange()
        {
            byte[] sixteen = MotWriter.Pattern(16);
            string path = Mot(MotWriter.Record("S2", 0x0F00, sixteen),
                              MotWriter.Record("S2", 0x1000, sixteen),
                              MotWriter.Record("S2", 0x1010, MotWriter.Pattern(5)),
                              MotWriter.Record("S2", 0xFFF0, sixteen));

            // The in-range records cover 0x1000 to 0x1014, and the result is one past the last
            // byte; the 0x0F00 and 0xFFF0 records are ignored.
            Assert.Equal(0x1015UL, new Mot2BinLibrary().GetBottomAddrInUserApp(path, 0x1000, 0x1FFF));

            // The last record in the range is the file's last data record.
            path = Mot(MotWriter.Record("S2", 0x1000, sixteen), MotWriter.Record("S2", 0x1010, MotWriter.Pattern(5)));
            Assert.Equal(0x1015UL, new Mot2BinLibrary().GetBottomAddrInUserApp(path, 0x1000, 0x1FFF));
        }
    }
}
