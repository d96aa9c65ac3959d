/*
 * Converts requests and responses to and from the wire format. The format is a compact JSON
 * envelope holding the full type name under "class" and the serialized object under "data". The
 * envelope is compressed, optionally TripleDES-encrypted, then URL-encoded. Decrypt undoes these
 * steps in reverse order. ParseRequest accepts any concrete IRequest type that is named.
 * ParseResponse accepts only the exact expected type and otherwise returns an error response.
 * Error responses are built by deserializing ErrorCode and ErrorDescription into the requested
 * type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quaravan.ToolBox.Misc;
using System;
using System.Net.Sockets;
using System.Text;
using System.Web;
using quaravan.PmBridge.GetFromPM;
using quaravan.PmBridge.Log;

namespace quaravan.PmBridge.Misc
{
    internal sealed class Crypter
    {
        private const string ClassTag = "class";
        private const string DataTag = "data";

        // The TripleDES key is only needed (and checked) while the link is encrypted.
        private static TripleDESCrypter crypter = Config.CryptDataPrinterManagerCommunication ? new TripleDESCrypter("TRIPLEDES_KEY_PLACEHOLDER", "IV_PLACEHOLDER", true) : null;

        private static byte[] Encrypt(JObject json)
        {
            string compressed = StringCompressor.CompressString(json.ToString(Formatting.None));
            string encrypted = crypter != null ? crypter.Encrypt(compressed) : compressed;
            // The plain JSON is logged, never the encrypted form.
            if (Config.LogDataPrinterManagerCommunication) Logger.System().Info(json.ToString(Formatting.Indented));
            // URL-encoding leaves only ASCII characters, so the byte conversion is not affected by
            // the code page.
            return Encoding.Default.GetBytes(HttpUtility.UrlEncode(encrypted, Encoding.UTF8));
        }

        private static JObject Decrypt(string cipherText)
        {
            string decrypted = string.Empty;
            try
            {
                // Trim strips whitespace around the received text before decoding.
                decrypted = HttpUtility.UrlDecode(cipherText.Trim(), Encoding.UTF8);
                if (crypter != null) decrypted = crypter.Decrypt(decrypted);
                decrypted = StringCompressor.DecompressString(decrypted);
                if (Config.LogDataPrinterManagerCommunication)
                {
                    try
                    {
                        // A parse failure while logging is swallowed, so logging never changes the
                        // outcome; the final parse below still throws on bad JSON.
                        Logger.System().Info(JObject.Parse(decrypted).ToString(Formatting.Indented));
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception ex)
            {
                Logger.System().Error($"Can't decrypt '{cipherText}' {ex}");
                throw ex;
            }
            return JObject.Parse(decrypted);
        }

        internal static byte[] Encrypt(IRequest request)
        {
            JObject item = new JObject();
            item.Add(ClassTag, request.GetType().FullName);
            item.Add(DataTag, JObject.FromObject(request));
            return Encrypt(item);
        }

        internal static byte[] Encrypt(IResponse response)
        {
            JObject item = new JObject();
            item.Add(ClassTag, response.GetType().FullName);
            item.Add(DataTag, JObject.FromObject(response));
            return Encrypt(item);
        }

        internal static IRequest ParseRequest(string request)
        {
            JObject json = Decrypt(request);

            if (json[ClassTag] != null && json[DataTag] != null)
            {
                // A type name that is not assembly-qualified resolves only to types in the calling
                // assembly or the core library, so envelope types must live there.
                var type = Type.GetType(json.GetStringValue(ClassTag));
                if (type != null && type.IsClass && !type.IsAbstract && typeof(IRequest).IsAssignableFrom(type))
                {
                    return (IRequest)JsonConvert.DeserializeObject(json[DataTag].ToString(), type);
                }
            }

            throw new NotImplementedException("unknown request");
        }

        internal static TResponse ParseResponse<TResponse>(string response) where TResponse : IResponse
        {

            if (!string.IsNullOrEmpty(response))
            {
                JObject json = Decrypt(response);

                if (json[ClassTag] != null && json[DataTag] != null)
                {
                    var type = Type.GetType(json.GetStringValue(ClassTag));
                    // Requires an exact match, so a derived or different type falls through to an
                    // UnknownResponse error.
                    if (type != null && type == typeof(TResponse))
                    {
                        return (TResponse)JsonConvert.DeserializeObject(json[DataTag].ToString(), type);
                    }
                }
            }

            // An empty reply gives the description "could not parse response: ''".
            return CreateErrorResponse<TResponse>(BridgeErrorCode.UnknownResponse, $"could not parse response: '{response}'");
        }

        internal static TResponse CreateErrorResponse<TResponse>(Exception ex) where TResponse : IResponse
        {
            if (ex is SocketException socketEx)
            {
                return CreateErrorResponse<TResponse>(BridgeErrorCode.SocketException, $"{socketEx.ErrorCode}");
            }
            else
            {
                return CreateErrorResponse<TResponse>(BridgeErrorCode.UnknownResponse, ex.Message);
            }
        }


        internal static TResponse CreateErrorResponse<TResponse>(BridgeErrorCode errorCode, string errorDescription) where TResponse : IResponse
        {
            JObject errJson = new JObject();
            errJson.Add("ErrorCode", (int)errorCode);
            errJson.Add("ErrorDescription", errorDescription);
            // Relies on Json.NET filling the ErrorCode and ErrorDescription members of the target
            // type, mapping the int back to the enum.
            return (TResponse)JsonConvert.DeserializeObject(errJson.ToString(), typeof(TResponse));
        }
    }
}
