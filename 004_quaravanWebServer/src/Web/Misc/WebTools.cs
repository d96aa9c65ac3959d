/*
 * Static helpers for the web layer: builders for status JSON objects that all share one shape,
 * password masking, Base64 round trips over UTF-8 text, and a hex SHA-256 digest.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.Misc;
using System;
using System.Security.Cryptography;
using System.Text;

namespace quaravan.WebServer.Web.Misc
{
    internal static class WebTools
    {
        private static readonly string JSON_STATE = "msg_state";
        private static readonly string JSON_TEXT = "msg_text";


        /// <summary>
        /// Every status object has the same two keys, for example
        /// {"msg_state":"error","msg_text":message}; only the state word differs between the three
        /// builders.
        /// </summary>
        public static JObject CreateErrorJson(string message)
        {
            return new JObject
            {
                { JSON_STATE, "error" }, { JSON_TEXT, message }
            };
        }

        public static JObject CreateWarningJson(string message)
        {
            return new JObject
            {
                { JSON_STATE, "warning" }, { JSON_TEXT, message }
            };
        }


        internal static JObject CreateSuccessJson(string message)
        {
            return new JObject
            {
                { JSON_STATE, "success" }, { JSON_TEXT, message }
            };
        }


        internal static JObject CreateProOnlyError()
        {
            // Unlike ProOnlyException.Message, no language is passed to the text lookup here.
            return CreateErrorJson(Text.GetText("index.error.only.pro.version"));
        }


        internal static string ReplacePassword(string password)
        {
            // The mask has a fixed length of 15 asterisks, so the real password length is not
            // shown; null or empty input gives an empty string.
            if (!string.IsNullOrEmpty(password))
            {
                return "***************";
            }
            return string.Empty;
        }


        internal static string DecodeBase64(string value)
        {
            // Convert.FromBase64String throws FormatException on input that is not valid Base64.
            return Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }


        internal static string EncodeBase64(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }


        /// <summary>
        /// Hashes the UTF-8 bytes with SHA-256 and returns the 32 hash bytes as 64 lowercase hex
        /// characters; nothing is decoded.
        /// </summary>
        internal static string DecodeSha256(string value)
        {
            SHA256Managed hashString = new SHA256Managed();
            StringBuilder hex = new StringBuilder();
            byte[] hashValue = hashString.ComputeHash(Encoding.UTF8.GetBytes(value));
            foreach (byte x in hashValue)
            {
                hex.Append(String.Format("{0:x2}", x));
            }
            return hex.ToString();
        }

    } // WebTools
}
