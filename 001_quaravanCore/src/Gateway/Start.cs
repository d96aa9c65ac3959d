/*
 * Handles a gateway's start or check request by echoing its body back with the client
 * configuration attached. Check deserializes the request into Start, logs whether it is a first
 * start, replaces GatewayConfigs with values read from Config, and returns the result as a
 * JObject.
 */
using System.Collections.Generic;
using System.Reflection;
using quaravan.Core.App;
using quaravan.Core.DB.Gateway;
using quaravan.Core.Log;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace quaravan.Core.Gateway
{
    public class Start
    {
        public bool FirstStart { get; set; }
        public List<PropertyMapping> GatewayConfigs { get; set; }

        public static JObject Check(IGateway gateway, string body)
        {
            Start gws = JsonConvert.DeserializeObject<Start>(body);
            if (gws.FirstStart)
            {
                Logger.General(nameof(Check)).Info(gateway.Id, "FirstStart of " + gateway.HostName);
            }
            else
            {
                Logger.General(nameof(Check)).Info(gateway.Id, "Check of " + gateway.HostName);
            }

            // Any GatewayConfigs sent by the gateway are discarded and replaced.
            gws.GatewayConfigs = GetSelectedConfigProperties();

            return JObject.Parse(JsonConvert.SerializeObject(gws));
        }
        
        private static List<PropertyMapping> GetSelectedConfigProperties()
        {
            List<PropertyMapping> mappings = new List<PropertyMapping>();
            
            // Only public static properties of Config are read, and only those marked
            // ClientConfigAttribute are sent; the instance passed to GetValue is ignored for
            // static properties.
            PropertyInfo[] properties = typeof(Config).GetProperties(BindingFlags.Public | BindingFlags.Static);
            Config config = new Config();
            foreach (PropertyInfo prop in properties)
            {
                var isClientConfig = prop.GetCustomAttribute<ClientConfigAttribute>() != null;
                if (isClientConfig)
                {
                    var propValue = prop.GetValue(config);
                    // The "Gateway" prefix is dropped from names, so a property named
                    // GatewayTimeout would be sent as Timeout.
                    var propName = prop.Name.StartsWith("Gateway") ? prop.Name.Substring("Gateway".Length) : prop.Name;
                    mappings.Add(new PropertyMapping() {PropertyName = propName, PropertyValue = propValue });
                }
            }

            return mappings;
        }

        public class PropertyMapping
        {
            public string PropertyName { get; set; }
            public object PropertyValue { get; set; }
        }
    }
}
