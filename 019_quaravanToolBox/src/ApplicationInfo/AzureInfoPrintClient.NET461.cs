namespace ApplicationInfo
{
    public class PrintClient
    {
        /// <summary>
        /// Gives "bririTo PrintClient".
        /// </summary>
        public const string Name = Product.CompileName + " PrintClient";
    }
}
