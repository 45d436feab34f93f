// Replacement for the outside Modbus RTU library that IF600Window was written against; no
// package registry serves it. A small working Modbus RTU master over System.IO.Ports.SerialPort,
// written from IF600Window's calls, with only the members that window uses.
using System;
using System.IO.Ports;

namespace Modbus
{
    public class modbus
    {
        private SerialPort sp = new SerialPort();

        /// <summary>
        /// What the last call did, or why it failed.
        /// </summary>
        public string modbusStatus;

        public bool Open(string portName, int baudRate, int dataBits, Parity parity, StopBits stopBits)
        {
            try
            {
                if (sp.IsOpen)
                {
                    sp.Close();
                }
                sp.PortName = portName;
                sp.BaudRate = baudRate;
                sp.DataBits = dataBits;
                sp.Parity = parity;
                sp.StopBits = stopBits;
                sp.ReadTimeout = 1000;
                sp.WriteTimeout = 1000;
                sp.Open();
            }
            catch (Exception ex)
            {
                modbusStatus = "Error opening " + portName + ": " + ex.Message;
                return false;
            }
            modbusStatus = portName + " opened successfully";
            return true;
        }

        public void Close()
        {
            sp.Close();
            modbusStatus = "Port closed";
        }

        /// <summary>
        /// Function 3, read holding registers: register start+i lands in values[i].
        /// </summary>
        public bool SendFc3(byte address, ushort start, ushort registers, ref ushort[] values)
        {
            byte[] request = { address, 3, (byte)(start >> 8), (byte)start, (byte)(registers >> 8), (byte)registers, 0, 0 };
            byte[] response = new byte[5 + 2 * registers];
            if (!Exchange(request, response))
            {
                return false;
            }
            if (response[2] != 2 * registers)
            {
                modbusStatus = "Read failed: wrong byte count";
                return false;
            }
            for (int i = 0; i < registers; i++)
            {
                values[i] = (ushort)((response[3 + 2 * i] << 8) | response[4 + 2 * i]);
            }
            modbusStatus = "Read successful";
            return true;
        }

        /// <summary>
        /// Function 16, write multiple registers: values[i] goes to register start + i.
        /// </summary>
        public bool SendFc16(byte address, ushort start, ushort registers, short[] values)
        {
            byte[] request = new byte[9 + 2 * registers];
            request[0] = address;
            request[1] = 16;
            request[2] = (byte)(start >> 8);
            request[3] = (byte)start;
            request[4] = (byte)(registers >> 8);
            request[5] = (byte)registers;
            request[6] = (byte)(2 * registers);
            for (int i = 0; i < registers; i++)
            {
                request[7 + 2 * i] = (byte)(values[i] >> 8);
                request[8 + 2 * i] = (byte)values[i];
            }
            byte[] response = new byte[8];
            return Exchange(request, response) && Echoed(request, response);
        }

        /// <summary>
        /// Function 6, write the single register at start: values[0] is its high byte and
        /// values[1] its low byte.
        /// </summary>
        public bool SendFc06(byte address, ushort start, ushort registers, short[] values)
        {
            byte[] request = { address, 6, (byte)(start >> 8), (byte)start, (byte)values[0], (byte)values[1], 0, 0 };
            byte[] response = new byte[8];
            return Exchange(request, response) && Echoed(request, response);
        }

        /// <summary>
        /// A write reply repeats the request's register address and its count (function 16) or
        /// value (function 6).
        /// </summary>
        private bool Echoed(byte[] request, byte[] response)
        {
            for (int i = 2; i < 6; i++)
            {
                if (response[i] != request[i])
                {
                    modbusStatus = "Write failed: the reply does not echo the request";
                    return false;
                }
            }
            modbusStatus = "Write successful";
            return true;
        }

        /// <summary>
        /// Puts the CRC into the last two bytes of request, sends it and reads the reply into
        /// response, checking its address, function and CRC. An exception reply (function | 0x80)
        /// is five bytes long and is reported with its code.
        /// </summary>
        private bool Exchange(byte[] request, byte[] response)
        {
            if (!sp.IsOpen)
            {
                modbusStatus = "Port is not open";
                return false;
            }
            ushort crc = Crc(request, request.Length - 2);
            request[request.Length - 2] = (byte)crc;
            request[request.Length - 1] = (byte)(crc >> 8);
            try
            {
                sp.DiscardInBuffer();
                sp.Write(request, 0, request.Length);
                int length = response.Length;
                for (int count = 0; count < length; )
                {
                    count += sp.Read(response, count, length - count);
                    if (count >= 2 && response[1] == (request[1] | 0x80))
                    {
                        length = 5;
                    }
                }
                crc = Crc(response, length - 2);
                if (response[length - 2] != (byte)crc || response[length - 1] != (byte)(crc >> 8))
                {
                    modbusStatus = "CRC error";
                    return false;
                }
                if (response[0] != request[0])
                {
                    modbusStatus = "Reply from the wrong address";
                    return false;
                }
                if (response[1] == (request[1] | 0x80))
                {
                    modbusStatus = "Exception reply, code " + response[2];
                    return false;
                }
                if (response[1] != request[1])
                {
                    modbusStatus = "Reply to the wrong function";
                    return false;
                }
            }
            catch (TimeoutException)
            {
                modbusStatus = "Read timeout";
                return false;
            }
            catch (Exception ex)
            {
                modbusStatus = "Error: " + ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// CRC-16/MODBUS of the first count bytes.
        /// </summary>
        private static ushort Crc(byte[] data, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }
    }
}
