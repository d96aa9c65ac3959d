/*
 * IPP Attribute
 * 
 * Provides capabilities to create, read, and write IPP attributes.
 */

using System;
using System.Text;
using System.Collections.Generic;

namespace OXPd.Helpers {
    /// <summary>
    /// Abstract implementation represents an IPP attribute
    /// </summary>
    public abstract class IppAttribute : IIppAttribute {

        /// <summary>
        /// Both fields stay at their defaults until a subclass constructor sets them; a null name
        /// is written as a zero-length name.
        /// </summary>
        protected byte valueTag = 0;
        protected string name = null;

        /// <summary>
        /// Gets the length bytes of the attribute value
        /// </summary>
        protected abstract byte[] GetValueLengthBytes();

        /// <summary>
        /// Gets the value
        /// </summary>
        public abstract byte[] GetValueBytes();

        /// <summary>
        /// Gets the value object
        /// </summary>
        public abstract object GetValue();

        #region Methods from IIppAttribute
        
        /// <summary>
        /// Gets the object tag
        /// </summary>
        public byte GetValueTag() {
            return valueTag;
        }
        
        /// <summary>
        /// Gets the 7-bit ASCII name
        /// </summary>
        public string GetName() {
            return name;
        }

        /// <summary>
        /// Gets the value<br/>
        /// Must return null if name is null
        /// </summary>
        public byte[] GetNameBytes() {
            if (name == null) {
                return null;
            }
            // Non-ASCII characters become '?' under ASCII encoding, so the byte count always
            // equals name.Length, which keeps the length prefix correct.
            return Encoding.ASCII.GetBytes(name);
        }
        
        /// <summary>
        /// Gets the length bytes of the name<br/>
        /// Must return short 0(0x0000) if name is null
        /// </summary>
        public byte[] GetNameLengthBytes() {
            if (name == null) {
                return IppAttribute.IntToShortBytes(0);
            }
            // Convert.ToInt16 throws OverflowException once a name passes 32767 characters, so
            // longer names cannot be serialized.
            return IppAttribute.IntToShortBytes(name.Length);
        }
        
        /// <summary>
        /// Returns the whole serialized attribute
        /// </summary>
        /// <returns>Returns the complete attribute, including the valueTag, name, and value.</returns>
        public byte[] GetBytes() {
            // Wire layout: 1 tag byte, 2-byte big-endian name length, name bytes, 2-byte
            // big-endian value length, value bytes. For tag 0x21, name "copies" and int 3 that
            // gives 21 00 06 'copies' 00 04 00 00 00 03.
            List<byte> list = new List<byte>();
            list.Add(valueTag);
            list.AddRange(GetNameLengthBytes());
            if (name != null) {
                list.AddRange(GetNameBytes());
            }
            list.AddRange(GetValueLengthBytes());
            // A null value still writes a zero length prefix but no value bytes, which keeps the
            // byte stream consistent.
            if (GetValue() != null) {
                list.AddRange(GetValueBytes());
            }
            return list.ToArray();
        }
        
        /// <summary>
        /// Gets a string representation of this attribute
        /// </summary>
        public override string ToString() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(string.Format("[valueTag=0x{0:X2}, name=", valueTag));
            if (name == null) {
                builder.Append("null");
            } else {
                builder.Append(name);
            }
            if (GetValue() != null) {
                builder.Append(", value=0x[");
                // ASCII is appended only when every byte is in the range 32–126; a single control
                // or high byte leaves only the hex form.
                bool printable = true;
                bool firstByte = true;
                foreach (byte b in GetValueBytes()) {
                    if (b < 32) printable = false;
                    if (b > 126) printable = false;
                    if (firstByte) {
                        firstByte = false;
                    } else {
                        builder.Append(" ");
                    }
                    builder.Append(string.Format("{0:x2}", b));
                }
                builder.Append("]");
                if (printable) {
                    try {
                        builder.Append(", ascii=[");
                        builder.Append(System.Text.Encoding.ASCII.GetString(GetValueBytes()));
                        builder.Append("]");
                    } catch {
                    }
                }
            }
            builder.Append("]");
            return builder.ToString();
        }
        
        #endregion

        #region static utility methods

        /// <summary>
        /// Big-endian: for 0x01020304 this gives 01 02 03 04, and for -1 it gives FF FF FF FF.
        /// </summary>
        public static byte[] ToByteArray(int value) {
            byte[] bytes = new byte[4];
            bytes[0] = (byte) (value >> 24);
            bytes[1] = (byte) (value >> 16);
            bytes[2] = (byte) (value >> 8);
            bytes[3] = (byte) value;
            return bytes;
        }

