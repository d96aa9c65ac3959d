/*
 * Reads a print job file one byte at a time and reports its page count, its split into color and
 * black-and-white pages, its paper format, its duplex mode and its copy count. It first waits in a
 * sliding window of recent bytes until the base class's PJL_START marker appears. After that
 * marker it waits for a line feed and then an 'A' byte. From there, flags and counters local to
 * GetDeepAnalysisResult drive a state machine: value tags and arrays store values, and the
 * attribute byte that follows uses them. Embedded data is skipped, and the start of each payload
 * is passed to ParseEmbeddedDataHeader. An end-page byte commits the color state gathered for that
 * page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using quaravan.PrinterManager.Log;

namespace quaravan.PrinterManager.Monitor
{
    /// <summary>
    /// Supplies its own byte-level parse on top of the base parser, which owns streamHandling and
    /// parsingParameters.
    /// </summary>
    public class LocalDeepPclXlParser : ToolBox.Common.DeepPclXlParser
    {


        /// <summary>
        /// Takes the IPP flag and the size from the job info, and the buffer size, debug flag and
        /// time limit from the shared configuration. It keeps no state of its own.
        /// </summary>
        public LocalDeepPclXlParser(string fileName, ToolBox.Misc.PrintJobInfo jobInfo)
            : base(fileName, jobInfo.IsIpp, jobInfo.Size, Misc.Config.ParseBufferSize, Misc.Config.DebugParse, Misc.Config.ParseTimeLimit, Logger.General())
        {
        }

        /// <summary>
        /// A plain value holder with page counts, a format and a duplex mode; it has no logic.
        /// </summary>
        public class Result
        {
            public int TotalPages { get; set; }
            public int ColorPages { get; set; }
            public int BwPages { get; set; }
            public string Format { get; set; }
            public string DuplexMode { get; set; }
        }

       
        /// <summary>
        /// Returns the partial analysis when the stream ends, when an end-of-session sequence is
        /// seen or when the time limit is hit. Returns null only after an exception. Page counters
        /// stay null until the first end-page byte.
        /// </summary>
        public override ToolBox.Common.PJAnalysis GetDeepAnalysisResult()
        {
            var retVal = new ToolBox.Common.PJAnalysis();

            try
            {
                // The stream is opened inside the try so that the finally block closes it on every
                // exit, including each early return.
                streamHandling.OpenStream();
                // The three phase flags are set in this order: marker found, line feed after it,
                // then the first 'A'. Only after the last one are bytes treated as operators.
                bool foundStart = false;
                bool foundGeneral = false;
                bool foundSession = false;
                bool foundByte = false;
                // Collects the four length bytes that follow a 0xFA byte.
                List<byte> intBytes = null;

                // foundAttribute means the next byte is a length to skip. foundAttributeContent
                // means the next byte is an attribute id.
                bool foundAttribute = false;
                bool foundAttributeContent = false;
                // Holds up to the first 256 payload bytes so that the JFIF signature test can run
                // once the payload ends.
                List<byte> embeddedDataHeader = null;
                // -1 means no payload is pending, a positive value is the number of bytes still to
                // consume, and 0 means the payload has just ended; that last state is handled on
                // the next byte.
                int numberOfBytesBinaryData = -1;

                // Image
                bool isImage = false;
                // Image bytes are collected and written out only while isJpeg is true.
                bool isJpeg = false;

                List<byte> imageData = null;

                // ArrayElement
                bool foundArrayElement = false;
                // These three flags record the element width chosen by the last array-type byte,
                // and they are consumed by the following 0xC1 byte.
                bool foundArrayElement8bit = false;
                bool foundArrayElement16bit = false;
                bool foundArrayElement32bit = false;
                // Number of bytes still to copy into arrayHeaderBytes; the count comes from a
                // single length byte after 0xC0.
                int sizeOfArray = 0;
                List<byte> arrayHeaderBytes = null;
                List<byte> intArrayPixelBytes = null;
                // The last 16-bit scalar read after 0xC1 with no array prefix; the Copies
                // attribute reads it.
                int? byte1CInt16Value = null;

                bool foundArrayHeader = false;
                bool foundArrayHeader8bit = false;
                bool foundArrayHeader16bit = false;
                bool foundArrayHeader32bit = false;
                // The First* flags are set by an array-type byte (0xC8 through 0xCD) and are
                // turned into the matching 8/16/32-bit flag by the next 0xC0 or 0xC1.
                bool foundArrayHeaderFirst8Bit = false;
                bool foundArrayHeaderFirst16Bit = false;
                bool foundArrayHeaderFirst32Bit = false;
                // Number of bytes still to copy into arrayHeaderData; the count comes from a
                // two-byte length after 0xC1.
                int sizeOfHeaderArray = 0;
                List<byte> arrayHeaderData = null;
                // The last single-byte scalar read after 0xC0 with no array prefix; MediaSize and
                // Duplex read it.
                byte? byte1CValue = null;

                // Set when something on the current page shows color, and cleared at each end
                // page.
                bool foundColor = false;
                // Each counter holds how many bytes of its end-of-session sequence have matched in
                // a row.
                byte endsessionBytecounter1 = 0;
                byte[] endsession1 = Encoding.ASCII.GetBytes("IB\u001B%-12345X");
                byte endsessionBytecounter2 = 0;
                byte[] endsession2 = Encoding.ASCII.GetBytes("\u001B%-12345X");

                int skipBytes = 0;

                bool afterEmbeddedData = false;
                // The copy count from the latest Copies attribute; it is reset after each end
                // page.
                int copies = 0; // copies per endpage

                var stopwatch = new Stopwatch();
                stopwatch.Start();

                // Starts at -1 so that the first byte read is logged at offset 0.
                int bytecounterFile = -1;
                // A sliding window over the most recent 80 bytes, used only to find the start
                // marker.
                var linkedList = new LinkedList<byte>();
                

                while (true)
                {
                    // A null byte means the stream is exhausted, and the result so far is
                    // returned.
                    var nextByte = streamHandling.GetNextByte();
                    bytecounterFile++;

                    if (!nextByte.HasValue)
                    {
                        return retVal;
                    }
                    var b = nextByte.Value;

                    if (!foundSession)
                    {

                        // The window is filled only until the marker is found, then left as it is.
                        if (!foundStart)
                        {
                            linkedList.AddLast(b);
                            // Trimming to 80 bytes bounds the cost of each scan. It also means the
                            // marker must fit within the last 80 bytes.
                            if (linkedList.Count > 80)
                            {
                                linkedList.RemoveFirst();
                            }
                        }


                        // The window is rescanned after every byte until a match occurs.
                        if (!foundStart && FindInLinkedList(linkedList, PJL_START) >= 0)
                        {
                            foundStart = true;
                            if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: enterLanguage found");

                        }
                        // The first line feed after the marker moves the parser to the next phase.
                        if (foundStart && !foundGeneral && b == 0x0a)   // Next char after ";"
                        {
                            foundGeneral = true;
                            if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: lineBreakAfterHP_PCL_XL found");

                        }
                        // The first 'A' after that line feed starts the session. That same byte
                        // then falls through into the operator chain below.
                        if (foundStart && foundGeneral && !foundSession && b == 0x41)    // "A" -> first char of Attribute
                        {
                            foundSession = true;
                            if (parsingParameters.DebugAll || parsingParameters.DebugImportant) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: beginSession found");

                        }

                        // Bytes before the session start are not examined as operators.
                        if (!foundSession) continue;

                    }
                    // Payload bytes bypass the operator chain entirely, so tag-like values inside
                    // them are never acted on.
                    if (numberOfBytesBinaryData > 0)
                    {
                        numberOfBytesBinaryData--;

                        if ((isImage) && (isJpeg))
                        {
                            imageData.Add(b);
                        }

                        // Only the first 256 bytes are kept; a JFIF test needs just the first 10.
                        if (embeddedDataHeader.Count < 256)
                        {
                            embeddedDataHeader.Add(b);
                        }
                        continue;
                    }
                    // This runs on the first byte after the payload. It sets the count to -1 so
                    // that it runs once, and the byte itself is still processed below.
                    if (numberOfBytesBinaryData == 0)
                    {
                        numberOfBytesBinaryData--;
                        afterEmbeddedData = true;
                        if ((isImage) && (isJpeg))
                        {
                            // The file name is the job file name with the hex offset and a .jpg
                            // extension appended.
                            System.IO.File.WriteAllBytes(parsingParameters.FileName + "_" + bytecounterFile.ToString("X8") + ".jpg", imageData.ToArray());
                            imageData = null;
                        }
                    }
                    // This runs only when the finished payload left at least one byte, so an empty
                    // payload is never analysed.
                    if (embeddedDataHeader != null && embeddedDataHeader.Count > 0)
                    {
                        if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: embeddedDataHeader found");
                        // A JFIF signature in the payload marks the current page as color.
                        if (ParseEmbeddedDataHeader(embeddedDataHeader, bytecounterFile))
                        {
                            foundColor = true;
                        }
                        if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: embeddedDataHeader foundColor={foundColor}");
                        embeddedDataHeader = null;

                    }
                    // begin C8
                    if (sizeOfHeaderArray > 0)
                    {
                        // Pending array copies and skips take priority over every operator test,
                        // so the bytes they consume are never read as tags.
                        sizeOfHeaderArray--;
                        arrayHeaderData.Add(b);
                    }
                    else if (sizeOfArray > 0)
                    {
                        sizeOfArray--;
                        arrayHeaderBytes.Add(b);
                    }
                    else if (skipBytes > 0)
                    {
                        skipBytes--;
                    }
                    else if (foundAttribute)
                    {
                        // After 0xFB, the next byte is a length; for example 0xFB 0x05 makes the
                        // next five bytes skipped.
                        foundAttribute = false;
                        skipBytes = b;
                        if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: embedded_data byte skip {skipBytes} bytes");
                    }
                    else if (foundByte)
                    {
                        // The four length bytes are collected one per loop pass.
                        if (intBytes.Count < 4)
                        {
                            intBytes.Add(b);
                        }
                        if (intBytes.Count == 4)
                        {
                            // Builds the length from the four bytes in the machine's byte order.
                            // On little-endian hardware, 10 27 00 00 gives 10000. A top bit set in
                            // the last byte gives a negative count, which the payload checks above
                            // treat as no pending payload.
                            numberOfBytesBinaryData = BitConverter.ToInt32(intBytes.ToArray(), 0);
                            // An empty list here signals that the coming payload bytes should be
                            // captured for the signature check.
                            embeddedDataHeader = new List<byte>(); // -> Analyse the EmbeddedData-Header
                            // The size threshold only decides which debug level logs the message.
                            if (numberOfBytesBinaryData >= 100000)
                            {
                                if (parsingParameters.DebugAll || parsingParameters.DebugImportant) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: Found embedded data with size of {numberOfBytesBinaryData} bytes");
                            }
                            else
                            {
                                if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: Found embedded data with size of {numberOfBytesBinaryData} bytes");
                            }
                            intBytes = null;
                            foundByte = false;
                        }
                    }

                    else if (foundArrayHeader)
                    {
                        // F8 C0 27 Type of the array which follows ff=EndChar
                        foundArrayHeader = false;
                        // The byte after 0xC0 is read according to the array prefix seen before
                        // it.
                        if (foundArrayHeader8bit)
                        {
                            foundArrayHeader8bit = false;
                            // The byte is an element count. For example, C8 C0 03 FF 00 00 copies
                            // FF 00 00 into arrayHeaderBytes.
                            sizeOfArray = b;
                            arrayHeaderBytes = new List<byte>();
                            if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: C0 array has size {sizeOfArray}");
                        }
                        else if (foundArrayHeader16bit)
                        {
                            foundArrayHeader16bit = false;
                            // Two-byte elements are skipped, not stored, so a count of 3 skips 6
                            // bytes.
                            skipBytes = b * 2;
                            if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: C0 other array has size {sizeOfArray}");
                        }
                        else if (foundArrayHeader32bit)
                        {
                            foundArrayHeader32bit = false;
                            skipBytes = b * 4;
                            if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: C0 other array has size {sizeOfArray} (32bit elements)");
                        }
                        else // Unknown or unsupportet
                        {
                            // With no array prefix pending, 0xC0 carries a single value that the
                            // next attribute can read.
                            byte1CValue = b;
                            if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: C0 byte {byte1CValue.Value.ToString("X2")}");
                        }

                    }
                    // Start Int Array
                    else if (foundArrayElement)
                    {
                        // The two bytes after 0xC1 are collected across two loop passes.
                        if (intArrayPixelBytes.Count < 2)
                        {
                            intArrayPixelBytes.Add(b);
                        }
                        if (intArrayPixelBytes.Count == 2)
                        {
                            if (foundArrayElement8bit)
                            {
                                foundArrayElement8bit = false;
                                // After a 0xC8 prefix, the 16-bit value is a byte count for
                                // arrayHeaderData; for example, C1 03 00 copies the next 3 bytes.
                                sizeOfHeaderArray = BitConverter.ToInt16(intArrayPixelBytes.ToArray(), 0);
                                arrayHeaderData = new List<byte>();
                                if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: C1 array has size {sizeOfHeaderArray}");
                            }
                            else if (foundArrayElement16bit)
                            {
                                foundArrayElement16bit = false;
                                // A count of 3 two-byte elements skips 6 bytes.
                                skipBytes = BitConverter.ToInt16(intArrayPixelBytes.ToArray(), 0) * 2;
                                if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: C1 other array has size {skipBytes}");
                            }
                            else if (foundArrayElement32bit)
                            {
                                foundArrayElement32bit = false;
                                // For the 32-bit element types the skip is count times four, so
                                // a count of 5 skips 20 bytes.
                                skipBytes = BitConverter.ToInt16(intArrayPixelBytes.ToArray(), 0) * 4;
                                if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: C1 other array has size {skipBytes} (32bit elements)");
                            }
                            else // Unknown or unsupportet
                            {
                                // With no array prefix, 0xC1 carries a 16-bit scalar value, such
                                // as a copy count.
                                byte1CInt16Value = BitConverter.ToInt16(intArrayPixelBytes.ToArray(), 0);                               
                                if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: C1 int16 {byte1CInt16Value.ToString()}");
                            }
                            // Clearing the list and the flag ends the two-byte read, so the next
                            // byte is examined as an operator again.
                            intArrayPixelBytes = null;
                            foundArrayElement = false;
                        }

                    }
                    else if (b == 0xfA)
                    {
                        // 0xFA starts a four-byte payload length. The count is set to -1 so that
                        // no payload is considered pending while the length is read.
                        foundByte = true;
                        intBytes = new List<byte>();
                        numberOfBytesBinaryData = -1;
                        if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: embedded_data");
                    }
                    else if (b == 0xfB)
                    {
                        // 0xFB means a one-byte length follows, and that many bytes are then
                        // skipped.
                        foundAttribute = true;
                        if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: embedded_data byte");
                    }
                    else if (b == 0xC0)
                    {
                        // The scalar from any earlier 0xC0 is cleared, so an attribute cannot pick
                        // up a value older than this tag.
                        foundArrayHeader = true;
                        byte1CValue = null;
                        // Each pending array prefix is moved to its header flag here; the switch
                        // at the next byte reads it.
                        if (foundArrayHeaderFirst8Bit)
                        {
                            foundArrayHeaderFirst8Bit = false;
                            foundArrayHeader8bit = true;
                            if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: C0 found for array");
                        }
                        if (foundArrayHeaderFirst16Bit)
                        {
                            foundArrayHeaderFirst16Bit = false;
                            foundArrayHeader16bit = true;
                            if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: C0 found for other array");
                        }
                        if (foundArrayHeaderFirst32Bit)
                        {
                            foundArrayHeaderFirst32Bit = false;
                            foundArrayHeader32bit = true;
                            if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: C0 found for other array 32bit");
                        }
                    }
                    // Start Int Array
                    else if (b == 0xC1)   // Array Element 8bit Unsigned
                    {
                        // The earlier 16-bit scalar is cleared for the same reason as at 0xC0.
                        foundArrayElement = true;
                        intArrayPixelBytes = new List<byte>();
                        byte1CInt16Value = null;
                        if (foundArrayHeaderFirst8Bit)
                        {
                            foundArrayHeaderFirst8Bit = false;
                            foundArrayElement8bit = true;
                            if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: C1 found for array");
                        }
                        if (foundArrayHeaderFirst16Bit)
                        {
                            foundArrayHeaderFirst16Bit = false;
                            foundArrayElement16bit = true;
                            if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: C1 found for other array");
                        }
                        if (foundArrayHeaderFirst32Bit)
                        {
                            foundArrayHeaderFirst32Bit = false;
                            foundArrayElement32bit = true;
                            if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: C1 found for other array 32 bit");
                        }
                    }
                    // Start Int Array
                    else if (b == 0xC8)   // Array Element
                    {
                        // Marks that the next 0xC0 or 0xC1 announces an array of single bytes,
                        // which will be stored.
                        foundArrayHeaderFirst8Bit = true;
                        if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} found array");

                    }
                    // Start Int Array
                    else if (b == 0xcb || b == 0xC9)   // Array Element 8bit Unsigned
                    {
                        // Marks an array of two-byte elements, which will be skipped.
                        foundArrayHeaderFirst16Bit = true;
                        if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} found array");
                    }
                    // Start Int Array
                    else if (b == 0xCA || b == 0xCC || b == 0xCD)   // Array Element
                    {
                        // Marks an array of four-byte elements, which will be skipped.
                        foundArrayHeaderFirst32Bit = true;
                        if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} found array (32bit elements)");
                    }
                    // Skip Next 3 Bytes
                    else if (b == 0xC2 || b == 0xC4 || b == 0xC5 || b == 0xD1 || b == 0xD3)
                    {
                        // These tags are followed by four value bytes, which are skipped.
                        skipBytes = 4; // Follow by byte 4 byte Integer 
                        if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} found. Skip {skipBytes} bytes");
                    }
                    // Skip Next 1 Bytes
                    else if (b == 0xC3 || b == 0xD0)
                    {
                        // These tags are followed by two value bytes, which are skipped.
                        skipBytes = 2;// Follow by byte 2 byte SingleByte on on (Boolean, Unsigned byte, Signed Byte)
                        if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} found. Skip {skipBytes} bytes");
                    }

                    // Skip Next 7 Bytes
                    else if (b == 0xD2 || b == 0xD4 || b == 0xD5 || b == 0xE1 || b == 0xE3)
                    {
                        // These tags are followed by eight value bytes, which are skipped.
                        skipBytes = 8;// 8 Byte Real IEEE Double
                        if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} found. Skip {skipBytes} bytes");
                    }
                    // find attribute
                    else if (b == 0xF8)
                    {
                        // 0xF8 means the next byte is an attribute id, which is applied to the
                        // value stored just before it.
                        foundAttributeContent = true;
                        if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} found (Attribute).");
                    }
                    else if (foundAttributeContent)
                    {
                        // The id byte reaches this branch only if it matches none of the tag tests
                        // above; each id in the switch below meets that condition.
                        foundAttributeContent = false;

                        switch (b)
                        {
                            case 0x25:  // 0x25 MediaSize 
                                if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} MediaSize Attribute");
                                // The first recognised format is kept, and later MediaSize
                                // attributes are ignored.
                                if (!string.IsNullOrEmpty(retVal.Format))
                                {
                                    break; // Nothing to do ?
                                }
                                string bytesInt16 = null;
                                // Both array lists are checked and neither is cleared here. If
                                // both hold two bytes, arrayHeaderBytes wins because it is checked
                                // second.
                                if ((arrayHeaderData != null) && (arrayHeaderData.Count == 2))
                                {
                                    bytesInt16 = arrayHeaderData.ElementAt(0).ToString("X2") + arrayHeaderData.ElementAt(1).ToString("X2");
                                }
                                if ((arrayHeaderBytes != null) && (arrayHeaderBytes.Count == 2))
                                {
                                    bytesInt16 = arrayHeaderBytes.ElementAt(0).ToString("X2") + arrayHeaderBytes.ElementAt(1).ToString("X2");
                                }
                                if (bytesInt16 != null)
                                {
                                    if (parsingParameters.DebugAll || parsingParameters.DebugImportant) Logger.General().Info(parsingParameters.LogName, $"{b.ToString("X2")} MediaSize={bytesInt16}");

                                    // Two bytes 41 34 give "4134", which maps to A4.
                                    switch (bytesInt16)
                                    {
                                        case "4133":
                                            retVal.Format = "A3"; break;
                                        case "4134":
                                            retVal.Format = "A4"; break;
                                        case "4135":
                                            retVal.Format = "A5"; break;
                                        default:
                                            Logger.General().Error(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} Unknow MediaSize {bytesInt16}");
                                            break;
                                    }


                                }
                                else if (byte1CValue != null)
                                {
                                    if (parsingParameters.DebugAll || parsingParameters.DebugImportant) Logger.General().Info(parsingParameters.LogName, $"{b.ToString("X2")} MediaSize={byte1CValue.Value.ToString("X2")}");
                                    // Numeric codes from a single-byte value are mapped here. An
                                    // unknown code leaves Format empty, so a later MediaSize
                                    // attribute can still set it.
                                    switch (byte1CValue.Value)
                                    {
                                        case 0:
                                            retVal.Format = "Letter"; break;
                                        case 1:
                                            retVal.Format = "Legal"; break;
                                        case 3:
                                            retVal.Format = "Executive"; break;
                                        case 4:
                                            retVal.Format = "Tabloid"; break;
                                        case 2:
                                            retVal.Format = "A4"; break;
                                        case 5:
                                            retVal.Format = "A3"; break;
                                        case 16:
                                            retVal.Format = "A5"; break;
                                        default:
                                            Logger.General().Error(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} Unknow MediaSize {byte1CValue.Value.ToString("X2")}");
                                            break;
                                    }
                                }
                                break;
                            case 0x0b:  // 0x0b RGBColor              
                            case 0x0e:  // 0x0e (used by HP XL printers)
                                if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} RGBColor Attribute");
                                // A three-byte array is read as red, green and blue. Any channel
                                // that differs marks color, so 80 80 80 stays gray while FF 00 00
                                // counts as color.
                                if ((arrayHeaderData != null) && (arrayHeaderData.Count == 3))
                                {
                                    var red = arrayHeaderData.ElementAt(0).ToString("X2");
                                    var green = arrayHeaderData.ElementAt(1).ToString("X2");
                                    var blue = arrayHeaderData.ElementAt(2).ToString("X2");
                                    if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} RGBColor={red}{green}{blue}");
                                    // At the DebugImportant level, only non-black colors are
                                    // logged.
                                    if (parsingParameters.DebugImportant && $"{red}{green}{blue}" != "000000") Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} RGBColor={red}{green}{blue}");
                                    if (red != green || green != blue || red != blue) foundColor = true;
                                }
                                if ((arrayHeaderBytes != null) && (arrayHeaderBytes.Count == 3))
                                {
                                    var red = arrayHeaderBytes.ElementAt(0).ToString("X2");
                                    var green = arrayHeaderBytes.ElementAt(1).ToString("X2");
                                    var blue = arrayHeaderBytes.ElementAt(2).ToString("X2");
                                    if (parsingParameters.DebugAll || parsingParameters.DebugImportant) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} RGBColor={red}{green}{blue}");

                                    if (!(red == green && green == blue && red == blue))
                                    {
                                        foundColor = true;
                                    }
                                }
                                break;
                            case 0x34:  // 0x34 InputFeed Long Edge Bind 
                                // This id sets book-style duplex without reading any stored value.
                                retVal.DuplexMode = ToolBox.Misc.EbxDuplexMode.DuplexBook;
                                if (parsingParameters.DebugAll || parsingParameters.DebugImportant) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} Duplex={retVal.DuplexMode.ToString()}");
                                break;
                            case 0x35:  // 0x35 Duplex
                                // A stored value of 0 means no duplex and any other value means
                                // calendar-style duplex; without a stored value, nothing changes.
                                if (byte1CValue != null)
                                {
                                    switch (byte1CValue)
                                    {
                                        case 0:
                                            retVal.DuplexMode = ToolBox.Misc.EbxDuplexMode.None; break;
                                        default:
                                            retVal.DuplexMode = ToolBox.Misc.EbxDuplexMode.DuplexCalendar; break;
                                    }
                                    if (parsingParameters.DebugAll || parsingParameters.DebugImportant) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} Duplex={retVal.DuplexMode.ToString()}");
                                }
                                break;
                            case 0x31:
                                if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{b.ToString("X2")} Copies Attribute");
                                // The copy count persists until the next end page resets it.
                                if (byte1CInt16Value != null)
                                {
                                    copies = byte1CInt16Value.Value;
                                    if (parsingParameters.DebugAll || parsingParameters.DebugImportant) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} Copies={copies}");

                                }
                                break;
                            default:
                                if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} Attribute ignored");
                                break;
                        }
                    }


                    // BeginImage
                    else if (b == 0xB1)
                    {
                        if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} StartImage");

                        // isImage marks that an image is open until EndImage arrives.
                        isImage = true;
                        if ((isImage) && (isJpeg))
                        {
                            imageData = new List<byte>();
                        }
                    }
                    else
                    {
                        // EndImage
                        if (b == 0xB2)
                        {
                            if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} EndImage");

                            // A page counts as color when EndImage arrives while afterEmbeddedData
                            // is still set, meaning no byte reached this final branch between the
                            // payload and EndImage.
                            if ((afterEmbeddedData) && (isImage))
                            {
                                foundColor = true;
                                if (parsingParameters.DebugAll || parsingParameters.DebugImportant) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} EndImage and afterEmbeddedData. FoundColor={foundColor}");
                            }
                            isImage = false;
                        }
                        // Any byte that reaches this branch ends the just-after-payload window.
                        afterEmbeddedData = false;

                        // BeginPage
                        if (b == 0x43)
                        {
                            if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} BeginPage");
                        }
                        // Endpage  
                        else if (b == 0x44)
                        {
                            // Each end page adds one to the total and one to either the color or
                            // the black-and-white count.
                            string sCopies = string.Empty;
                            if (copies > 0)
                            {
                                // The job's Copies value is overwritten on each page that carries
                                // a nonzero count, so the last such page wins.
                                retVal.Copies = copies;
                                sCopies = $"Endpage (Copies={copies}). ";
                            }
                            else
                            {
                                sCopies = $"Endpage. ";

                            }

                            // The nullable counters are initialised on first use. For three pages
                            // with one in color, the log shows 3/2/1.
                            if (!retVal.TotalPages.HasValue) retVal.TotalPages = 0;
                            retVal.TotalPages = retVal.TotalPages + 1;
                            if (foundColor)
                            {
                                if (!retVal.ColorPages.HasValue) retVal.ColorPages = 0;
                                retVal.ColorPages = retVal.ColorPages + 1;
                                sCopies += "ColorPage";
                            }
                            else
                            {
                                if (!retVal.BwPages.HasValue) retVal.BwPages = 0;
                                retVal.BwPages = retVal.BwPages + 1;
                                sCopies += "BwPage   ";
                            }
                            sCopies = sCopies + $" (Total/BW/Color): {retVal.TotalPages}/{retVal.BwPages}/{retVal.ColorPages}";
                            if (parsingParameters.DebugAll || parsingParameters.DebugImportant || parsingParameters.DebugEndPage) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {sCopies}");
                            // Resetting here keeps each page's color state and copy count separate
                            // from the next page.
                            foundColor = false;
                            copies = 0;
                        }
                        else
                        {
                            // Each byte that reaches this branch either extends a match or resets
                            // it to zero. The mismatching byte is not retried as the start of a
                            // new match, and bytes consumed by earlier branches leave both
                            // counters untouched.
                            if (b == endsession1[endsessionBytecounter1])
                            {
                                endsessionBytecounter1++;
                                if (endsessionBytecounter1 == endsession1.Length)
                                {
                                    if (parsingParameters.DebugAll || parsingParameters.DebugImportant) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} EndSession (EndCounter).");
                                    return retVal;
                                }
                            }
                            else
                            {
                                endsessionBytecounter1 = 0;
                            }
                            // The second sequence is the first one without its two leading
                            // letters; it is tracked on its own counter so that either form ends
                            // the parse.
                            if (b == endsession2[endsessionBytecounter2])
                            {
                                endsessionBytecounter2++;
                                if (endsessionBytecounter2 == endsession2.Length)
                                {
                                    if (parsingParameters.DebugAll || parsingParameters.DebugImportant) Logger.General().Info(parsingParameters.LogName, $"{bytecounterFile.ToString("X8")}: {b.ToString("X2")} EndSession (EndCounter2).");
                                    return retVal;
                                }
                            }
                            else
                            {
                                endsessionBytecounter2 = 0;
                            }
                            // The time limit is checked only on bytes that reach this branch. A
                            // limit of zero or less disables it.
                            if ((parsingParameters.TimeLimit > 0) && (stopwatch.ElapsedMilliseconds > parsingParameters.TimeLimit)) break;
                        }
                    }


                }
                // This is reached only through the time-limit break, and it still returns the
                // partial counts.
                if (parsingParameters.DebugAll || parsingParameters.DebugImportant) Logger.General().Error(parsingParameters.LogName, $"parsingParameters.TimeLimit ({parsingParameters.TimeLimit} ms) reached.");
                return retVal;

            }
            catch (Exception ex)
            {
                // The exception is logged under the job file name. Control then runs the finally
                // block and reaches the null return below.
                Logger.General().Error(parsingParameters.FileName, ex);
            }
            finally
            {
                streamHandling.CloseStream();
            }
            Logger.General().Error(parsingParameters.LogName, $"ParsePclXl aborted.");

            // A null result lets callers tell an aborted parse from a job that simply had no
            // pages.
            return null;
        }


        /// <summary>
        /// Returns true when the payload starts like a JFIF image: FF D8 in bytes 0 and 1, and the
        /// ASCII letters "JFIF" (4A 46 49 46) in bytes 6 to 9. A header shorter than 10 bytes gives
        /// false.
        /// </summary>
        private bool ParseEmbeddedDataHeader(List<byte> header, int posInFile)
        {
            var retVal = false;
            // Each byte becomes two uppercase hex digits, so the checks below compare strings such
            // as "FF".
            string[] stringArray = new string[header.Count];
            int index = 0;
            foreach (byte headerByte in header)
            {
                stringArray[index] = headerByte.ToString("X2");
                index++;
            }
            if ((stringArray.Length >= 10) && (stringArray[0] == "FF") && (stringArray[1] == "D8") && (stringArray[6] == "4A") && (stringArray[7] == "46") && (stringArray[8] == "49") && (stringArray[9] == "46"))
            {
                if (parsingParameters.DebugAll) Logger.General().Info(parsingParameters.LogName, "JFIF found @ " + posInFile.ToString("X8"));
                return true;
            }
            return retVal;
        }

        // Returns the first position of search in linkedList, -1 if not found
        public int FindInLinkedList(LinkedList<byte> linkedList, byte[] search)
        {
            // Copies the window to an array and tries each start position. A zero byte in the
            // search pattern matches any byte.
            var list = linkedList.ToArray();
            // The bound keeps the whole pattern inside the array: with 80 bytes and a 5-byte
            // pattern, starts run from 0 to 75. A window shorter than the pattern yields -1.
            for (int i = 0; i < list.Length - (search.Length - 1); i++)
            {
                for (int j = 0; j < search.Length; j++)
                {
                    if (search[j] == 0) continue; // this is a wildcard
                    if (list[i + j] != search[j]) break;
                    if (j == search.Length - 1) return i;
                }
            }
            return -1;
        }
        // Returns the first position of search in linkedList, -1 if not found
        public int FindInLinkedList(LinkedList<byte> linkedList, string search)
        {
            // The window is decoded with the platform's default encoding, line breaks are removed
            // and " = " is shortened to "=". The returned index therefore refers to the cleaned
            // text, not to byte positions.
            var ansi = Encoding.Default.GetString(linkedList.ToArray());
            ansi = ansi.Replace("\n", "");
            ansi = ansi.Replace("\r", "");
            ansi = ansi.Replace(" = ", "=");

            // string.IndexOf with a string argument compares using the current culture.
            return ansi.IndexOf(search);
        }
    }
}
