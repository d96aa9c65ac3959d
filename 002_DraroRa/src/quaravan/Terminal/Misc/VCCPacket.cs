/*
 * Frames and unframes serial packets laid out as STX, address, command, length, data, ETX and
 * checksum, where the checksum is an XOR of the bytes before it. Incoming bytes go one at a time
 * to isPacketComplete, a state machine that keeps its progress and the current packet's fields in
 * static members of VCCPacketStruct. Once it returns true, verifyIncomingChecksum checks those
 * same fields. SendAPIToPort builds an outgoing frame and keeps it in lastPacket. All state is
 * static, so only one byte stream can be parsed at a time in the process.
 */
using System;
using System.Text;

namespace quaravan.Terminal.Misc
{
    public class VCCPacket
    {
        /// <summary>
        /// The fields are static, so the struct is never instantiated and they form the single
        /// shared receive state; state starts at 0, which is XRXMACH_STATE_STX.
        /// </summary>
        public struct VCCPacketStruct
        {
            public static byte stx;
            public static byte addr;
            public static byte cmd;
            public static byte length;
            public static byte etx;
            public static byte chk;
            public static byte[] data;

            public static byte state;
            public static byte data_len;
            public static byte data_pos;
        }

        public static bool encryptionEnabled = false;

        public const byte XRXMACH_STATE_STX = 0;
        public const byte XRXMACH_STATE_ADDR = 1;
        public const byte XRXMACH_STATE_CMD_RSP = 2;
        public const byte XRXMACH_STATE_LEN = 3;
        public const byte XRXMACH_STATE_DATA = 4;
        public const byte XRXMACH_STATE_ETX = 5;
        public const byte XRXMACH_STATE_CHK = 6;

        public const byte NUL = 0x00;
        public const byte SOH = 0x01;
        public const byte NETSTX = 0x02;
        public const byte NETETX = 0x03;
        public const byte NETACK = 0x06;
        public const byte NETNAK = 0x15;
        public const byte DC1 = 0x11;
        public const byte DC2 = 0x12;
        public const byte DC3 = 0x13;

        // 	return code
        public const byte CHECKSUMERROR = 0xFF;
        public const byte INCOMPLETE = 0xFD;
        public const byte UNRECOGNIZED = 0xFE;

        /// <summary>
        /// Holds a reference to the array SendAPIToPort returned, not a copy.
        /// </summary>
        public static byte[] lastPacket;

        /// <summary>
        /// XORs the first len - 1 bytes, that is every byte before the checksum slot at the end;
        /// for the frame 02 00 10 00 03 this gives 0x11.
        /// </summary>
        private static byte calculateChecksum(byte[] buffer, int len)
        {
            byte checksum = 0;

            for (int i = 0; i < len - 1; i++)
            {
                checksum ^= buffer[i];
            }

            return checksum;
        }

