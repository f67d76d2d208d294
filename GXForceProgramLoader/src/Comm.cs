/*
 * Defines shared control-byte constants and a receive-event payload for serial-style communication
 * code. Each control code exists twice, as a byte for raw buffers and as a char for string
 * building, with the same numeric values. ConvertRecvText turns received bytes into a readable hex
 * dump for logging. CommEventArgs carries the received bytes to event handlers and exposes them as
 * a list, an array or ASCII text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GX_Force_Program_Loader
{
    public abstract class BaseComm
    {
        public const byte bNULL = 0x00;
        public const byte bSTX = 0x02;
        public const byte bETX = 0x03;
        public const byte bETB = 0x17;
        public const byte bEOT = 0x04;
        public const byte bACK = 0x06;
        public const byte bNAK = 0x15;
        public const byte bCR = 0x0D;
        public const byte bLF = 0x0A;
        public const byte bNP = 0x0C;
        public const byte bSUB = 0x1A;

        public const char cNULL = '\x0';
        public const char cSTX = '\x2';
        public const char cETX = '\x3';
        public const char cETB = '\x17';
        public const char cEOT = '\x4';
        public const char cACK = '\x6';
        public const char cNAK = '\x15';
        public const char cCR = '\xD';
        public const char cLF = '\xA';
        public const char cNP = '\xC';
        public const char cSUB = '\x1A';

        /// <summary>
        /// Only the first RxSize bytes are dumped, so a partly filled receive buffer can be passed
        /// whole; RxSize larger than the array length throws IndexOutOfRangeException.
        /// </summary>
        public static string ConvertRecvText(byte[] RxDatas, int RxSize)
        {
            StringBuilder sb = new StringBuilder("");

            for (int iIndex = 0; iIndex < RxSize; iIndex++)
            {
                // Each byte becomes two uppercase hex digits in brackets, e.g. 0x02 and 0x41 give
                // "[02][41]"; PadLeft adds the leading zero that "X" omits.
                sb.Append($"[{RxDatas[iIndex].ToString("X").PadLeft(2, '0')}]");
            }

            return sb.ToString();
        }

    }

    public class CommEventArgs : EventArgs
    {
        private List<byte> m_ReceiveData;

        public CommEventArgs()
        {
            m_ReceiveData = new List<byte>();
        }

        public CommEventArgs(List<byte> ReceiveData)
        {
            // Stores the caller's list itself, so later changes to that list show up in this
            // event's data.
            m_ReceiveData = ReceiveData;
        }

        public CommEventArgs(byte[] ReceiveDatas)
        {
            // Copies the array into a new list, so the event keeps its own data even if the caller
            // reuses its buffer.
            m_ReceiveData = new List<byte>(ReceiveDatas);
        }

        public List<byte> ReceiveData
        {
            get { return m_ReceiveData; }
        }

        public byte[] ReceiveArray
        {
            // Builds a new array on each access.
            get { return m_ReceiveData.ToArray(); }
        }

        public string ReceiveText
        {
            get
            {
                if (m_ReceiveData != null)
                {
                    // ASCII decoding turns bytes above 0x7F into '?'.
                    return System.Text.Encoding.ASCII.GetString(m_ReceiveData.ToArray());
                }

                return "";
            }
        }

    }
}
