/*
 * Defines display and service names for backend components. Almost every name is
 * Product.CompileName plus a fixed suffix, joined at compile time, so a rebuild after changing
 * CompileName renames them all. The exceptions are DataManager.Name and
 * DataManager.ServiceDescription, which are literals and do not follow CompileName.
 */
namespace ApplicationInfo
{

    public class DataManager
    {
        /// <summary>
        /// This bare name is also the suffix after the dot in ServiceName.
        /// </summary>
        public const string Name = "DataManager";
        /// <summary>
        /// Gives "bririTo.DataManager".
        /// </summary>
        public const string ServiceName = Product.CompileName + "." + Name;
        /// <summary>
        /// This is a literal string, so it does not change when CompileName changes.
        /// </summary>
        public const string ServiceDescription = "bririTo accounting and database server";
    }

    public class Core
    {
        public const string Name = Product.CompileName + " Core";
    }

    public class DataBaseMongo
    {
        public const string Name = Product.CompileName + " MongoDB connector";
    }

    public class LdapProxy
    {
        public const string Name = Product.CompileName + " LDAP proxy";
    }

    public class Mobile
    {
        public const string Name = Product.CompileName + " Mobile";
    }

    public class Lexmark
    {
        public const string Name = Product.CompileName + " eSF";
    }

    public class PmBridge
    {
        public const string Name = Product.CompileName + " PrinterManager library";
    }

    public class TrapServer
    {
        public const string Name = Product.CompileName + " Trap server";
    }

    public class WebServer
    {
        public const string Name = Product.CompileName + " Web server";
    }

    public class AsposeModule
    {
        public const string Name = Product.CompileName + " AsposeModule";
    }
    public class PrintJobAnalyzer
    {
        public const string Name = Product.CompileName + " PrintJobAnalyzer";
    }
    public class IppPrintPreview
    {
        public const string Name = Product.CompileName + " IppPrintPreview";
    }
    public class ReportGenerator
    {
        public const string Name = Product.CompileName + " ReportGenerator";
    }
}
