// Stand-in for the IrDA transceiver library: an IrDA transceiver is a device these machines lack.
// The device search reports the devices present, and here there are none; a connection to an
// address not found is refused.
using System;
using System.Collections.Generic;

namespace IrDAComm
{
    public class IrDADeviceInfo
    {
        public uint DeviceAddress;
    }

    public class RkIrDAComm
    {
        private List<IrDADeviceInfo> m_Devices = new List<IrDADeviceInfo>();

        public RkIrDAComm(int bufferSize)
        {
        }

        /// <summary>
        /// Devices in range whose service name matches, or all devices when it is null.
        /// </summary>
        public List<IrDADeviceInfo> GetForDeviceList(string serviceName)
        {
            return new List<IrDADeviceInfo>(m_Devices);
        }

        public bool Connect(uint deviceAddress)
        {
            return m_Devices.Exists(device => device.DeviceAddress == deviceAddress);
        }

        public void Send(byte[] data)
        {
            throw new InvalidOperationException("IrDA link is not connected");
        }

        public int Receive(byte[] buffer)
        {
            throw new InvalidOperationException("IrDA link is not connected");
        }
    }
}
