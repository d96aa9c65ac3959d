/*
 * Holds names for the printer connectors and event handlers, and the PrinterManager service name
 * and description. Every value is built from Product.CompileName except PrinterManager.Name and
 * ServiceDescription, which are literals.
 */
namespace ApplicationInfo
{
    public class SolvimexConnector
    {
        public const string Name = Product.CompileName + " Solvimex connector";
    }

    public class SolvimexEventHandler
    {
        public const string Name = Product.CompileName + " Solvimex event handler";
    }

    public class HpEventHandler
    {
        public const string Name = Product.CompileName + " HP event handler";
    }

    public class PrinterManager
    {
        public const string Name = "PrinterManager";
        /// <summary>
        /// Gives "bririTo.PrinterManager".
        /// </summary>
        public const string ServiceName = Product.CompileName + "." + Name;
        public const string ServiceDescription = "Printer manager for bririTo";
    }

}
