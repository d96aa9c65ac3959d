// Stand-in for the HP device's IPP print service (part of the HP device stand-in, see HpDevice.cs):
// IPP over HTTPS with a self-signed certificate made at start. Print-Job / Print-URI take a job,
// Get-Job-Attributes and Cancel-Job find it, Get-Printer-Attributes answers idle.
namespace HpDeviceStandIn
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Security;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;
    using OXPd.Helpers;

    public class IppServer
    {
        public class Job
        {
            public int Id;
            public string Uuid;
            public IppConstants.IppJobState State;
            public byte[] Document;
            public string DocumentUri;
            public List<IIppAttribute> Attributes;
        }

        private readonly string ip;
        private readonly int port;
        private TcpListener listener;
        private X509Certificate2 certificate;
        private int lastJobId = 100;
        private readonly Dictionary<int, Job> jobs = new Dictionary<int, Job>();

        public IppServer(string ip, int port)
        {
            this.ip = ip;
            this.port = port;
        }

        /// <summary>The jobs the device took, by IPP job id.</summary>
        public Job[] Jobs
        {
            get { lock (jobs) return new List<Job>(jobs.Values).ToArray(); }
        }

        public void Start()
        {
            certificate = SelfSigned(ip);
            listener = new TcpListener(IPAddress.Parse(ip), port);
            listener.Start();
            Thread thread = new Thread(Accept) { IsBackground = true, Name = "ipps " + port };
            thread.Start();
        }

        public void Stop()
        {
            try { listener.Stop(); } catch (Exception) { }
        }

        private static X509Certificate2 SelfSigned(string name)
        {
            // Mono loads the PKCS#12 without its private key when a part of the RSA key has a
            // leading zero byte (about one key in fifty); TLS then fails on the first handshake,
            // and loading the same bytes again fails the same way, so a new key is made.
            while (true)
            {
                RSA rsa = RSA.Create();
                rsa.KeySize = 2048;
                var builder = new Mono.Security.X509.X509CertificateBuilder(3)
                {
                    SerialNumber = Guid.NewGuid().ToByteArray(),
                    IssuerName = "CN=" + name,
                    SubjectName = "CN=" + name,
                    NotBefore = DateTime.UtcNow.AddDays(-1),
                    NotAfter = DateTime.UtcNow.AddYears(1),
                    SubjectPublicKey = rsa,
                };
                byte[] der = builder.Sign(rsa);
                var p12 = new Mono.Security.X509.PKCS12 { Password = "standin" };
                p12.AddCertificate(new Mono.Security.X509.X509Certificate(der));
                p12.AddPkcs8ShroudedKeyBag(rsa);
                X509Certificate2 certificate = new X509Certificate2(p12.GetBytes(), "standin");
                if (certificate.HasPrivateKey)
                    return certificate;
            }
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                Thread thread = new Thread(() => Serve(client)) { IsBackground = true };
                thread.Start();
            }
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1 && b != '\n')
                if (b != '\r') line.Append((char)b);
            return line.ToString();
        }

        private static void ReadFully(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = stream.Read(buffer, read, buffer.Length - read)) <= 0)
                    throw new EndOfStreamException();
        }

        /// <summary>One HTTP POST per connection (chunked or with a length), answered and closed.</summary>
        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (SslStream tls = new SslStream(client.GetStream()))
                {
                    tls.ReadTimeout = 30000;
                    tls.AuthenticateAsServer(certificate);
                    bool chunked = false;
                    int length = 0;
                    bool expectContinue = false;
                    for (string header = ReadLine(tls); header.Length > 0; header = ReadLine(tls))
                    {
                        if (header.StartsWith("Transfer-Encoding:", StringComparison.OrdinalIgnoreCase) && header.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0) chunked = true;
                        if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(header.Substring(15).Trim());
                        if (header.StartsWith("Expect:", StringComparison.OrdinalIgnoreCase) && header.IndexOf("100-continue", StringComparison.OrdinalIgnoreCase) >= 0) expectContinue = true;
                    }
                    if (expectContinue)
                    {
                        byte[] go = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                        tls.Write(go, 0, go.Length);
                    }
                    MemoryStream body = new MemoryStream();
                    if (chunked)
                    {
                        for (int size = Convert.ToInt32(ReadLine(tls).Split(';')[0].Trim(), 16); size > 0; size = Convert.ToInt32(ReadLine(tls).Split(';')[0].Trim(), 16))
                        {
                            byte[] chunk = new byte[size];
                            ReadFully(tls, chunk);
                            body.Write(chunk, 0, size);
                            ReadLine(tls);
                        }
                        while (ReadLine(tls).Length > 0) { }
                    }
                    else if (length > 0)
                    {
                        byte[] all = new byte[length];
                        ReadFully(tls, all);
                        body.Write(all, 0, length);
                    }
                    byte[] answer = Answer(body.ToArray());
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/ipp\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n");
                    tls.Write(head, 0, head.Length);
                    tls.Write(answer, 0, answer.Length);
                    tls.Flush();
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("ipps: " + e.Message);
            }
        }

        /// <summary>The IPP answer to one request (the request's operation id is read where a response keeps its status).</summary>
        public byte[] Answer(byte[] requestBytes)
        {
            IppResponse request = new IppResponse(requestBytes);
            IppConstants.IppOperation operation = (IppConstants.IppOperation)(int)request.StatusCode;
            IppConstants.IppStatus status = IppConstants.IppStatus.IPP_OK;
            Job job = null;
            IppAttributeGroup printer = null;
            IIppAttribute jobIdAttribute = request.GetAttribute(IppConstants.IppTag.IPP_TAG_OPERATION, IppConstants.AttributeNameJobId);

            switch (operation)
            {
                case IppConstants.IppOperation.IPP_PRINT_JOB:
                case IppConstants.IppOperation.IPP_PRINT_URI:
                    job = new Job { Id = Interlocked.Increment(ref lastJobId), Uuid = "urn:uuid:" + Guid.NewGuid(), State = IppConstants.IppJobState.IPP_JOB_COMPLETED, Document = request.Data, Attributes = new List<IIppAttribute>() };
                    IIppAttribute documentUri = request.GetAttribute(IppConstants.IppTag.IPP_TAG_OPERATION, "document-uri");
                    if (documentUri != null) job.DocumentUri = documentUri.GetValue() as string;
                    foreach (IppAttributeGroup group in request.AttributeGroups)
                        if (group.Tag == (byte)IppConstants.IppTag.IPP_TAG_JOB) job.Attributes.AddRange(group.Attributes);
                    lock (jobs) jobs[job.Id] = job;
                    break;
                case IppConstants.IppOperation.IPP_GET_JOB_ATTRIBUTES:
                case IppConstants.IppOperation.IPP_CANCEL_JOB:
                    if (jobIdAttribute != null)
                        lock (jobs) jobs.TryGetValue((int)jobIdAttribute.GetValue(), out job);
                    if (job == null)
                        status = IppConstants.IppStatus.IPP_NOT_FOUND;
                    else if (operation == IppConstants.IppOperation.IPP_CANCEL_JOB)
                        job.State = IppConstants.IppJobState.IPP_JOB_CANCELED;
                    break;
                case IppConstants.IppOperation.IPP_GET_PRINTER_ATTRIBUTES:
                    printer = new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_PRINTER);
                    printer.AddAttribute(IppConstants.IppTag.IPP_TAG_ENUM, "printer-state", 3);
                    printer.AddAttribute(IppConstants.IppTag.IPP_TAG_TEXT, "printer-make-and-model", "HP device stand-in");
                    break;
                default:
                    status = IppConstants.IppStatus.IPP_OPERATION_NOT_SUPPORTED;
                    break;
            }

            List<byte> bytes = new List<byte> { 2, 0 };
            bytes.AddRange(IppAttribute.ToByteArray((short)status));
            bytes.AddRange(IppAttribute.ToByteArray(request.RequestId));
            IppAttributeGroup operationGroup = new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_OPERATION);
            operationGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_CHARSET, IppConstants.AttributeNameCharSet, "utf-8");
            operationGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_LANGUAGE, "attributes-natural-language", "en-us");
            bytes.AddRange(operationGroup.GetBytes());
            if (job != null && status == IppConstants.IppStatus.IPP_OK)
            {
                IppAttributeGroup jobGroup = new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_JOB);
                jobGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_INTEGER, IppConstants.AttributeNameJobId, job.Id);
                jobGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_URI, "job-uuid", job.Uuid);
                jobGroup.AddAttribute(IppConstants.IppTag.IPP_TAG_ENUM, "job-state", (int)job.State);
                bytes.AddRange(jobGroup.GetBytes());
            }
            if (printer != null)
                bytes.AddRange(printer.GetBytes());
            bytes.Add((byte)IppConstants.IppTag.IPP_TAG_END);
            return bytes.ToArray();
        }
    }
}
