/*
 * Provides the HTTPS variant of LexmarkService by overriding type and scheme, and hands out one
 * lazily created instance kept in the inherited static server field.
 */
using System;
using quaravan.ToolBox.Misc;

namespace quaravan.Lexmark.Service
{
    internal class LexmarkServiceSecured : LexmarkService
    {
        protected override Type ServiceType => typeof(LexmarkServiceSecured);

        protected override UriScheme Scheme => UriScheme.Https;

        public static LexmarkService GetInstance()
        {
            if (server == null)
            {
                server = new LexmarkServiceSecured();
            }

            return server;
        }
    }
}
