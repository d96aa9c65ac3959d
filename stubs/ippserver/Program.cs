// Stand-in for the PrinterManager's helper program ippserver.exe (started by
// Monitor/IppServerStarter.cs as "ippserver <product> local"). HTTP only, on the port the
// PrinterManager keeps in ...\<product>\PrinterManager\IPPServer "httpPort" (default 631):
//   GET /isalive -> "ok", GET /gc_collect -> "ok", GET /timezone -> the local time
//   POST /<queue> (application/ipp): Print-Job for a queue listed under IPPServer\Queues: the
//     document is stored encrypted (019 Crypter) as <virtual spool>\<job>.ipp and announced as a
//     REG_MULTI_SZ value <job> under IPPServer\Jobs holding the JSON the PrinterManager's IppJob
//     reads; Get-Printer-Attributes answers the printer's state.
// IPP messages are read with 014's decoder (OXPd.Helpers). Mono keeps the registry per process: a
// job announced here reaches a PrinterManager that opens the Jobs key after it was written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json;
using OXPd.Helpers;
using quaravan.ToolBox.Misc;

static class Program
{
    static string ippKey;
    static int jobCounter;

    static int Main(string[] args)
    {
        // Started as "<out>/bin\ippserver.exe" (IppServerStarter's Windows path), Mono takes the folder
        // before the last '/' as the program folder: the libraries beside the exe are looked up here.
        string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', '/'));
        AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
        {
            string dll = Path.Combine(folder, new System.Reflection.AssemblyName(e.Name).Name + ".dll");
            return File.Exists(dll) ? System.Reflection.Assembly.LoadFrom(dll) : null;
        };
        return Serve(args);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static int Serve(string[] args)
    {
        string product = args.Length > 0 ? args[0] : "bririTo";
        ippKey = @"HKEY_LOCAL_MACHINE\SOFTWARE" + (IntPtr.Size == 8 ? @"\Wow6432Node" : "") + @"\" + product + @"\PrinterManager\IPPServer";
        int port = int.Parse((Registry.GetValue(ippKey, "httpPort", 631) ?? 631).ToString());
        var listener = new HttpListener();
        listener.Prefixes.Add("http://+:" + port + "/");
        listener.Start();
        Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " ippserver stand-in for " + product + " listening on port " + port);
        while (true)
        {
            var context = listener.GetContext();
            try
            {
                Handle(context);
            }
            catch (Exception ex)
            {
                Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + ex.Message);
                try { context.Response.StatusCode = 500; context.Response.Close(); } catch (Exception) { }
            }
        }
    }

    static void Handle(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath.Trim('/');
        if (context.Request.HttpMethod == "GET")
        {
            string text = null;
            if (path == "isalive")
                text = "ok";
            else if (path == "gc_collect")
            {
                GC.Collect();
                text = "ok";
            }
            else if (path == "timezone")
                text = DateTime.Now.ToString();
            Answer(context, text == null ? 404 : 200, "text/plain", Encoding.UTF8.GetBytes(text ?? "not found"));
            return;
        }
        var body = new MemoryStream();
        context.Request.InputStream.CopyTo(body);
        var request = new IppResponse(body.ToArray()); // same layout as a request: the status field holds the operation
        var operation = (IppConstants.IppOperation)(short)request.StatusCode;
        string queue = path.Split('/').Last();
        var groups = new List<IppAttributeGroup>();
        short status;
        if (!QueueExists(queue))
            status = 0x0406; // client-error-not-found
        else if (operation == IppConstants.IppOperation.IPP_PRINT_JOB)
        {
            int id = StoreJob(request, queue, context.Request.RemoteEndPoint.Address.ToString());
            var job = new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_JOB);
            job.AddAttribute(IppConstants.IppTag.IPP_TAG_INTEGER, IppConstants.AttributeNameJobId, id);
            job.AddAttribute(IppConstants.IppTag.IPP_TAG_URI, "job-uri", context.Request.Url.GetLeftPart(UriPartial.Path) + "/" + id);
            job.AddAttribute(IppConstants.IppTag.IPP_TAG_ENUM, "job-state", 4); // pending-held
            groups.Add(job);
            status = 0;
        }
        else if (operation == IppConstants.IppOperation.IPP_GET_PRINTER_ATTRIBUTES)
        {
            var printer = new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_PRINTER);
            printer.AddAttribute(IppConstants.IppTag.IPP_TAG_URI, "printer-uri-supported", context.Request.Url.GetLeftPart(UriPartial.Path));
            printer.AddAttribute(IppConstants.IppTag.IPP_TAG_NAME, "printer-name", queue);
            printer.AddAttribute(IppConstants.IppTag.IPP_TAG_ENUM, "printer-state", 3); // idle
            groups.Add(printer);
            status = 0;
        }
        else
            status = 0x0501; // server-error-operation-not-supported
        var operationGroup = new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_OPERATION);
        operationGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_CHARSET, IppConstants.AttributeNameCharSet, "utf-8");
        operationGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_LANGUAGE, IppConstants.AttributeNameNaturalLanguage, "en-us");
        groups.Insert(0, operationGroup);
        var answer = new List<byte> { request.MajorVersion, request.MinorVersion };
        answer.AddRange(IppAttribute.ToByteArray(status));
        answer.AddRange(IppAttribute.ToByteArray(request.RequestId));
        foreach (var g in groups)
            answer.AddRange(g.GetBytes());
        answer.Add((byte)IppConstants.IppTag.IPP_TAG_END);
        Answer(context, 200, "application/ipp", answer.ToArray());
    }

    static bool QueueExists(string queue)
    {
        using (var key = Registry.LocalMachine.OpenSubKey(ippKey.Substring(@"HKEY_LOCAL_MACHINE\".Length) + @"\Queues"))
            return key != null && key.GetValueNames().Contains(queue);
    }

    static string Text(IppResponse request, string name)
    {
        foreach (var tag in new[] { IppConstants.IppTag.IPP_TAG_OPERATION, IppConstants.IppTag.IPP_TAG_JOB })
        {
            var a = request.GetAttribute(tag, name);
            if (a != null)
                return a.GetValue() as string ?? a.GetValue().ToString();
        }
        return "";
    }

    static int StoreJob(IppResponse request, string queue, string sender)
    {
        int id = (int)(DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond % 1000000) * 10 + (jobCounter++ % 10);
        string name = "J" + id.ToString("D7");
        byte[] data = request.Data ?? new byte[0];
        FileStream file;
        using (var cs = Crypter.GetCsEncrypt(SpoolDir.GetVirtualSpoolDirectory() + "\\" + name + ".ipp", out file))
            cs.Write(data, 0, data.Length);
        file.Dispose();
        string copies = Text(request, "copies");
        var json = new Dictionary<string, object>
        {
            { "job-name", Text(request, "job-name") },
            { "attributes-charset", Text(request, IppConstants.AttributeNameCharSet) },
            { "job-printer-uri", Text(request, IppConstants.AttributeNamePrinterUri) },
            { "requesting-user-name", Text(request, "requesting-user-name") },
            { "attributes-natural-language", Text(request, IppConstants.AttributeNameNaturalLanguage) },
            { "sender-ip-address", sender },
            { "submission-time", DateTime.Now.ToString("o") },
            { "size", data.Length },
            { "user-token", Text(request, "user-token") },
            { "media-size", Text(request, "media") },
            { "page-size", Text(request, "media") },
            { "duplex", Text(request, "sides") },
            { "color-mode", Text(request, "print-color-mode") },
            { "copies", copies == "" ? "1" : copies },
            { "pages-count", 0 }
        };
        using (var jobs = Registry.LocalMachine.CreateSubKey(ippKey.Substring(@"HKEY_LOCAL_MACHINE\".Length) + @"\Jobs"))
        {
            jobs.SetValue(name, new[] { JsonConvert.SerializeObject(json) }, RegistryValueKind.MultiString);
            jobs.Flush();
        }
        Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " job " + name + " for queue " + queue + " (" + data.Length + " bytes)");
        return id;
    }

    static void Answer(HttpListenerContext context, int status, string type, byte[] body)
    {
        context.Response.StatusCode = status;
        context.Response.ContentType = type;
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }
}
