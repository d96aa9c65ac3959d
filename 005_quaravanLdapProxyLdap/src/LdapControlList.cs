/*
 * Reads the optional controls block that ends an LDAP request: a context-specific tag 0 that holds
 * a sequence of controls, each with an OID, an optional criticality flag and an optional value.
 * GetControls uses the block length as its own budget for ReadControl and subtracts the bytes each
 * control used from the caller's count, so both budgets stay in step. A control whose OID or body
 * is empty stops the loop. Any other unexpected element raises InvalidDataException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using quaravan.LdapProxy.Ldap.Asn1;

namespace quaravan.LdapProxy.Ldap
{
    class LdapControlList : Asn1BerReader
    {
        /*
        Controls : 
            Control [0] 
                ControlType [16] 
                    LDAPOID [4] Value 
                Criticality [1] Boolean 
                ControlValue [4]* null
        */
        public List<LdapControl> GetControls(Stream stream, ref int count)
        {
            var controls = new List<LdapControl>();
            var ident = ReadIdentifier(stream, ref count);
            // Any identifier other than context tag 0 is treated as a malformed request, since
            // callers come here only while request bytes remain.
            if (count > 0 && ident.Class == Asn1Class.ContextSpec && ident.TagNumber == 0) // 0 = Controls, ContextSpecific
            {
                var len = ReadLength(stream, ref count);
                while (count > 0 && len > 0)
                {
                    var lenBefore = len;
                    var ctrl = ReadControl(stream, ref len);
                    // ReadControl lowers len as it reads, so the difference is what this control
                    // took. For example, with a block of 30 bytes and an 18-byte control, count
                    // drops by 18 and 12 bytes remain for the next control.
                    count -= (lenBefore - len);
                    if (ctrl == null)
                    {
                        // A null control leaves the rest of the block unread, and the controls
                        // gathered so far are returned.
                        break;
                    }
                    controls.Add(ctrl);
                }
            }
            else
            {
                throw new InvalidDataException();
            }
            return controls;

        }

        private LdapControl ReadControl(Stream stream, ref int count)
        {
            var result = new LdapControl()
            {
                Criticality = false,
                ControlValue = string.Empty,
            };
            var ident = ReadIdentifier(stream, ref count);
            if (count > 0 && ident.Class == Asn1Class.Universal && !ident.Primitive && ident.TagNumber == (int)Asn1Tag.Sequence)
            {
                /*
                 Control [0] 
                    ControlType [16] 
                        LDAPOID [4] Value 
                    Criticality [1] Boolean 
                    ControlValue [4]* null
                 */
                var len = ReadLength(stream, ref count);
                // seqEnd is the budget value at which this control's sequence ends. For example,
                // with 30 bytes left, a one-byte tag and a one-byte length of 20 leave count at 28
                // and seqEnd at 8, and any count above 8 means more fields follow.
                var seqEnd = count - len;
                if (len > 0 && count > 0)
                {
                    ident = ReadIdentifier(stream, ref count);
                    if (count > 0 && ident.Class == Asn1Class.Universal && ident.Primitive && ident.TagNumber == (int)Asn1Tag.OctetString)
                    {
                        len = ReadLength(stream, ref count);
                        if (len > 0 && count > 0)
                        {
                            ReadContent(stream, len, ref count, out string val);
                            result.LdapOID = val;
                        }
                        else
                        {
                            // An OID is required, so a control without one is dropped.
                            return null;
                        }
                    }
                    else
                    {
                        throw new InvalidDataException();
                    }

                    var pending = false;
                    if (count > seqEnd)
                    {
                        ident = ReadIdentifier(stream, ref count);
                        if (ident.Class == Asn1Class.Universal && ident.Primitive && ident.TagNumber == (int)Asn1Tag.Bool)
                        {
                            len = ReadLength(stream, ref count);
                            // A zero-length boolean leaves criticality at its default of false.
                            if (len > 0 && count > 0)
                            {
                                ReadContent(stream, len, ref count, out bool val);
                                result.Criticality = val;
                            }
                        }
                        else
                        {
                            // The element after the OID is not a boolean, so its identifier is
                            // kept for the value check instead of being read again.
                            pending = true;
                        }
                    }

                    if (pending || count > seqEnd)
                    {
                        if (!pending)
                        {
                            ident = ReadIdentifier(stream, ref count);
                        }
                        if (ident.Class == Asn1Class.Universal && ident.Primitive && ident.TagNumber == (int)Asn1Tag.OctetString)
                        {
                            len = ReadLength(stream, ref count);
                            // A value element that is empty, or is not an octet string, leaves
                            // ControlValue empty.
                            if (len > 0 && count > 0)
                            {
                                ReadContent(stream, len, ref count, out string val);
                                result.ControlValue = val;
                            }
                        }
                    }
                }
                else
                {
                    return null;
                }

            }
            else
            {
                throw new InvalidDataException();
            }
            return result;
        }
    }
}
