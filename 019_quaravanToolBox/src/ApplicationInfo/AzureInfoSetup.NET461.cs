/*
 * Holds names for the setup, settings, services, uninstaller and spooler tools, each built from
 * Product.CompileName. Setup and Uninstaller also have descriptions that add CompileName after a
 * fixed prefix; WinSpool puts CompileName at the end of its name.
 */
namespace ApplicationInfo
{
    public class Setup
    {
        public const string Name = Product.CompileName + " Setup";
        public const string Description = "Setup Wizard for  " + Product.CompileName;
    }

    public class Management
    {
        public const string Name = Product.CompileName + " Settings Management";
    }

    public class Service
    {
        public const string Name = Product.CompileName + " Services";
    }

    public class Uninstaller
    {
        public const string Name = Product.CompileName + " Uninstaller";
        public const string Description = "Uninstall Wizard for  " + Product.CompileName;
    }

    public class WinSpool
    {
        public const string Name = "WinSpool for " + Product.CompileName;
    }

}