        public static byte[] ToByteArray(uint value) {
            byte[] bytes = new byte[4];
            bytes[0] = (byte) (value >> 24);
            bytes[1] = (byte) (value >> 16);
            bytes[2] = (byte) (value >> 8);
            bytes[3] = (byte) value;
            return bytes;
        }

        /// <summary>
        /// Converts a 32-bit int to a 2-byte short[big-endian]
        /// </summary>
        public static byte[] IntToShortBytes(int value) {
            // Convert.ToInt16 throws OverflowException for values outside -32768..32767, so
            // lengths above 32767 fail here instead of wrapping around.
            return ToByteArray(Convert.ToInt16(value));
        }

        public static byte[] ToByteArray(short value) {
            byte[] bytes = new byte[2];
            bytes[0] = (byte) (value >> 8);
            bytes[1] = (byte) value;
            return bytes;
        }

        #endregion

    }

    /// <summary>
    /// Implementation of an integer IPP attribute
    /// </summary>
    public class IppAttributeInteger : IppAttribute {

        /// <summary>
        /// Integer values always use a fixed 4-byte length, whatever the value.
        /// </summary>
        protected int value = 0;

        public IppAttributeInteger(byte valueTag, string name, int value) {
            this.valueTag = valueTag;
            this.name = name;
            this.value = value;
        }

        public override byte[] GetValueBytes() {
            return IppAttribute.ToByteArray(value);
        }

        protected override byte[] GetValueLengthBytes() {
            return IppAttribute.IntToShortBytes(4);
        }
        
        public override object GetValue() {
            return value;
        }
    }

    /// <summary>
    /// Implementation of a string IPP attribute
    /// </summary>
    public class IppAttributeString : IppAttribute {

        protected string value = null;

        public IppAttributeString(byte valueTag, string name, string value) {
            this.valueTag = valueTag;
            this.name = name;
            this.value = value;
        }

        /// <summary>
        /// Returns the ASCII bytes of this string value.
        /// </summary>
        public override byte[] GetValueBytes() {
            // The null case must agree with GetValueLengthBytes, which writes length 0, and with
            // GetBytes, which then writes no value bytes.
            if (value == null) {
                return null;
            }
            return Encoding.ASCII.GetBytes(value);
        }

        protected override byte[] GetValueLengthBytes() {
            if (value == null) {
                return IppAttribute.IntToShortBytes(0);
            }
            // The length is the number of ASCII bytes actually produced for the value.
            return IppAttribute.IntToShortBytes(Encoding.ASCII.GetByteCount(value));
        }
        
        public override object GetValue() {
            return value;
        }
    }

    /// <summary>
    /// Implementation of an IPP byte array attribute
    /// </summary>
    public class IppAttributeBytes : IppAttribute {

        /// <summary>
        /// The array is stored as given, so if the caller changes it later the serialized output
        /// changes too.
        /// </summary>
        protected byte[] value = null;

        public IppAttributeBytes(byte valueTag, string name, byte[] value) {
            this.valueTag = valueTag;
            this.name = name;
            this.value = value;
        }

        public override byte[] GetValueBytes() {
            return value;
        }

        protected override byte[] GetValueLengthBytes() {
            if (value == null) {
                return IppAttribute.IntToShortBytes(0);
            }
            return IppAttribute.IntToShortBytes(value.Length);
        }
        
        public override object GetValue() {
            return value;
        }
    }

    /// <summary>
    /// Static factory for convenient mapping of IPP data types
    /// </summary>
    public class IppAttributeFactory {

        /// <summary>
        /// Static factory method for convenient creation of Integer IPP attributes.
        /// </summary>
        /// <param name="valueTag">Convenience tag.</param>
        /// <param name="name">Convenience string name.</param>
        /// <param name="value">Value of integer.</param>
        /// <returns>Returns an <c>IppAttributeInteger</c>.</returns>
        public static IIppAttribute CreateIppAttribute(byte valueTag, string name, int value) {
            return new IppAttributeInteger(valueTag, name, value);
        }

        /// <summary>
        /// Static factory method for convenient creation of Integer IPP attributes.
        /// </summary>
        /// <param name="valueTag">Convenience tag.</param>
        /// <param name="name">Convenience string name.</param>
        /// <param name="value">Value of integer.</param>
        /// <returns>Returns an <c>IppAttributeInteger</c>.</returns>
        public static IIppAttribute CreateIppAttribute(IppConstants.IppTag valueTag, string name, int value) {
            return new IppAttributeInteger((byte) valueTag, name, value);
        }

        /// <summary>
        /// Static factory method for convenient creation of String IPP attributes.
        /// </summary>
        /// <param name="valueTag">Convenience tag.</param>
        /// <param name="name">Convenience string name.</param>
        /// <param name="value">Value of string.</param>
        /// <returns>Returns an <c>IppAttributeString</c>.</returns>
        public static IIppAttribute CreateIppAttribute(byte valueTag, string name, string value) {
            return new IppAttributeString(valueTag, name, value);
        }

        /// <summary>
        /// Static factory method for convenient creation of String IPP attributes.
        /// </summary>
        /// <param name="valueTag">Convenience tag.</param>
        /// <param name="name">Convenience string name.</param>
        /// <param name="value">Value of string.</param>
        /// <returns>Returns an <c>IppAttributeString</c>.</returns>
        public static IIppAttribute CreateIppAttribute(IppConstants.IppTag valueTag, string name, string value) {
            return new IppAttributeString((byte) valueTag, name, value);
        }

        /// <summary>
        /// Static factory method for convenient creation of Bytes IPP attributes.
        /// </summary>
        /// <param name="valueTag">Convenience tag.</param>
        /// <param name="name">Convenience string name.</param>
        /// <param name="value">Value of byte array.</param>
        /// <returns>Returns an <c>IppAttributeBytes</c>.</returns>
        public static IIppAttribute CreateIppAttribute(byte valueTag, string name, byte[] value) {
            return new IppAttributeBytes(valueTag, name, value);
        }

        /// <summary>
        /// Static factory method for convenient creation of Bytes IPP attributes.
        /// </summary>
        /// <param name="valueTag">Convenience tag.</param>
        /// <param name="name">Convenience string name.</param>
        /// <param name="value">Value of byte array.</param>
        /// <returns>Returns an <c>IppAttributeBytes</c>.</returns>
        public static IIppAttribute CreateIppAttribute(IppConstants.IppTag valueTag, string name, byte[] value) {
            return new IppAttributeBytes((byte) valueTag, name, value);
        }
        
        /// <summary>
        /// These overloads set no name, so the attribute is written with name length 0; this suits
        /// additional values of the attribute just before it.
        /// </summary>
        public static IIppAttribute CreateIppAttribute(byte valueTag, string value) {
            return new IppAttributeString(valueTag, null, value);
        }
        
        public static IIppAttribute CreateIppAttribute(IppConstants.IppTag valueTag, string value) {
            return new IppAttributeString((byte) valueTag, null, value);
        }

    }

    /// <summary>
    /// Implementation of an IPP attribute group
    /// </summary>
    public class IppAttributeGroup  {
        /// <summary>
        /// The group writes only its tag byte and then its attributes; this class adds no
        /// end-of-attributes tag.
        /// </summary>
        byte tag = 0;
        List<IIppAttribute> attributes = null;
        
        public IList<IIppAttribute> Attributes {
            // Callers get a read-only view, so attributes can only be added through AddAttribute;
            // they cannot be removed or reordered.
            get { return attributes.AsReadOnly(); }
        }
        
        public void AddAttribute(IIppAttribute attribute) {
            attributes.Add(attribute);
        }
        
        public void AddAttribute(IppConstants.IppTag valueTag, string name, string value) {
            AddAttribute(IppAttributeFactory.CreateIppAttribute(valueTag, name, value));
        }
        
        public void AddAttribute(IppConstants.IppTag valueTag, string name, int value) {
            AddAttribute(IppAttributeFactory.CreateIppAttribute(valueTag, name, value));
        }
        
        public IppAttributeGroup(byte tag) {
            this.tag = tag;
            attributes = new List<IIppAttribute>();
        }
        
        public IppAttributeGroup(IppConstants.IppTag tag) : this((byte) tag) {
        }
        
        public byte Tag {
            get { return tag; }
        }

        /// <summary>
        /// Attributes are written in the order they were added, which matters when unnamed
        /// attributes continue the named one before them.
        /// </summary>
        public byte[] GetBytes() {
            List<byte> bytes = new List<byte>();
            bytes.Add(tag);
            foreach (IIppAttribute attribute in attributes) {
                bytes.AddRange(attribute.GetBytes());
            }
            return bytes.ToArray();
        }

        public override string ToString() {
            return string.Format("[tag=0x{0:X2}, count={1}]", this.tag, attributes.Count);
        }
    }
}
