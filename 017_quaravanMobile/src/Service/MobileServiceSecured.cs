/*
 * Provides an HTTPS variant of MobileService and creates it lazily as the shared server instance
 * when none exists yet.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.Mobile.Service
{
    internal class MobileServiceSecured : MobileService
    {
        protected override System.Type ServiceType { get { return typeof(MobileServiceSecured); } }

        protected override UriScheme Scheme { get { return UriScheme.Https; } }

        /// <summary>
        /// Hides the base GetInstance; if the shared server is already set, that instance is
        /// returned as it is, whatever its type.
        /// </summary>
        public new static MobileService GetInstance()
        {
            if (MobileService.server == null)
            {
                MobileService.server = new MobileServiceSecured();
            }

            return MobileService.server;
        }
    }
}
