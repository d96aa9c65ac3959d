using System;
using System.IO;
using System.Text;

namespace OXPd.Helpers {
    /// <summary>
    /// Implements a binary reader that supports big-endian operations.
    /// </summary>
    public class IppBinaryReader : BinaryReader {
        
        public IppBinaryReader(Stream stream) : base(stream) {
        }

        public override int ReadInt32() {
            // ReadBytes can return fewer bytes than asked for at end of stream; BitConverter then
            // throws ArgumentException instead of EndOfStreamException.
            byte[] bytes = base.ReadBytes(4);
            // have to reverse bytes if host is little-endian
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            // For stream bytes 00 00 01 00 the result is 256 on any host.
            return BitConverter.ToInt32(bytes, 0);
        }

        public override short ReadInt16() {
            byte[] bytes = base.ReadBytes(2);
            // have to reverse bytes if host is little-endian
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return BitConverter.ToInt16(bytes, 0);
        }

        public override long ReadInt64() {
            byte[] bytes = base.ReadBytes(8);
            // have to reverse bytes if host is little-endian
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return BitConverter.ToInt64(bytes, 0);
        }

        public override uint ReadUInt32() {
            byte[] bytes = base.ReadBytes(4);
            // have to reverse bytes if host is little-endian
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return BitConverter.ToUInt32(bytes, 0);
        }
        
        /// <summary>
        /// A length of 0 gives null, which matches how IppAttribute writes a null name or value.
        /// </summary>
        public string ReadString(short nameLength) {
            if (nameLength == 0) {
                return null;
            }
            // A negative length makes ReadBytes throw ArgumentOutOfRangeException.
            byte[] nameBytes = base.ReadBytes(nameLength);
            return Encoding.ASCII.GetString(nameBytes);
        }

        /// <summary>
        /// Reads all remaining bytes(from current position to end of stream), and returns them.<br/>
        /// Returns null if no more bytes are available.
        /// </summary>
        public byte[] ReadToEnd() {
            // This needs a seekable stream that reports its Length; remaining lengths above
            // int.MaxValue throw OverflowException.
            int remaining = Convert.ToInt32(base.BaseStream.Length - base.BaseStream.Position);
            if (remaining == 0) return null;
            return base.ReadBytes(remaining);
        }

    }
}
