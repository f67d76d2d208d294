// Stand-in for the instrument (a device these machines lack): it answers the loader's frames on
// one end of a virtual serial link, as the main and sub processors would, and saves what a
// rewrite writes as main.bin or sub.bin in the output folder.
// Usage: mono TargetStandIn.exe <pty> <model name> <output folder> [/REFUSE]
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TargetStandIn
{
    static class Program
    {
        const byte STX = 0x02, ETX = 0x03, EOT = 0x04, NAK = 0x15;

        static string modelName, outputFolder;
        static bool refuse;
        static char mainMode = '0', subMode = '0';
        static byte[] image;
        static ulong imageTop;

        static void Main(string[] args)
        {
            modelName = args[1];
            outputFolder = args[2];
            refuse = args.Length > 3 && args[3].ToUpper() == "/REFUSE";

            // Separate streams: under Mono one ReadWrite stream wrote its read bytes back.
            var input = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            var output = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            var pending = new List<byte>();
            var buffer = new byte[4096];
            Console.WriteLine("Target ready on {0}", args[0]);

            int count;
            while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    pending.Add(buffer[i]);
                }
                byte[] frame;
                while ((frame = TakeFrame(pending)) != null)
                {
                    byte[] reply = Handle(frame);
                    output.Write(reply, 0, reply.Length);
                    output.Flush();
                }
            }
        }

        static int Sum(IList<byte> bytes, int count)
        {
            int sum = 0;
            for (int i = 0; i < count; i++)
            {
                sum += bytes[i];
            }
            return sum;
        }

        static string SumText(int sum)
        {
            return ((-sum) & 0xFF).ToString("X2");
        }

        /// <summary>
        /// Takes the first whole frame, dropping bytes before its STX. A data payload may hold ETX
        /// and EOT, so the end is an ETX, two checksum characters and an EOT whose checksum fits;
        /// a text frame ending with a wrong checksum is taken too, and answered with NAK.
        /// </summary>
        static byte[] TakeFrame(List<byte> pending)
        {
            int start = pending.IndexOf(STX);
            if (start < 0)
            {
                pending.Clear();
                return null;
            }
            pending.RemoveRange(0, start);
            bool binary = pending.Count > 9 && Encoding.ASCII.GetString(pending.GetRange(5, 5).ToArray()) == "92,W,";
            for (int etx = 10; etx + 3 < pending.Count; etx++)
            {
                if (pending[etx] != ETX || pending[etx + 3] != EOT)
                {
                    continue;
                }
                string sent = Encoding.ASCII.GetString(new[] { pending[etx + 1], pending[etx + 2] });
                if (sent == SumText(Sum(pending, etx + 1)) || !binary)
                {
                    byte[] frame = pending.GetRange(0, etx + 4).ToArray();
                    pending.RemoveRange(0, etx + 4);
                    return frame;
                }
            }
            return null;
        }

        static byte[] Handle(byte[] frame)
        {
            int etx = frame.Length - 4;
            string header = Encoding.ASCII.GetString(frame, 1, 9);
            string code = header.Substring(4);
            string param = Encoding.ASCII.GetString(frame, 10, etx - 10);
            string status;

            if (Encoding.ASCII.GetString(frame, etx + 1, 2) != SumText(Sum(frame, etx + 1)))
            {
                status = ((char)NAK).ToString();
            }
            else
            {
                switch (code)
                {
                    case "RC,R,": status = "0" + modelName; break;
                    case "EN,R,": status = refuse ? "1" : "0"; break;
                    case "W0,R,": status = mainMode.ToString(); break;
                    case "WU,W,": mainMode = param[0]; status = "0"; break;
                    case "W8,R,": status = subMode.ToString(); break;
                    case "W8,W,": subMode = param[0]; status = subMode.ToString(); break;
                    case "92,S,":
                    case "94,S,":
                        string[] area = param.Split(',');
                        imageTop = Convert.ToUInt64(area[0], 16);
                        image = new byte[Convert.ToUInt64(area[1], 16)];
                        for (int i = 0; i < image.Length; i++)
                        {
                            image[i] = 0xFF;
                        }
                        status = "0";
                        break;
                    case "92,W,":
                    case "94,W,":
                        ulong address = Convert.ToUInt64(param.Substring(0, 8), 16);
                        byte[] data = new byte[code == "92,W," ? etx - 19 : (etx - 19) / 2];
                        for (int i = 0; i < data.Length; i++)
                        {
                            data[i] = code == "92,W," ? frame[19 + i] : Convert.ToByte(param.Substring(9 + i * 2, 2), 16);
                        }
                        long offset = (long)(address - imageTop);
                        Array.Copy(data, 0, image, offset, Math.Min(data.Length, image.Length - offset));
                        param = param.Substring(0, 8) + " (" + data.Length + " bytes)";
                        status = "0";
                        break;
                    case "92,E,":
                    case "94,E,":
                        string file = Path.Combine(outputFolder, code == "92,E," ? "main.bin" : "sub.bin");
                        File.WriteAllBytes(file, image);
                        param = file;
                        status = "0";
                        break;
                    case "90,S,":
                    case "91,S,":
                    case "93,S,":
                    case "RO,W,":
                        status = "0";
                        break;
                    default:
                        status = ((char)NAK).ToString();
                        break;
                }
            }

            Console.WriteLine("{0} {1} -> {2}", header, param, status[0] == (char)NAK ? "NAK" : status);
            string reply = (char)STX + header + status + (char)ETX;
            reply += SumText(Sum(Encoding.ASCII.GetBytes(reply), reply.Length)) + (char)EOT;
            return Encoding.ASCII.GetBytes(reply);
        }
    }
}
