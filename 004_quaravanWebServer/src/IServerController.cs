using quaravan.WebServer.Web.Request;

namespace quaravan.WebServer
{
    /// <summary>
    /// Every server the system hosts has a matching Start and Stop pair here. The interface sets no
    /// order between servers and no rule for a repeated Start or for a Stop before Start; each
    /// implementation decides those. The plain and SSL LDAP servers are separate, so each one is
    /// started and stopped on its own.
    /// </summary>
    public interface IServerController
    {
        /// <summary>
        /// Start the UserportalWebServer
        /// </summary>
        void StartUserportalServer();
        /// <summary>
        /// Stop the UserportalWebServer
        /// </summary>
        void StopUserportalServer();
        /// <summary>
        /// Start the HpPanelWebServer
        /// </summary>
        void StartHpPanelWebServer();
        /// <summary>
        /// Stop the HpPanelWebServer
        /// </summary>
        void StopHpPanelWebServer();
        /// <summary>
        /// Start the Ewb2WebServer
        /// </summary>
        void StartEwb2WebServer();
        /// <summary>
        /// Stop the Ewb2WebServer
        /// </summary>
        void StopEwb2WebServer();
        /// <summary>
        /// Start the ClientServer
        /// </summary>
        void StartClientServer();
        /// <summary>
        /// Stop the ClientServer
        /// </summary>
        void StopClientServer();
        /// <summary>
        /// Start the MobileService
        /// </summary>
        void StartMobileService();
        /// <summary>
        /// Stop the MobileService
        /// </summary>
        void StopMobileService();
        /// <summary>
        /// Start the LexmarkService
        /// </summary>
        void StartLexmarkService();
        /// <summary>
        /// Stop the LexmarkService
        /// </summary>
        void StopLexmarkService();
        /// <summary>
        /// Start the CardServer
        /// </summary>
        void StartCardServer();
        /// <summary>
        /// Stop the CardServer
        /// </summary>
        void StopCardServer();
        /// <summary>
        /// Start the PopupServer
        /// </summary>
        void StartPopupServer();
        /// <summary>
        /// Stop the PopupServer
        /// </summary>
        void StopPopupServer();
        /// <summary>
        /// Start the TrapServer
        /// </summary>
        void StartTrapServer();
        /// <summary>
        /// Stop the TrapServer
        /// </summary>
        void StopTrapServer();
        /// <summary>
        /// Start the LdapNoSslServer
        /// </summary>
        void StartLdapNoSslServer();
        /// <summary>
        /// Stop the LdapNoSslServer
        /// </summary>
        void StopLdapNoSslServer();
        /// <summary>
        /// Start the LdapSslServer
        /// </summary>
        void StartLdapSslServer();
        /// <summary>
        /// Stop the LdapSslServer
        /// </summary>
        void StopLdapSslServer();        
        /// <summary>              
        /// Start the GrpcTerminalServer
        /// </summary>       
        void StartGrpcTerminalServer();      
        /// <summary>           
        /// Stop the GrpcTerminalServer
        /// </summary>       
        void StopGrpcTerminalServer();        
        /// <summary>              
        /// Start the LoadUpTerminalServer
        /// </summary>       
        void StartLoadUpTerminalServer();      
        /// <summary>           
        /// Stop the LoadUpTerminalServer
        /// </summary>       
        void StopLoadUpTerminalServer();
    }
}
