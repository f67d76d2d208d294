using System;
using System.IO.Ports;
using System.Threading;

namespace GX_Force_Program_Loader
{
    /// <summary>
    /// Communication methods; the text kept in COMM/COMM_METHOD is the value's name.
    /// </summary>
    public enum CommType
    {
        Serial,
        TcpIp
    }

    /// <summary>
    /// Link to the instrument. Only the serial method is served: the IP address and TCP port are
    /// taken but no TCP client exists, so Open with another method raises OnCannotConnect. While
    /// open, the bytes received are read every cycle time and raised as OnComm.
    /// </summary>
    public class RKComm : BaseComm
    {
        private SerialPort m_Port;
        private int m_BufferSize;
        private int m_CycleTime;
        private CommType m_CommType;
        private volatile bool m_IsReading;
        private IrDAComm.RkIrDAComm m_IrDA;

        /// <summary>
        /// Writes each frame sent and each block received to BaseAppLog.
        /// </summary>
        public bool needLog;

        public event EventHandler<CommEventArgs> OnConnect;
        public event EventHandler<CommEventArgs> OnCannotConnect;
        public event EventHandler<CommEventArgs> OnDisconnect;
        public event EventHandler<CommEventArgs> OnComm;

        public RKComm(string strCommType, int bufferSize, string portName, int baudRate, int cycleTime, string ipAddress, int tcpPort)
        {
            Enum.TryParse(strCommType, out m_CommType);
            m_BufferSize = bufferSize;
            m_CycleTime = cycleTime;
            m_Port = new SerialPort(portName, baudRate);
        }

        public string PortName
        {
            get { return m_Port.PortName; }
            set { m_Port.PortName = value; }
        }

        public CommType CommuType
        {
            get { return m_CommType; }
        }

        public string getStrCommType(CommType commType)
        {
            return commType.ToString();
        }

        public string getStrCommType()
        {
            return getStrCommType(m_CommType);
        }

        public void Open()
        {
            try
            {
                if (m_CommType != CommType.Serial)
                {
                    throw new NotSupportedException(m_CommType.ToString());
                }
                m_Port.Open();
            }
            catch (Exception Ex)
            {
                BaseAppLog.WriteLine("Open {0}: {1}", m_Port.PortName, Ex.Message);
                Raise(OnCannotConnect, new CommEventArgs());
                return;
            }
            StartReading();
        }

        /// <summary>
        /// Opens the link to the IrDA device found by a device search.
        /// </summary>
        public void Connect(uint deviceAddress)
        {
            IrDAComm.RkIrDAComm _irda = new IrDAComm.RkIrDAComm(m_BufferSize);
            if (!_irda.Connect(deviceAddress))
            {
                Raise(OnCannotConnect, new CommEventArgs());
                return;
            }
            m_IrDA = _irda;
            StartReading();
        }

        /// <summary>
        /// Does not wait for the reader: it may be inside a handler that waits on the UI thread.
        /// It leaves at its next cycle.
        /// </summary>
        public void Close()
        {
            bool _wasOpen = m_IsReading;
            m_IsReading = false;
            if (m_Port.IsOpen)
            {
                m_Port.Close();
            }
            if (_wasOpen)
            {
                Raise(OnDisconnect, new CommEventArgs());
            }
        }

        public void Send(string strData)
        {
            Send(System.Text.Encoding.ASCII.GetBytes(strData));
        }

        public void Send(byte[] data)
        {
            if (needLog)
            {
                BaseAppLog.WriteLine("SEND {0}", ConvertRecvText(data, data.Length));
            }
            if (m_IrDA != null)
            {
                m_IrDA.Send(data);
            }
            else
            {
                m_Port.Write(data, 0, data.Length);
            }
        }

        private void StartReading()
        {
            m_IsReading = true;
            Raise(OnConnect, new CommEventArgs());
            new Thread(ReadLoop) { IsBackground = true }.Start();
        }

        private void ReadLoop()
        {
            while (m_IsReading)
            {
                Thread.Sleep(m_CycleTime);
                try
                {
                    byte[] _buffer = new byte[m_BufferSize];
                    int _size = m_IrDA != null ? m_IrDA.Receive(_buffer) : Math.Min(m_Port.BytesToRead, _buffer.Length);
                    if (_size == 0 || !m_IsReading)
                    {
                        continue;
                    }
                    if (m_IrDA == null)
                    {
                        _size = m_Port.Read(_buffer, 0, _size);
                    }
                    if (needLog)
                    {
                        BaseAppLog.WriteLine("RECV {0}", ConvertRecvText(_buffer, _size));
                    }
                    byte[] _received = new byte[_size];
                    Array.Copy(_buffer, _received, _size);
                    Raise(OnComm, new CommEventArgs(_received));
                }
                catch (Exception Ex)
                {
                    if (m_IsReading)
                    {
                        BaseAppLog.WriteLine("RECV {0}", Ex.Message);
                    }
                }
            }
        }

        private void Raise(EventHandler<CommEventArgs> handler, CommEventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
