/*
 * Copies device fields into flat string and bool properties when the object is created. Later
 * changes to the device are not reflected. The dashboard variant adds IsLoggedIn, taken from the
 * same device flag as UserIsLoggedIn.
 */
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using System.Web;

namespace quaravan.WebServer.HelperUserportal.Mappings
{
    internal class MappingDeviceDashboard : MappingBaseDevice
    {
        public MappingDeviceDashboard(IDevice device, Lang language) : base(device, language)
        {
            IsLoggedIn = device.IsLoggedIn;
        }
        public bool IsLoggedIn { get; set; }
    }

    internal class MappingBaseDevice
    {
        public MappingBaseDevice(IDevice device, Lang language)
        {
            Name = device.Name.Value;
            // The Id is stored as its string form.
            DeviceId = device.Id.ToString();

            Initialized = device.Initialized;
            UserIsLoggedIn = device.IsLoggedIn;
            // English maps to "en" and German to "de"; any other language also falls back to "en".
            CultureName = (language == Lang.English) ? "en" : (language == Lang.German) ? "de" : "en";

            Address = device.IP.Value;
        }

        public string Name { get; set; }
        public string DeviceId { get; set; }

        public bool Initialized { get; set; }
        public bool UserIsLoggedIn { get; set; }
        public string CultureName { get; set; }

        public string Address { get; set; }
    }
}
