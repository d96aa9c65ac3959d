/*
 * Maps a domain name to its RADIUS name through the configured aliases. It throws
 * RadiusDomainConvertException on null or empty input, or when aliases are in use and none
 * matches.
 */
using System;
using quaravan.Core.App;
namespace quaravan.Core.Util
{
    internal static class Radius
    {
        public static string ConvertDomainNameToRadiusName(string domainName)
        {
            if (string.IsNullOrEmpty(domainName))
            {
                throw new RadiusDomainConvertException(domainName ?? "null");
            }
            // With aliases switched off, any non-empty name is returned unchanged.
            if (Config.RadiusDomainAliasUsage == false)
            {
                return domainName;
            }
            var domainNameLowerCase = domainName.ToLowerInvariant();
            // Case-insensitive suffix match where the first hit wins. For example, "sales.ab"
            // matches an alias whose value is "AB" and returns that alias's key.
            foreach (var alias in Config.RadiusDomainAliases)
            {
                var aliasPattern = alias.Value;
                if (domainNameLowerCase.EndsWith(aliasPattern.ToLowerInvariant()))
                {
                    return alias.Key;
                }
            }
            throw new RadiusDomainConvertException(domainName);
        }

        public class RadiusDomainConvertException : Exception
        {
            public string WrongDomainName { get; private set; }
            public RadiusDomainConvertException(string wrongDomainName) : base(String.Format("RADIUS domain name conversion failed for '{0}'", wrongDomainName))
            {
                WrongDomainName = wrongDomainName;
            }
        }
    }
}
