using System.IO;
using System.Text;

namespace quaravan.LdapProxy.Ldap.Asn1
{
    /// <summary>
    /// The Asn1BerReader class defines a base class for reading BER encoded Asn1 structures from a stream.
    /// </summary>
    internal abstract class Asn1BerReader
    {
        /// <summary>
        /// Method returns the Asn.1 identifier from stream.
        /// </summary>
        /// <param name="stream">The stream from which reading is performed.</param>
        /// <param name="count">The amount of characters read from stream. Will be decremented, if zero or negative, an exception is thrown.</param>
        /// <returns>The Asn.1 identifier read from stream.</returns>
        /// <exception cref="EndOfStreamException">Thrown if reading returns zero or less (end of stream).</exception>
        protected Asn1Identifier ReadIdentifier(Stream stream, ref int count)
        {
            // The counter is decremented before the check, so a budget of 1 lets exactly one byte
            // be read and a budget of 0 throws.
            Asn1Identifier id = new Asn1Identifier();

            int idTag = stream.ReadByte();

            count--;

            // ReadByte returns -1 at end of stream; both running out of stream and running out of
            // budget report EndOfStreamException.
            if (idTag < 0 || count < 0)
                throw new EndOfStreamException();

            // The top two bits give the class (0 to 3), matching the order of Asn1Class; bit 6
            // (0x20) is set for constructed encodings.
            id.Class = (Asn1Class)(idTag >> 6);
            id.Primitive = (idTag & 0x20) != 0x20;

            // Is this high-tag-number-form?
            if ((idTag & 0x1F) == 0x1F)
            {
                // Each continuation byte adds seven bits, so tag 200 arrives as 0x81 0x48: (1 <<
                // 7) + 0x48 = 200. There is no limit on the number of bytes, so a long run shifts
                // bits out of the int.
                int idVal = 0;
                int idNx;

                do
                {
                    // According to documentation: Bits 7-1 of each octet, represent the number N
                    // like binary representation of N
                    // bit 8 has the value "0" if it is the last octet of the identifier
                    idNx = stream.ReadByte();

                    count--;

                    if (idNx < 0 || count < 0)
                        throw new EndOfStreamException();

                    // The loop ends on the first byte whose high bit is clear.
                    idVal = (idVal << 7) + (idNx & 0x7F);
                } while ((idNx & 0x80) != 0); // idNx bit 8 == 1?

                id.TagNumber = idVal;
            }
            else
                id.TagNumber = idTag & 0x1F;

            return id;
        }

        /// <summary>
        /// Method returns the Asn.1 length from stream.
        /// </summary>
        /// <param name="stream">The stream from which reading is performed.</param>
        /// <param name="count">The amount of characters read from stream. Will be decremented, if zero or negative, an exception is thrown.</param>
        /// <returns>The Asn.1 length read from stream.</returns>
        /// <exception cref="EndOfStreamException">Thrown if reading returns zero or less (end of stream).</exception>
        protected int ReadLength(Stream stream, ref int count)
        {
            int length = 0;

            int lenTag = stream.ReadByte();

            count--;

            // Short form is one byte below 0x80. 0x80 alone means indefinite length and is
            // returned as -1, and callers must handle that.
            if (lenTag < 0 || count < 0)
                throw new EndOfStreamException();

            // Is the short form?
            if (lenTag < 0x80)
                length = lenTag;
            // Is indefinite form
            else if (lenTag == 0x80)
                length = -1;
            else
            {
                int lenVal = 0;
                int lenNx;
                // Long form: the low seven bits count the length bytes that follow, e.g. 0x82 0x01
                // 0x2C gives 300.
                int lenBytes = lenTag & 0x7F;

                // Only up to four length bytes are accepted. A fourth byte of 0x80 or more would
                // make the int negative, and that is rejected below.
                if (lenBytes > 4)
                    throw new InvalidDataException("LENGTH too long: max. 4 bytes supported");

                for (int i = 0; i < lenBytes; i++)
                {
                    lenNx = stream.ReadByte();

                    count--;

                    if (lenNx < 0 || count < 0)
                        throw new EndOfStreamException();

                    lenVal = (lenVal << 8) + lenNx;
                }

                // The length must fit in what is left of the budget after the length bytes; short
                // and indefinite forms skip this check.
                if (lenVal < 0 || lenVal > count)
                    throw new InvalidDataException("LENGTH exceeds the remaining data");

                length = lenVal;
            }

            return length;
        }

        /// <summary>
        /// Method sets the content to a boolean read from stream.
        /// </summary>
        /// <param name="stream">The stream from which reading is performed.</param>
        /// <param name="length">The length of the value to read.</param>
        /// <param name="count">The amount of characters read from stream. Will be decremented, if zero or negative, an exception is thrown.</param>
        /// <param name="content">The value returned from the stream.</param>
        protected void ReadContent(Stream stream, int length, ref int count, out bool content)
        {
            // A zero length gives an empty buffer, and indexing it throws
            // IndexOutOfRangeException, not a data error.
            count -= Read(stream, out var buffer, 0, length);

            content = (buffer[0] != 0x00);
        }

        /// <summary>
        /// Method sets the content to an integer read from stream.
        /// </summary>
        /// <param name="stream">The stream from which reading is performed.</param>
        /// <param name="length">The length of value to read.</param>
        /// <param name="count">The amount of characters read from stream. Will be decremented, if zero or negative, an exception is thrown.</param>
        /// <param name="content">The value returned from the stream.</param>
        protected void ReadContent(Stream stream, int length, ref int count, out int content)
        {
            if (length > 4)
                throw new InvalidDataException("INTEGER too long: max. 4 bytes supported");
            
            count -= Read(stream, out var buffer, 0, length);

            // The value is sign-extended from the first byte, so 0xFF 0x38 gives -200 and 0x00
            // 0xC8 gives 200. A zero length fails on buffer[0].
            content = ((buffer[0] & 0x80) == 0x80) ? -1 : 0;
            foreach (var b in buffer)
                content = (content << 8) | (b & 0xff);
        }

        /// <summary>
        /// Method sets the content to the string read from stream.
        /// </summary>
        /// <param name="stream">The stream from which reading is performed.</param>
        /// <param name="length">The length of value to read.</param>
        /// <param name="count">The amount of characters read from stream. Will be decremented, if zero or negative, an exception is thrown.</param>
        /// <param name="content">The value returned from the stream.</param>
        protected void ReadContent(Stream stream, int length, ref int count, out string content)
        {
            // A zero or negative length yields an empty string and leaves the budget unchanged.
            content = string.Empty;

            if (length > 0)
            {
                count -= Read(stream, out var buffer, 0, length);

                content = Encoding.UTF8.GetString(buffer);
            }
        }

        private int Read(Stream stream, out byte[] result, int offset, int length)
        {
            if (length < 0)
                throw new InvalidDataException("Invalid content length");

            // A short read is not an error once at least one byte arrived: the unread tail stays
            // zero, and only the bytes actually read are taken from the budget.
            result = new byte[length];
            int totalRead = 0;

            while (length > 0)
            {
                int justRead = stream.Read(result, offset, length);
                if (justRead == 0)
                {
                    break;
                }

                totalRead += justRead;
                offset += justRead;
                length -= justRead;
            }

            // The exception fires only when nothing at all was read.
            if (totalRead == 0 && length > 0)
                throw new EndOfStreamException();

            return totalRead;
        }
    }
}