        // Function verify the checksum is valid on the buffer provided.
        public static bool verifyIncomingChecksum()
        {
            try
            {

                // The address byte is left out of the XOR; in frames from SendAPIToPort it is
                // 0x00, so it would not change the result there.
                byte checksum = VCCPacketStruct.stx;
                checksum ^= VCCPacketStruct.cmd;
                checksum ^= VCCPacketStruct.length;

                // Uses length as the data count, so with length 0 the data array is not read.
                for (int i = 0; i < VCCPacketStruct.length; i++)
                {
                    checksum ^= VCCPacketStruct.data[i];
                }

                checksum ^= VCCPacketStruct.etx;

                if (checksum == VCCPacketStruct.chk)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any exception, such as data shorter than length, is logged and reported as a
                // failed check.
                Logger.General("verifyIncomingChecksum", "C:\\workspace_vs\\Projects\\bririTo\\Terminal\\Misc\\VCCPacket.cs", 73).Error("VccPacket", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Call once per received byte. Bytes before an STX are discarded. It returns true only on
        /// the checksum byte, and the fields must be read, for example by verifyIncomingChecksum,
        /// before the next packet's bytes overwrite them.
        /// </summary>
        public static bool isPacketComplete(byte rx_byte)
        {
            bool returnValue = false;

            switch (VCCPacketStruct.state)
            {
                case XRXMACH_STATE_STX:
                    if (rx_byte == NETSTX)
                    {
                        VCCPacketStruct.stx = rx_byte;
                        VCCPacketStruct.state = XRXMACH_STATE_ADDR;
                    }
                    break;

                // process the bus address
                case XRXMACH_STATE_ADDR:
                    VCCPacketStruct.addr = rx_byte;
                    VCCPacketStruct.state = XRXMACH_STATE_CMD_RSP;
                    break;

                // process the command
                case XRXMACH_STATE_CMD_RSP:
                    VCCPacketStruct.cmd = rx_byte;
                    VCCPacketStruct.state = XRXMACH_STATE_LEN;
                    break;

                // process the length
                case XRXMACH_STATE_LEN:
                    // A length of 0 skips the data state, so an empty packet is six bytes: STX,
                    // address, command, length, ETX and checksum.
                    VCCPacketStruct.length = rx_byte;
                    if (rx_byte > 0)
                    {
                        VCCPacketStruct.data = new byte[VCCPacketStruct.length];
                        VCCPacketStruct.data_len = rx_byte;
                        VCCPacketStruct.data_pos = 0;
                        VCCPacketStruct.state = XRXMACH_STATE_DATA;
                    }
                    else
                    {
                        VCCPacketStruct.state = XRXMACH_STATE_ETX;
                    }
                    break;

                // process the data
                case XRXMACH_STATE_DATA:
                    // data_pos counts up to data_len; with length 3 the next three bytes are
                    // stored at 0, 1 and 2, and then the ETX byte is expected.
                    VCCPacketStruct.data[VCCPacketStruct.data_pos] = rx_byte;
                    VCCPacketStruct.data_pos += 1;
                    if (VCCPacketStruct.data_pos >= VCCPacketStruct.data_len)
                    {
                        VCCPacketStruct.state = XRXMACH_STATE_ETX;
                    }
                    break;

                // process the end character
                case XRXMACH_STATE_ETX:
                    // The received byte is not compared; etx is set to the ETX constant, so
                    // verifyIncomingChecksum always XORs 0x03 here.
                    VCCPacketStruct.etx = NETETX;
                    VCCPacketStruct.state = XRXMACH_STATE_CHK;
                    break;

                // process the checksum
                case XRXMACH_STATE_CHK:
                    VCCPacketStruct.chk = rx_byte;
                    returnValue = true;
                    // Going back to the STX state readies the machine for the next frame.
                    VCCPacketStruct.state = XRXMACH_STATE_STX;
                    break;

                // should never get here
                default:
                    // Any state value outside 0 to 6 restarts the search for STX.
                    VCCPacketStruct.state = XRXMACH_STATE_STX;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// The frame is ucData.Length + 6 bytes: STX, address 0x00, command, length, data, ETX and
        /// checksum; a null ucData gives the six-byte frame with length 0.
        /// </summary>
        public static byte[] SendAPIToPort(byte command, byte[] ucData)
        {
            int utcDataLength;
            byte[] utcWriteData;

            if (ucData == null)
            {
                utcWriteData = new byte[6];
            }
            else
            {
                utcWriteData = new byte[ucData.Length + 6];
            }

            utcWriteData[0] = NETSTX;
            utcWriteData[1] = 0x00;
            utcWriteData[2] = command;

            if (ucData == null)
            {
                utcWriteData[3] = 0;
                utcWriteData[4] = NETETX;
                utcWriteData[5] = calculateChecksum(utcWriteData, utcWriteData.Length);

                utcDataLength = 5;
            }
            else if (!encryptionEnabled)
            {
                for (utcDataLength = 0; utcDataLength < ucData.Length; utcDataLength++)
                {
                    utcWriteData[4 + utcDataLength] = ucData[utcDataLength];
                }

                // The count is cast to byte, so only its low eight bits are stored.
                utcWriteData[3] = (byte)utcDataLength;
                utcWriteData[4 + utcDataLength] = NETETX;
                // The checksum goes last; calculateChecksum gets the full length, so it covers
                // every byte before it.
                utcWriteData[5 + utcDataLength] = calculateChecksum(utcWriteData, utcWriteData.Length);
            }
            
            lastPacket = new Byte[utcWriteData.Length];
            lastPacket = utcWriteData;
            return utcWriteData;
        }

        /// <summary>
        /// Writes the first length bytes as uppercase hex with no separators, so length must not
        /// exceed the array size; { 0x02, 0x0a } with length 2 gives "020A".
        /// </summary>
        public static String byteArrayToString(byte[] byteArray, int length)
        {
            StringBuilder hex = new StringBuilder(byteArray.Length * 2);

            for (int x = 0; x < length; x++)
            {
                hex.AppendFormat("{0:x2}", byteArray[x]);
            }

            return hex.ToString().ToUpper();
        }
    }
}
