using System;
using System.IO;
using Mot2Bin;

namespace Mot2BinExample
{
    /// <summary>
    /// Usage: Mot2BinExample file.mot top bottom size (addresses in hex). Writes file.bin with the
    /// image, read in chunks of size bytes, and prints the library's figures.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            string path = args[0];
            ulong top = Convert.ToUInt64(args[1], 16);
            ulong bottom = Convert.ToUInt64(args[2], 16);
            int size = int.Parse(args[3]);
            var library = new Mot2BinLibrary();

            library.Analyze(path, top, bottom);
            string binPath = Path.ChangeExtension(path, ".bin");
            // The data runs from its top to top + length, inclusive; the last chunk's padding is cut.
            ulong remaining = library.GetDataLength() + 1;
            using (var bin = File.Create(binPath))
            {
                while (!library.EndOfData())
                {
                    int count = (int)Math.Min((ulong)size, remaining);
                    bin.Write(library.Read(size), 0, count);
                    remaining -= (ulong)count;
                }
            }
            Console.WriteLine("{0}: data top {1:X8}, length {2:X8}", binPath, library.GetDataTopAddress(), library.GetDataLength());

            ulong bottomInUserApp = library.GetBottomAddrInUserApp(path, top, bottom);
            Console.WriteLine("Bottom address in user application: {0:X8}", bottomInUserApp);

            library.Analyze(path, top, bottom, size, true);
            Console.WriteLine("Correction data: length {0:X8}, checksum {1:X4}, sum {2:X4}",
                library.GetDataLength(true), library.GetChkSumValue(), library.GetSumValue(top, bottomInUserApp, top));
        }
    }
}
