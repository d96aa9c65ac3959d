using System;
using System.Collections.Generic;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class ConfigTests
    {
        [Fact]
        public void SettingsAreReadAndWrittenThroughTheRegisteredFactory()
        {
            TestConfigFactory factory = TestConfigFactory.Register();

            // Defaults until something is stored.
            Assert.Equal(11080, Config.HttpPort);
            Assert.False(Config.UseSSL);

            Config.HttpPort = 8080;
            Config.UseSSL = true;
            Config.UnknownUserPopupType = PopupType.Username;
            Config.EbxLargeFormats = new List<PaperFormat> { PaperFormat.A3, PaperFormat.Tabloid };

            // Stored under the property's name, switches as 0/1 and enums as numbers, as the
            // registry values copied into the database are.
            Assert.Equal(8080, factory.Values["HttpPort"]);
            Assert.Equal(1, factory.Values["UseSSL"]);
            Assert.Equal((int)PopupType.Username, factory.Values["UnknownUserPopupType"]);

            Assert.Equal(8080, Config.HttpPort);
            Assert.True(Config.UseSSL);
            Assert.Equal(PopupType.Username, Config.UnknownUserPopupType);
            Assert.Equal(new List<PaperFormat> { PaperFormat.A3, PaperFormat.Tabloid }, Config.EbxLargeFormats);
        }

        [Fact]
        public void CurrencyIsShownWithTheConfiguredFormat()
        {
            TestConfigFactory.Register();
            Config.CurrencySymbol = "EUR";
            Config.CurrencyDecimalSymbol = ",";
            Config.CurrencyDigitsAfterDecimal = 2;
            Config.CurrencyPositivePattern = 3;
            Config.CurrencyNegativePattern = 8;

            CurrencyBuilder builder = new CurrencyBuilder();
            Assert.Equal("12,34 EUR", builder.Create(1234, true, true));
            Assert.Equal("-12,34 EUR", builder.Create(-1234, true, true));
            Assert.Equal("12,34", builder.Create(1234, true, false));
            Assert.Equal("1234", builder.Create(1234, false, true));
        }

        [Fact]
        public void AnEnteredAmountIsReadInMinorUnitsAndASignInAnotherStyleIsRefused()
        {
            TestConfigFactory.Register();
            Config.CurrencyDecimalSymbol = ",";
            Config.CurrencyDigitsAfterDecimal = 2;
            Config.CurrencyNegativePattern = 8; // leading minus

            Assert.Equal(1250, CurrencyParser.ParseFromRequest(" 12,5 ", true));
            Assert.Equal(1234, CurrencyParser.ParseFromRequest("12,345", true));
            Assert.Equal(-300, CurrencyParser.ParseFromRequest("-3", true));
            Assert.Throws<FormatException>(() => CurrencyParser.ParseFromRequest("3-", true));
            Assert.Throws<FormatException>(() => CurrencyParser.ParseFromRequest("3 EUR", true));
            Assert.Equal(17, CurrencyParser.ParseFromRequest("17", false));
        }

        [Fact]
        public void WithAPeriodAsDecimalSymbolAStrayMinusBetweenDigitsIsRefused()
        {
            TestConfigFactory.Register();
            Config.CurrencyDecimalSymbol = ".";
            Config.CurrencyDigitsAfterDecimal = 2;
            Config.CurrencyNegativePattern = 8; // leading minus

            Assert.Equal(1250, CurrencyParser.ParseFromRequest("12.5", true));
            // A typo is refused instead of being read as the negative amount -15.00.
            Assert.Throws<FormatException>(() => CurrencyParser.ParseFromRequest("1-5", true));
        }
    }

    [Collection("Config")]
    public class TextTests
    {
        [Fact]
        public void TextsComeFromTheEnglishTableAndPlaceholdersAreFilled()
        {
            TestConfigFactory.Register();

            Assert.Equal("Send failed", Text.GetText("setting.email.send.failed", Languages.English));
            // An unknown key comes back as the key itself.
            Assert.Equal("no.such.key", Text.GetText("no.such.key", Languages.English));
            // The panel's release status (EWB, Lexmark) tells how many jobs were sent.
            Assert.Equal("3 jobs are printed", string.Format(Text.GetTextEwb("ewb.print.single_print.jobs", Languages.English), 3));

            // A template of the mail texts: the job's page count and the product version.
            string template = Text.GetText("mail.template.context.description.error.snmp_error", Languages.English) + ": ::pages pages, version ::product_version";
            string text = PlaceholderReplacer.Replace(template, PlaceholderReplacer.EPlaceholder.Pages, "3");
            text = PlaceholderReplacer.ReplaceDefaultPlaceholder(text);
            Assert.Equal("Error: SNMP error: 3 pages, version 5.7.3", text);
        }

        [Fact]
        public void EveryReportFieldHasItsGroupAndColumnText()
        {
            TestConfigFactory.Register();

            // The report captions, group-by choices and columns build their keys from the field's
            // lowercased name; a missing key would show the raw key in the report.
            foreach (ReportField field in Enum.GetValues(typeof(ReportField)))
            {
                foreach (string key in new[] { "report.section.groupby.field.", "report.table.header." })
                {
                    string name = key + field.ToString().ToLowerInvariant();
                    Assert.NotEqual(name, Text.GetText(name, Languages.English));
                }
            }
        }

        [Fact]
        public void EveryLanguageHasItsOwnTableWithTheSameKeys()
        {
            TestConfigFactory config = TestConfigFactory.Register();

            // A language without a table of its own would fall back to the English text.
            string english = Text.GetText("menu.user", Languages.English);
            foreach (Lang lang in Text.GetAvailableLanguagesWithoutCheck())
            {
                string text = Text.GetText("menu.user", lang);
                Assert.NotEqual("menu.user", text);
                if (lang != Languages.English)
                    Assert.NotEqual(english, text);
            }

            // The eco and the balance report label their rows and columns with "report.table.header." and
            // the lowercased name of each EcoReportField and BalanceReportField they use (the ReportField
            // columns are checked above): none is left as a raw key, and the check below holds every
            // table to the same keys.
            SchedulerTests.Register(("userFactory", new Fake<IUserFactory>().On("GetAllOids", a => new List<OID>()).Object));
            quaravan.Core.Report.ReportBase.ReportSubDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "core-tests-reports-" + Guid.NewGuid().ToString("N"));
            IReport eco = new Fake<IReport>().Set("Category", ReportCategory.Eco).Set("GroupByFirst", ReportField.Unused).Object;
            IReport balance = new Fake<IReport>().Set("Category", ReportCategory.Balance).Object;
            var ecoFile = new quaravan.Core.Report.CsvReport(eco, new List<IRecord>(), ReportField.Unused, false).CreateFile("Eco", "", new List<ReportField>(), true);
            foreach (var file in new[] { ecoFile,
                new quaravan.Core.Report.CsvReport(balance, new List<IUser>(), ReportField.Unused, false).CreateFile("Balance", "", new List<ReportField>(), true) })
                Assert.DoesNotContain("report.table.header.", System.IO.File.ReadAllText(file.FullName));
            // the eco report has a row per field (on one line the PDF showed only a heading), and with
            // records no empty line between them
            Assert.True(System.IO.File.ReadAllLines(ecoFile.FullName).Length > 1);
            var printed = new List<IRecord> { new Fake<IRecord>().Set("Type", RecordType.Print).Set("Prints", new List<IRecordPrint>()).Object };
            Assert.DoesNotContain("", System.IO.File.ReadAllLines(new quaravan.Core.Report.CsvReport(eco, printed, ReportField.Unused, false).CreateFile("Eco", "", new List<ReportField>(), true).FullName));

            // The Hungarian eco and balance PDFs keep their ő (text read back by Ghostscript).
            config.Values["Language"] = "hu";
            string noChart = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "no-chart.png");
            var users = new List<IUser> { new Fake<IUser>().Set("Name", "anna").Set("AccountingType", UserAccType.Protocol).Object };
            foreach (var (pdf, text) in new[] {
                (new quaravan.Core.Report.PdfReport(eco, printed, ReportField.Unused, false, noChart).CreateFile("Eco", "", new List<ReportField>(), true), "Törölhető kék"),
                (new quaravan.Core.Report.PdfReport(balance, users, ReportField.Unused, false, noChart).CreateFile("Balance", "", new List<ReportField>(), true), "Nem érhető el") })
                Assert.Contains(text, ReadBack(pdf));
            // "auto" on a Hungarian host gives Hungarian texts, so the PDF keeps its ő as well
            config.Values["Language"] = "auto";
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("hu-HU");
            try
            {
                Assert.Contains("Törölhető kék", ReadBack(new quaravan.Core.Report.PdfReport(eco, printed, ReportField.Unused, false, noChart).CreateFile("Eco", "", new List<ReportField>(), true)));
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }

            // The language check writes every key one table lacks into a file of the target folder.
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "core-tests-languages-" + Guid.NewGuid().ToString("N"));
            Text.CheckLanguages(dir);
            Assert.Empty(System.IO.Directory.GetFiles(dir));

            string ReadBack(System.IO.FileInfo pdf)
            {
                using (var gs = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("gs", "-q -dNOPAUSE -dBATCH -sDEVICE=txtwrite -sOutputFile=- \"" + pdf.FullName + "\"")
                    { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = System.Text.Encoding.UTF8 }))
                    return gs.StandardOutput.ReadToEnd();
            }
        }
    }

    [Collection("Config")]
    public class CardNumberConverterTests
    {
        private sealed class Profile : ICardProfile
        {
            public OID Oid { get { return null; } }
            public string Name { get; set; }
            public int SkipFront { get; set; }
            public int SkipRear { get; set; }
            public int DataLength { get; set; }
            public bool Reverse { get; set; }
            public CardProfileConvertType Converter { get; set; }
            public CardProfileFormatType Formater { get; set; }
            public bool DefaultProfile { get { return false; } }
            public System.DateTime Created { get { return System.DateTime.Now; } }
            public void SetDefaultFlag(bool isDefault) { }
            public string PrepareCardID(string ipOrSerial, string card) { return new CardNumberConverter(this).PrepareCardID(ipOrSerial, card); }
        }

        [Fact]
        public void CardNumbersAreCutConvertedAndFormatted()
        {
            TestConfigFactory.Register();

            // Skip two at the front and one at the rear, then each character as two hex digits.
            Profile hex = new Profile { SkipFront = 2, SkipRear = 1, Converter = CardProfileConvertType.ToHex, Formater = CardProfileFormatType.UpperCase };
            Assert.Equal("4A4B", new CardNumberConverter(hex).PrepareCardID("test", "..JK!"));

            // Hex digits to their decimal number.
            Profile dec = new Profile { Converter = CardProfileConvertType.ToDecimal };
            Assert.Equal("255", new CardNumberConverter(dec).PrepareCardID("test", "FF"));

            // Pairs of hex digits to characters; an odd count is left as it is.
            Profile ascii = new Profile { Converter = CardProfileConvertType.ToAscii, Formater = CardProfileFormatType.LowerCase };
            Assert.Equal("a1", new CardNumberConverter(ascii).PrepareCardID("test", "4131"));
            Assert.Equal("413", new CardNumberConverter(ascii).PrepareCardID("test", "413"));

            // Too long for a decimal number: the card stays as read.
            Assert.Equal("0123456789ABCDEF0", new CardNumberConverter(dec).PrepareCardID("test", "0123456789ABCDEF0"));
        }
    }
}
