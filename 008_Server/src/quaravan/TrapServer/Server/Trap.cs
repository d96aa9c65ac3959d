/*
 * Turns one SNMP trap's variable bindings into a record of named string fields, then into
 * "Trap.name=value" log lines. The constructor reads the bindings once, strips a fixed OID prefix
 * to get a numeric suffix, and uses a switch to store each value in the matching property. Two
 * private helpers reshape values along the way: ConvertTrapLogIDToInt reads the log ID as
 * hexadecimal, and OctectToStr decodes the document name from groups of hex digits. The per-slot
 * print counters go both into numbered properties and into six 20-slot arrays, so callers can read
 * them either way. After the switch, reflection turns every unset string property into an empty
 * string, and GetTrapLogLines depends on that when it writes one line per non-empty field in a
 * fixed order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SnmpSharpNet;

namespace quaravan.TrapServer.Server
{
    /// <summary>
    /// Trap message to be parsed by log format.
    /// </summary>
    public sealed class Trap
    {
        ///<summary>IP address.</summary>
        public string IpAddress { get; private set; }
        ///<summary>Trap.index.</summary>
        public string Index { get; private set; }
        ///<summary>Trap.logID.</summary>
        public string LogID { get; private set; }
        ///<summary>Trap.jobID.</summary>
        public string JobID { get; private set; }
        ///<summary>Trap.username.</summary>
        public string Username { get; private set; }
        ///<summary>Trap.startTime.</summary>
        public string StartTime { get; private set; }
        ///<summary>Trap.endTime.</summary>
        public string EndTime { get; private set; }
        ///<summary>Trap.jobType.</summary>
        public string JobType { get; private set; }
        ///<summary>Trap.jobSubType.</summary>
        public string JobSubType { get; private set; }
        ///<summary>Trap.operateTarget.</summary>
        public string OperateTarget { get; private set; }
        ///<summary>Trap.operateApplication.</summary>
        public string OperateApplication { get; private set; }
        ///<summary>Trap.resultStatus.</summary>
        public string ResultStatus { get; private set; }
        ///<summary>Trap.resultCode.</summary>
        public string ResultCode { get; private set; }
        ///<summary>Trap.fromIPAddress.</summary>
        public string FromIPAddress { get; private set; }
        ///<summary>Trap.documentName.</summary>
        public string DocumentName { get; private set; }
        ///<summary>Trap.originalMode.</summary>
        public string OriginalMode { get; private set; }
        ///<summary>Trap.duplex.</summary>
        public string Duplex { get; private set; }
        ///<summary>Trap.originalPage.</summary>
        public string OriginalPage { get; private set; }
        ///<summary>Trap.originalSize.</summary>
        public string OriginalSize { get; private set; }
        ///<summary>Trap.colorMode.</summary>
        public string ColorMode { get; private set; }
        ///<summary>Trap.resolution.</summary>
        public string Resolution { get; private set; }
        ///<summary>Trap.fileFormat.</summary>
        public string FileFormat { get; private set; }
        ///<summary>Trap.boxNumber.</summary>
        public string BoxNumber { get; private set; }
        ///<summary>Trap.boxName.</summary>
        public string BoxName { get; private set; }
        ///<summary>Trap.boxFolderName.</summary>
        public string BoxFolderName { get; private set; }
        ///<summary>Trap.BoxDocumentName.</summary>
        public string BoxDocumentName { get; private set; }
        ///<summary>Trap.faxLine.</summary>
        public string FaxLine { get; private set; }
        ///<summary>Trap.faxMailBox.</summary>
        public string FaxMailBox { get; private set; }
        ///<summary>Trap.faxReceive.</summary>
        public string FaxReceive { get; private set; }
        ///<summary>Trap.faxAddressBookFirstName.</summary>
        public string FaxAddressBookFirstName { get; private set; }
        ///<summary>Trap.faxAddressBookLastName.</summary>
        public string FaxAddressBookLastName { get; private set; }
        ///<summary>Trap.faxJournalNumber.</summary>
        public string FaxJournalNumber { get; private set; }
        ///<summary>Trap.faxJournalReceiveNumber.</summary>
        public string FaxJournalReceiveNumber { get; private set; }
        ///<summary>Trap.faxProcessDateTime.</summary>
        public string FaxProcessDateTime { get; private set; }
        ///<summary>Trap.faxDuration.</summary>
        public string FaxDuration { get; private set; }
        ///<summary>Trap.faxResultStatus.</summary>
        public string FaxResultStatus { get; private set; }
        ///<summary>Trap.faxResultCode.</summary>
        public string FaxResultCode { get; private set; }
        ///<summary>Trap.faxCommunicationClass.</summary>
        public string FaxCommunicationClass { get; private set; }
        ///<summary>Trap.outPutType.</summary>
        public string OutPutType { get; private set; }
        ///<summary>Trap.copies.</summary>
        public string Copies { get; private set; }
        ///<summary>Trap.tonerSave.</summary>
        public string TonerSave { get; private set; }
        ///<summary>Trap.lopNup.</summary>
        public string LopNup { get; private set; }
        ///<summary>Trap.outputTray.</summary>
        public string OutputTray { get; private set; }
        ///<summary>Trap.annotationPage.</summary>
        public string AnnotationPage { get; private set; }
        ///<summary>Trap.annotationDate.</summary>
        public string AnnotationDate { get; private set; }
        ///<summary>Trap.staple.</summary>
        public string Staple { get; private set; }
        ///<summary>Trap.holePunch.</summary>
        public string HolePunch { get; private set; }
        ///<summary>Trap.networkPath1.</summary>
        public string NetworkPath1 { get; private set; }
        ///<summary>Trap.networkPath2.</summary>
        public string NetworkPath2 { get; private set; }
        ///<summary>Trap.toIPAddress1.</summary>
        public string ToIPAddress1 { get; private set; }
        ///<summary>Trap.toIPAddress2.</summary>
        public string ToIPAddress2 { get; private set; }
        ///<summary>Trap.fileSize.</summary>
        public string FileSize { get; private set; }
        ///<summary>Trap.validPrintCount.</summary>
        public string ValidPrintCount { get; private set; }
        ///<summary>Trap.printCountPages1.</summary>
        public string PrintCountPages1 { get; private set; }
        ///<summary>Trap.printCountPages2.</summary>
        public string PrintCountPages2 { get; private set; }
        ///<summary>Trap.printCountPages3.</summary>
        public string PrintCountPages3 { get; private set; }
        ///<summary>Trap.printCountPages4.</summary>
        public string PrintCountPages4 { get; private set; }
        ///<summary>Trap.printCountPages5.</summary>
        public string PrintCountPages5 { get; private set; }
        ///<summary>Trap.printCountPages6.</summary>
        public string PrintCountPages6 { get; private set; }
        ///<summary>Trap.printCountPages7.</summary>
        public string PrintCountPages7 { get; private set; }
        ///<summary>Trap.printCountPages8.</summary>
        public string PrintCountPages8 { get; private set; }
        ///<summary>Trap.printCountPages9.</summary>
        public string PrintCountPages9 { get; private set; }
        ///<summary>Trap.printCountPages10.</summary>
        public string PrintCountPages10 { get; private set; }
        ///<summary>Trap.printCountPages11.</summary>
        public string PrintCountPages11 { get; private set; }
        ///<summary>Trap.printCountPages12.</summary>
        public string PrintCountPages12 { get; private set; }
        ///<summary>Trap.printCountPaperSize1.</summary>
        public string PrintCountPaperSize1 { get; private set; }
        ///<summary>Trap.printCountPaperSize2.</summary>
        public string PrintCountPaperSize2 { get; private set; }
        ///<summary>Trap.printCountPaperSize3.</summary>
        public string PrintCountPaperSize3 { get; private set; }
        ///<summary>Trap.printCountPaperSize4.</summary>
        public string PrintCountPaperSize4 { get; private set; }
        ///<summary>Trap.printCountPaperSize5.</summary>
        public string PrintCountPaperSize5 { get; private set; }
        ///<summary>Trap.printCountPaperSize6.</summary>
        public string PrintCountPaperSize6 { get; private set; }
        ///<summary>Trap.printCountPaperSize7.</summary>
        public string PrintCountPaperSize7 { get; private set; }
        ///<summary>Trap.printCountPaperSize8.</summary>
        public string PrintCountPaperSize8 { get; private set; }
        ///<summary>Trap.printCountPaperSize9.</summary>
        public string PrintCountPaperSize9 { get; private set; }
        ///<summary>Trap.printCountPaperSize10.</summary>
        public string PrintCountPaperSize10 { get; private set; }
        ///<summary>Trap.printCountPaperSize11.</summary>
        public string PrintCountPaperSize11 { get; private set; }
        ///<summary>Trap.printCountPaperSize12.</summary>
        public string PrintCountPaperSize12 { get; private set; }
        ///<summary>Trap.printCountPaperType1.</summary>
        public string PrintCountPaperType1 { get; private set; }
        ///<summary>Trap.printCountPaperType2.</summary>
        public string PrintCountPaperType2 { get; private set; }
        ///<summary>Trap.printCountPaperType3.</summary>
        public string PrintCountPaperType3 { get; private set; }
        ///<summary>Trap.printCountPaperType4.</summary>
        public string PrintCountPaperType4 { get; private set; }
        ///<summary>Trap.printCountPaperType5.</summary>
        public string PrintCountPaperType5 { get; private set; }
        ///<summary>Trap.printCountPaperType6.</summary>
        public string PrintCountPaperType6 { get; private set; }
        ///<summary>Trap.printCountPaperType7.</summary>
        public string PrintCountPaperType7 { get; private set; }
        ///<summary>Trap.printCountPaperType8.</summary>
        public string PrintCountPaperType8 { get; private set; }
        ///<summary>Trap.printCountPaperType9.</summary>
        public string PrintCountPaperType9 { get; private set; }
        ///<summary>Trap.printCountPaperType10.</summary>
        public string PrintCountPaperType10 { get; private set; }
        ///<summary>Trap.printCountPaperType11.</summary>
        public string PrintCountPaperType11 { get; private set; }
        ///<summary>Trap.printCountPaperType12.</summary>
        public string PrintCountPaperType12 { get; private set; }
        ///<summary>Trap.printCountPaperSource1.</summary>
        public string PrintCountPaperSource1 { get; private set; }
        ///<summary>Trap.printCountPaperSource2.</summary>
        public string PrintCountPaperSource2 { get; private set; }
        ///<summary>Trap.printCountPaperSource3.</summary>
        public string PrintCountPaperSource3 { get; private set; }
        ///<summary>Trap.printCountPaperSource4.</summary>
        public string PrintCountPaperSource4 { get; private set; }
        ///<summary>Trap.printCountPaperSource5.</summary>
        public string PrintCountPaperSource5 { get; private set; }
        ///<summary>Trap.printCountPaperSource6.</summary>
        public string PrintCountPaperSource6 { get; private set; }
        ///<summary>Trap.printCountPaperSource7.</summary>
        public string PrintCountPaperSource7 { get; private set; }
        ///<summary>Trap.printCountPaperSource8.</summary>
        public string PrintCountPaperSource8 { get; private set; }
        ///<summary>Trap.printCountPaperSource9.</summary>
        public string PrintCountPaperSource9 { get; private set; }
        ///<summary>Trap.printCountPaperSource10.</summary>
        public string PrintCountPaperSource10 { get; private set; }
        ///<summary>Trap.printCountPaperSource11.</summary>
        public string PrintCountPaperSource11 { get; private set; }
        ///<summary>Trap.printCountPaperSource12.</summary>
        public string PrintCountPaperSource12 { get; private set; }
        ///<summary>Trap.printCountColorMode1.</summary>
        public string PrintCountColorMode1 { get; private set; }
        ///<summary>Trap.printCountColorMode2.</summary>
        public string PrintCountColorMode2 { get; private set; }
        ///<summary>Trap.printCountColorMode3.</summary>
        public string PrintCountColorMode3 { get; private set; }
        ///<summary>Trap.printCountColorMode4.</summary>
        public string PrintCountColorMode4 { get; private set; }
        ///<summary>Trap.printCountColorMode5.</summary>
        public string PrintCountColorMode5 { get; private set; }
        ///<summary>Trap.printCountColorMode6.</summary>
        public string PrintCountColorMode6 { get; private set; }
        ///<summary>Trap.printCountColorMode7.</summary>
        public string PrintCountColorMode7 { get; private set; }
        ///<summary>Trap.printCountColorMode8.</summary>
        public string PrintCountColorMode8 { get; private set; }
        ///<summary>Trap.printCountColorMode9.</summary>
        public string PrintCountColorMode9 { get; private set; }
        ///<summary>Trap.printCountColorMode10.</summary>
        public string PrintCountColorMode10 { get; private set; }
        ///<summary>Trap.printCountColorMode11.</summary>
        public string PrintCountColorMode11 { get; private set; }
        ///<summary>Trap.printCountColorMode12.</summary>
        public string PrintCountColorMode12 { get; private set; }
        ///<summary>Trap.printCountDuplex1.</summary>
        public string PrintCountDuplex1 { get; private set; }
        ///<summary>Trap.printCountDuplex2.</summary>
        public string PrintCountDuplex2 { get; private set; }
        ///<summary>Trap.printCountDuplex3.</summary>
        public string PrintCountDuplex3 { get; private set; }
        ///<summary>Trap.printCountDuplex4.</summary>
        public string PrintCountDuplex4 { get; private set; }
        ///<summary>Trap.printCountDuplex5.</summary>
        public string PrintCountDuplex5 { get; private set; }
        ///<summary>Trap.printCountDuplex6.</summary>
        public string PrintCountDuplex6 { get; private set; }
        ///<summary>Trap.printCountDuplex7.</summary>
        public string PrintCountDuplex7 { get; private set; }
        ///<summary>Trap.printCountDuplex8.</summary>
        public string PrintCountDuplex8 { get; private set; }
        ///<summary>Trap.printCountDuplex9.</summary>
        public string PrintCountDuplex9 { get; private set; }
        ///<summary>Trap.printCountDuplex10.</summary>
        public string PrintCountDuplex10 { get; private set; }
        ///<summary>Trap.printCountDuplex11.</summary>
        public string PrintCountDuplex11 { get; private set; }
        ///<summary>PrintCount.Duplex(12) name.</summary>
        public string PrintCountDuplex12 { get; private set; }
        ///<summary>Trap.deptNumber.</summary>
        public string DeptNumber { get; private set; }
        ///<summary>Trap.deptCode.</summary>
        public string DeptCode { get; private set; }
        ///<summary>Trap.deptName.</summary>
        public string DeptName { get; private set; }
        ///<summary>Trap.registeredTime.</summary>
        public string RegisteredTime { get; private set; }
        ///<summary>Trap.domainName.</summary>
        public string DomainName { get; private set; }
        ///<summary>Trap.acceptedTime.</summary>
        public string AcceptedTime { get; private set; }
        ///<summary>Trap.templateName.</summary>
        public string TemplateName { get; private set; }
        ///<summary>Trap.templateGroupName.</summary>
        public string TemplateGroupName { get; private set; }
        ///<summary>Trap.addressBookNumber.</summary>
        public string AddressBookNumber { get; private set; }
        ///<summary>Trap.scanningStartTime.</summary>
        public string ScanningStartTime { get; private set; }
        ///<summary>Trap.scanningCompleteTime.</summary>
        public string ScanningCompleteTime { get; private set; }
        ///<summary>Trap.receptioninformation.</summary>
        public string Receptioninformation { get; private set; }
        ///<summary>Trap.destinationAttribute.</summary>
        public string DestinationAttribute { get; private set; }
        ///<summary>Trap.destinationDestination.</summary>
        public string DestinationDestination { get; private set; }
        ///<summary>Trap.emailSubject.</summary>
        public string EmailSubject { get; private set; }
        ///<summary>Trap.communicationKind.</summary>
        public string CommunicationKind { get; private set; }
        ///<summary>Trap.sort.</summary>
        public string Sort { get; private set; }
        ///<summary>Trap.outputPages.</summary>
        public string OutputPages { get; private set; }
        ///<summary>Trap.totalPapers.</summary>
        public string TotalPapers { get; private set; }
        ///<summary>Trap.outputColorMode.</summary>
        public string OutputColorMode { get; private set; }
        ///<summary>Trap.originalIncludeBlankPage.</summary>
        public string OriginalIncludeBlankPage { get; private set; }
        ///<summary>Trap.inputMediaType.</summary>
        public string InputMediaType { get; private set; }
        ///<summary>Trap.outputPaperSize.</summary>
        public string OutputPaperSize { get; private set; }
        ///<summary>Trap.printCountPages13.</summary>
        public string PrintCountPages13 { get; private set; }
        ///<summary>Trap.printCountPages14.</summary>
        public string PrintCountPages14 { get; private set; }
        ///<summary>Trap.printCountPages15.</summary>
        public string PrintCountPages15 { get; private set; }
        ///<summary>Trap.printCountPages16.</summary>
        public string PrintCountPages16 { get; private set; }
        ///<summary>Trap.printCountPages17.</summary>
        public string PrintCountPages17 { get; private set; }
        ///<summary>Trap.printCountPages18.</summary>
        public string PrintCountPages18 { get; private set; }
        ///<summary>Trap.printCountPages19.</summary>
        public string PrintCountPages19 { get; private set; }
        ///<summary>Trap.printCountPages20.</summary>
        public string PrintCountPages20 { get; private set; }
        ///<summary>Trap.printCountPaperSize13.</summary>
        public string PrintCountPaperSize13 { get; private set; }
        ///<summary>Trap.printCountPaperSize14.</summary>
        public string PrintCountPaperSize14 { get; private set; }
        ///<summary>Trap.printCountPaperSize15.</summary>
        public string PrintCountPaperSize15 { get; private set; }
        ///<summary>Trap.printCountPaperSize16.</summary>
        public string PrintCountPaperSize16 { get; private set; }
        ///<summary>Trap.printCountPaperSize17.</summary>
        public string PrintCountPaperSize17 { get; private set; }
        ///<summary>Trap.printCountPaperSize18.</summary>
        public string PrintCountPaperSize18 { get; private set; }
        ///<summary>Trap.printCountPaperSize19.</summary>
        public string PrintCountPaperSize19 { get; private set; }
        ///<summary>Trap.printCountPaperSize20.</summary>
        public string PrintCountPaperSize20 { get; private set; }
        ///<summary>Trap.printCountPaperType13.</summary>
        public string PrintCountPaperType13 { get; private set; }
        ///<summary>Trap.printCountPaperType14.</summary>
        public string PrintCountPaperType14 { get; private set; }
        ///<summary>Trap.printCountPaperType15.</summary>
        public string PrintCountPaperType15 { get; private set; }
        ///<summary>Trap.printCountPaperType16.</summary>
        public string PrintCountPaperType16 { get; private set; }
        ///<summary>Trap.printCountPaperType17.</summary>
        public string PrintCountPaperType17 { get; private set; }
        ///<summary>Trap.printCountPaperType18.</summary>
        public string PrintCountPaperType18 { get; private set; }
        ///<summary>Trap.printCountPaperType19.</summary>
        public string PrintCountPaperType19 { get; private set; }
        ///<summary>Trap.printCountPaperType20.</summary>
        public string PrintCountPaperType20 { get; private set; }
        ///<summary>Trap.printCountPaperSource13.</summary>
        public string PrintCountPaperSource13 { get; private set; }
        ///<summary>Trap.printCountPaperSource14.</summary>
        public string PrintCountPaperSource14 { get; private set; }
        ///<summary>Trap.printCountPaperSource15.</summary>
        public string PrintCountPaperSource15 { get; private set; }
        ///<summary>Trap.printCountPaperSource16.</summary>
        public string PrintCountPaperSource16 { get; private set; }
        ///<summary>Trap.printCountPaperSource17.</summary>
        public string PrintCountPaperSource17 { get; private set; }
        ///<summary>Trap.printCountPaperSource18.</summary>
        public string PrintCountPaperSource18 { get; private set; }
        ///<summary>Trap.printCountPaperSource19.</summary>
        public string PrintCountPaperSource19 { get; private set; }
        ///<summary>Trap.printCountPaperSource20.</summary>
        public string PrintCountPaperSource20 { get; private set; }
        ///<summary>Trap.printCountColorMode13.</summary>
        public string PrintCountColorMode13 { get; private set; }
        ///<summary>Trap.printCountColorMode14.</summary>
        public string PrintCountColorMode14 { get; private set; }
        ///<summary>Trap.printCountColorMode15.</summary>
        public string PrintCountColorMode15 { get; private set; }
        ///<summary>Trap.printCountColorMode16.</summary>
        public string PrintCountColorMode16 { get; private set; }
        ///<summary>Trap.printCountColorMode17.</summary>
        public string PrintCountColorMode17 { get; private set; }
        ///<summary>Trap.printCountColorMode18.</summary>
        public string PrintCountColorMode18 { get; private set; }
        ///<summary>Trap.printCountColorMode19.</summary>
        public string PrintCountColorMode19 { get; private set; }
        ///<summary>Trap.printCountColorMode20.</summary>
        public string PrintCountColorMode20 { get; private set; }
        ///<summary>Trap.printCountDuplex13.</summary>
        public string PrintCountDuplex13 { get; private set; }
        ///<summary>Trap.printCountDuplex14.</summary>
        public string PrintCountDuplex14 { get; private set; }
        ///<summary>Trap.printCountDuplex15.</summary>
        public string PrintCountDuplex15 { get; private set; }
        ///<summary>Trap.printCountDuplex16.</summary>
        public string PrintCountDuplex16 { get; private set; }
        ///<summary>Trap.printCountDuplex17.</summary>
        public string PrintCountDuplex17 { get; private set; }
        ///<summary>Trap.printCountDuplex18.</summary>
        public string PrintCountDuplex18 { get; private set; }
        ///<summary>Trap.printCountDuplex19.</summary>
        public string PrintCountDuplex19 { get; private set; }
        ///<summary>Trap.printCountDuplex20.</summary>
        public string PrintCountDuplex20 { get; private set; }
        ///<summary>Trap.messageType.</summary>
        public string MessageType { get; private set; }
        ///<summary>Trap.errorLevel.</summary>
        public string ErrorLevel { get; private set; }

        /// <summary>
        /// Array of printCountPages 1-20.
        /// </summary>
        private string[] printCountPages = new string[20];
        ///<summary>Array of printCountPages 1-20.</summary>
        public string[] PrintCountPages { get { return printCountPages; } }

        /// <summary>
        /// Array of printCountPaperSize 1-20.
        /// </summary>
        private string[] printCountPaperSize = new string[20];
        ///<summary>Array of printCountPaperSize 1-20.</summary>
        public string[] PrintCountPaperSize { get { return printCountPaperSize; } }

        /// <summary>
        /// Array of printCountPaperType 1-20.
        /// </summary>
        private string[] printCountPaperType = new string[20];
        ///<summary>Array of printCountPaperType 1-20.</summary>
        public string[] PrintCountPaperType { get { return printCountPaperType; } }

        /// <summary>
        /// Array of printCountPaperSource 1-20.
        /// </summary>
        private string[] printCountPaperSource = new string[20];
        ///<summary>Array of printCountPaperSource 1-20.</summary>
        public string[] PrintCountPaperSource { get { return printCountPaperSource; } }

        /// <summary>
        /// Array of printCountColorMode 1-20.
        /// </summary>
        private string[] printCountColorMode = new string[20];
        ///<summary>Array of printCountColorMode 1-20.</summary>
        public string[] PrintCountColorMode { get { return printCountColorMode; } }

        /// <summary>
        /// Array of printCountDuplex 1-20.
        /// </summary>
        private string[] printCountDuplex = new string[20];
        ///<summary>Array of printCountDuplex 1-20.</summary>
        public string[] PrintCountDuplex { get { return printCountDuplex; } }

        /// <summary>
        /// Parse new trap message.
        /// </summary>
        /// <param name="ip">IP address.</param>
        /// <param name="vbList">Trap OID value bindings.</param>
        public Trap(string ip, VbCollection vbList)
        {
            // Stored exactly as passed in and never changed by the bindings. GetTrapLogLines does
            // not emit it, so callers that want the sender's address in the log must read this
            // property themselves. If ip is null, the reflection pass at the end of the
            // constructor turns it into an empty string.
            IpAddress = ip;
            // The bindings are processed in the order they arrive, and each one is handled on its
            // own. If two bindings carry the same suffix, the later one overwrites the earlier
            // one, both in the property and in any array slot. An empty collection leaves every
            // string property null until the final reflection pass sets them all to "", and it
            // leaves every array element null.
            foreach (Vb vb in vbList)
            {
                // Zero matches no case label, so a binding whose OID cannot be reduced to an
                // integer falls through to the default branch. TryParse also writes 0 when it
                // fails, so the start value and the failure value are the same.
                int oid = 0;
                // Replace removes the prefix wherever it occurs, and TryParse then has to read
                // what is left as a plain integer. For example,
                // "1.3.6.1.4.1.1129.2.3.50.1.3.32.53" becomes "53", which is parsed as 53. A
                // suffix with more than one component, such as "53.0", or an OID that lacks the
                // prefix still contains dots, so parsing fails and oid stays 0.
                Int32.TryParse(vb.Oid.ToString().Replace("1.3.6.1.4.1.1129.2.3.50.1.3.32.", ""), out oid);
                // The value is taken as its text form before the switch, so every stored field is
                // a string. Only the log ID and the document name are reshaped afterwards, and
                // both helpers accept hex text with or without spaces between the bytes.
                string value = vb.Value.ToString();
                // The known suffixes are 1 through 147 and 155 through 204. Any other number,
                // including 0 from a failed parse and the gap 148 to 154, reaches the default
                // branch. The default branch only logs the binding and does not stop the loop.
                switch (oid)
                {
                    // Like most cases, this one copies the binding text into the property
                    // unchanged, with no trimming, validation or type conversion.
                    case 1: Index = value; break;
                    // The hex text is turned into an int, and that int is written back as a
                    // decimal string. For example, "00 00 01 2C" is read as 0x12C, which is 300,
                    // so LogID is "300". If the conversion throws, the helper returns -1 and LogID
                    // becomes "-1". Once suffix 2 has been received, LogID therefore has at least
                    // one character, and its log line is written.
                    case 2: LogID = ConvertTrapLogIDToInt(value) + ""; break;
                    case 3: JobID = value; break;
                    case 4: Username = value; break;
                    // Start and end times are kept as the raw text received. No date parsing, time
                    // zone handling or ordering check happens here, so the log shows whatever
                    // format the device sent.
                    case 5: StartTime = value; break;
                    case 6: EndTime = value; break;
                    case 7: JobType = value; break;
                    case 8: JobSubType = value; break;
                    case 9: OperateTarget = value; break;
                    case 10: OperateApplication = value; break;
                    case 11: ResultStatus = value; break;
                    case 12: ResultCode = value; break;
                    // This address comes from the binding itself and is separate from the ip
                    // argument stored in IpAddress. The two can differ, and only this one appears
                    // in the log lines.
                    case 13: FromIPAddress = value; break;
                    // The document name is the only field decoded from hex digit groups into
                    // characters. If the decoded text has a length that is not a multiple of four,
                    // OctectToStr returns "". In that case DocumentName stays empty even though
                    // suffix 14 arrived, and its log line is skipped.
                    case 14: DocumentName = OctectToStr(value); break;
                    case 15: OriginalMode = value; break;
                    case 16: Duplex = value; break;
                    case 17: OriginalPage = value; break;
                    case 18: OriginalSize = value; break;
                    case 19: ColorMode = value; break;
                    case 20: Resolution = value; break;
                    case 21: FileFormat = value; break;
                    case 22: BoxNumber = value; break;
                    case 23: BoxName = value; break;
                    case 24: BoxFolderName = value; break;
                    case 25: BoxDocumentName = value; break;
                    // The fax fields for suffixes 26 to 37 are stored as plain text like the job
                    // fields before them. None of them pass through a helper.
                    case 26: FaxLine = value; break;
                    case 27: FaxMailBox = value; break;
                    case 28: FaxReceive = value; break;
                    case 29: FaxAddressBookFirstName = value; break;
                    case 30: FaxAddressBookLastName = value; break;
                    case 31: FaxJournalNumber = value; break;
                    case 32: FaxJournalReceiveNumber = value; break;
                    case 33: FaxProcessDateTime = value; break;
                    case 34: FaxDuration = value; break;
                    case 35: FaxResultStatus = value; break;
                    case 36: FaxResultCode = value; break;
                    case 37: FaxCommunicationClass = value; break;
                    case 38: OutPutType = value; break;
                    // Copies and the other count-like fields are kept as strings. A non-numeric
                    // value is stored and logged unchanged rather than rejected.
                    case 39: Copies = value; break;
                    case 40: TonerSave = value; break;
                    case 41: LopNup = value; break;
                    case 42: OutputTray = value; break;
                    case 43: AnnotationPage = value; break;
                    case 44: AnnotationDate = value; break;
                    case 45: Staple = value; break;
                    case 46: HolePunch = value; break;
                    case 47: NetworkPath1 = value; break;
                    case 48: NetworkPath2 = value; break;
                    case 49: ToIPAddress1 = value; break;
                    case 50: ToIPAddress2 = value; break;
                    case 51: FileSize = value; break;
                    case 52: ValidPrintCount = value; break;
                    // Page counts for slots 1 to 12 are written twice: once to the numbered
                    // property and once to the array at index suffix − 53. For example, suffix 62
                    // sets PrintCountPages10 and printCountPages[9]. Both copies hold the same
                    // reference, so a later duplicate binding updates both.
                    case 53: PrintCountPages1 = value; printCountPages[0] = value; break;
                    case 54: PrintCountPages2 = value; printCountPages[1] = value; break;
                    case 55: PrintCountPages3 = value; printCountPages[2] = value; break;
                    case 56: PrintCountPages4 = value; printCountPages[3] = value; break;
                    case 57: PrintCountPages5 = value; printCountPages[4] = value; break;
                    case 58: PrintCountPages6 = value; printCountPages[5] = value; break;
                    case 59: PrintCountPages7 = value; printCountPages[6] = value; break;
                    case 60: PrintCountPages8 = value; printCountPages[7] = value; break;
                    case 61: PrintCountPages9 = value; printCountPages[8] = value; break;
                    case 62: PrintCountPages10 = value; printCountPages[9] = value; break;
                    case 63: PrintCountPages11 = value; printCountPages[10] = value; break;
                    case 64: PrintCountPages12 = value; printCountPages[11] = value; break;
                    // Paper sizes for slots 1 to 12 use array index suffix − 65. For example,
                    // suffix 70 fills PrintCountPaperSize6 and printCountPaperSize[5]. Any slot
                    // not received stays null in the array, because the final reflection pass only
                    // normalises string properties, not array elements.
                    case 65: PrintCountPaperSize1 = value; printCountPaperSize[0] = value; break;
                    case 66: PrintCountPaperSize2 = value; printCountPaperSize[1] = value; break;
                    case 67: PrintCountPaperSize3 = value; printCountPaperSize[2] = value; break;
                    case 68: PrintCountPaperSize4 = value; printCountPaperSize[3] = value; break;
                    case 69: PrintCountPaperSize5 = value; printCountPaperSize[4] = value; break;
                    case 70: PrintCountPaperSize6 = value; printCountPaperSize[5] = value; break;
                    case 71: PrintCountPaperSize7 = value; printCountPaperSize[6] = value; break;
                    case 72: PrintCountPaperSize8 = value; printCountPaperSize[7] = value; break;
                    case 73: PrintCountPaperSize9 = value; printCountPaperSize[8] = value; break;
                    case 74: PrintCountPaperSize10 = value; printCountPaperSize[9] = value; break;
                    case 75: PrintCountPaperSize11 = value; printCountPaperSize[10] = value; break;
                    case 76: PrintCountPaperSize12 = value; printCountPaperSize[11] = value; break;
                    // Paper types for slots 1 to 12 use array index suffix − 77. For example,
                    // suffix 88 fills PrintCountPaperType12 and printCountPaperType[11], the last
                    // slot of this first run.
                    case 77: PrintCountPaperType1 = value; printCountPaperType[0] = value; break;
                    case 78: PrintCountPaperType2 = value; printCountPaperType[1] = value; break;
                    case 79: PrintCountPaperType3 = value; printCountPaperType[2] = value; break;
                    case 80: PrintCountPaperType4 = value; printCountPaperType[3] = value; break;
                    case 81: PrintCountPaperType5 = value; printCountPaperType[4] = value; break;
                    case 82: PrintCountPaperType6 = value; printCountPaperType[5] = value; break;
                    case 83: PrintCountPaperType7 = value; printCountPaperType[6] = value; break;
                    case 84: PrintCountPaperType8 = value; printCountPaperType[7] = value; break;
                    case 85: PrintCountPaperType9 = value; printCountPaperType[8] = value; break;
                    case 86: PrintCountPaperType10 = value; printCountPaperType[9] = value; break;
                    case 87: PrintCountPaperType11 = value; printCountPaperType[10] = value; break;
                    case 88: PrintCountPaperType12 = value; printCountPaperType[11] = value; break;
                    // Paper sources for slots 1 to 12 use array index suffix − 89. For example,
                    // suffix 95 sets PrintCountPaperSource7 and printCountPaperSource[6].
                    case 89: PrintCountPaperSource1 = value; printCountPaperSource[0] = value; break;
                    case 90: PrintCountPaperSource2 = value; printCountPaperSource[1] = value; break;
                    case 91: PrintCountPaperSource3 = value; printCountPaperSource[2] = value; break;
                    case 92: PrintCountPaperSource4 = value; printCountPaperSource[3] = value; break;
                    case 93: PrintCountPaperSource5 = value; printCountPaperSource[4] = value; break;
                    case 94: PrintCountPaperSource6 = value; printCountPaperSource[5] = value; break;
                    case 95: PrintCountPaperSource7 = value; printCountPaperSource[6] = value; break;
                    case 96: PrintCountPaperSource8 = value; printCountPaperSource[7] = value; break;
                    case 97: PrintCountPaperSource9 = value; printCountPaperSource[8] = value; break;
                    case 98: PrintCountPaperSource10 = value; printCountPaperSource[9] = value; break;
                    case 99: PrintCountPaperSource11 = value; printCountPaperSource[10] = value; break;
                    case 100: PrintCountPaperSource12 = value; printCountPaperSource[11] = value; break;
                    // Colour modes for slots 1 to 12 use array index suffix − 101. For example,
                    // suffix 101 sets PrintCountColorMode1 and printCountColorMode[0].
                    case 101: PrintCountColorMode1 = value; printCountColorMode[0] = value; break;
                    case 102: PrintCountColorMode2 = value; printCountColorMode[1] = value; break;
                    case 103: PrintCountColorMode3 = value; printCountColorMode[2] = value; break;
                    case 104: PrintCountColorMode4 = value; printCountColorMode[3] = value; break;
                    case 105: PrintCountColorMode5 = value; printCountColorMode[4] = value; break;
                    case 106: PrintCountColorMode6 = value; printCountColorMode[5] = value; break;
                    case 107: PrintCountColorMode7 = value; printCountColorMode[6] = value; break;
                    case 108: PrintCountColorMode8 = value; printCountColorMode[7] = value; break;
                    case 109: PrintCountColorMode9 = value; printCountColorMode[8] = value; break;
                    case 110: PrintCountColorMode10 = value; printCountColorMode[9] = value; break;
                    case 111: PrintCountColorMode11 = value; printCountColorMode[10] = value; break;
                    case 112: PrintCountColorMode12 = value; printCountColorMode[11] = value; break;
                    // Duplex values for slots 1 to 12 use array index suffix − 113. For example,
                    // suffix 124 sets PrintCountDuplex12 and printCountDuplex[11]. After this case
                    // the numbering leaves the counter blocks until suffix 155.
                    case 113: PrintCountDuplex1 = value; printCountDuplex[0] = value; break;
                    case 114: PrintCountDuplex2 = value; printCountDuplex[1] = value; break;
                    case 115: PrintCountDuplex3 = value; printCountDuplex[2] = value; break;
                    case 116: PrintCountDuplex4 = value; printCountDuplex[3] = value; break;
                    case 117: PrintCountDuplex5 = value; printCountDuplex[4] = value; break;
                    case 118: PrintCountDuplex6 = value; printCountDuplex[5] = value; break;
                    case 119: PrintCountDuplex7 = value; printCountDuplex[6] = value; break;
                    case 120: PrintCountDuplex8 = value; printCountDuplex[7] = value; break;
                    case 121: PrintCountDuplex9 = value; printCountDuplex[8] = value; break;
                    case 122: PrintCountDuplex10 = value; printCountDuplex[9] = value; break;
                    case 123: PrintCountDuplex11 = value; printCountDuplex[10] = value; break;
                    case 124: PrintCountDuplex12 = value; printCountDuplex[11] = value; break;
                    // Suffixes 125 to 147 are single fields, such as department, template and
                    // destination details. Each is stored unchanged, and none of them touch the
                    // arrays.
                    case 125: DeptNumber = value; break;
                    case 126: DeptCode = value; break;
                    case 127: DeptName = value; break;
                    case 128: RegisteredTime = value; break;
                    case 129: DomainName = value; break;
                    case 130: AcceptedTime = value; break;
                    case 131: TemplateName = value; break;
                    case 132: TemplateGroupName = value; break;
                    case 133: AddressBookNumber = value; break;
                    case 134: ScanningStartTime = value; break;
                    case 135: ScanningCompleteTime = value; break;
                    // The property name keeps its lowercase "information", and the log key written
                    // later uses the same spelling.
                    case 136: Receptioninformation = value; break;
                    case 137: DestinationAttribute = value; break;
                    case 138: DestinationDestination = value; break;
                    case 139: EmailSubject = value; break;
                    case 140: CommunicationKind = value; break;
                    case 141: Sort = value; break;
                    case 142: OutputPages = value; break;
                    case 143: TotalPapers = value; break;
                    case 144: OutputColorMode = value; break;
                    case 145: OriginalIncludeBlankPage = value; break;
                    case 146: InputMediaType = value; break;
                    // Suffix 147 ends the first known run. Suffixes 148 to 154 have no case, so
                    // such bindings go to the default branch, are logged as unknown, and set
                    // nothing.
                    case 147: OutputPaperSize = value; break;
                    // Page counts for slots 13 to 20 use array index suffix − 143. For example,
                    // suffix 155 sets printCountPages[12] and suffix 162 sets printCountPages[19].
                    // Array indices 12 to 19 are filled only by this second run of suffixes.
                    case 155: PrintCountPages13 = value; printCountPages[12] = value; break;
                    case 156: PrintCountPages14 = value; printCountPages[13] = value; break;
                    case 157: PrintCountPages15 = value; printCountPages[14] = value; break;
                    case 158: PrintCountPages16 = value; printCountPages[15] = value; break;
                    case 159: PrintCountPages17 = value; printCountPages[16] = value; break;
                    case 160: PrintCountPages18 = value; printCountPages[17] = value; break;
                    case 161: PrintCountPages19 = value; printCountPages[18] = value; break;
                    case 162: PrintCountPages20 = value; printCountPages[19] = value; break;
                    // Paper sizes for slots 13 to 20 use array index suffix − 151. For example,
                    // suffix 163 sets PrintCountPaperSize13 and printCountPaperSize[12].
                    case 163: PrintCountPaperSize13 = value; printCountPaperSize[12] = value; break;
                    case 164: PrintCountPaperSize14 = value; printCountPaperSize[13] = value; break;
                    case 165: PrintCountPaperSize15 = value; printCountPaperSize[14] = value; break;
                    case 166: PrintCountPaperSize16 = value; printCountPaperSize[15] = value; break;
                    case 167: PrintCountPaperSize17 = value; printCountPaperSize[16] = value; break;
                    case 168: PrintCountPaperSize18 = value; printCountPaperSize[17] = value; break;
                    case 169: PrintCountPaperSize19 = value; printCountPaperSize[18] = value; break;
                    case 170: PrintCountPaperSize20 = value; printCountPaperSize[19] = value; break;
                    // Paper types for slots 13 to 20 use array index suffix − 159. For example,
                    // suffix 178 sets PrintCountPaperType20 and printCountPaperType[19].
                    case 171: PrintCountPaperType13 = value; printCountPaperType[12] = value; break;
                    case 172: PrintCountPaperType14 = value; printCountPaperType[13] = value; break;
                    case 173: PrintCountPaperType15 = value; printCountPaperType[14] = value; break;
                    case 174: PrintCountPaperType16 = value; printCountPaperType[15] = value; break;
                    case 175: PrintCountPaperType17 = value; printCountPaperType[16] = value; break;
                    case 176: PrintCountPaperType18 = value; printCountPaperType[17] = value; break;
                    case 177: PrintCountPaperType19 = value; printCountPaperType[18] = value; break;
                    case 178: PrintCountPaperType20 = value; printCountPaperType[19] = value; break;
                    // Paper sources for slots 13 to 20 use array index suffix − 167. For example,
                    // suffix 179 sets printCountPaperSource[12].
                    case 179: PrintCountPaperSource13 = value; printCountPaperSource[12] = value; break;
                    case 180: PrintCountPaperSource14 = value; printCountPaperSource[13] = value; break;
                    case 181: PrintCountPaperSource15 = value; printCountPaperSource[14] = value; break;
                    case 182: PrintCountPaperSource16 = value; printCountPaperSource[15] = value; break;
                    case 183: PrintCountPaperSource17 = value; printCountPaperSource[16] = value; break;
                    case 184: PrintCountPaperSource18 = value; printCountPaperSource[17] = value; break;
                    case 185: PrintCountPaperSource19 = value; printCountPaperSource[18] = value; break;
                    case 186: PrintCountPaperSource20 = value; printCountPaperSource[19] = value; break;
                    // Colour modes for slots 13 to 20 use array index suffix − 175. For example,
                    // suffix 190 sets PrintCountColorMode16 and printCountColorMode[15].
                    case 187: PrintCountColorMode13 = value; printCountColorMode[12] = value; break;
                    case 188: PrintCountColorMode14 = value; printCountColorMode[13] = value; break;
                    case 189: PrintCountColorMode15 = value; printCountColorMode[14] = value; break;
                    case 190: PrintCountColorMode16 = value; printCountColorMode[15] = value; break;
                    case 191: PrintCountColorMode17 = value; printCountColorMode[16] = value; break;
                    case 192: PrintCountColorMode18 = value; printCountColorMode[17] = value; break;
                    case 193: PrintCountColorMode19 = value; printCountColorMode[18] = value; break;
                    case 194: PrintCountColorMode20 = value; printCountColorMode[19] = value; break;
                    // Duplex values for slots 13 to 20 use array index suffix − 183. For example,
                    // suffix 202 sets PrintCountDuplex20 and printCountDuplex[19], the last array
                    // element.
                    case 195: PrintCountDuplex13 = value; printCountDuplex[12] = value; break;
                    case 196: PrintCountDuplex14 = value; printCountDuplex[13] = value; break;
                    case 197: PrintCountDuplex15 = value; printCountDuplex[14] = value; break;
                    case 198: PrintCountDuplex16 = value; printCountDuplex[15] = value; break;
                    case 199: PrintCountDuplex17 = value; printCountDuplex[16] = value; break;
                    case 200: PrintCountDuplex18 = value; printCountDuplex[17] = value; break;
                    case 201: PrintCountDuplex19 = value; printCountDuplex[18] = value; break;
                    case 202: PrintCountDuplex20 = value; printCountDuplex[19] = value; break;
                    // Suffixes 203 and 204 are the highest known ones. Any larger suffix goes to
                    // the default branch.
                    case 203: MessageType = value; break;
                    case 204: ErrorLevel = value; break;
                    default:
                        // The message carries the sender ip, the value text and the parsed suffix.
                        // When parsing failed, the suffix shown is 0 rather than the full OID
                        // text. The binding is otherwise ignored, so one unexpected binding does
                        // not stop the rest of the trap from being parsed.
                        Log.Logger.General().Info(ip, "Parse Trap: unknown value '{0}'; oid '{1}'", value, oid); break;
                }
            }
            // Fields that were not received hold an empty string, so they are left out of the log lines.
            foreach (PropertyInfo p in GetType().GetProperties())
                if (p.PropertyType == typeof(string) && p.GetValue(this, null) == null)
                    p.SetValue(this, "", null);
        }

        /// <summary>
        /// Convert TrapLog job log id string to integer.
        /// </summary>
        /// <param name="logID">String log id value.</param>
        /// <returns>String log id in integer format.</returns>
        private int ConvertTrapLogIDToInt(string logID)
        {
            // -1 is returned whenever the conversion throws. The constructor turns it into the
            // string "-1", so a failed conversion still produces a logID line.
            int result = -1;
            try
            {
                // Only the space character is removed. For example, "00 00 01 2C" becomes
                // "0000012C". Tabs or other separators stay in the text and make the base-16
                // conversion below throw. The reassignment also means the error log below shows
                // the space-stripped text.
                logID = logID.Replace(" ", "");
                // Convert.ToInt32 with base 16 accepts up to eight hex digits and reads them as a
                // 32-bit two's-complement value. For example, "0000012C" gives 300, and "80000000"
                // gives -2147483648. More digits raise OverflowException and non-hex characters
                // raise FormatException; both are caught below.
                result = Convert.ToInt32(logID, 16);
            }
            catch (Exception e)
            {
                // Two error entries are written: this one with the text that failed, and the next
                // one with the exception itself. Neither call passes the sender ip. After logging,
                // the method falls through and returns the default -1.
                Log.Logger.General().Error(null, "Can't convert logID {0}", logID);
                Log.Logger.General().Error(null, e);
            }
            // This is either the parsed value or -1. The method does not throw for a string
            // argument, so the constructor's loop keeps running whatever the log ID text contains.
            return result;
        }

        /// <summary>
        /// Convert octet string file name to readable format.
        /// </summary>
        private string OctectToStr(string octect)
        {
            // The space check picks one of two input forms. Spaced text is treated as a sequence
            // of single-byte hex tokens that must be paired and reordered. Text with no space is
            // used as is, as a run of four-digit hex groups.
            if (octect.IndexOf(' ') >= 0)
            {
                // The text is split on single spaces. Two spaces in a row, or a space at the start
                // or end, produce empty tokens, and those empty tokens take part in the pairing
                // below like any other.
                string[] hexBytes = octect.Split(' ');
                // The reordered hex is rebuilt into the same variable, so after this branch both
                // input forms reach the decoding step in the same contiguous form.
                octect = "";
                // The bound Length − 1 means only whole pairs are read, and an odd last token is
                // dropped. For example, "41 00 42" gives the single pair 41/00, so only one
                // character is decoded. Five tokens from a trailing space give two pairs, and the
                // empty token is left out.
                for (int j = 0; j < hexBytes.Length - 1; j += 2)
                {
                    // Each pair is swapped so the second token comes first, which treats the first
                    // byte of each pair as the low byte. For example, "41 00 42 00" becomes "0041"
                    // followed by "0042", giving "00410042".
                    octect += hexBytes[j + 1] + hexBytes[j];
                }
            }
            // The decoded characters are appended here. If the length check below fails, this
            // stays "", and that empty string is what the caller stores.
            string name = "";
            // Only text made of whole four-digit groups is decoded. For example, "00410042" has
            // length 8 and is decoded. A spaceless three-character value such as "ABC" fails the
            // check and yields "". An empty input has length 0, which passes, and it still yields
            // "".
            if (octect.Length % 4 == 0)
            {
                for (int i = 0; i < octect.Length; i += 4)
                {
                    // Each four-digit group is read as an unsigned 16-bit number and cast to one
                    // UTF-16 char. For example, "0041" becomes 'A' and "0042" becomes 'B', so
                    // "00410042" gives "AB". A group with non-hex characters makes
                    // Convert.ToUInt16 throw FormatException, and neither this method nor the
                    // constructor catches it.
                    name += ((char)System.Convert.ToUInt16(octect.Substring(i, 4), 16)).ToString();
                }
            }
            // The result is "" whenever the length check failed or there was nothing to decode.
            // Otherwise it is one char per four hex digits.
            return name;
        }

        /// <summary>
        /// Lines of the trap log.
        /// </summary>
        public List<string> GetTrapLogLines()
        {
            // A new list is built on each call, so callers may change it freely. The lines follow
            // suffix order rather than alphabetical order, and each has the form
            // "Trap.<key>=<value>".
            List<string> list = new List<string>();
            // Every test reads .Length directly and depends on the constructor having replaced
            // null with "". A property left null would throw NullReferenceException here. Only
            // non-empty fields produce a line, so fields that were never received leave no trace.
            if (Index.Length > 0)
                list.Add("Trap.index=" + Index);
            // This line appears exactly when suffix 2 was received, because the conversion always
            // yields at least "-1". LogID is therefore the one field whose line shows up even when
            // its raw value could not be read.
            if (LogID.Length > 0)
                list.Add("Trap.logID=" + LogID);
            if (JobID.Length > 0)
                list.Add("Trap.jobID=" + JobID);
            if (Username.Length > 0)
                list.Add("Trap.username=" + Username);
            // Times are written as the received text, so this line shows the device's own format
            // unchanged.
            if (StartTime.Length > 0)
                list.Add("Trap.startTime=" + StartTime);
            if (EndTime.Length > 0)
                list.Add("Trap.endTime=" + EndTime);
            if (JobType.Length > 0)
                list.Add("Trap.jobType=" + JobType);
            if (JobSubType.Length > 0)
                list.Add("Trap.jobSubType=" + JobSubType);
            if (OperateTarget.Length > 0)
                list.Add("Trap.operateTarget=" + OperateTarget);
            if (OperateApplication.Length > 0)
                list.Add("Trap.operateApplication=" + OperateApplication);
            if (ResultStatus.Length > 0)
                list.Add("Trap.resultStatus=" + ResultStatus);
            if (ResultCode.Length > 0)
                list.Add("Trap.resultCode=" + ResultCode);
            // This is the address carried inside the trap. The sender address passed to the
            // constructor is held in IpAddress, which this method never writes.
            if (FromIPAddress.Length > 0)
                list.Add("Trap.fromIPAddress=" + FromIPAddress);
            // This line can be missing even when suffix 14 arrived, because a document name that
            // did not decode to whole four-digit groups is stored as "".
            if (DocumentName.Length > 0)
                list.Add("Trap.documentName=" + DocumentName);
            if (OriginalMode.Length > 0)
                list.Add("Trap.originalMode=" + OriginalMode);
            if (Duplex.Length > 0)
                list.Add("Trap.duplex=" + Duplex);
            if (OriginalPage.Length > 0)
                list.Add("Trap.originalPage=" + OriginalPage);
            if (OriginalSize.Length > 0)
                list.Add("Trap.originalSize=" + OriginalSize);
            if (ColorMode.Length > 0)
                list.Add("Trap.colorMode=" + ColorMode);
            if (Resolution.Length > 0)
                list.Add("Trap.resolution=" + Resolution);
            if (FileFormat.Length > 0)
                list.Add("Trap.fileFormat=" + FileFormat);
            if (BoxNumber.Length > 0)
                list.Add("Trap.boxNumber=" + BoxNumber);
            if (BoxName.Length > 0)
                list.Add("Trap.boxName=" + BoxName);
            if (BoxFolderName.Length > 0)
                list.Add("Trap.boxFolderName=" + BoxFolderName);
            if (BoxDocumentName.Length > 0)
                list.Add("Trap.boxDocumentName=" + BoxDocumentName);
            if (FaxLine.Length > 0)
                list.Add("Trap.faxLine=" + FaxLine);
            if (FaxMailBox.Length > 0)
                list.Add("Trap.faxMailBox=" + FaxMailBox);
            if (FaxReceive.Length > 0)
                list.Add("Trap.faxReceive=" + FaxReceive);
            if (FaxAddressBookFirstName.Length > 0)
                list.Add("Trap.faxAddressBookFirstName=" + FaxAddressBookFirstName);
            if (FaxAddressBookLastName.Length > 0)
                list.Add("Trap.faxAddressBookLastName=" + FaxAddressBookLastName);
            if (FaxJournalNumber.Length > 0)
                list.Add("Trap.faxJournalNumber=" + FaxJournalNumber);
            if (FaxJournalReceiveNumber.Length > 0)
                list.Add("Trap.faxJournalReceiveNumber=" + FaxJournalReceiveNumber);
            if (FaxProcessDateTime.Length > 0)
                list.Add("Trap.faxProcessDateTime=" + FaxProcessDateTime);
            if (FaxDuration.Length > 0)
                list.Add("Trap.faxDuration=" + FaxDuration);
            if (FaxResultStatus.Length > 0)
                list.Add("Trap.faxResultStatus=" + FaxResultStatus);
            if (FaxResultCode.Length > 0)
                list.Add("Trap.faxResultCode=" + FaxResultCode);
            if (FaxCommunicationClass.Length > 0)
                list.Add("Trap.faxCommunicationClass=" + FaxCommunicationClass);
            // The key keeps the property's mixed-case spelling "outPutType", so anything that
            // reads these lines must match that exact text.
            if (OutPutType.Length > 0)
                list.Add("Trap.outPutType=" + OutPutType);
            if (Copies.Length > 0)
                list.Add("Trap.copies=" + Copies);
            if (TonerSave.Length > 0)
                list.Add("Trap.tonerSave=" + TonerSave);
            if (LopNup.Length > 0)
                list.Add("Trap.lopNup=" + LopNup);
            if (OutputTray.Length > 0)
                list.Add("Trap.outputTray=" + OutputTray);
            if (AnnotationPage.Length > 0)
                list.Add("Trap.annotationPage=" + AnnotationPage);
            if (AnnotationDate.Length > 0)
                list.Add("Trap.annotationDate=" + AnnotationDate);
            if (Staple.Length > 0)
                list.Add("Trap.staple=" + Staple);
            if (HolePunch.Length > 0)
                list.Add("Trap.holePunch=" + HolePunch);
            if (NetworkPath1.Length > 0)
                list.Add("Trap.networkPath1=" + NetworkPath1);
            if (NetworkPath2.Length > 0)
                list.Add("Trap.networkPath2=" + NetworkPath2);
            if (ToIPAddress1.Length > 0)
                list.Add("Trap.toIPAddress1=" + ToIPAddress1);
            if (ToIPAddress2.Length > 0)
                list.Add("Trap.toIPAddress2=" + ToIPAddress2);
            if (FileSize.Length > 0)
                list.Add("Trap.fileSize=" + FileSize);
            if (ValidPrintCount.Length > 0)
                list.Add("Trap.validPrintCount=" + ValidPrintCount);
            // The numbered counter lines read the individual properties, not the arrays. Both were
            // filled with the same values in the constructor, so either source would give the same
            // output.
            if (PrintCountPages1.Length > 0)
                list.Add("Trap.printCountPages1=" + PrintCountPages1);
            if (PrintCountPages2.Length > 0)
                list.Add("Trap.printCountPages2=" + PrintCountPages2);
            if (PrintCountPages3.Length > 0)
                list.Add("Trap.printCountPages3=" + PrintCountPages3);
            if (PrintCountPages4.Length > 0)
                list.Add("Trap.printCountPages4=" + PrintCountPages4);
            if (PrintCountPages5.Length > 0)
                list.Add("Trap.printCountPages5=" + PrintCountPages5);
            if (PrintCountPages6.Length > 0)
                list.Add("Trap.printCountPages6=" + PrintCountPages6);
            if (PrintCountPages7.Length > 0)
                list.Add("Trap.printCountPages7=" + PrintCountPages7);
            if (PrintCountPages8.Length > 0)
                list.Add("Trap.printCountPages8=" + PrintCountPages8);
            if (PrintCountPages9.Length > 0)
                list.Add("Trap.printCountPages9=" + PrintCountPages9);
            if (PrintCountPages10.Length > 0)
                list.Add("Trap.printCountPages10=" + PrintCountPages10);
            if (PrintCountPages11.Length > 0)
                list.Add("Trap.printCountPages11=" + PrintCountPages11);
            if (PrintCountPages12.Length > 0)
                list.Add("Trap.printCountPages12=" + PrintCountPages12);
            // Paper-size lines for slots 1 to 12 follow all twelve page-count lines. The grouping
            // is by attribute, not by slot.
            if (PrintCountPaperSize1.Length > 0)
                list.Add("Trap.printCountPaperSize1=" + PrintCountPaperSize1);
            if (PrintCountPaperSize2.Length > 0)
                list.Add("Trap.printCountPaperSize2=" + PrintCountPaperSize2);
            if (PrintCountPaperSize3.Length > 0)
                list.Add("Trap.printCountPaperSize3=" + PrintCountPaperSize3);
            if (PrintCountPaperSize4.Length > 0)
                list.Add("Trap.printCountPaperSize4=" + PrintCountPaperSize4);
            if (PrintCountPaperSize5.Length > 0)
                list.Add("Trap.printCountPaperSize5=" + PrintCountPaperSize5);
            if (PrintCountPaperSize6.Length > 0)
                list.Add("Trap.printCountPaperSize6=" + PrintCountPaperSize6);
            if (PrintCountPaperSize7.Length > 0)
                list.Add("Trap.printCountPaperSize7=" + PrintCountPaperSize7);
            if (PrintCountPaperSize8.Length > 0)
                list.Add("Trap.printCountPaperSize8=" + PrintCountPaperSize8);
            if (PrintCountPaperSize9.Length > 0)
                list.Add("Trap.printCountPaperSize9=" + PrintCountPaperSize9);
            if (PrintCountPaperSize10.Length > 0)
                list.Add("Trap.printCountPaperSize10=" + PrintCountPaperSize10);
            if (PrintCountPaperSize11.Length > 0)
                list.Add("Trap.printCountPaperSize11=" + PrintCountPaperSize11);
            if (PrintCountPaperSize12.Length > 0)
                list.Add("Trap.printCountPaperSize12=" + PrintCountPaperSize12);
            // Paper-type lines for slots 1 to 12 come next, one line per slot that has a value.
            // Missing slots leave gaps in the numbering rather than placeholders.
            if (PrintCountPaperType1.Length > 0)
                list.Add("Trap.printCountPaperType1=" + PrintCountPaperType1);
            if (PrintCountPaperType2.Length > 0)
                list.Add("Trap.printCountPaperType2=" + PrintCountPaperType2);
            if (PrintCountPaperType3.Length > 0)
                list.Add("Trap.printCountPaperType3=" + PrintCountPaperType3);
            if (PrintCountPaperType4.Length > 0)
                list.Add("Trap.printCountPaperType4=" + PrintCountPaperType4);
            if (PrintCountPaperType5.Length > 0)
                list.Add("Trap.printCountPaperType5=" + PrintCountPaperType5);
            if (PrintCountPaperType6.Length > 0)
                list.Add("Trap.printCountPaperType6=" + PrintCountPaperType6);
            if (PrintCountPaperType7.Length > 0)
                list.Add("Trap.printCountPaperType7=" + PrintCountPaperType7);
            if (PrintCountPaperType8.Length > 0)
                list.Add("Trap.printCountPaperType8=" + PrintCountPaperType8);
            if (PrintCountPaperType9.Length > 0)
                list.Add("Trap.printCountPaperType9=" + PrintCountPaperType9);
            if (PrintCountPaperType10.Length > 0)
                list.Add("Trap.printCountPaperType10=" + PrintCountPaperType10);
            if (PrintCountPaperType11.Length > 0)
                list.Add("Trap.printCountPaperType11=" + PrintCountPaperType11);
            if (PrintCountPaperType12.Length > 0)
                list.Add("Trap.printCountPaperType12=" + PrintCountPaperType12);
            // Paper-source lines for slots 1 to 12 follow the same rule: only slots with non-empty
            // text are written.
            if (PrintCountPaperSource1.Length > 0)
                list.Add("Trap.printCountPaperSource1=" + PrintCountPaperSource1);
            if (PrintCountPaperSource2.Length > 0)
                list.Add("Trap.printCountPaperSource2=" + PrintCountPaperSource2);
            if (PrintCountPaperSource3.Length > 0)
                list.Add("Trap.printCountPaperSource3=" + PrintCountPaperSource3);
            if (PrintCountPaperSource4.Length > 0)
                list.Add("Trap.printCountPaperSource4=" + PrintCountPaperSource4);
            if (PrintCountPaperSource5.Length > 0)
                list.Add("Trap.printCountPaperSource5=" + PrintCountPaperSource5);
            if (PrintCountPaperSource6.Length > 0)
                list.Add("Trap.printCountPaperSource6=" + PrintCountPaperSource6);
            if (PrintCountPaperSource7.Length > 0)
                list.Add("Trap.printCountPaperSource7=" + PrintCountPaperSource7);
            if (PrintCountPaperSource8.Length > 0)
                list.Add("Trap.printCountPaperSource8=" + PrintCountPaperSource8);
            if (PrintCountPaperSource9.Length > 0)
                list.Add("Trap.printCountPaperSource9=" + PrintCountPaperSource9);
            if (PrintCountPaperSource10.Length > 0)
                list.Add("Trap.printCountPaperSource10=" + PrintCountPaperSource10);
            if (PrintCountPaperSource11.Length > 0)
                list.Add("Trap.printCountPaperSource11=" + PrintCountPaperSource11);
            if (PrintCountPaperSource12.Length > 0)
                list.Add("Trap.printCountPaperSource12=" + PrintCountPaperSource12);
            // Colour-mode lines for slots 1 to 12 come after the paper sources and keep the order
            // the suffixes had in the constructor.
            if (PrintCountColorMode1.Length > 0)
                list.Add("Trap.printCountColorMode1=" + PrintCountColorMode1);
            if (PrintCountColorMode2.Length > 0)
                list.Add("Trap.printCountColorMode2=" + PrintCountColorMode2);
            if (PrintCountColorMode3.Length > 0)
                list.Add("Trap.printCountColorMode3=" + PrintCountColorMode3);
            if (PrintCountColorMode4.Length > 0)
                list.Add("Trap.printCountColorMode4=" + PrintCountColorMode4);
            if (PrintCountColorMode5.Length > 0)
                list.Add("Trap.printCountColorMode5=" + PrintCountColorMode5);
            if (PrintCountColorMode6.Length > 0)
                list.Add("Trap.printCountColorMode6=" + PrintCountColorMode6);
            if (PrintCountColorMode7.Length > 0)
                list.Add("Trap.printCountColorMode7=" + PrintCountColorMode7);
            if (PrintCountColorMode8.Length > 0)
                list.Add("Trap.printCountColorMode8=" + PrintCountColorMode8);
            if (PrintCountColorMode9.Length > 0)
                list.Add("Trap.printCountColorMode9=" + PrintCountColorMode9);
            if (PrintCountColorMode10.Length > 0)
                list.Add("Trap.printCountColorMode10=" + PrintCountColorMode10);
            if (PrintCountColorMode11.Length > 0)
                list.Add("Trap.printCountColorMode11=" + PrintCountColorMode11);
            if (PrintCountColorMode12.Length > 0)
                list.Add("Trap.printCountColorMode12=" + PrintCountColorMode12);
            // Duplex lines for slots 1 to 12 end the first counter block, just as suffix 124 ended
            // the first counter run in the constructor.
            if (PrintCountDuplex1.Length > 0)
                list.Add("Trap.printCountDuplex1=" + PrintCountDuplex1);
            if (PrintCountDuplex2.Length > 0)
                list.Add("Trap.printCountDuplex2=" + PrintCountDuplex2);
            if (PrintCountDuplex3.Length > 0)
                list.Add("Trap.printCountDuplex3=" + PrintCountDuplex3);
            if (PrintCountDuplex4.Length > 0)
                list.Add("Trap.printCountDuplex4=" + PrintCountDuplex4);
            if (PrintCountDuplex5.Length > 0)
                list.Add("Trap.printCountDuplex5=" + PrintCountDuplex5);
            if (PrintCountDuplex6.Length > 0)
                list.Add("Trap.printCountDuplex6=" + PrintCountDuplex6);
            if (PrintCountDuplex7.Length > 0)
                list.Add("Trap.printCountDuplex7=" + PrintCountDuplex7);
            if (PrintCountDuplex8.Length > 0)
                list.Add("Trap.printCountDuplex8=" + PrintCountDuplex8);
            if (PrintCountDuplex9.Length > 0)
                list.Add("Trap.printCountDuplex9=" + PrintCountDuplex9);
            if (PrintCountDuplex10.Length > 0)
                list.Add("Trap.printCountDuplex10=" + PrintCountDuplex10);
            if (PrintCountDuplex11.Length > 0)
                list.Add("Trap.printCountDuplex11=" + PrintCountDuplex11);
            if (PrintCountDuplex12.Length > 0)
                list.Add("Trap.printCountDuplex12=" + PrintCountDuplex12);
            // Department and template fields sit between the two counter blocks. This mirrors
            // suffixes 125 to 147 coming before suffix 155.
            if (DeptNumber.Length > 0)
                list.Add("Trap.deptNumber=" + DeptNumber);
            if (DeptCode.Length > 0)
                list.Add("Trap.deptCode=" + DeptCode);
            if (DeptName.Length > 0)
                list.Add("Trap.deptName=" + DeptName);
            if (RegisteredTime.Length > 0)
                list.Add("Trap.registeredTime=" + RegisteredTime);
            if (DomainName.Length > 0)
                list.Add("Trap.domainName=" + DomainName);
            if (AcceptedTime.Length > 0)
                list.Add("Trap.acceptedTime=" + AcceptedTime);
            if (TemplateName.Length > 0)
                list.Add("Trap.templateName=" + TemplateName);
            if (TemplateGroupName.Length > 0)
                list.Add("Trap.templateGroupName=" + TemplateGroupName);
            if (AddressBookNumber.Length > 0)
                list.Add("Trap.addressBookNumber=" + AddressBookNumber);
            if (ScanningStartTime.Length > 0)
                list.Add("Trap.scanningStartTime=" + ScanningStartTime);
            if (ScanningCompleteTime.Length > 0)
                list.Add("Trap.scanningCompleteTime=" + ScanningCompleteTime);
            // The key keeps the lowercase "receptioninformation" spelling used by the property.
            if (Receptioninformation.Length > 0)
                list.Add("Trap.receptioninformation=" + Receptioninformation);
            if (DestinationAttribute.Length > 0)
                list.Add("Trap.destinationAttribute=" + DestinationAttribute);
            if (DestinationDestination.Length > 0)
                list.Add("Trap.destinationDestination=" + DestinationDestination);
            if (EmailSubject.Length > 0)
                list.Add("Trap.emailSubject=" + EmailSubject);
            if (CommunicationKind.Length > 0)
                list.Add("Trap.communicationKind=" + CommunicationKind);
            if (Sort.Length > 0)
                list.Add("Trap.sort=" + Sort);
            if (OutputPages.Length > 0)
                list.Add("Trap.outputPages=" + OutputPages);
            if (TotalPapers.Length > 0)
                list.Add("Trap.totalPapers=" + TotalPapers);
            if (OutputColorMode.Length > 0)
                list.Add("Trap.outputColorMode=" + OutputColorMode);
            if (OriginalIncludeBlankPage.Length > 0)
                list.Add("Trap.originalIncludeBlankPage=" + OriginalIncludeBlankPage);
            if (InputMediaType.Length > 0)
                list.Add("Trap.inputMediaType=" + InputMediaType);
            // outputPaperSize is the last line from the first known suffix run. Because suffixes
            // 148 to 154 are never stored, nothing appears between this line and the slot-13 page
            // count.
            if (OutputPaperSize.Length > 0)
                list.Add("Trap.outputPaperSize=" + OutputPaperSize);
            // Counters for slots 13 to 20 are written only here, after the single fields. As a
            // result, the slot-12 and slot-13 lines of the same attribute are not next to each
            // other in the output.
            if (PrintCountPages13.Length > 0)
                list.Add("Trap.printCountPages13=" + PrintCountPages13);
            if (PrintCountPages14.Length > 0)
                list.Add("Trap.printCountPages14=" + PrintCountPages14);
            if (PrintCountPages15.Length > 0)
                list.Add("Trap.printCountPages15=" + PrintCountPages15);
            if (PrintCountPages16.Length > 0)
                list.Add("Trap.printCountPages16=" + PrintCountPages16);
            if (PrintCountPages17.Length > 0)
                list.Add("Trap.printCountPages17=" + PrintCountPages17);
            if (PrintCountPages18.Length > 0)
                list.Add("Trap.printCountPages18=" + PrintCountPages18);
            if (PrintCountPages19.Length > 0)
                list.Add("Trap.printCountPages19=" + PrintCountPages19);
            if (PrintCountPages20.Length > 0)
                list.Add("Trap.printCountPages20=" + PrintCountPages20);
            // Paper-size lines for slots 13 to 20 follow the page counts of those slots, the same
            // attribute order used for slots 1 to 12.
            if (PrintCountPaperSize13.Length > 0)
                list.Add("Trap.printCountPaperSize13=" + PrintCountPaperSize13);
            if (PrintCountPaperSize14.Length > 0)
                list.Add("Trap.printCountPaperSize14=" + PrintCountPaperSize14);
            if (PrintCountPaperSize15.Length > 0)
                list.Add("Trap.printCountPaperSize15=" + PrintCountPaperSize15);
            if (PrintCountPaperSize16.Length > 0)
                list.Add("Trap.printCountPaperSize16=" + PrintCountPaperSize16);
            if (PrintCountPaperSize17.Length > 0)
                list.Add("Trap.printCountPaperSize17=" + PrintCountPaperSize17);
            if (PrintCountPaperSize18.Length > 0)
                list.Add("Trap.printCountPaperSize18=" + PrintCountPaperSize18);
            if (PrintCountPaperSize19.Length > 0)
                list.Add("Trap.printCountPaperSize19=" + PrintCountPaperSize19);
            if (PrintCountPaperSize20.Length > 0)
                list.Add("Trap.printCountPaperSize20=" + PrintCountPaperSize20);
            // Paper-type lines for slots 13 to 20 are written only for slots that received
            // non-empty text.
            if (PrintCountPaperType13.Length > 0)
                list.Add("Trap.printCountPaperType13=" + PrintCountPaperType13);
            if (PrintCountPaperType14.Length > 0)
                list.Add("Trap.printCountPaperType14=" + PrintCountPaperType14);
            if (PrintCountPaperType15.Length > 0)
                list.Add("Trap.printCountPaperType15=" + PrintCountPaperType15);
            if (PrintCountPaperType16.Length > 0)
                list.Add("Trap.printCountPaperType16=" + PrintCountPaperType16);
            if (PrintCountPaperType17.Length > 0)
                list.Add("Trap.printCountPaperType17=" + PrintCountPaperType17);
            if (PrintCountPaperType18.Length > 0)
                list.Add("Trap.printCountPaperType18=" + PrintCountPaperType18);
            if (PrintCountPaperType19.Length > 0)
                list.Add("Trap.printCountPaperType19=" + PrintCountPaperType19);
            if (PrintCountPaperType20.Length > 0)
                list.Add("Trap.printCountPaperType20=" + PrintCountPaperType20);
            // Paper-source lines for slots 13 to 20 follow the same pattern, one line per slot
            // with a value.
            if (PrintCountPaperSource13.Length > 0)
                list.Add("Trap.printCountPaperSource13=" + PrintCountPaperSource13);
            if (PrintCountPaperSource14.Length > 0)
                list.Add("Trap.printCountPaperSource14=" + PrintCountPaperSource14);
            if (PrintCountPaperSource15.Length > 0)
                list.Add("Trap.printCountPaperSource15=" + PrintCountPaperSource15);
            if (PrintCountPaperSource16.Length > 0)
                list.Add("Trap.printCountPaperSource16=" + PrintCountPaperSource16);
            if (PrintCountPaperSource17.Length > 0)
                list.Add("Trap.printCountPaperSource17=" + PrintCountPaperSource17);
            if (PrintCountPaperSource18.Length > 0)
                list.Add("Trap.printCountPaperSource18=" + PrintCountPaperSource18);
            if (PrintCountPaperSource19.Length > 0)
                list.Add("Trap.printCountPaperSource19=" + PrintCountPaperSource19);
            if (PrintCountPaperSource20.Length > 0)
                list.Add("Trap.printCountPaperSource20=" + PrintCountPaperSource20);
            // Colour-mode lines for slots 13 to 20 come next in the fixed attribute order.
            if (PrintCountColorMode13.Length > 0)
                list.Add("Trap.printCountColorMode13=" + PrintCountColorMode13);
            if (PrintCountColorMode14.Length > 0)
                list.Add("Trap.printCountColorMode14=" + PrintCountColorMode14);
            if (PrintCountColorMode15.Length > 0)
                list.Add("Trap.printCountColorMode15=" + PrintCountColorMode15);
            if (PrintCountColorMode16.Length > 0)
                list.Add("Trap.printCountColorMode16=" + PrintCountColorMode16);
            if (PrintCountColorMode17.Length > 0)
                list.Add("Trap.printCountColorMode17=" + PrintCountColorMode17);
            if (PrintCountColorMode18.Length > 0)
                list.Add("Trap.printCountColorMode18=" + PrintCountColorMode18);
            if (PrintCountColorMode19.Length > 0)
                list.Add("Trap.printCountColorMode19=" + PrintCountColorMode19);
            if (PrintCountColorMode20.Length > 0)
                list.Add("Trap.printCountColorMode20=" + PrintCountColorMode20);
            // Duplex lines for slots 13 to 20 close the second counter block.
            if (PrintCountDuplex13.Length > 0)
                list.Add("Trap.printCountDuplex13=" + PrintCountDuplex13);
            if (PrintCountDuplex14.Length > 0)
                list.Add("Trap.printCountDuplex14=" + PrintCountDuplex14);
            if (PrintCountDuplex15.Length > 0)
                list.Add("Trap.printCountDuplex15=" + PrintCountDuplex15);
            if (PrintCountDuplex16.Length > 0)
                list.Add("Trap.printCountDuplex16=" + PrintCountDuplex16);
            if (PrintCountDuplex17.Length > 0)
                list.Add("Trap.printCountDuplex17=" + PrintCountDuplex17);
            if (PrintCountDuplex18.Length > 0)
                list.Add("Trap.printCountDuplex18=" + PrintCountDuplex18);
            if (PrintCountDuplex19.Length > 0)
                list.Add("Trap.printCountDuplex19=" + PrintCountDuplex19);
            if (PrintCountDuplex20.Length > 0)
                list.Add("Trap.printCountDuplex20=" + PrintCountDuplex20);
            // messageType and errorLevel come last, matching their place as suffixes 203 and 204.
            if (MessageType.Length > 0)
                list.Add("Trap.messageType=" + MessageType);
            if (ErrorLevel.Length > 0)
                list.Add("Trap.errorLevel=" + ErrorLevel);
            // The list can be empty when no known binding carried non-empty text, for example when
            // every binding went to the default branch. IpAddress is never part of it.
            return list;
        }
    }
}
