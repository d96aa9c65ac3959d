using System;
using System.Collections.Generic;
using System.Management;
using Microsoft.Win32;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.App
{
    internal sealed class InstallToken
    {
        private static readonly char Sep = Convert.ToChar(0x02);
        private static readonly int MaxHostnameLength = 15;
        private static readonly int MaxDomainLength = 15;
        private static readonly int MaxBiosIdLength = 15;
        private static readonly int MaxSysIdLength = 32;

        internal string CountryCode { get; private set; }
        internal string Hostname { get; private set; }
        internal string Domain { get; private set; }
        internal string BiosID { get; private set; }
        internal string SystemID { get; private set; }

        private TripleDESCrypter crypter = new TripleDESCrypter("INSTALL_TOKEN_KEY_PLACEHOLDER", "INSTALL_TOKEN_SALT_PLACEHOLDER", true);

        private List<Country> Countries = new List<Country>()
        {
            new Country("AF", 0, 93),
            new Country("AL", 1052, 355),
            new Country("DZ", 5121, 213),
            new Country("AD", 0, 376),
            new Country("AO", 0, 244),
            new Country("AR", 11274, 54),
            new Country("AM", 1067, 374),
            new Country("AW", 0, 297),
            new Country("AU", 3081, 61),
            new Country("AT", 3079, 43),
            new Country("AZ", 1068, 994),
            new Country("AZ", 2092, 994),
            new Country("BH", 15361, 973),
            new Country("BD", 0, 880),
            new Country("BY", 1059, 375),
            new Country("BE", 2060, 32),
            new Country("BE", 2067, 32),
            new Country("BZ", 10249, 501),
            new Country("BJ", 0, 229),
            new Country("BT", 0, 975),
            new Country("BO", 16394, 591),
            new Country("BA", 0, 387),
            new Country("BW", 0, 267),
            new Country("BR", 1046, 55),
            new Country("BN", 2110, 673),
            new Country("BG", 1026, 359),
            new Country("BF", 0, 226),
            new Country("BI", 0, 257),
            new Country("KH", 0, 855),
            new Country("CM", 0, 237),
            new Country("CA", 3084, 0),
            new Country("CA", 4105, 0),
            new Country("CB", 9225, 0),
            new Country("CV", 0, 238),
            new Country("CF", 0, 236),
            new Country("TD", 0, 235),
            new Country("CL", 13322, 56),
            new Country("CN", 2052, 86),
            new Country("CX", 0, 61),
            new Country("CO", 9226, 57),
            new Country("KM", 0, 269),
            new Country("CG", 0, 242),
            new Country("CD", 0, 243),
            new Country("CK", 0, 682),
            new Country("CR", 5130, 506),
            new Country("CI", 0, 225),
            new Country("HR", 1050, 385),
            new Country("CU", 0, 53),
            new Country("CY", 0, 357),
            new Country("CZ", 1029, 420),
            new Country("DK", 1030, 45),
            new Country("DJ", 0, 253),
            new Country("DO", 7178, 0),
            new Country("EC", 12298, 593),
            new Country("EG", 3073, 20),
            new Country("SV", 17418, 503),
            new Country("GQ", 0, 240),
            new Country("ER", 0, 291),
            new Country("EE", 1061, 372),
            new Country("ET", 0, 251),
            new Country("FK", 0, 500),
            new Country("FO", 0, 298),
            new Country("FJ", 0, 679),
            new Country("FI", 1035, 358),
            new Country("FI", 2077, 358),
            new Country("FR", 1036, 33),
            new Country("GF", 0, 594),
            new Country("PF", 0, 689),
            new Country("GA", 0, 241),
            new Country("GM", 0, 220),
            new Country("GE", 1079, 995),
            new Country("DE", 1031, 49),
            new Country("GH", 0, 233),
            new Country("GI", 0, 350),
            new Country("GR", 1032, 30),
            new Country("GL", 0, 299),
            new Country("GP", 0, 590),
            new Country("GT", 4106, 502),
            new Country("GN", 0, 224),
            new Country("GW", 0, 245),
            new Country("GY", 0, 592),
            new Country("HT", 0, 509),
            new Country("VA", 0, 379),
            new Country("HN", 18442, 504),
            new Country("HK", 3076, 852),
            new Country("HU", 1038, 36),
            new Country("IS", 1039, 354),
            new Country("IN", 1081, 91),
            new Country("IN", 1094, 91),
            new Country("IN", 1095, 91),
            new Country("IN", 1098, 91),
            new Country("IN", 1099, 91),
            new Country("IN", 1102, 91),
            new Country("IN", 1103, 91),
            new Country("IN", 1111, 91),
            new Country("IN", 2080, 91),
            new Country("ID", 1057, 62),
            new Country("IR", 1065, 98),
            new Country("IR", 1080, 98),
            new Country("IQ", 2049, 964),
            new Country("IE", 2108, 353),
            new Country("IE", 6153, 353),
            new Country("IL", 1037, 972),
            new Country("IT", 1040, 39),
            new Country("JM", 8201, 0),
            new Country("JP", 1041, 81),
            new Country("JO", 11265, 962),
            new Country("KZ", 1087, 7),
            new Country("KE", 1089, 254),
            new Country("KI", 0, 686),
            new Country("KP", 1042, 850),
            new Country("KR", 1042, 82),
            new Country("KW", 13313, 965),
            new Country("KG", 1088, 996),
            new Country("LA", 0, 856),
            new Country("LV", 1062, 371),
            new Country("LB", 12289, 961),
            new Country("LS", 0, 266),
            new Country("LR", 0, 231),
            new Country("LY", 4097, 218),
            new Country("LI", 5127, 423),
            new Country("LT", 1063, 370),
            new Country("LT", 2087, 370),
            new Country("LU", 4103, 352),
            new Country("LU", 5132, 352),
            new Country("MO", 5124, 853),
            new Country("MK", 1071, 389),
            new Country("MG", 0, 261),
            new Country("MW", 0, 265),
            new Country("MY", 1086, 60),
            new Country("MV", 0, 960),
            new Country("ML", 0, 223),
            new Country("MT", 1082, 356),
            new Country("MH", 0, 692),
            new Country("MQ", 0, 596),
            new Country("MR", 0, 222),
            new Country("MU", 0, 230),
            new Country("YT", 0, 269),
            new Country("MX", 2058, 52),
            new Country("FM", 0, 691),
            new Country("MD", 2072, 373),
            new Country("MD", 2073, 373),
            new Country("MC", 6156, 377),
            new Country("MN", 1104, 976),
            new Country("ME", 0, 382),
            new Country("MA", 6145, 212),
            new Country("MZ", 0, 258),
            new Country("MM", 0, 95),
            new Country("NA", 0, 264),
            new Country("NR", 0, 674),
            new Country("NP", 0, 977),
            new Country("NL", 1043, 31),
            new Country("AN", 0, 599),
            new Country("NC", 0, 687),
            new Country("NZ", 5129, 65),
            new Country("NI", 19466, 505),
            new Country("NE", 0, 227),
            new Country("NG", 0, 234),
            new Country("NU", 0, 683),
            new Country("NF", 0, 6723),
            new Country("NO", 1044, 47),
            new Country("NO", 2068, 47),
            new Country("OM", 8193, 968),
            new Country("PK", 1056, 92),
            new Country("PW", 0, 680),
            new Country("PS", 0, 970),
            new Country("PA", 6154, 507),
            new Country("PA", 0, 675),
            new Country("PY", 15370, 595),
            new Country("PE", 10250, 51),
            new Country("PH", 13321, 63),
            new Country("PN", 0, 649),
            new Country("PL", 1045, 48),
            new Country("PT", 2070, 351),
            new Country("PR", 20490, 0),
            new Country("QA", 16385, 974),
            new Country("RE", 0, 262),
            new Country("RO", 1048, 40),
            new Country("RU", 1049, 7),
            new Country("RU", 1092, 7),
            new Country("RW", 0, 250),
            new Country("SH", 0, 290),
            new Country("PM", 0, 508),
            new Country("WS", 0, 685),
            new Country("SM", 0, 378),
            new Country("ST", 0, 239),
            new Country("SA", 1025, 966),
            new Country("SN", 0, 221),
            new Country("RS", 2074, 381),
            new Country("RS", 3098, 381),
            new Country("SC", 0, 248),
            new Country("SL", 0, 232),
            new Country("SG", 4100, 65),
            new Country("SK", 1051, 421),
            new Country("SI", 1060, 386),
            new Country("SB", 0, 677),
            new Country("SO", 0, 252),
            new Country("ZA", 1078, 27),
            new Country("ZA", 7177, 27),
            new Country("ES", 1027, 34),
            new Country("ES", 1069, 34),
            new Country("ES", 1034, 34),
            new Country("ES", 1110, 34),
            new Country("LK", 1097, 94),
            new Country("SD", 0, 249),
            new Country("SR", 0, 597),
            new Country("SZ", 0, 268),
            new Country("SE", 1053, 46),
            new Country("CH", 2055, 41),
            new Country("CH", 2064, 41),
            new Country("CH", 4108, 41),
            new Country("SY", 10241, 963),
            new Country("TW", 1028, 886),
            new Country("TJ", 0, 992),
            new Country("TZ", 0, 255),
            new Country("TH", 1054, 66),
            new Country("TL", 0, 670),
            new Country("TG", 0, 228),
            new Country("TK", 0, 690),
            new Country("TO", 0, 676),
            new Country("TT", 11273, 0),
            new Country("TN", 7169, 216),
            new Country("TR", 1055, 90),
            new Country("TM", 0, 993),
            new Country("TV", 0, 688),
            new Country("UG", 0, 256),
            new Country("UA", 1058, 380),
            new Country("AE", 14337, 971),
            new Country("GB", 2057, 44),
            new Country("GB", 1084, 44),
            new Country("US", 1033, 0),
            new Country("UY", 14346, 598),
            new Country("UZ", 1091, 998),
            new Country("UZ", 2115, 998),
            new Country("VU", 0, 678),
            new Country("VE", 8202, 58),
            new Country("VN", 1066, 84),
            new Country("WF", 0, 681),
            new Country("YE", 9217, 967),
            new Country("ZM", 0, 260),
            new Country("ZW", 12297, 263)
        };
        
        class Country
        {
            internal string Key { get; private set; }
            internal int Code { get; private set; }
            internal int Phone { get; private set; }

            internal Country(string key, int code, int phone)
            {
                Key = key;
                Code = code;
                Phone = phone;
            }
        }

        private InstallToken()
        { }

        internal static InstallToken GetCurrentToken()
        {
            InstallToken token = new InstallToken();

            #region CountryCode

            token.CountryCode = token.GetCountryCode();

            #endregion

            #region Hostname

            string regKeyTcpip = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters";

            try
            {
                token.Hostname = (string)Registry.GetValue(regKeyTcpip, "Hostname", string.Empty);
                if (token.Hostname.Length > MaxHostnameLength)
                {
                    token.Hostname = token.Hostname.Substring(0, MaxHostnameLength);
                }
            }
            catch
            {
                token.Hostname = string.Empty;
            }

            #endregion

            #region Domain
            try
            {
                token.Domain = (string)Registry.GetValue(regKeyTcpip, "Domain", string.Empty);
                if (token.Domain.Length > MaxDomainLength)
                {
                    token.Domain = token.Domain.Substring(0, MaxDomainLength);
                }
            }
            catch
            {
                token.Domain = string.Empty;
            }

            #endregion

            #region BiosSerialNumber

            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BIOS");
                foreach (ManagementObject obj in searcher.Get())
                {
                    token.BiosID = (string)obj["SerialNumber"];
                    break;
                }
                if (token.BiosID.Length > MaxBiosIdLength)
                {
                    token.BiosID = token.BiosID.Substring(0, MaxBiosIdLength);
                }
            }
            catch
            {
                token.BiosID = string.Empty;
            }

            #endregion

            #region Computersystem product UUID

            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct");
                foreach (ManagementObject obj in searcher.Get())
                {
                    token.SystemID = (string)obj["UUID"];
                    break;
                }
                token.SystemID = token.SystemID.Replace("-", "");

                if (token.SystemID.Length > MaxSysIdLength)
                {
                    token.SystemID = token.SystemID.Substring(0, MaxSysIdLength);
                }
            }
            catch
            {
                token.SystemID = string.Empty;
            }

            #endregion

            return token;
        }

        internal static InstallToken GetFromString(string str)
        {
            InstallToken token = new InstallToken();

            try
            {
                string text = token.crypter.Decrypt(str);
                if (!string.IsNullOrEmpty(text))
                {
                    string[] split = text.Substring(1).Split(Sep);

                    if (split.Length >= 5)
                    {
                        token.CountryCode = split[0];
                        token.Hostname = split[1];
                        token.Domain = split[2];
                        token.BiosID = split[3];
                        token.SystemID = split[4];
                    }
                }
            }
            catch
            { }

            return token;
        }

        public override string ToString()
        {
            string text = CountryCode + Sep + Hostname + Sep + Domain + Sep + BiosID + Sep + SystemID;
            return crypter.Encrypt(new Random().Next(10).ToString() + text);
        }

        private string GetCountryCode()
        {
            Country country = null;
            int phone = 0;

            int.TryParse((string)Microsoft.Win32.Registry.GetValue(Microsoft.Win32.Registry.Users.ToString() + "\\.DEFAULT\\Control Panel\\International", "iCountry", "0"), out phone);
            if (phone > 1 && phone != 7)
            {
                country = Countries.Find(c => phone == c.Phone);
            }
            else
            {
                int locale = 0;
                int.TryParse((string)Microsoft.Win32.Registry.GetValue(Microsoft.Win32.Registry.Users.ToString() + "\\.DEFAULT\\Control Panel\\International", "Locale", "0"), out locale);
                if (locale > 0)
                {
                    country = Countries.Find(c => locale == c.Code);
                }
            }
            if (country != null)
            {
                return country.Key;
            }
            return "00";
        }

    }
}
