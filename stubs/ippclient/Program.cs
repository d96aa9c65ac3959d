// Stand-in for the PrinterManager's helper program ippclient.exe (Printing/IppsPrinting.cs):
//   ippclient <url> "<file>" "<user>"   sends the file (encrypted by the PrinterManager, 019 Crypter)
//                                       decrypted to the printer URL as an IPP Print-Job
//   ippclient identify <url>            asks Get-Printer-Attributes and prints "{ version: 'M.m',"
// ipp:// and ipps:// URLs are sent over http(s) (ports 631/443 when none is given); the IPP
// messages use 014's encoder (OXPd.Helpers).
using System;
using System.IO;
using System.Net;
using OXPd.Helpers;
using quaravan.ToolBox.Misc;

static class Program
{
    static int Main(string[] args)
    {
        // Started as "<out>/bin\ippclient.exe" (IppsPrinting's Windows path), Mono takes the folder
        // before the last '/' as the program folder: the libraries beside the exe are looked up here.
        string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', '/'));
        AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
        {
            string dll = Path.Combine(folder, new System.Reflection.AssemblyName(e.Name).Name + ".dll");
            return File.Exists(dll) ? System.Reflection.Assembly.LoadFrom(dll) : null;
        };
        return Run(args);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static int Run(string[] args)
    {
        try
        {
            ServicePointManager.ServerCertificateValidationCallback += (s, c, ch, e) => true;
            if (args.Length == 2 && args[0] == "identify")
            {
                var response = Send(args[1], Request(IppConstants.IppOperation.IPP_GET_PRINTER_ATTRIBUTES, args[1], null, null));
                Console.WriteLine("{ version: '" + response.MajorVersion + "." + response.MinorVersion + "',");
                Console.WriteLine("  status: '" + response.StatusCode + "' }");
                return 0;
            }
            if (args.Length == 3)
            {
                Console.WriteLine("sending " + args[1] + " to " + args[0]);
                FileStream file;
                byte[] data;
                using (var cs = Crypter.GetCsDecrypt(args[1], out file))
                    data = Crypter.GetDecryptedCryptoStreamAsMemoryStream(cs).ToArray();
                file.Dispose();
                var response = Send(args[0], Request(IppConstants.IppOperation.IPP_PRINT_JOB, args[0], args[2], data));
                Console.WriteLine("status " + response.StatusCode);
                return (int)response.StatusCode < 0x100 ? 0 : 1;
            }
            Console.Error.WriteLine("usage: ippclient <url> <file> <user> | ippclient identify <url>");
            return 2;
        }
        catch (Exception ex)
        {
            Console.WriteLine("error " + ex.Message);
            return 1;
        }
    }

    static IppRequest Request(IppConstants.IppOperation operation, string url, string user, byte[] data)
    {
        var request = new IppRequest();
        request.SetOperationId(operation);
        var group = new IppAttributeGroup((byte)IppConstants.IppTag.IPP_TAG_OPERATION);
        group.AddAttribute(IppConstants.IppTag.IPP_TAG_CHARSET, IppConstants.AttributeNameCharSet, "utf-8");
        group.AddAttribute(IppConstants.IppTag.IPP_TAG_LANGUAGE, IppConstants.AttributeNameNaturalLanguage, "en-us");
        group.AddAttribute(IppConstants.IppTag.IPP_TAG_URI, IppConstants.AttributeNamePrinterUri, url);
        if (user != null)
            group.AddAttribute(IppConstants.IppTag.IPP_TAG_NAME, "requesting-user-name", user);
        if (data != null)
            group.AddAttribute(IppConstants.IppTag.IPP_TAG_MIMETYPE, IppConstants.AttributeNameDocumentFormat, "application/octet-stream");
        request.AddAttributeGroup(group);
        request.Data = data;
        return request;
    }

    static IppResponse Send(string url, IppRequest request)
    {
        var uri = new UriBuilder(url);
        bool secure = uri.Scheme == "ipps" || uri.Scheme == "https";
        if (uri.Scheme == "ipp" || uri.Scheme == "ipps")
        {
            if (uri.Port <= 0)
                uri.Port = secure ? 443 : 631;
            uri.Scheme = secure ? "https" : "http";
        }
        var http = (HttpWebRequest)WebRequest.Create(uri.Uri);
        http.Method = "POST";
        http.ContentType = "application/ipp";
        http.Timeout = 60000;
        byte[] body = request.ToArray();
        using (var s = http.GetRequestStream())
            s.Write(body, 0, body.Length);
        using (var response = http.GetResponse())
        using (var ms = new MemoryStream())
        {
            response.GetResponseStream().CopyTo(ms);
            return new IppResponse(ms.ToArray());
        }
    }
}
