using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.ToolBox.Misc;
using Xunit;
using static WebServer.Tests.WebServerFixture;

namespace WebServer.Tests
{
    public partial class WebServerTests
    {
        /// <summary>
        /// The report page's generate form posts, for the chosen built-in template, the fields its script fills from
        /// ReportGetReport (data-from: a value by its path, a list as its items' values joined by commas): the CSV lists
        /// the two users' records with the template's columns.
        /// </summary>
        [Fact]
        public void TheReportPagesGenerateFormSendsTheTemplatesSelectionAndTheReportListsTheRecords()
        {
            foreach (var (user, doc) in new[] { ("rita", "rita-plan.pdf"), ("sven", "sven-memo.docx") })
            {
                var data = new RecordData { Username = user, DocumentName = doc, Device = "HP-1", SubmissionTime = System.DateTime.Now, FinishTime = System.DateTime.Now };
                data.Prints.Add(new RecordData.Print { Pages = 2, PagesBw = 2, ColorMode = RecordColorMode.Monochrome });
                quaravan.Core.DB.DataBase.RecordFactory.Create(null, data, RecordType.Print);
            }
            var admin = Admin();
            string page = Get(admin, Management, "/?page=report");
            string form = Regex.Match(page, "<form data-query=\"ReportGenerate\"[\\s\\S]*?</form>").Value;
            string template = (string)Ajax(admin, Management, "ReportGetAll")["user"]["reports"].First(r => (string)r["name"] == "Users, detailed")["oid"];
            JObject selection = Ajax(admin, Management, Regex.Match(form, "data-fill=\"(\\w+)\"").Groups[1].Value, "oid", template);

            var post = Regex.Matches(form, "name=\"(\\w+)\" data-from=\"([\\w.]+)\"").Cast<Match>().SelectMany(m =>
            {
                JToken value = selection.SelectToken(m.Groups[2].Value);
                string text = value is JArray list ? string.Join(",", list.Select(i => (string)(i["value"] ?? i["name"]))) : (string)value;
                return new[] { m.Groups[1].Value, text ?? "" };
            }).Concat(new[] { "oid", template, "type", "Csv" }).ToArray();
            JObject generated = Ajax(admin, Management, "ReportGenerate", post);
            string csv = Get(admin, Management, (string)generated["file"]);
            Assert.Contains("rita-plan.pdf", csv);
            Assert.Contains("sven-memo.docx", csv);
        }

        /// <summary>
        /// The built-in eco summary counts eco records: one eco record of a user, reported for that user, is one job.
        /// </summary>
        [Fact]
        public void TheEcoSummaryCountsEcoRecords()
        {
            var data = new RecordData { Username = "erik", DocumentName = "erik-saved.pdf", Device = "HP-1", SubmissionTime = System.DateTime.Now, FinishTime = System.DateTime.Now };
            data.Prints.Add(new RecordData.Print { Pages = 3, PagesBw = 3, ColorMode = RecordColorMode.Monochrome });
            quaravan.Core.DB.DataBase.RecordFactory.Create(null, data, RecordType.Eco);
            var admin = Admin();
            string eco = (string)Ajax(admin, Management, "ReportGetAll")["eco"]["reports"].Single()["oid"];
            string csv = Get(admin, Management, (string)Ajax(admin, Management, "ReportGenerate", "oid", eco, "type", "Csv", "filter_usernames", "erik")["file"]);
            Assert.Contains("\"1\"", csv.Split('\n')[0]);
        }
    }
}
