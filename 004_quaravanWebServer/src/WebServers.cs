/*
 * Starts and stops the set of web servers as one unit through a lazily created single instance.
 * Start first reinstalls port certificates, then starts the management, user portal, HP panel and
 * EWB 2 servers in that order. Stop shuts them down in the same order without touching
 * certificates.
 */
using quaravan.WebServer.Ewb2;
using quaravan.WebServer.HpPanel;
using quaravan.WebServer.Http;
using quaravan.WebServer.Management;
using quaravan.WebServer.Userportal;
using System.Collections.Concurrent;
using quaravan.Core.App;
using System.Web;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

namespace quaravan.WebServer
{
    /// <summary>
    /// Entry point for web server
    /// </summary>
    internal sealed class WebServers
    {
        private static WebServers servers;

        private WebServers()
        {

        }

        /// <summary>
        /// Creates the instance on the first call and returns that same instance on every later
        /// call.
        /// </summary>
        public static WebServers GetInstance()
        {
            if (servers == null)
                servers = new WebServers();
            return servers;
        }

        public void Start()
        {
            // Runs before any server starts, so the regenerated certificates are bound to their
            // ports when the servers come up.
            ReInstallCertificates();

            var managementInstance = ManagementWebServer.GetInstance();
            managementInstance.Start();

            UserportalStart();

            HpPanelStart();

            Ewb2Start();
        }

        public void ReInstallCertificates()
        {
            ReInstallOpenPlatformCertificate();

            // The HP service certificate is replaced only off small business hosts and for the
            // BRIRITO product.
            if (!CloudManager.StartupInfo.IsSmallBusinessHost && quaravan.Core.App.Application.CSProduct == CSProduct.BRIRITO)
            {
                ReInstallHpServiceCertificate();
            }
        }

        /// <summary>
        /// Stops servers in the order Start launched them; installed certificates stay in place.
        /// </summary>
        public void Stop()
        {
            var managementInstance = ManagementWebServer.GetInstance();
            managementInstance.Stop();

            UserportalStop();

            HpPanelStop();

            Ewb2Stop();
        }

        public void ReInstallOpenPlatformCertificate()
        {
            // In cloud mode the open platform port's certificate is left untouched.
            if (!Config.CloudMode)
            {
                int port = Config.OpenPlatformPort;
                var sslCertificate = new SslCertificate();
                // Clears the port's existing certificate so a newly generated one can be
                // installed; each call produces a fresh certificate.
                sslCertificate.RemoveCertificate(port);
                sslCertificate.InstallCertificate(port, SslCertificate.GenerateCertificate());
            }
        }
        public void ReInstallHpServiceCertificate()
        {
                // No mode check happens here; the conditions live in ReInstallCertificates, so a
                // direct call always replaces the certificate.
                int port = Config.HpServicePort;
                var sslCertificate = new SslCertificate();
                sslCertificate.RemoveCertificate(port);
                sslCertificate.InstallCertificate(port, SslCertificate.GenerateCertificate());
        }

        #region Userportal

        internal void UserportalStart()
        {
            var userportalInstance = UserportalWebServer.GetInstance();
            userportalInstance.Start();
        }

        internal void UserportalStop()
        {
            var userportalInstance = UserportalWebServer.GetInstance();
            userportalInstance.Stop();
        }


        #endregion

        #region HP panel (only locally)

        internal void HpPanelStart()
        {
            var hpPanelInstance = HpPanelWebServer.GetInstance();
            hpPanelInstance.Start();
        }

        internal void HpPanelStop()
        {
            var hpPanelInstance = HpPanelWebServer.GetInstance();
            hpPanelInstance.Stop();
        }


        #endregion

        #region EWB 2 (Only locally)

        internal void Ewb2Start()
        {
            Ewb2WebServer ewb2Instance = Ewb2WebServer.GetInstance();
            ewb2Instance.Start();
        }

        internal void Ewb2Stop()
        {
            Ewb2WebServer ewb2Instance = Ewb2WebServer.GetInstance();
            ewb2Instance.Stop();
        }
        #endregion

    }

}
