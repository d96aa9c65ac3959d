/*
 * Base class for cloud messages: it writes any derived instance's runtime type to compact JSON
 * through Newtonsoft and reads JSON back into a requested derived type.
 */
using Newtonsoft.Json;

namespace quaravan.ToolBox.Cloud
{
    public class CloudHeader
    {
        public static T Deserialize<T>(string jsonString) where T : CloudHeader
        {
            return JsonConvert.DeserializeObject<T>(jsonString);
        }

        public static string Serialize(CloudHeader cloudHeader)
        {
            return JsonConvert.SerializeObject(cloudHeader, Formatting.None);

        }

        public string Serialize()
        {
            return Serialize(this);
        }
    }
}
