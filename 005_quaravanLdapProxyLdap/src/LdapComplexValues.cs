/*
 * Writers for constructed BER elements. Each builds an identifier with the right class,
 * constructed flag and tag, and hands it with the already encoded children to GetComplexValue of
 * Asn1BerWriter. LdapSequence and LdapSet use the universal class, LdapApplication takes its tag
 * from LdapApplicationTag, and LdapContextSpec lets the caller pick both the tag and the primitive
 * flag.
 */
using quaravan.LdapProxy.Ldap.Asn1;

namespace quaravan.LdapProxy.Ldap
{

    sealed class LdapSequence : Asn1BerWriter, ILdapComplexValue
    {
        /// <summary>
        /// Children are passed already encoded, and the response classes list them in the order the
        /// message needs.
        /// </summary>
        public byte[] GetLdapValue(params byte[][] args)
        {
            var asn1Identifier = new Asn1Identifier()
            {
                Class = Asn1Class.Universal,
                Primitive = false,
                TagNumber = (int)Asn1Tag.Sequence,
            };
            return GetComplexValue(asn1Identifier, args);
        }
    }

    sealed class LdapSet : Asn1BerWriter, ILdapComplexValue
    {
        public byte[] GetLdapValue(params byte[][] args)
        {
            var asn1Identifier = new Asn1Identifier()
            {
                Class = Asn1Class.Universal,
                Primitive = false,
                TagNumber = (int)Asn1Tag.Set,
            };
            return GetComplexValue(asn1Identifier, args);
        }
    }

    sealed class LdapApplication : Asn1BerWriter, ILdapComplexValue
    {
        private int number;

        public LdapApplication(LdapApplicationTag tag)
        {
            number = (int)tag;
        }

        public byte[] GetLdapValue(params byte[][] args)
        {
            var asn1Identifier = new Asn1Identifier()
            {
                Class = Asn1Class.Application,
                Primitive = false,
                TagNumber = number,
            };
            return GetComplexValue(asn1Identifier, args);
        }
    }

    sealed class LdapContextSpec : Asn1BerWriter, ILdapComplexValue
    {
        private int number;
        /// <summary>
        /// The constructor always overwrites this default. The extended response passes true, with
        /// raw UTF-8 text as the only child.
        /// </summary>
        private bool primitive = true;

        public LdapContextSpec(int number, bool primitive)
        {
            this.number = number;
            this.primitive = primitive;
        }

        public byte[] GetLdapValue(params byte[][] args)
        {
            var asn1Identifier = new Asn1Identifier()
            {
                Class = Asn1Class.ContextSpec,
                Primitive = primitive,
                TagNumber = number,
            };
            return GetComplexValue(asn1Identifier, args);
        }
    }
}
