/*
 * Each nested abstract class is used only as a holder for two constants, a product's Name and
 * Version. The bririTo entries match Product.CompileName and Product.Version.
 */
namespace ApplicationInfo
{
    public abstract class AvailableProducts
    {
        public abstract class bririTo
        {
            public const string Name = "bririTo";
            public const string Version = "5.7.3";
        }

        public abstract class talleZo
        {
            public const string Name = "talleZo";
            public const string Version = "1.2.1";
        }

        public abstract class MOPS
        {
            public const string Name = "MOPS";
            public const string Version = "2.0.0";
        }
    }
}
