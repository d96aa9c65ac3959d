/*
 * Streams a spooled print job from the virtual spool directory to its device, either over a raw
 * TCP socket or by writing an encrypted copy that an Hp, IPPS or cloud print step then picks up.
 * ChangeHeaderAndSend reads the job in buffers and edits only the first one: header fields through
 * PrepareReplaceList and one of the header editors, plus copies and duplex settings. On every
 * buffer it can also patch PCL XL copies, and for PDF jobs it appends a PJL footer to the last
 * buffer. Send streams the same way but makes no edits. Both can mirror the outgoing bytes to a
 * dump file. Both close every opened stream and the socket in finally before any follow-up print
 * call runs, because that call needs the finished encrypted file.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Threading;
using System.Collections.Generic;
using quaravan.PrinterManager.Misc;
using quaravan.PrinterManager.Net;
using quaravan.PrinterManager.Log;
using quaravan.PrinterManager.Monitor;
using quaravan.ToolBox.Misc;

namespace quaravan.PrinterManager.Printing
{
  /// <summary>
  /// Every member apart from the empty constructor is static and the class has no fields, so each
  /// call owns its own streams, socket and buffers.
  /// </summary>
  internal sealed class RawPrint
  {
    public RawPrint()
    {
    }
    
    /// <summary>
    /// Sends a file unchanged to ip:port over a new TCP connection, in chunks of up to 64 KiB and
    /// with a 20-second send timeout. Any exception is logged against ip and is not rethrown. The
    /// reader and the socket are then closed one at a time.
    /// </summary>
    private static void printFile(string fileName, string ip, int port)
    {


      BufferedStream reader     = null;   
      Socket         s          = null;
      
      try
      {

        // fileSize counts down the bytes still to send. The loop stops when it reaches 0 or when a
        // read returns 0.
        long fileSize = new FileInfo(fileName).Length;

        
        reader = new BufferedStream(new FileStream(fileName, FileMode.Open, FileAccess.Read));
                        
        int  readerBytesRead;
                        
        int SendBufferSize   = 65536;
                        
        byte[] readerBuffer = new byte[SendBufferSize];
        
        s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        s.SendBufferSize = SendBufferSize;
        s.SendTimeout    = 20000;
                  
        // IPAddress.Parse needs a literal address here. A hostname throws, and the catch below
        // handles it.
        IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(ip), port);
                  
        s.Connect(endPoint);
          
        
        // Each read asks for at most the remaining byte count. With 70,000 bytes left, the first
        // read takes 65,536 bytes and the second takes 4,464.
        while (fileSize > 0 && (readerBytesRead = reader.Read(readerBuffer, 0, (int)Math.Min(fileSize, readerBuffer.Length))) != 0)
           {
             s.Send(readerBuffer);
             fileSize -= readerBytesRead;
           }

        
        s.Close();
        reader.Close();
     }
     catch (Exception e)
     {
       Logger.General().Error(ip, e);
       
       // Each close has its own try, so an exception from the first close does not stop the
       // second.
       try
       {
         reader.Close();
       }
       catch (Exception xx)
       {
       
       }
       
       try
       {
         s.Close();
       }
       catch (Exception xx)
       {
       
       }
     }
   }
   

    



    /// <summary>
    /// Diagnostic helper. It reads up to the first 65,536 bytes of two fixed spool files and writes
    /// to the console every buffer offset where their bytes differ.
    /// </summary>
    public static void compareFiles()
    {
      string virtualPath   = @"C:\Windows\System32\spool\PRINTERS\virtual\Generic XL simplex.SPL";
      string notvirtualPath = @"C:\Windows\System32\spool\PRINTERS\virtual\Generic XL copies 3.SPL";


      long virtualLength     = new FileInfo(virtualPath).Length;


      BufferedStream virtualReader   = new BufferedStream(new FileStream(virtualPath, FileMode.Open, FileAccess.Read));            
      BufferedStream notvirtualReader = new BufferedStream(new FileStream(notvirtualPath, FileMode.Open, FileAccess.Read));


      int SendBufferSize = 65536;
                        
      byte[] virtualBuffer   = new byte[SendBufferSize];
      byte[] notvirtualBuffer = new byte[SendBufferSize];


      // Both reads use the first file's length as the cap. Positions past the data read stay zero.
      virtualReader.Read(virtualBuffer, 0, (int)Math.Min(virtualLength, virtualBuffer.Length));
      notvirtualReader.Read(notvirtualBuffer, 0, (int)Math.Min(virtualLength, notvirtualBuffer.Length));


      for (int i=0; i<virtualBuffer.Length; i++)
      {
        if (virtualBuffer[i] != notvirtualBuffer[i])
        {
          byte[] a = new byte[1];
          byte[] b = new byte[1];

          a[0] = virtualBuffer[i];
          b[0] = notvirtualBuffer[i];

          // Output format is: offset, then both byte values separated by !=, then both bytes
          // decoded as Encoding.Default characters.
          Console.WriteLine(i.ToString() + " " + virtualBuffer[i].ToString() + "!=" + notvirtualBuffer[i].ToString() + "  " + Encoding.Default.GetString(a) + "!=" + Encoding.Default.GetString(b));
        }
      }


      virtualReader.Close();
      notvirtualReader.Close();
    }



    /// <summary>
    /// Change PJL-Header for user, ... and send file RAW to printer or IPP
    /// </summary>
    /// <param name="ipOrSerial">IP-Address or Serial Number of printer</param>
    /// <param name="releaseJob">ReleaseJobInfo</param> 


    public static string ChangeHeaderAndSend(string ipOrSerial, ReleaseJobInfo releaseJob)
    {      
      // Streams one held job to its device and rewrites header fields in the first buffer. Returns
      // the cloud print URI for Cloud connections and null for all others. An exception from
      // reading, connecting or sending leaves the method after finally has closed everything, so
      // the Hp, IPPS or cloud step after finally never runs for a failed job.
      // writeAllPrintJobsToHDD turns on a dump of the exact bytes sent.
      Boolean          writeAllPrintJobsToHDD = false;
      
      // Dump file for the sent bytes. It stays null unless the dump is switched on below.
      FileStream       writeFileStream = null;
      
      // All resources are declared outside the try, so finally can close whichever of them were
      // opened before a failure.
      CryptoStream     cryptoDecrypt = null;
      CryptoStream     cryptoEncrypt = null;
      FileStream       inputStream   = null;
      FileStream       outputStream  = null;
      Socket           s             = null;
      BufferedStream   reader = null;
      
      String           virtualPath = String.Empty;
      
      // Turns on extra size logging, a copy of the original spool file, and the read/send size
      // check at the end.
      bool             debugRawPrint      = Config.DebugRawPrint;


      //DEBUG
      int bytesReadTotal          = 0;
      // Running totals of bytes read from the source and bytes handed to the socket or to the
      // encrypted file.
      int bytesSendTotal          = 0;
      // Growth of the first buffer caused by header edits. It is recorded only in debug mode.
      int differenceFirstBuffer   = 0;
      // Start time for all MB/s figures. It is taken before connecting, so connect time counts
      // toward the rate.
      DateTime durationRead = DateTime.Now;
      // Plaintext job size. It is kept for the end-of-job test and the progress logs, while
      // fileSize counts down.
      long fileSizeOriginal;

      try
      {
        // if development mode is on, change where the data is sent to
        if (Config.DevelopmentModeIP && ipOrSerial == "192.168.1.35") 
        {
          ipOrSerial = "192.168.1.122";
        } 
        else if (Config.DevelopmentModeAC && ipOrSerial == "192.168.1.31") 
        {
          ipOrSerial = "192.168.1.121";
        }
        
        Logger.General().Info(ipOrSerial, "Prepare to print " + releaseJob.JobID + " (" + releaseJob.FileName + " - " + releaseJob.Pjl + " " + releaseJob.PjlHeaderType + " " + releaseJob.DeviceType  + ") SetColor=" + releaseJob.SetColor + " SetDuplex=" + releaseJob.SetDuplex + " SetCopies=" + releaseJob.SetCopies + " Keep=" + releaseJob.Keep);
        

        //WriteAllPrintJobsToHDD
        writeAllPrintJobsToHDD = Config.WriteAllPrintJobsToHDD;
        
        // The per-device setting can switch the dump on for matching devices when the global flag
        // is off. It can never switch the dump off.
        if (Config.WriteAllPrintJobsToHDD2 != null && 
            Config.WriteAllPrintJobsToHDD2.Length > 0 && 
            Config.WriteAllPrintJobsToHDD2.Contains(ipOrSerial))
        { 
          writeAllPrintJobsToHDD = true;
        }
        
        // sendBufferSize changes the socket buffer only when it is above 0. Otherwise the socket
        // keeps its default.
        int sendBufferSize = Config.RawPrintSendBufferSize;
        // bufferSize is the read chunk. It is 65,536 when the setting is 0 or negative.
        int bufferSize     = (Config.RawPrintBufferSize <= 0) ? 65536 : Config.RawPrintBufferSize;
        
        
        
        // The job name must be wrapped in double quotes before PrepareReplaceList uses it. My Job
        // becomes "My Job". A name that already starts with a quote only gets the closing quote. A
        // fully quoted name is left unchanged.
        if (!releaseJob.NewJobName.StartsWith("\""))
        {
          releaseJob.NewJobName = "\"" + releaseJob.NewJobName;
        }
        
        if (!releaseJob.NewJobName.EndsWith("\""))
        {
          releaseJob.NewJobName = releaseJob.NewJobName + "\"";
        }
        
        
        
        // Input always comes from the virtual spool directory. A name ending in .IPP, in any case,
        // marks an encrypted file that must be read through Tools.GetCsDecrypt.
        string sourcePath  = Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), releaseJob.FileName);        
        bool   ippsEncrypt = sourcePath.ToUpper().EndsWith(".IPP");

        // FileInfo.Length throws when the file is missing, which ends the job before any stream or
        // socket is opened.
        long fileSize = new FileInfo(sourcePath).Length;
        
        if (ippsEncrypt)
        {
          // For encrypted input, the length on disk is the length of the encrypted data, so the
          // plaintext length comes from releaseJob.Size. The loop's end test and lastReadOfJob
          // both depend on this value.
          fileSize = releaseJob.Size;
        }
        
        fileSizeOriginal = fileSize;
        
        
        if (debugRawPrint)
        {
          Logger.General().Info(ipOrSerial, "DebugRawPrint (" + releaseJob.FileName + ") fileSize=" + fileSize + " sendBufferSize=" + sendBufferSize + " bufferSize=" + bufferSize);
        }

        
        // Small jobs get a buffer of exactly their size, so one read covers them: a 10,000-byte
        // job reads into a 10,000-byte buffer. A 0-byte job gets a 0-byte buffer, the first read
        // returns 0, and nothing is sent.
        if (fileSize < bufferSize)
        {
          bufferSize = (int)fileSize;
        }
        

        // The dump name is the source path plus a timestamp down to ten-thousandths of a second,
        // which separates repeated sends of the same job.
        string writePath = sourcePath + "_" + DateTime.Now.ToString("yyyy_MM_dd__HH_mm_ss_ffff");
        
        // With a dump directory configured, CreateDirectory makes it if needed and does nothing if
        // it already exists. Only the file name part is kept, so the dump is written there instead
        // of next to the source.
        if (!String.IsNullOrEmpty(Config.WriteAllPrintJobsToHddDirectory))
        {
          Directory.CreateDirectory(Config.WriteAllPrintJobsToHddDirectory);

          writePath = Path.Combine(Config.WriteAllPrintJobsToHddDirectory, Path.GetFileName(sourcePath + "_" + DateTime.Now.ToString("yyyy_MM_dd__HH_mm_ss_ffff")));
        }
        
        
        if (writeAllPrintJobsToHDD)
        {
          writeFileStream = new System.IO.FileStream(writePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
        }

        if (debugRawPrint)
        {
          // File.Copy does not overwrite, so an existing target throws and the whole send stops.
          System.IO.File.Copy(sourcePath, writePath + "_orig");
          Logger.General().Info(ipOrSerial, "DebugRawPrint (" + releaseJob.FileName + ") Copied original file.");
        }
        
        
        // For Ipps, Hp and Cloud, the edited job is not sent from here. It is encrypted into a new
        // file in the virtual spool directory, with outputStream as the underlying file; finally
        // closes both.
        if (releaseJob.ConnectionType == DeviceConnectionType.Ipps) // IPP
        {
          virtualPath = Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), releaseJob.JobID + "_" + releaseJob.DeviceIP + ".IPP");

          //encrypt in temp directory
          cryptoEncrypt = Tools.GetCsEncrypt(virtualPath, out outputStream);
        }
        else if (releaseJob.ConnectionType == DeviceConnectionType.Hp) // HP
        {
          // A GUID's Base64 form with '/', '+' and '=' removed contains only letters and digits,
          // so it fits both in a file name and in the URL built later from that name.
          string guid           = System.Text.RegularExpressions.Regex.Replace(Convert.ToBase64String(Guid.NewGuid().ToByteArray()), "[/+=]", "");

          // Hp file name is JobID, device and random token, with the .IPP suffix. After finally,
          // this name becomes the last part of the URI passed to HpPrinting.PrintUri.
          virtualPath = Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), releaseJob.JobID + "_" + ipOrSerial + "_" + guid + ".IPP");
          
          //encrypt in temp directory
          cryptoEncrypt = Tools.GetCsEncrypt(virtualPath, out outputStream);
        }
        else if ((releaseJob.ConnectionType == DeviceConnectionType.Cloud))
        {
          string guid           = System.Text.RegularExpressions.Regex.Replace(Convert.ToBase64String(Guid.NewGuid().ToByteArray()), "[/+=]", "");

          // Cloud file name has no extension. Its name is appended to the cloud print URI that the
          // method returns.
          virtualPath = Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), ipOrSerial + "_" + guid + "_" + releaseJob.JobID);
          
          //encrypt in temp directory
          cryptoEncrypt = Tools.GetCsEncrypt(virtualPath, out outputStream);
        }
        

        
        // Connect
        if (releaseJob.ConnectionType == DeviceConnectionType.Raw)
        {
          // Only Raw jobs open a socket. For the other connection types, s stays null and all
          // output goes to cryptoEncrypt.
          s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

          if (sendBufferSize > 0)
          {
            s.SendBufferSize = sendBufferSize;
          }

          // A Send that cannot finish within 20 seconds throws a SocketException, which ends the
          // job through finally.
          s.SendTimeout = 20000;

          IPAddress ippAddr;
          
          // A literal address is connected directly. Any other text is resolved as a hostname by
          // Socket.Connect(string, int).
          if (IPAddress.TryParse(ipOrSerial, out ippAddr))
          {
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(ipOrSerial), releaseJob.RawPort);
            
            Logger.General().Info(ipOrSerial, releaseJob.FileName + ": start connect " + endPoint + " Timeout=" + s.SendTimeout);
            
            s.Connect(endPoint);
            
            Logger.General().Info(ipOrSerial, releaseJob.FileName + ": connected to " + endPoint);
            
          }
          else
          {
            Logger.General().Info(ipOrSerial, releaseJob.FileName + ": start connect to hostname " + ipOrSerial + ":" + releaseJob.RawPort + " Timeout=" + s.SendTimeout);
            
            s.Connect(ipOrSerial, releaseJob.RawPort);

            Logger.General().Info(ipOrSerial, releaseJob.FileName + ": connected to hostname " + ipOrSerial + ":" + releaseJob.RawPort);
          }
        }
        

        // When true, every buffer of the job passes through PmUtils.SetCopiesPclXl, not just the
        // first one. This holds only for PCLXL jobs with the Hp header type and a non-empty
        // SetCopies.
        Boolean setCopies = ((releaseJob.PjlHeaderType == PjlHeaderType.Hp || releaseJob.PjlHeaderType == PjlHeaderType.Hp) && releaseJob.Pjl == PrintJobLanguage.PCLXL && releaseJob.SetCopies != "" && releaseJob.SetCopies != null);
        
        

        // Encrypted spool files are decrypted while reading. Plain spool files go through a
        // BufferedStream that can seek, which the 4-byte give-back below relies on.
        if (ippsEncrypt)
        {
          //decrypt in original directory
          cryptoDecrypt = Tools.GetCsDecrypt(sourcePath, out inputStream);
        }
        else
        {
          reader = new BufferedStream(new FileStream(sourcePath, FileMode.Open, FileAccess.Read));
        }
                        
        int  readerBytesRead;
        
        // The buffer starts at the chunk size. It can grow by 4 bytes for the copies check and is
        // replaced by a shorter copy after a short read.
        byte[] readerBuffer = new byte[bufferSize];

        // firstReadJob limits the header edits to one buffer. lastReadOfJob triggers the PDF
        // footer. carryBytes holds bytes handed back when the decrypting stream cannot seek.
        Boolean firstReadJob = true;
        Boolean lastReadOfJob = false;
        DateTime lastReadDate = DateTime.MinValue;
        Boolean loop = true;
        Boolean enoughByteForCopies = false;
        byte[] carryBytes = null;

        
        // DETECT READ until all changes have been made
        if (setCopies == true)
        {
          // The 4 extra bytes are read only when at least bufferSize + 4 bytes remain. With
          // 65,536-byte chunks, 65,540 bytes must still be unread, so the longer read never runs
          // past the end of the job.
          if (fileSize >= (bufferSize + 4))
          {
            enoughByteForCopies = true;
            Array.Resize(ref readerBuffer, bufferSize + 4);
          }
        }
        
        if (ippsEncrypt)
        {
          // The decrypting stream is read to the full buffer length, and its end shows as a 0
          // read. The plain file read is capped by the remaining fileSize.
          readerBytesRead = cryptoDecrypt.Read(readerBuffer, 0, readerBuffer.Length);
        }
        else
        {
          readerBytesRead = reader.Read(readerBuffer, 0, (int)Math.Min(fileSize, readerBuffer.Length));
        }


        // When the extended tail holds no copies sequence, the 4 extra bytes are dropped and the
        // stream is moved back by 4, or kept aside for an encrypted stream. They are then read again
        // at the start of the next buffer, so no byte is lost or sent twice.
        if (setCopies && enoughByteForCopies)
        {
          //Check if copies have been set
          //
          if (Monitor.PmUtils.CheckLast8BytesForCopiesPclXl(readerBuffer) == false)
          {
            //no copies found
            if (ippsEncrypt)
            {
              // Keeps the last 4 bytes of this read for the next buffer. With 65,540 bytes read,
              // these are indexes 65,536 to 65,539, and ReadWithCarry puts them first next time.
              carryBytes = new byte[4];
              Array.Copy(readerBuffer, readerBytesRead - 4, carryBytes, 0, 4);
            }
            // Cutting back to bufferSize drops those 4 bytes from this buffer's send.
            Array.Resize(ref readerBuffer, bufferSize); 
            readerBytesRead -= 4; // we had read the 4 bytes and don't need them now 
            
            if (ippsEncrypt)
            {
              // the 4 bytes are kept in carryBytes for the next read
            }
            else
            {
              reader.Seek(-4, SeekOrigin.Current);
            }

          }
        }


        bytesReadTotal += readerBytesRead;
        
        // A first read of 0 bytes skips the loop entirely, so no header is written and nothing is
        // sent.
        if (readerBytesRead == 0)
        {
          loop = false;
        }
        
        // Set once the bytes read reach the plaintext size. A 65,536-byte job is marked last after
        // its first read, and the footer check then runs on that same buffer.
        if (bytesReadTotal >= fileSizeOriginal)
        {
          lastReadOfJob = true;
        }

        while (loop == true)
        {
          // The buffer is cut to the bytes actually read, so the edits, Send and the dump see no
          // stale tail. A 65,536-byte buffer with a 4,000-byte final read becomes a 4,000-byte
          // array.
          if (readerBuffer.Length != readerBytesRead)
          {
            byte[] copy = new byte[readerBytesRead];
            Array.Copy(readerBuffer, copy, readerBytesRead);
            readerBuffer = copy;
          }


          if (setCopies == true)
          {
            // SetCopies must parse as an integer here. Otherwise Int32.Parse throws and the job
            // ends through finally.
            readerBuffer = Monitor.PmUtils.SetCopiesPclXl(readerBuffer, Int32.Parse(releaseJob.SetCopies));
          }


          // Change content of first lines
          if (firstReadJob == true)
          {
            // Length before the header edits. It is compared with the length afterwards for the
            // debug difference.
            int readerBytesReadBefore = readerBuffer.Length;


            // Change content of buffer
            List<string> pjlStringList = new List<string>();
            List<string> pjlReplaceList = new List<string>();
            
            // Fills two parallel lists of header keys and new values. Entry i of one list belongs
            // to entry i of the other.
            PrepareReplaceList(releaseJob, ref pjlStringList, ref pjlReplaceList);
            
            
            // HEADER_3_MAC jobs are edited as text. Solvimex generic devices are the exception and
            // use the line-based byte editor.
            if (releaseJob.PjlHeaderType == PjlHeaderType.SolvimexEbxMac && (releaseJob.DeviceType != DeviceType.SOLVIMEXGENERIC))
            {
              // The result can be longer or shorter than the input, because values are replaced
              // and missing lines are inserted. Every later step works on this new array.
              readerBuffer = ChangeHeaderMac2(ipOrSerial, readerBuffer, pjlStringList, pjlReplaceList);
            }
            else if (releaseJob.PjlHeaderType == PjlHeaderType.PDF || releaseJob.PjlHeaderType == PjlHeaderType.PDF)
            {
              // PDF jobs get a new minimal PJL header put in front of the data instead of an
              // edited one.
              readerBuffer = AddMiniPjlHeader(ipOrSerial, readerBuffer, pjlStringList, pjlReplaceList);
            }
            else
            {
              // The line-based byte editor handles every other header type, including Solvimex
              // generic devices with the Mac header type.
              readerBuffer = ChangeHeader(ipOrSerial, readerBuffer, pjlStringList, pjlReplaceList);
            }


            // Duplex is rewritten only when the target differs from the original and both are
            // Simplex, DuplexBook or DuplexCalendar. Jobs in languages other than PCL, PCLXL and
            // POSTSCRIPT keep their duplex setting.
            if (releaseJob.OriginalDuplex != releaseJob.SetDuplex)
            {
              if (releaseJob.OriginalDuplex == EbxDuplexMode.Simplex || 
                  releaseJob.OriginalDuplex == EbxDuplexMode.DuplexBook || 
                  releaseJob.OriginalDuplex == EbxDuplexMode.DuplexCalendar)
              {
                if (releaseJob.SetDuplex == EbxDuplexMode.Simplex || 
                    releaseJob.SetDuplex == EbxDuplexMode.DuplexBook || 
                    releaseJob.SetDuplex == EbxDuplexMode.DuplexCalendar)
                {
                  if (releaseJob.Pjl == PrintJobLanguage.PCL || releaseJob.Pjl == PrintJobLanguage.PCLXL)
                  {
                    // Swaps byte patterns. Which patterns are used depends on the header type.
                    readerBuffer = changeDuplexModePjl(readerBuffer, releaseJob.PjlHeaderType, releaseJob.OriginalDuplex, releaseJob.SetDuplex);
                  }
                  else if (releaseJob.Pjl == PrintJobLanguage.POSTSCRIPT)
                  {
                    // Swaps the three text forms of the PostScript duplex setting.
                    readerBuffer = changeDuplexModePS(readerBuffer, releaseJob.OriginalDuplex, releaseJob.SetDuplex);
                  }
                }
              }
            }


            // PostScript copies for non-Hp devices are edited in the first buffer only. The Mac
            // header type uses the %RBI feature block format; all others use the
            // featurebegin/featurecleanup format.
            if (releaseJob.SetCopies != null && 
                releaseJob.SetCopies != String.Empty && 
                releaseJob.Pjl == PrintJobLanguage.POSTSCRIPT &&
                releaseJob.DeviceType != DeviceType.Hp)
            {
              if (releaseJob.PjlHeaderType == PjlHeaderType.SolvimexEbxMac)
              {
                readerBuffer = ChangeCopiesMac(ipOrSerial, readerBuffer, releaseJob.SetCopies);
              }
              else
              {
                readerBuffer = changeCopiesPS(ipOrSerial, readerBuffer, releaseJob.SetCopies);
              }

            }


           
            // Header edits happen only here, and later buffers are sent as read, so an edit can
            // only reach keys that lie inside this first buffer.
            firstReadJob = false;

            
            // When the whole job fits in the first buffer, the PDF footer is added here, because
            // the else branch below never runs for this buffer.
            if (lastReadOfJob == true) //add end of pjl
            {
              if (releaseJob.PjlHeaderType == PjlHeaderType.PDF || releaseJob.PjlHeaderType == PjlHeaderType.PDF)
              {
                readerBuffer = AddMiniPjlFooter(ipOrSerial, readerBuffer);
              }
            }

            // Encrypted writes count as the full buffer length. The socket path counts whatever
            // Send returns.
            int send = 0;
            if (releaseJob.ConnectionType == DeviceConnectionType.Hp || 
                releaseJob.ConnectionType == DeviceConnectionType.Ipps || 
                releaseJob.ConnectionType == DeviceConnectionType.Cloud) //IPP
            {
              // Hp, Ipps and Cloud each set cryptoEncrypt earlier, so it is not null here.
              cryptoEncrypt.Write(readerBuffer, 0, readerBuffer.Length);
              send = readerBuffer.Length;
            }
            else if (releaseJob.ConnectionType == DeviceConnectionType.Raw) //RAW
            { 
              send = s.Send(readerBuffer);
            }

            bytesSendTotal += send;            
            
            if (debugRawPrint)
            {
              // Positive when the header grew. 1,000 bytes read that become 1,040 after the edits
              // give 40.
              differenceFirstBuffer = readerBuffer.Length - readerBytesReadBefore;
              
              Logger.General().Info(ipOrSerial, "DebugRawPrint (" + releaseJob.FileName + ") firstBuf read=" + readerBytesReadBefore + " bytes=" + readerBuffer.Length + " send=" + send + " difference=" + differenceFirstBuffer);
            }
            
            // write to HDD            
            if (writeAllPrintJobsToHDD)
            {
              // Writes the edited bytes, so the dump matches what the device receives.
              writeFileStream.Write(readerBuffer, 0, send);
            }

            
            //change buffer size
            readerBuffer = new byte[bufferSize];          
          }
          else
          {
            //add end of pjl
            if (lastReadOfJob == true)
            {
              // For later buffers, the footer goes on the buffer whose read brought the total up
              // to the plaintext size.
              if (releaseJob.PjlHeaderType == PjlHeaderType.PDF || releaseJob.PjlHeaderType == PjlHeaderType.PDF)
              {
                readerBuffer = AddMiniPjlFooter(ipOrSerial, readerBuffer);
              }
            }




            // Same output path as for the first buffer, without any header edits.
            Int32 send = 0;
            if (releaseJob.ConnectionType == DeviceConnectionType.Hp || 
                releaseJob.ConnectionType == DeviceConnectionType.Ipps || 
                releaseJob.ConnectionType == DeviceConnectionType.Cloud) //IPP
            {
              cryptoEncrypt.Write(readerBuffer, 0, readerBuffer.Length);
              send = readerBuffer.Length;
            }
            else if (releaseJob.ConnectionType == DeviceConnectionType.Raw) //RAW
            {
              send = s.Send(readerBuffer);
            }

            bytesSendTotal += send;


            // write to HDD
            if (writeAllPrintJobsToHDD)
            {
              writeFileStream.Write(readerBuffer, 0, send);
            }

            
          }


          // Counts down by bytes read, not bytes sent, so header growth does not change when the
          // loop ends. A 100,000-byte job with 64 KiB chunks reaches 0 after 65,536 and then
          // 34,464 bytes.
          fileSize -= readerBytesRead;
          
          if (fileSize <= 0)
          {
            loop = false;
          }

          
          if (loop == true)
          {
            // Whether to read the 4 extra bytes is decided again for each buffer, from the bytes
            // still left.
            enoughByteForCopies = false;
            if (setCopies == true)
            {
              if (fileSize >= (bufferSize + 4))
              {
                enoughByteForCopies = true;
                // Array.Resize sets the length to bufferSize + 4, whatever length the previous
                // buffer had.
                Array.Resize(ref readerBuffer, bufferSize + 4);
              }
            }
            
            if (ippsEncrypt)
            {
              // The carried bytes go first, so the data continues exactly where the previous
              // buffer's sent data ended.
              readerBytesRead = ReadWithCarry(cryptoDecrypt, readerBuffer, ref carryBytes);
            }
            else
            {
              readerBytesRead = reader.Read(readerBuffer, 0, (int)Math.Min(fileSize, readerBuffer.Length));
            }


          if (setCopies && enoughByteForCopies)
          {
            //Check if copies have been set
            //
            if (Monitor.PmUtils.CheckLast8BytesForCopiesPclXl(readerBuffer) == false)
            {
              //no copies found
              if (ippsEncrypt)
              {
                carryBytes = new byte[4];
                Array.Copy(readerBuffer, readerBytesRead - 4, carryBytes, 0, 4);
              }
              Array.Resize(ref readerBuffer, bufferSize);
              readerBytesRead -= 4; // we had read the 4 bytes and don't need them now 

              if (ippsEncrypt)
              {
                // the 4 bytes are kept in carryBytes for the next read
              }
              else
              {
                reader.Seek(-4, SeekOrigin.Current);
              }
            }
          }
          
          

            // Same end-of-data checks as before the loop, run on each new read.
            bytesReadTotal += readerBytesRead;            
            
            if (readerBytesRead == 0)
            {
              loop = false;              
            }
            
            if (bytesReadTotal >= fileSizeOriginal)
            {
              lastReadOfJob = true;
            }

            
            if (releaseJob.ConnectionType == DeviceConnectionType.Raw) //RAW
            {
              // Count bytes per second
              TimeSpan durationBytes = DateTime.Now - lastReadDate;
              // TimeSpan.Seconds is the seconds part (0 to 59) of the time since the last progress
              // line, not the total number of seconds.
              if (durationBytes.Seconds >= 1)
              {
                lastReadDate = DateTime.Now;
                TimeSpan duration = DateTime.Now - durationRead;
                
                // Average rate since the start, in units of 1,048,576 bytes. 10,485,760 bytes
                // after 4 seconds gives 10,485,760 / 4 / 1,048,576 = 2.5.
                Double mbPerSecond = Math.Round((bytesSendTotal / (duration.TotalMilliseconds / 1000)) / 1048576, 2); // = per second

                Logger.General().Info(ipOrSerial, releaseJob.FileName + " - Sent " + string.Format("{0:0,0}", bytesSendTotal) + " bytes of " + string.Format("{0:0,0}", fileSizeOriginal) + " bytes (" + mbPerSecond + " MB/s)");
              }
            }
          }
        }

      }
      finally
      {
        // Each resource is closed in its own try, so one failing close does not leave the others
        // open. Exceptions here are caught and do not replace an exception already leaving the
        // try.
        try
        {
          if (reader != null)
            reader.Close();
        }
        catch (Exception x)
        {
        }       
        
        try
        {
          if (s != null)
          {
            // The optional Shutdown ends sending and receiving on the connection before it is
            // closed.
            if (Config.RawPrintSocketShutDown)
            {
              s.Shutdown(SocketShutdown.Both);
            }
            
            if (Config.RawPrintCloseTimeout > 0)
            {
              // Close with a timeout waits up to that many seconds for queued data to be sent
              // before the socket is released.
              s.Close(Config.RawPrintCloseTimeout);
            }
            else
            {
              s.Close();
            }
          }
        }
        catch (Exception x)
        {
        }
        
        try
        {
          if (cryptoDecrypt != null)
            cryptoDecrypt.Close();
        }
        catch (Exception x)
        {
        }
        
        try
        {
          // Closing the encrypting CryptoStream writes its final block. Only after this is the
          // file at virtualPath complete for the Hp, IPPS or cloud step below.
          if (cryptoEncrypt != null)
            cryptoEncrypt.Close();
        }
        catch (Exception x)
        {
        }
        
        try
        {
          if (inputStream != null)
            inputStream.Close();
        }
        catch (Exception x)
        {
        }
        
        try
        {
          if (outputStream != null)
            outputStream.Close();
        }
        catch (Exception x)
        {
        }    
        
        try
        {
          if (writeFileStream != null)
            writeFileStream.Close();
        }
        catch (Exception x)
        {
        }    
      }


      // Reached only when the try block finished. After an exception, the method has already been
      // left.
      String PrintUriId = ""; 

      if (releaseJob.ConnectionType == DeviceConnectionType.Hp || 
          releaseJob.ConnectionType == DeviceConnectionType.Ipps || 
          releaseJob.ConnectionType == DeviceConnectionType.Cloud)
      {
        if (releaseJob.ConnectionType == DeviceConnectionType.Hp)
        {
          // The device is given a URL: the Hp base print URI plus the encrypted file's name.
          String url = GetPrintUriHp(releaseJob) + Path.GetFileName(virtualPath);
          
          // PrintUri returns the device job id, which is then passed to GetGuid on a second
          // HpPrinting instance.
          int JobId = new HpPrinting(ipOrSerial, releaseJob).PrintUri(url);
          string GUID = new HpPrinting(ipOrSerial, releaseJob).GetGuid(JobId);

          // Both values are stored against the held job, together with releaseJob.Hp.MoneyMode.
          new DataManagerConnector().SetHpJobId(ipOrSerial, releaseJob.JobID, JobId, releaseJob.Hp.MoneyMode);
          new DataManagerConnector().SetHpGuid(ipOrSerial, releaseJob.JobID, GUID, releaseJob.Hp.MoneyMode);

          
        }
        else if (releaseJob.ConnectionType == DeviceConnectionType.Ipps)
        {
          
          // The encrypted file at virtualPath is passed to IPPS printing along with the device URL
          // and the user login.
          IppsPrinting.Print(ipOrSerial, releaseJob.IppUrl, virtualPath, releaseJob.NewUserLogin);

        }
        else if (releaseJob.ConnectionType == DeviceConnectionType.Cloud)
        {
          // Cloud jobs are not pushed from here. The URI becomes the method's return value.
          PrintUriId = GetPrintUriCloud(releaseJob) + Path.GetFileName(virtualPath);
        }
      }
      else if (releaseJob.ConnectionType == DeviceConnectionType.Raw)
      {
        // Final average rate over the whole call, connect time included.
        TimeSpan duration = DateTime.Now - durationRead;
        
        Double mbPerSecond = Math.Round((bytesSendTotal / (duration.TotalMilliseconds / 1000)) / 1048576, 2); // = per second

        Logger.General().Info(ipOrSerial, releaseJob.FileName + " - Send finished. " + string.Format("{0:0,0}", bytesSendTotal) + " bytes of " + string.Format("{0:0,0}", fileSizeOriginal) + " bytes (" + mbPerSecond + " MB/s)");
      }


      if (debugRawPrint)
      {
        Logger.General().Info(ipOrSerial, "DebugRawPrint (" + releaseJob.FileName + ") Finished. send=" + bytesSendTotal + " read=" + bytesReadTotal + " read+firstBuf=" + (bytesReadTotal + differenceFirstBuffer));
        
        // Bytes sent should equal bytes read plus the growth of the first buffer. 100,000 bytes
        // read and 40 added by the header edits give 100,040.
        if (bytesSendTotal != bytesReadTotal + differenceFirstBuffer)
        {
          Logger.General().Error(ipOrSerial, "DebugRawPrint (" + releaseJob.FileName + ") Finished. send does not match with read!");
        }
      }

      
      if (releaseJob.ConnectionType == DeviceConnectionType.Cloud)
        return PrintUriId;
      else
        return null;
    }
    
    
    
    /// <summary>
    /// Base print URI for Hp jobs. It is https with IppHttpsPort when rji.Hp.PrintOverHttps is set,
    /// and http with IppHttpPort otherwise, which includes a null rji.Hp. The caller appends the
    /// file name.
    /// </summary>
    private static String GetPrintUriHp(ReleaseJobInfo rji)
    {
      if (rji.Hp != null && rji.Hp.PrintOverHttps)
      {       
        return "https://" + PrinterManager.Misc.Config.IpAddress + ":" + PrinterManager.Misc.Config.IppHttpsPort + "/printUri/";        
      }
      else
      {        
        return "http://" + PrinterManager.Misc.Config.IpAddress + ":" + PrinterManager.Misc.Config.IppHttpPort + "/printUri/";        
      }
    }
    
    /// <summary>
    /// Base print URI for cloud jobs. Azure mode uses the configured Azure IPP URL. Otherwise it is
    /// http on IppHttpPort with ExternalHostName, or with IpAddress when ExternalHostName is empty.
    /// </summary>
    private static String GetPrintUriCloud(ReleaseJobInfo rji)
    {
      if (Config.AzureMode == true)
      {
        return ApplicationInfo.Azure.IppUrl + "/printUri/";
      }
      else
      {
        String hostName = String.IsNullOrEmpty(Config.ExternalHostName) ? Config.IpAddress : Config.ExternalHostName;
        
        return "http://" + hostName + ":" + PrinterManager.Misc.Config.IppHttpPort + "/printUri/";
      }
    }




    /// <summary>
    /// Fills the key list and the value list, in step, for the header editors. Entries are only
    /// appended, so the caller passes new empty lists. The keys added depend on DeviceType and
    /// PjlHeaderType, and more than one block below can add to the same call's lists.
    /// </summary>
    private static void PrepareReplaceList(ReleaseJobInfo releaseJob, ref List<string> pjlStringList, ref List<string> pjlReplaceList)
    {
      // Non-Mac headers carry the Ebx keys as PJL COMMENT lines. For the Mac header type, the bare
      // key is used.
      string PJL_COMMENT_HEADER = string.Empty;
      if (releaseJob.PjlHeaderType != PjlHeaderType.SolvimexEbxMac)
      {
        PJL_COMMENT_HEADER = "@PJL COMMENT ";
      }


      // PDF jobs get the language line, with the enum name PDF as its value.
      if (releaseJob.PjlHeaderType == PjlHeaderType.PDF)
      {
        pjlStringList.Add(PdfPjlHeader.PjlLanguage);
        pjlReplaceList.Add(PjlHeaderType.PDF.ToString());
      }

      if (releaseJob.DeviceType == DeviceType.SOLVIMEXGENERIC)
      {
        // Generic devices always get the code set value ISO88592.
        pjlStringList.Add(SolvimexGenericPjlHeader.StringCodeSet);
        pjlReplaceList.Add("ISO88592");

        pjlStringList.Add(SolvimexGenericPjlHeader.PjlUserName);
        // Solvimex user fields are quoted here, while the job name is already quoted by the caller.
        pjlReplaceList.Add("\"" + releaseJob.NewUserLogin + "\"");

        pjlStringList.Add(SolvimexGenericPjlHeader.PjlJobName);
        pjlReplaceList.Add(releaseJob.NewJobName);

        pjlStringList.Add(SolvimexGenericPjlHeader.LJobInfo);
        pjlReplaceList.Add("\"" + releaseJob.NewUserLogin + "\"");

        // Color is set only for a non-blank SetColor. GRAYSCALE also sets the color model to BLACK
        // and COLOR sets it to CMYK; other modes leave the color model unchanged.
        if (releaseJob.SetColor != null && releaseJob.SetColor.Trim() != string.Empty && releaseJob.SetColor != " ")
        {
          pjlStringList.Add(SolvimexGenericPjlHeader.PjlRenderMode);
          pjlReplaceList.Add(releaseJob.SetColor);

          if (releaseJob.SetColor == EbxRenderModes.GRAYSCALE.ToString())
          {
            pjlStringList.Add(SolvimexGenericPjlHeader.PjlLColorModel);
            pjlReplaceList.Add("BLACK");
          }
          
          if (releaseJob.SetColor == EbxRenderModes.COLOR.ToString())
          {
            pjlStringList.Add(SolvimexGenericPjlHeader.PjlLColorModel);
            pjlReplaceList.Add("CMYK");
          }
        }
      }


      // These three device types share one key set. The Mac header type puts the job name under
      // two keys: once without quotes and once quoted.
      if (releaseJob.DeviceType == DeviceType.MINOLTA2 || releaseJob.DeviceType == DeviceType.MINOLTA1 || releaseJob.DeviceType == DeviceType.EFI)      
      {
        if (releaseJob.PjlHeaderType == PjlHeaderType.SolvimexEbxMac)
        {
          pjlStringList.Add(EbxPjlHeader.PjlJobNameMac);
          // Replace removes every quote, so "Report" becomes Report.
          pjlReplaceList.Add(releaseJob.NewJobName.Replace("\"", ""));

          pjlStringList.Add(EbxPjlHeader.PjlJobNameMac2);
          pjlReplaceList.Add(releaseJob.NewJobName);
        }
        else
        {
          pjlStringList.Add(EbxPjlHeader.PjlJobName);
          pjlReplaceList.Add(releaseJob.NewJobName);
        }

        pjlStringList.Add(PJL_COMMENT_HEADER + EbxPjlHeader.PjlUserName);
        pjlReplaceList.Add(releaseJob.NewUserLogin);

        pjlStringList.Add(PJL_COMMENT_HEADER + EbxPjlHeader.PjlLdapName);
        pjlReplaceList.Add(releaseJob.NewLdapName);

        if (releaseJob.SetColor != null && releaseJob.SetColor.Trim() != string.Empty && releaseJob.SetColor != " ")
        {
          pjlStringList.Add(PJL_COMMENT_HEADER + EbxPjlHeader.PjlRenderMode);
          pjlReplaceList.Add(releaseJob.SetColor);
        }


        // Duplex keys apply only to non-Mac headers: Simplex is 0, DuplexBook 1 and DuplexCalendar
        // 2. Any other mode adds no duplex key.
        if (releaseJob.PjlHeaderType != PjlHeaderType.SolvimexEbxMac)
        {
          if (releaseJob.SetDuplex == EbxDuplexMode.Simplex)
          {
            pjlStringList.Add(PJL_COMMENT_HEADER + EbxPjlHeader.PjlDuplex);
            pjlReplaceList.Add("0");
          }
          else if (releaseJob.SetDuplex == EbxDuplexMode.DuplexBook)
          {
            pjlStringList.Add(PJL_COMMENT_HEADER + EbxPjlHeader.PjlDuplex);
            pjlReplaceList.Add("1");
          }
          else if (releaseJob.SetDuplex == EbxDuplexMode.DuplexCalendar)
          {
            pjlStringList.Add(PJL_COMMENT_HEADER + EbxPjlHeader.PjlDuplex);
            pjlReplaceList.Add("2");
          }

          else if (releaseJob.SetDuplex == EbxDuplexMode.DuplexBook)
          {
            pjlStringList.Add(PJL_COMMENT_HEADER + EbxPjlHeader.PjlDuplex);
            pjlReplaceList.Add("2");
          }
        }

        // ERASABLEBLUE adds its own flag on top of the render mode set above.
        if (releaseJob.SetColor == EbxRenderModes.ERASABLEBLUE)
        {
          pjlStringList.Add(PJL_COMMENT_HEADER + EbxPjlHeader.PjlErasableBlue);
          pjlReplaceList.Add("1");
        }

        // The staple value is the name of the enum member.
        if (releaseJob.SetStaple != EbxStapleMode.None)
        {
          pjlStringList.Add(PJL_COMMENT_HEADER + EbxPjlHeader.PjlStaple);
          pjlReplaceList.Add(releaseJob.SetStaple.ToString());
        }

        // Always added for these device types, with the value 1.
        pjlStringList.Add(PJL_COMMENT_HEADER + EbxPjlHeader.PjlCertified);
        pjlReplaceList.Add("1");
      }


      // Hp devices get the job name under two keys. The user login fills the user name and two
      // attribute keys, and the attribute values end with a closing quote.
      if (releaseJob.DeviceType == DeviceType.Hp)
      {
        pjlStringList.Add(HpPjlHeader.PjlJobName);
        pjlReplaceList.Add(releaseJob.NewJobName);

        pjlStringList.Add(HpPjlHeader.PjlSetJobName);
        pjlReplaceList.Add(releaseJob.NewJobName);

        pjlStringList.Add(HpPjlHeader.PjlUserName);
        pjlReplaceList.Add(releaseJob.NewUserLogin);

        pjlStringList.Add(HpPjlHeader.PjlJobAttr1);
        pjlReplaceList.Add(releaseJob.NewUserLogin + "\"");

        pjlStringList.Add(HpPjlHeader.PjlJobAttr8);
        pjlReplaceList.Add(releaseJob.NewUserLogin + "\"");

        // Hp copies use the PjlCopies2 key. All other device types use PjlCopies below.
        if (!String.IsNullOrEmpty(releaseJob.SetCopies))
        {
          pjlStringList.Add(HpPjlHeader.PjlCopies2);
          pjlReplaceList.Add(releaseJob.SetCopies);
        }
        
        // Only GRAYSCALE adds the two gray-scale keys. Any other SetColor adds nothing for Hp
        // devices.
        if (releaseJob.SetColor != null && releaseJob.SetColor.Trim() != string.Empty && releaseJob.SetColor == EbxRenderModes.GRAYSCALE)
        {
          pjlStringList.Add(HpPjlHeader.PjlGrayScale);
          pjlReplaceList.Add("BLACKONLY");
          
          pjlStringList.Add(HpPjlHeader.PjlPlanesInUse);
          pjlReplaceList.Add("1");
        }
      }


      if (releaseJob.DeviceType != DeviceType.Hp)
      {
        if (!String.IsNullOrEmpty(releaseJob.SetCopies))
        {
          pjlStringList.Add(EbxPjlHeader.PjlCopies);
          pjlReplaceList.Add(releaseJob.SetCopies);
        }
      }
    }



    
    /// <summary>
    /// Send file unchanged to printer (RAW) or over IPP
    /// </summary>
    /// <param name="ip">IP-Address or hostname of printer</param>
    /// <param name="releaseJob">Release Job Info</param>
    public static void Send(string ip, ReleaseJobInfo releaseJob)
    {                  
      // Streams a job to its device byte for byte, with no header, copies or duplex edits, using
      // the Direct* configuration values. Ipps jobs are encrypted into virtualPath and passed to
      // IppsPrinting.Print once all streams are closed; other jobs go over the raw socket.
      // Exceptions leave the method after finally, so no IPPS print starts for a failed stream.
      Boolean          writeAllPrintJobsToHDD = false;
      
      FileStream       writeFileStream = null;
      
      CryptoStream     cryptoDecrypt = null;
      CryptoStream     cryptoEncrypt = null;
      FileStream       inputStream   = null;
      FileStream       outputStream  = null;
      Socket           s             = null;
      BufferedStream   reader = null;
      
      String           virtualPath = String.Empty;
      
      bool             debugRawPrint      = Config.DebugRawPrint;

      int bytesReadTotal          = 0;
      int bytesSendTotal          = 0;
      DateTime durationRead = DateTime.Now;
      long fileSizeOriginal;

      try
      {
        //WriteAllDirectPrintJobsToHDD
        writeAllPrintJobsToHDD = Config.WriteAllDirectPrintJobsToHDD;
        
        // Switches the dump on when the device address appears as a substring of this setting.
        if (!String.IsNullOrEmpty(Config.WriteAllDirectPrintJobsToHDD2) && 
            Config.WriteAllDirectPrintJobsToHDD2.Contains(ip))
        { 
          writeAllPrintJobsToHDD = true;
        }
        
        // Same rules as in ChangeHeaderAndSend: the socket buffer is set only when above 0, and
        // the read chunk defaults to 65,536.
        int sendBufferSize = Config.DirectRawPrintSendBufferSize;
        int bufferSize     = (Config.DirectRawPrintBufferSize <= 0) ? 65536 : Config.DirectRawPrintBufferSize;
        
        
        string sourcePath  = Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), releaseJob.FileName);        
        bool   ippsEncrypt = sourcePath.ToUpper().EndsWith(".IPP");

        long fileSize = new FileInfo(sourcePath).Length;
        
        if (ippsEncrypt)
        {
          // For encrypted input, the plaintext size comes from releaseJob.Size, because the length
          // on disk is that of the encrypted data.
          fileSize = releaseJob.Size;
        }
        
        
        // The start log line records the size, the input kind (IPPS or SPL) and the output target.
        string startMessage = "Start printing of " + releaseJob.FileName + " (" + string.Format("{0:N}", fileSize);
        
        if (ippsEncrypt)
        {
          startMessage += " Input=IPPS";
        }
        else
        {
          startMessage += " Input=SPL";
        }
        
        if (releaseJob.ConnectionType == DeviceConnectionType.Ipps)
        {
          startMessage = startMessage + " Output=" + releaseJob.ConnectionType + "-->IPP-URL=" + releaseJob.IppUrl;
        }
        else
        {
          startMessage = startMessage + " Output=RAW-->" + ip;
        }
        
        Logger.General().Info(ip, startMessage);
        
        
        fileSizeOriginal = fileSize;
        
        // Small jobs get a buffer of exactly their size. A 0-byte job reads 0 bytes and sends
        // nothing.
        if (fileSize < bufferSize)
        {
          bufferSize = (int)fileSize;
        }
        

        string writePath = sourcePath + "_" + DateTime.Now.ToString("yyyy_MM_dd__HH_mm_ss_ffff");
        
        // Same dump location rules as in ChangeHeaderAndSend.
        if (!String.IsNullOrEmpty(Config.WriteAllPrintJobsToHddDirectory))
        {
          Directory.CreateDirectory(Config.WriteAllPrintJobsToHddDirectory);

          writePath = Path.Combine(Config.WriteAllPrintJobsToHddDirectory, Path.GetFileName(sourcePath + "_" + DateTime.Now.ToString("yyyy_MM_dd__HH_mm_ss_ffff")));
        }
        
        
        if (writeAllPrintJobsToHDD)
        {
          writeFileStream = new System.IO.FileStream(writePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
        }

        if (debugRawPrint)
        {
          System.IO.File.Copy(sourcePath, writePath + "_orig");
          Logger.General().Info(ip, "DebugRawPrint (" + releaseJob.FileName + ") Copied original file.");
        }
        

        // virtualPath is built for every job, but only the Ipps path writes to it and prints it.
        virtualPath = Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), releaseJob.JobID + "_" + releaseJob.DeviceIP + ".IPP");
        
        if (releaseJob.ConnectionType == DeviceConnectionType.Ipps) // IPP
        {
          //encrypt in temp directory
          cryptoEncrypt = Tools.GetCsEncrypt(virtualPath, out outputStream);
        }
        
        
        // Connect
        if (releaseJob.ConnectionType == DeviceConnectionType.Raw)
        {
          // The connect sequence matches ChangeHeaderAndSend: a 20-second send timeout, with a
          // literal address or a hostname.
          s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

          if (sendBufferSize > 0)
          {
            s.SendBufferSize = sendBufferSize;
          }

          s.SendTimeout = 20000;

          IPAddress ippAddr;
          
          if (IPAddress.TryParse(ip, out ippAddr))
          {
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(ip), releaseJob.RawPort);
            
            Logger.General().Info(ip, releaseJob.FileName + ": start connect " + endPoint + " Timeout=" + s.SendTimeout);
            
            s.Connect(endPoint);
            
            Logger.General().Info(ip, releaseJob.FileName + ": connected to " + endPoint);
          }
          else
          {
            Logger.General().Info(ip, releaseJob.FileName + ": start connect to hostname " + ip + ":" + releaseJob.RawPort + " Timeout=" + s.SendTimeout);
            
            s.Connect(ip, releaseJob.RawPort);

            Logger.General().Info(ip, releaseJob.FileName + ": connected to hostname " + ip + ":" + releaseJob.RawPort);
          }
        }
        

        // Encrypted spool files are decrypted while reading; plain ones are read through a
        // BufferedStream.
        if (ippsEncrypt)
        {
          //decrypt in original directory
          cryptoDecrypt = Tools.GetCsDecrypt(sourcePath, out inputStream);
        }
        else
        {
          reader = new BufferedStream(new FileStream(sourcePath, FileMode.Open, FileAccess.Read));
        }
                        
        int  readerBytesRead;
        
        byte[] readerBuffer = new byte[bufferSize];

        DateTime lastReadDate = DateTime.MinValue;
        Boolean loop = true;
        
        // No extra bytes are read and nothing is carried over, because nothing is patched.
        // Encrypted input is read by whole buffers; the plain file read is capped by fileSize.
        if (ippsEncrypt)
        {
          readerBytesRead = cryptoDecrypt.Read(readerBuffer, 0, readerBuffer.Length);
        }
        else
        {
          readerBytesRead = reader.Read(readerBuffer, 0, (int)Math.Min(fileSize, readerBuffer.Length));
        }

        // A first read of 0 bytes skips the loop, so nothing is sent.
        bytesReadTotal += readerBytesRead;
        
        if (readerBytesRead == 0)
        {
          loop = false;
        }

        while (loop == true)
        {
          // The buffer is cut to the bytes read, so the final short chunk carries no stale bytes.
          if (readerBuffer.Length != readerBytesRead)
          {
            byte[] copy = new byte[readerBytesRead];
            Array.Copy(readerBuffer, copy, readerBytesRead);
            readerBuffer = copy;
          }


          // Every connection type other than Ipps is sent through the socket.
          int send = 0;
          if (releaseJob.ConnectionType == DeviceConnectionType.Ipps) //IPP
          {
            cryptoEncrypt.Write(readerBuffer, 0, readerBuffer.Length);
            send = readerBuffer.Length;
          }
          else //RAW
          {
            send = s.Send(readerBuffer);
          }

          bytesSendTotal += send;


          // write to HDD
          if (writeAllPrintJobsToHDD)
          {
            // The dump gets exactly the bytes counted as sent.
            writeFileStream.Write(readerBuffer, 0, send);
          }


          // Counts down by bytes read. The loop ends once the plaintext size is reached or a read
          // returns 0.
          fileSize -= readerBytesRead;
          
          if (fileSize <= 0)
          {
            loop = false;
          }

          
          if (loop == true)
          {
            if (ippsEncrypt)
            {
              readerBytesRead = cryptoDecrypt.Read(readerBuffer, 0, readerBuffer.Length);
            }
            else
            {
              readerBytesRead = reader.Read(readerBuffer, 0, (int)Math.Min(fileSize, readerBuffer.Length));
            }

            bytesReadTotal += readerBytesRead;            
            
            if (readerBytesRead == 0)
            {
              loop = false;              
            }

            
            if (releaseJob.ConnectionType == DeviceConnectionType.Raw) //RAW
            {
              // Count bytes per second
              TimeSpan durationBytes = DateTime.Now - lastReadDate;
              // Progress logging works as in ChangeHeaderAndSend, based on the seconds part of the
              // time since the last line.
              if (durationBytes.Seconds >= 1)
              {
                lastReadDate = DateTime.Now;
                TimeSpan duration = DateTime.Now - durationRead;
                
                Double mbPerSecond = Math.Round((bytesSendTotal / (duration.TotalMilliseconds / 1000)) / 1048576, 2); // = per second

                Logger.General().Info(ip, releaseJob.FileName + " - Sent " + string.Format("{0:0,0}", bytesSendTotal) + " bytes of " + string.Format("{0:0,0}", fileSizeOriginal) + " bytes (" + mbPerSecond + " MB/s)");
              }
            }
          }
        }
      }
      finally
      {
        // Each close has its own try, so one failure does not skip the others.
        try
        {
          if (reader != null)
            reader.Close();
        }
        catch (Exception x)
        {
        }       
        
        try
        {
          // Unlike ChangeHeaderAndSend, the socket is closed without Shutdown and without a close
          // timeout.
          if (s != null)
            s.Close();
        }
        catch (Exception x)
        {
        }
        
        try
        {
          if (cryptoDecrypt != null)
            cryptoDecrypt.Close();
        }
        catch (Exception x)
        {
        }
        
        try
        {
          // Closing the encrypting CryptoStream writes its final block, which completes the file
          // the IPPS step sends.
          if (cryptoEncrypt != null)
            cryptoEncrypt.Close();
        }
        catch (Exception x)
        {
        }
        
        try
        {
          if (inputStream != null)
            inputStream.Close();
        }
        catch (Exception x)
        {
        }
        
        try
        {
          if (outputStream != null)
            outputStream.Close();
        }
        catch (Exception x)
        {
        }    
        
        try
        {
          if (writeFileStream != null)
            writeFileStream.Close();
        }
        catch (Exception x)
        {
        }    
      }


      // Reached only after a stream without exceptions. The IPPS call gets the finished encrypted
      // file and the method returns without the rate log.
      if (releaseJob.ConnectionType == DeviceConnectionType.Ipps)
      {
        IppsPrinting.Print(ip, releaseJob.IppUrl, virtualPath, releaseJob.NewUserLogin);
        return;
      }

      // Final average rate over the whole call, connect time included.
      TimeSpan durationTotal = DateTime.Now - durationRead;
      
      Double mbPerSecondTotal = Math.Round((bytesSendTotal / (durationTotal.TotalMilliseconds / 1000)) / 1048576, 2); // = per second

      Logger.General().Info(ip, releaseJob.FileName + " - Send finished. " + string.Format("{0:0,0}", bytesSendTotal) + " bytes of " + string.Format("{0:0,0}", fileSizeOriginal) + " bytes (" + mbPerSecondTotal + " MB/s)");
    }



    
    /// <summary>
    /// Change *PJL-SET* commands (*PJL-SET*) in byte-array
    /// </summary>
    /// <param name="ip">IP-Address of printer</param>
    /// <param name="bytes">Byte-Array</param>
    /// <param name="pjlStringList">String-List to replace</param>
    /// <param name="pjlReplaceList">new values</param>
    public static byte[] ChangeHeader(string ip, byte[] bytes, List<string> pjlStringList, List<string> pjlReplaceList)
    {
      // Edits PJL lines in a byte buffer. A line is the span from its last '@' up to a LF. A line
      // starting with a key is replaced, LF excluded, by the key plus its new value. A key with no
      // matching line is inserted after the earliest matched line; failing that, after @PJL JOB
      // NAME= or before @PJL ENTER LANGUAGE. If none of these exists, the entry is logged and
      // skipped. An empty key list returns the input as it is.
      bool debug = false;
      
      string[] pjlStrings = pjlStringList.ToArray();
      string[] pjlReplaces = pjlReplaceList.ToArray();
      
      // Each key's matched range goes here. The pair 0, 0 means not found, and it works as a
      // marker because a line at offset 0 is never matched (tempStart must be above 0).
      int[] pjlPositionStart = new int[pjlStrings.Length];
      int[] pjlPositionEnd = new int[pjlStrings.Length];

      if (pjlStrings.Length == 0)
      {
        return bytes;
      }

      int tempStart = 0;
      int tempEnd = 0;



      // tempStart moves to every '@', and a following LF closes a candidate line. @PJL SET
      // COPIES=1 at offset 200, followed by CR LF, gives start 200 and end 218, so the CR belongs
      // to the replaced range.
      for (int i = 0; i < bytes.Length; i++)
      {
        if (bytes[i] == 0x40)  //@
        {
          tempStart = i;
        }

        if (bytes[i] == 0x0A)  //EOL
        {
          tempEnd = i;
        }


        // A LF with no '@' since the last line gives no candidate, because both markers were reset
        // to 0.
        if ((tempEnd - tempStart) > 0 && tempStart > 0)
        {
          byte[] line = new byte[tempEnd - tempStart];

          Array.Copy(bytes, tempStart, line, 0, (tempEnd - tempStart));


          // Lines are decoded with Config.EnvironmentDefaultEncoding so keys compare as text. When
          // a key matches several lines, the last one wins.
          string sLine = Config.EnvironmentDefaultEncoding.GetString(line);

          for (int j = 0; j < pjlStrings.Length; j++)
          {
            if (sLine.StartsWith(pjlStrings[j]))
            {
              pjlPositionStart[j] = tempStart;
              pjlPositionEnd[j] = tempEnd;
            }
          }

          tempStart = 0;
          tempEnd = 0;
        }
      }
      
      
      //sort descending - start with last replacements in byte array
      bool sortPjlPositions = true;
      // Bubble sort by start position from high to low, moving keys and values together with their
      // positions. Replacing from the end of the buffer keeps the stored offsets of earlier lines
      // valid. Entries that were not found (0) sort to the end.
      while (sortPjlPositions == true)
      {
        sortPjlPositions = false;
        
        for (int i=0; i<(pjlPositionStart.Length-1); i++)
        {
          if (pjlPositionStart[i] < pjlPositionStart[i + 1])
          {
            int pjlPositionStart2Temp = pjlPositionStart[i];
            int pjlPositionEnd2Temp   = pjlPositionEnd[i];
            string pjlStringsTemp = pjlStrings[i];
            string pjlReplaceTemp = pjlReplaces[i];
            
            pjlPositionStart[i]  = pjlPositionStart[i + 1];
            pjlPositionEnd[i]    = pjlPositionEnd[i + 1];
            pjlStrings[i]        = pjlStrings[i + 1];
            pjlReplaces[i]       = pjlReplaces[i + 1];
            
            pjlPositionStart[i + 1]  = pjlPositionStart2Temp;
            pjlPositionEnd[i + 1]    = pjlPositionEnd2Temp;
            pjlStrings[i + 1]        = pjlStringsTemp;
            pjlReplaces[i + 1]       = pjlReplaceTemp;
            
            sortPjlPositions = true;
          }
        }
      }
      
      
      
      //Insert after *PJL JOB NAME* if nothing found, because we need a leading command
      if (pjlPositionStart[0] == 0 && pjlPositionEnd[0] == 0)
      {
        //look for "@PJL JOB NAME" in byte array
        int tempStart2 = 0;
        // No key matched at all, since even the largest start is 0. The first entry is placed at
        // the LF that ends @PJL JOB NAME=, with a leading CR LF, so it becomes a new line right
        // after that one.
        int tempEnd2 = 0;
        
        for (int i = 0; i < bytes.Length; i++)
        {
          if (bytes[i] == 0x40)  //@
          {
            tempStart2 = i;
          }

          if (bytes[i] == 0x0A)  //EOL
          {
            tempEnd2 = i;
          }


          if ((tempEnd2 - tempStart2) > 0 && tempStart2 > 0)
          {
            byte[] line = new byte[tempEnd2 - tempStart2];

            Array.Copy(bytes, tempStart2, line, 0, (tempEnd2 - tempStart2));

            // Only lines starting with @PJL JOB NAME= qualify. If several do, the last one is
            // used.
            if (Config.EnvironmentDefaultEncoding.GetString(line).StartsWith("@PJL JOB NAME="))
            {
              pjlPositionStart[0] = tempEnd2;
              pjlPositionEnd[0]   = tempEnd2;

              pjlStrings[0]       = "\r\n" + pjlStrings[0];
            }

            tempStart2 = 0;
            tempEnd2 = 0;
          }
        }
      }
      
      
      //Insert before *PJL ENTER LANGUAGE* if nothing found, because we need a leading command
      if (pjlPositionStart[0] == 0 && pjlPositionEnd[0] == 0)
      {
        //look for "@PJL ENTER LANGUAGE" in byte array
        int tempStart2 = 0;
        // Still no anchor. The first entry goes right before @PJL ENTER LANGUAGE, at the line
        // break that precedes it, so the new text with its own leading break sits between the
        // previous line and that command.
        int tempEnd2 = 0;
        
        for (int i = 0; i < bytes.Length; i++)
        {
          if (bytes[i] == 0x40)  //@
          {
            tempStart2 = i;
          }

          if (bytes[i] == 0x0A)  //EOL
          {
            tempEnd2 = i;
          }


          if ((tempEnd2 - tempStart2) > 0 && tempStart2 > 0)
          {
            byte[] line = new byte[tempEnd2 - tempStart2];

            Array.Copy(bytes, tempStart2, line, 0, (tempEnd2 - tempStart2));

            if (Config.EnvironmentDefaultEncoding.GetString(line).StartsWith("@PJL ENTER LANGUAGE"))
            {
              // Checks for CR LF before the command. With CR at 98, LF at 99 and the command at
              // 100, the insert point is 98 and the prefix is CR LF; with only a LF, the LF's
              // offset and a LF prefix are used.
              if (bytes[tempStart2 - 1] == 0x0A && bytes[tempStart2 - 2] == 0x0D)
              {
                pjlPositionStart[0] = tempStart2 - 2;
                pjlPositionEnd[0]   = tempStart2 - 2;
                
                pjlStrings[0]       = "\r\n" + pjlStrings[0];
              }
              else
              {
                pjlPositionStart[0] = tempStart2 - 1;
                pjlPositionEnd[0]   = tempStart2 - 1;
                
                pjlStrings[0]       = "\n" + pjlStrings[0];
              }
            }

            tempStart2 = 0;
            tempEnd2 = 0;
          }
        }
      }
      
      for (int i = 0; i < pjlStrings.Length; i++)
      {
        // Each remaining unmatched entry is chained after the previous entry's new text. A
        // previous start of 100 with an 11-character key and a 1-character value gives 112, and a
        // leading CR LF starts a new line there.
        if (pjlPositionStart[i] == 0 && pjlPositionEnd[i] == 0 && i >= 1 && pjlPositionStart[i - 1] != 0) 
        {
          pjlPositionStart[i] = pjlPositionStart[i - 1] + pjlStrings[i - 1].Length + pjlReplaces[i - 1].Length;
          pjlPositionEnd[i]   = pjlPositionStart[i];

          pjlStrings[i]       = "\r\n" + pjlStrings[i];
        }
        
        
        // Entries still at 0, 0 have no anchor. They are logged and left out.
        if (pjlPositionStart[i] == 0 && pjlPositionEnd[i] == 0)
        {
          Logger.General().Error(ip, "Can't insert >" + pjlStrings[i] + pjlReplaces[i] + "< at Header.");
        }
        else
        {
          // Split at position
          byte[] bytesBefore = new byte[pjlPositionStart[i]];
          // Splits at the stored range: the bytes in [start, end) are dropped and the key plus
          // value goes in their place. For an insert, start equals end, so nothing is dropped.
          Array.Copy(bytes, 0, bytesBefore, 0, bytesBefore.Length);

          byte[] bytesAfter = new byte[bytes.Length - pjlPositionEnd[i]];
          Array.Copy(bytes, pjlPositionEnd[i], bytesAfter, 0, bytesAfter.Length);

          
          // Now add new content to byte-array
          System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();
          result.AddRange(bytesBefore);
          
          if (debug == true)
          {
            int oldLenght = Config.EnvironmentDefaultEncoding.GetBytes(pjlStrings[i] + pjlReplaces[i]).Length;
            int newLenght = System.Text.Encoding.UTF8.GetBytes(pjlStrings[i] + pjlReplaces[i]).Length;
            
            if (newLenght > oldLenght)
            {
              pjlPositionStart[i] = pjlPositionStart[i] + (newLenght - oldLenght);
              pjlPositionEnd[i] = pjlPositionEnd[i] + (newLenght - oldLenght);
              
              for (int j=0; j<pjlStrings.Length; j++)
              {
                if (j > i && pjlPositionStart[j] > pjlPositionStart[i] && pjlPositionStart[j] != 0)
                {
                  pjlPositionStart[j] = pjlPositionStart[j] + (newLenght - oldLenght);
                  pjlPositionEnd[j] = pjlPositionEnd[j] + (newLenght - oldLenght);
                }
              }              
            }
            
            result.AddRange(System.Text.Encoding.UTF8.GetBytes(pjlStrings[i] + pjlReplaces[i]));
          }
          else
          {
            // Key and value are encoded with the same encoding that decoded the lines.
            result.AddRange(Config.EnvironmentDefaultEncoding.GetBytes(pjlStrings[i] + pjlReplaces[i]));
          }
          
          
          result.AddRange(bytesAfter);
          
          
          // bytes is rebuilt for each entry. Matched entries come in falling order, and chained
          // positions are computed from the already rebuilt array, so each range refers to the
          // current bytes.
          bytes = result.ToArray();
        }
      }


      return bytes;
    }








    public static byte[] ChangeHeaderMac2(string ip, byte[] bytes, List<string> pjlStringList, List<string> pjlReplaceList)
    {
      string content     = Config.EnvironmentDefaultEncoding.GetString(bytes);
      
      string[] pjlStrings = pjlStringList.ToArray();
      string[] pjlReplaces = pjlReplaceList.ToArray();
      
      bool[] pjlFound     = new bool[pjlStrings.Length];
      

      
      
      bool first          = false;
      string firstString  = "@PJL COMMENT ";
      string firstLine    = "";
      
      int j=0;
      
      foreach (string s in pjlStrings)
      {
        // Only a match after offset 0 counts. content.Replace changes every identical copy of the
        // found segment, not just the first.
        int pos = content.IndexOf(s);

        if (pos > 0)
        {
          int posEOL   = content.IndexOf("\n", pos);
          // When ') >>' comes before the LF, it ends the segment and stays in place. With key K=
          // and value 5, K=1) >> becomes K=5) >>.
          int posNewAc = content.IndexOf(") >>", pos);
          
          if (posEOL > 0 || posNewAc > 0)
          {
            int end;
            if (posEOL < 0) 
            {
              end = posNewAc;
            }
            else if (posNewAc < 0) 
            {
              end = posEOL;
            }
            else 
            {
              end = Math.Min(posEOL, posNewAc);
            }
              

            string zeile   = content.Substring(pos, (end - pos));
            string replace = s + pjlReplaces[j];
            
            content = content.Replace(zeile, replace);
          
            pjlFound[j] = true;
            
            // The first replaced key that also appears as a @PJL COMMENT line becomes the anchor
            // for the inserts.
            if (first == false && content.IndexOf(firstString + replace) > 0)
            {
              firstLine   = firstString + replace;
              first       = true;        
            }
          }            
        }
        else
        {
          pjlFound[j] = false;
        }
        
        j++;
      }
      

      // No anchor yet, so the first @PJL line is used instead. One at offset 0 does not count.
      if (first == false)
      {
        int posPJL = content.IndexOf("@PJL");
        
        if (posPJL > 0)
        {
          int posEOL = content.IndexOf("\n", posPJL);
          
          firstLine  = content.Substring(posPJL, (posEOL - posPJL));
          first      = true;
        }
      }

      
      
      j=0;
      if (first == true)
      {
        foreach (bool b in pjlFound)
        {
          if (b == false)
          {
            // Each insert goes right after the anchor line, so missing keys end up in reverse list
            // order: if A and B are missing, B's line ends up above A's.
            int posFirst = content.IndexOf(firstLine);  
            posFirst = content.IndexOf("\n", posFirst) + 1;
            
            //Add *PJL ???* if not found
            content = content.Insert(posFirst, (firstString + pjlStrings[j] +pjlReplaces[j] + "\n")); 
          }
  
          j++;
        }      
      }
      else
      {
        // Without any @PJL line nothing is inserted. Every key is logged with its value and found
        // flag instead.
        string pjls = string.Empty;
        
        int i=0;
        foreach (string s in pjlStrings)
        {
          pjls += "String=" + s + " Replace=" + pjlReplaces[i] + " Found=" + pjlFound[i].ToString() + Environment.NewLine;
          i++;
        }
        
        Logger.General().Error(ip, "Couldn't find string '@PJL' in print job. Couldn't insert PJL commands." + Environment.NewLine + pjls);
      }
      

      
      bytes = Config.EnvironmentDefaultEncoding.GetBytes(content);
      
      return bytes;
    }







    
    /// <summary>
    /// Puts a PJL block in front of the data for PDF jobs. For keys A, B and values 1, 2, the
    /// result is %%-12345X, then A1 and B2 each followed by CR LF, then the original data, with the
    /// first byte set to 0x1b afterwards.
    /// </summary>
    public static byte[] AddMiniPjlHeader(string ip, byte[] bytes, System.Collections.Generic.List<string> pjlStringList, System.Collections.Generic.List<string> pjlReplaceList)
    {
      string content     = Config.EnvironmentDefaultEncoding.GetString(bytes);
      
      //Add *PJL ???* if not found
      for (int i=pjlStringList.Count-1; i>=0; i--)
      {
        // Walking the list from the end makes the final line order match the list order.
        content = pjlStringList[i] + pjlReplaceList[i] + "\r\n" + content; 
      }

      content = "%%-12345X" + content;
      
      // The encoding must turn the leading '%' into exactly one byte, because only byte 0 is
      // overwritten with 0x1b.
      bytes = Config.EnvironmentDefaultEncoding.GetBytes(content);

      // change leading escape sequence
      bytes[0] = 0x1b;

      return bytes;
    }


    /// <summary>
    /// Appends %%-12345X and turns its first '%' into 0x1b. A 1,000-byte buffer becomes 1,009 bytes
    /// with 0x1b at index 1,000.
    /// </summary>
    public static byte[] AddMiniPjlFooter(string ip, byte[] bytes)
    {
      string content = Config.EnvironmentDefaultEncoding.GetString(bytes);
      string pdffoot = "%%-12345X";
      

      content += pdffoot;
      byte[] output = Config.EnvironmentDefaultEncoding.GetBytes(content);

      // change trailer escape sequence
      Int32 len     = output.Length;
      Int32 longpdf = (pdffoot.Length);
      Int32 pos     = len - longpdf;

      output[pos] = 0x1b;

      return output;
    }








    /// <summary>
    /// Sets the PostScript copy count in two places. The &lt;&lt; /NumCopies line is replaced, or
    /// inserted after %%BeginSetup. The NumCopies feature block is replaced, or inserted before the
    /// PageSize feature. Blank, non-numeric or non-positive values return the input unchanged;
    /// non-numeric ones are also logged.
    /// </summary>
    public static byte[] changeCopiesPS(string ip, byte[] bytes, string setCopies)
    {
      setCopies = setCopies.Trim();

      if (setCopies == string.Empty)
      {
        return bytes;
      }

      int setCopiesInt;
      if (!int.TryParse(setCopies, out setCopiesInt)) {
        Logger.General().Error(ip, "Can't changeCopiesPS with setCopies=" + setCopies);
        return bytes;
      }

      // Zero or negative counts leave the job unchanged.
      if (setCopiesInt <= 0)
      {
        return bytes;
      }

      
      string sBeginNCopies        = "<< /NumCopies ";
      
      string sBeginNCopies2       = "%%BeginSetup";

      string beginFeature         = "featurebegin{\r\n%%BeginNonPPDFeature: NumCopies";
      string cleanFeature         = "}featurecleanup\r\n";


      string sBeginFeature        = "\r\nfeaturebegin{\r\n%%BeginFeature: *PageSize";
      
      
      // Template for the feature block. Each Ö is a placeholder, replaced by the trimmed copies
      // text.
      string sCopies              = string.Empty;
      sCopies                     += "\r\nfeaturebegin{\r\n";
      sCopies                     += "%%BeginNonPPDFeature: NumCopies Ö\r\n";
      sCopies                     += "Ö  /languagelevel where {pop languagelevel}{1} ifelse\r\n";
      sCopies                     += "2 ge { 1 dict dup /NumCopies 4 -1 roll put setpagedevice }{ userdict /#copies Ö -1 roll put } ifelse\r\n";
      sCopies                     += "%%EndNonPPDFeature\r\n";
      sCopies                     += "}featurecleanup\r\n";



      string content = Config.EnvironmentDefaultEncoding.GetString(bytes);



      // A match at offset 0 is ignored (pos > 0), here and in the searches below.
      int pos = content.IndexOf(sBeginNCopies);
      
      if (pos > 0)
      {
        int pos2 = content.IndexOf("\n", pos);

        // The segment runs from the dictionary start to the next LF. content.Replace swaps every
        // identical copy of it.
        string stringSearch = content.Substring(pos, (pos2 - pos));
        string stringReplace = sBeginNCopies + setCopiesInt.ToString();
        
        content = content.Replace(stringSearch, stringReplace);
      }
      else
      {
        pos = content.IndexOf(sBeginNCopies2);
        if (pos > 0)
        {
          // Inserted at the start of the line after %%BeginSetup.
          int pos2 = content.IndexOf("\n", pos) + 1;

          // This line uses the parsed number, while the template uses the trimmed text: 03 gives
          // << /NumCopies 3 here and 03 in the feature block.
          content = content.Insert(pos2, (sBeginNCopies + setCopiesInt.ToString() + "\n"));        
        }
      }
      

      
      pos = content.IndexOf(beginFeature);
      if (pos > 0)
      {        
        int pos2 = content.IndexOf(cleanFeature, pos);       
        
        if (pos2 > 0)
        {
          // The old block is replaced from featurebegin through the featurecleanup line, including
          // its CR LF. The template brings its own leading CR LF.
          pos2 += cleanFeature.Length;
          int len = pos2 - pos;
          
          string stringSearch = content.Substring(pos, len);
          string sCopies2     = sCopies.Replace("Ö", setCopies);
          
          
          content = content.Replace(stringSearch, sCopies2);
        }
        else
        {
          Logger.General().Error(ip, "Can't ChangeCopiesPS. Found '" + beginFeature + "' but not '" + cleanFeature + "' after it.");                               
        } 
      }
      else
      {
        // Without an existing block, the template goes in front of the CR LF that begins the
        // PageSize feature.
        pos = content.IndexOf(sBeginFeature);
        
        if (pos > 0)
        {
          string sCopies2 = sCopies.Replace("Ö", setCopies);
          
          content = content.Insert(pos, sCopies2);          
        }
        else
        {
          Logger.General().Error(ip, "Can't ChangeCopiesPS. Couldn't find '" + beginFeature + "' or '" + sBeginFeature + "'");           
        }
      }


      bytes = Config.EnvironmentDefaultEncoding.GetBytes(content);
      
      return bytes;
    }







    /// <summary>
    /// Mac header variant. It replaces the line holding EbxPjlHeader.PjlCopiesMac with the new
    /// value, then replaces the %RBI NumCopies feature block, or inserts one after the last '}
    /// stopped cleartomark' line. Its input checks match changeCopiesPS.
    /// </summary>
    public static byte[] ChangeCopiesMac(string ip, byte[] bytes, string setCopies)
    {
      setCopies = setCopies.Trim();

      if (setCopies == string.Empty)
      {
        return bytes;
      }
      int setCopiesInt;
      if (!int.TryParse(setCopies, out setCopiesInt)) {
        Logger.General().Error(ip, "Can't ChangeCopiesMac with setCopies=" + setCopies);
        return bytes;
      }

      if (setCopiesInt <= 0)
      {
        return bytes;
      }


      string beginFeature       = "%RBIBeginNonPPDFeature: *NumCopies ";
      string endFeature         = "%RBIEndNonPPDFeature\n";
      string sCopies            = string.Empty;
      sCopies                   += "%RBIBeginNonPPDFeature: *NumCopies Ö\n";
      sCopies                   += "Ö/languagelevel where{pop languagelevel 2 ge}{false}ifelse\n";
      sCopies                   += "{1 dict begin/NumCopies exch def currentdict end setpagedevice}\n";
      sCopies                   += "{userdict/#copies Ö -1 roll put}ifelse\n";
      sCopies                   += "%RBIEndNonPPDFeature\n";
      
      
      string cleanFeature       = "} stopped cleartomark\n";

      string content            = Config.EnvironmentDefaultEncoding.GetString(bytes);



      int pos = content.IndexOf(EbxPjlHeader.PjlCopiesMac);
      
      if (pos > 0)
      {
        int pos2 = content.IndexOf("\n",pos);
        
        string stringSearch  = content.Substring(pos, (pos2-pos));
        // Uses the trimmed text, not the parsed number, and content.Replace changes every
        // identical copy of the line.
        string stringReplace = EbxPjlHeader.PjlCopiesMac + setCopies;
        
        content = content.Replace(stringSearch, stringReplace);
      }
      

      
      pos = content.IndexOf(beginFeature);
      
      if (pos > 0)
      {
        int pos2 = content.IndexOf(endFeature, pos);
        
        if (pos2 > 0)
        {

          pos2 += endFeature.Length;
          int len = pos2 - pos;

          string stringSearch  = content.Substring(pos, len);
          // The block is replaced through its end marker, LF included, with the template's Ö
          // placeholders filled in.
          string stringReplace = sCopies.Replace("Ö", setCopies);

          content              = content.Replace(stringSearch, stringReplace);                              
        }
        else
        {
          Logger.General().Error(ip, "Can't ChangeCopiesMac. Found '" + beginFeature + "' but not '" + endFeature + "' after it.");                                        
        }  
      }
      else
      {
        // LastIndexOf picks the final cleartomark line, so the new block follows every earlier
        // one.
        pos = content.LastIndexOf(cleanFeature);
        
        if (pos > 0)
        {
          pos += cleanFeature.Length;

          string stringReplace = sCopies.Replace("Ö", setCopies);

          content              = content.Insert(pos, stringReplace);                              
        }
        else
        {
          Logger.General().Error(ip, "Can't ChangeCopiesMac. Couldn't find '" + beginFeature + "' or '" + cleanFeature + "'");                 
        }
      }

      
      bytes = Config.EnvironmentDefaultEncoding.GetBytes(content);
      
      return bytes;
    }




    /// <summary>
    /// Byte-based editor for Mac headers. Candidate segments start at DSSC and end at the next ')'
    /// or LF, and a segment starting with a key is replaced by the key plus its value. An unmatched
    /// key that follows a matched one in sorted order is added as a TSBPrivate setpagedevice line;
    /// other unmatched keys are logged. Encoding.Default is used for decoding and encoding.
    /// </summary>
    public static byte[] ChangeHeaderMac(string ip, byte[] bytes, List<string> pjlStringList, List<string> pjlReplaceList)
    {
      string[] pjlStrings  = pjlStringList.ToArray();
      string[] pjlReplaces = pjlReplaceList.ToArray();
      
      

      int[] pjlPositionStart = new int[pjlStrings.Length];
      int[] pjlPositionEnd   = new int[pjlStrings.Length];

      int tempStart = 0;
      int tempEnd = 0;



      // Stops 3 bytes short of the end so that the four-byte check at i + 3 stays inside the
      // array.
      for (int i = 0; i < bytes.Length - 3; i++)
      {
        if (bytes[i] == 0x44 && bytes[i + 1] == 0x53 && bytes[i + 2] == 0x53 && bytes[i + 3] == 0x43) //DSSC
        {
          tempStart = i;
        }

        // Either ')' or LF ends a segment, so a value's closing parenthesis is outside the
        // replaced range.
        if (bytes[i] == 0x29 || bytes[i] == 0x0A)  //) or EOL
        {
          tempEnd = i;
        }


        if ((tempEnd - tempStart) > 0 && tempStart > 0)
        {
          byte[] line = new byte[tempEnd - tempStart];

          Array.Copy(bytes, tempStart, line, 0, (tempEnd - tempStart));


          string sLine = Encoding.Default.GetString(line);
          
          
          for (int j = 0; j < pjlStrings.Length; j++)
          {
            if (sLine.StartsWith(pjlStrings[j]))
            {
              pjlPositionStart[j] = tempStart;
              pjlPositionEnd[j] = tempEnd;
            }
          }

          tempStart = 0;
          tempEnd = 0;
        }
      }
      
      
      //sort descending - start with last replacements in byte array
      bool sortPjlPositions = true;
      while (sortPjlPositions == true)
      {
        sortPjlPositions = false;
        
        for (int i=0; i<(pjlPositionStart.Length-1); i++)
        {
          if (pjlPositionStart[i] < pjlPositionStart[i + 1])
          {
            int pjlPositionStart2Temp = pjlPositionStart[i];
            int pjlPositionEnd2Temp   = pjlPositionEnd[i];
            string pjlStringsTemp = pjlStrings[i];
            string pjlReplaceTemp = pjlReplaces[i];
            
            pjlPositionStart[i]  = pjlPositionStart[i + 1];
            pjlPositionEnd[i]    = pjlPositionEnd[i + 1];
            pjlStrings[i]        = pjlStrings[i + 1];
            pjlReplaces[i]       = pjlReplaces[i + 1];
            
            pjlPositionStart[i + 1]  = pjlPositionStart2Temp;
            pjlPositionEnd[i + 1]    = pjlPositionEnd2Temp;
            pjlStrings[i + 1]        = pjlStringsTemp;
            pjlReplaces[i + 1]       = pjlReplaceTemp;
            
            sortPjlPositions = true;
          }
        }
      }
      

      for (int i = 0; i < pjlStrings.Length; i++)
      {
        bool mayBeFirstCommand = true;
        
        if (pjlPositionStart[i] == 0 && pjlPositionEnd[i] == 0 && i >= 1 && pjlPositionStart[i - 1] != 0) 
        {
          // The chained insert point skips the previous key, value and the 19 characters of ') >>
          // setpagedevice' plus LF. A start of 300 with a 20-character key and a 5-character value
          // gives 344.
          pjlPositionStart[i] = pjlPositionStart[i - 1] + pjlStrings[i - 1].Length + pjlReplaces[i - 1].Length + ") >> setpagedevice\n".Length;
          pjlPositionEnd[i]   = pjlPositionStart[i];
          mayBeFirstCommand   = false;
        }
        
        
        if (pjlPositionStart[i] == 0 && pjlPositionEnd[i] == 0)
        {
          Logger.General().Error(ip, "Can't insert >" + pjlStrings[i] + pjlReplaces[i] + "< at Header.");
        }
        else
        {
          // Split at position
          byte[] bytesBefore = new byte[pjlPositionStart[i]];
          Array.Copy(bytes, 0, bytesBefore, 0, bytesBefore.Length);

          byte[] bytesAfter = new byte[bytes.Length - pjlPositionEnd[i]];
          Array.Copy(bytes, pjlPositionEnd[i], bytesAfter, 0, bytesAfter.Length);

          // Now add new content to byte-array
          System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();
          result.AddRange(bytesBefore);
          if (mayBeFirstCommand == true)
          {
            result.AddRange(Encoding.Default.GetBytes(pjlStrings[i] + pjlReplaces[i]));
          }
          else
          {
            // An inserted entry is written as its own tab-indented dictionary line.
            result.AddRange(Encoding.Default.GetBytes("\t<</TSBPrivate (" + pjlStrings[i] + pjlReplaces[i] + ") >> setpagedevice\n"));
          }
          result.AddRange(bytesAfter);

          bytes = result.ToArray();
        }
      }

      return bytes;
    }
    
    
    /// <summary>
    /// Swaps the byte pattern for the original mode with the one for the new mode, both taken from
    /// the set for the header type. Both modes must be Simplex, DuplexBook or DuplexCalendar, as
    /// the caller checks; otherwise FIND or REPLACE stays null.
    /// </summary>
    private static byte[] changeDuplexModePjl(byte[] bytes, PjlHeaderType pjlHeaderType, EbxDuplexMode originalMode, EbxDuplexMode newMode)
    {
      byte[] DUPLEX_NONE;
      byte[] DUPLEX_DUPLEXNOTUMBLE;
      byte[] DUPLEX_DUPLEXTUMBLE;


      // The Hp header type uses one set of sequences and every other type uses a second set. The
      // patterns are used exactly as written.
      if (pjlHeaderType == PjlHeaderType.Hp || pjlHeaderType == PjlHeaderType.Hp)
      {
        DUPLEX_NONE        = new byte[] { 0xc0, 0x00, 0xf8, 0x34 };
        DUPLEX_DUPLEXNOTUMBLE     = new byte[] { 0xc0, 0x00, 0xf8, 0x35 };
        DUPLEX_DUPLEXTUMBLE       = new byte[] { 0xc0, 0x01, 0xf8, 0x35 };
      }
      else
      {
        DUPLEX_NONE               = new byte[] { 0x00,        0xf8, 0x34 };
        DUPLEX_DUPLEXNOTUMBLE     = new byte[] { 0x01,        0xf8, 0x35, 0xc0, 0x00, 0xf8, 0x36 };
        DUPLEX_DUPLEXTUMBLE       = new byte[] { 0x00,        0xf8, 0x35, 0xc0, 0x00, 0xf8, 0x36 };
      }


      byte[] FIND = null;
      byte[] REPLACE = null;
      
      
      if (originalMode == EbxDuplexMode.Simplex)
      {
        FIND = DUPLEX_NONE;
      }
      else if (originalMode == EbxDuplexMode.DuplexBook)
      {
        FIND = DUPLEX_DUPLEXNOTUMBLE;
      }
      else if (originalMode == EbxDuplexMode.DuplexCalendar)
      {
        FIND = DUPLEX_DUPLEXTUMBLE;
      }

      if (newMode == EbxDuplexMode.Simplex)
      {
        REPLACE = DUPLEX_NONE;
      }
      else if (newMode == EbxDuplexMode.DuplexBook)
      {
        REPLACE = DUPLEX_DUPLEXNOTUMBLE;
      }
      else if (newMode == EbxDuplexMode.DuplexCalendar)
      {
        REPLACE = DUPLEX_DUPLEXTUMBLE;
      }

      // Every match in the buffer is swapped.
      bytes = replaceBytes(bytes, FIND, REPLACE);

      return bytes;
    }


    /// <summary>
    /// PostScript duplex swap. Each mode has three text forms at matching positions, and FIND[i] is
    /// replaced by REPLACE[i], so all three lists must keep the same order and count.
    /// </summary>
    private static byte[] changeDuplexModePS(byte[] bytes, EbxDuplexMode originalMode, EbxDuplexMode newMode)
    {
      System.Collections.Generic.List<byte[]> DUPLEX_NONE              = new System.Collections.Generic.List<byte[]>();
      System.Collections.Generic.List<byte[]> DUPLEX_DUPLEXNOTUMBLE    = new System.Collections.Generic.List<byte[]>();
      System.Collections.Generic.List<byte[]> DUPLEX_DUPLEXTUMBLE      = new System.Collections.Generic.List<byte[]>();
      
      System.Collections.Generic.List<byte[]> FIND     = new System.Collections.Generic.List<byte[]>();
      System.Collections.Generic.List<byte[]> REPLACE  = new System.Collections.Generic.List<byte[]>();



      // The forms are encoded with Encoding.Default.
      DUPLEX_NONE.Add(System.Text.Encoding.Default.GetBytes("%%BeginFeature: *Duplex None"));
      DUPLEX_NONE.Add(System.Text.Encoding.Default.GetBytes("<< /Duplex false >> setpagedevice"));
      DUPLEX_NONE.Add(System.Text.Encoding.Default.GetBytes("/Duplex false /Tumble false"));

      DUPLEX_DUPLEXNOTUMBLE.Add(System.Text.Encoding.Default.GetBytes("%%BeginFeature: *Duplex DuplexNoTumble"));
      DUPLEX_DUPLEXNOTUMBLE.Add(System.Text.Encoding.Default.GetBytes("<< /Duplex true /Tumble false >> setpagedevice"));
      DUPLEX_DUPLEXNOTUMBLE.Add(System.Text.Encoding.Default.GetBytes("/Duplex true /Tumble false"));

      DUPLEX_DUPLEXTUMBLE.Add(System.Text.Encoding.Default.GetBytes("%%BeginFeature: *Duplex DuplexTumble"));
      DUPLEX_DUPLEXTUMBLE.Add(System.Text.Encoding.Default.GetBytes("<< /Duplex true /Tumble true >> setpagedevice"));
      DUPLEX_DUPLEXTUMBLE.Add(System.Text.Encoding.Default.GetBytes("/Duplex true /Tumble true"));



      if (originalMode == EbxDuplexMode.Simplex)
      {
        foreach (byte[] b in DUPLEX_NONE)
        {
          FIND.Add(b);
        }
      }
      else if (originalMode == EbxDuplexMode.DuplexBook)
      {
        foreach (byte[] b in DUPLEX_DUPLEXNOTUMBLE)
        {
          FIND.Add(b);
        }
      }
      else if (originalMode == EbxDuplexMode.DuplexCalendar)
      {
        foreach (byte[] b in DUPLEX_DUPLEXTUMBLE)
        {
          FIND.Add(b);
        }
      }


      if (newMode == EbxDuplexMode.Simplex)
      {
        foreach (byte[] b in DUPLEX_NONE)
        {
          REPLACE.Add(b);
        }
      }
      else if (newMode == EbxDuplexMode.DuplexBook)
      {
        foreach (byte[] b in DUPLEX_DUPLEXNOTUMBLE)
        {
          REPLACE.Add(b);
        }
      }
      else if (newMode == EbxDuplexMode.DuplexCalendar)
      {
        foreach (byte[] b in DUPLEX_DUPLEXTUMBLE)
        {
          REPLACE.Add(b);
        }
      }
      
      // One pass over the buffer for each form.
      for (int i=0; i<FIND.Count; i++)
      {
        bytes = replaceBytes(bytes, FIND[i], REPLACE[i]);
      }
      
      return bytes;
    }


    /// <summary>
    /// Moves an existing NumCopies feature comment and its operand line from originalCopies to
    /// newCopies. Blank or single-space arguments, or a buffer without that comment, return the
    /// input unchanged.
    /// </summary>
    private static byte[] changeCopiesPSold(byte[] bytes, string originalCopies, string newCopies)
    {
      if (originalCopies == null || originalCopies == string.Empty || originalCopies == " ")
      {
        return bytes;
      }
      if (newCopies == null || newCopies == string.Empty || newCopies == " ")
      {
        return bytes;
      }

      byte[] FIND = System.Text.Encoding.Default.GetBytes("%%BeginNonPPDFeature: NumCopies " + originalCopies);

      if (searchBytes(bytes, FIND) == -1)
      {
        return bytes;
      }
      
      byte[] REPLACE = System.Text.Encoding.Default.GetBytes("%%BeginNonPPDFeature: NumCopies " + newCopies);

      
      bytes = replaceBytes(bytes, FIND, REPLACE);
      

      
      // Two spaces separate the count from /languagelevel, the same spacing as the template in
      // changeCopiesPS.
      byte[] FIND2    = System.Text.Encoding.Default.GetBytes(originalCopies + "  /languagelevel where {pop languagelevel}{1} ifelse");
      byte[] REPLACE2 = System.Text.Encoding.Default.GetBytes(newCopies + "  /languagelevel where {pop languagelevel}{1} ifelse");
      
      bytes = replaceBytes(bytes, FIND2, REPLACE2);
      
      return bytes;
    }



    /// <summary>
    /// Replaces matches of search with replace, scanning left to right and rebuilding the array
    /// after each match. The scan goes on one byte after the match start, in the rebuilt array.
    /// With no match, the input array is returned.
    /// </summary>
    private static byte[] replaceBytes(byte[] bytes, byte[] search, byte[] replace)
    {
      for (int i = 0; i < (bytes.Length - search.Length); i++)
      {
        bool found = false;

        for (int j = 0; j < search.Length; j++)
        {
          if (bytes[i + j] != search[j])
          {
            break;
          }

          if (j == (search.Length - 1))
          {
            found = true;
            break;
          }
        }

        if (found == true)
        {
          //Split
          byte[] bytesBefore = new byte[i];
          Array.Copy(bytes, 0, bytesBefore, 0, bytesBefore.Length);

          // The bytes after the match, from i + search.Length to the end.
          byte[] bytesAfter = new byte[bytes.Length - (i + search.Length)];
          Array.Copy(bytes, (i + search.Length), bytesAfter, 0, bytesAfter.Length);

          // Now add new content to byte-array
          System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();
          result.AddRange(bytesBefore);
          result.AddRange(replace);
          result.AddRange(bytesAfter);

          bytes = result.ToArray();
        }
      }
      
      
      return bytes;
    }




    /// <summary>
    /// Returns the index of the first match, or -1. The loop bound lets a match end on the last
    /// byte: searching for 3 bytes in 10 tries start positions 0 to 7. An empty pattern gives -1.
    /// </summary>
    private static int searchBytes(byte[] bytes, byte[] search)
    {
      for (int i = 0; i < (bytes.Length - (search.Length - 1)); i++)
      {
        for (int j = 0; j < search.Length; j++)
        {
          if (bytes[i + j] != search[j])
          {
            break;
          }

          if (j == (search.Length - 1))
          {
            return i;
          }
        }
      }
      
      return -1;
    }


    /// <summary>
    /// Reads from the decrypting stream, putting any bytes kept aside from the previous buffer first.
    /// </summary>
    private static int ReadWithCarry(CryptoStream cryptoDecrypt, byte[] buffer, ref byte[] carryBytes)
    {
      // With 4 carried bytes and a 65,540-byte buffer, the carried bytes fill indexes 0 to 3 and
      // the stream fills from index 4 with up to 65,536 bytes. carryBytes is set to null so the
      // carried bytes are used only once.
      int offset = 0;
      if (carryBytes != null)
      {
        Array.Copy(carryBytes, 0, buffer, 0, carryBytes.Length);
        offset = carryBytes.Length;
        carryBytes = null;
      }
      // The return value is the carried count plus the bytes this read delivered, and this count,
      // not the buffer length, tells how much of the buffer is valid.
      return offset + cryptoDecrypt.Read(buffer, offset, buffer.Length - offset);
    }
  }
}
