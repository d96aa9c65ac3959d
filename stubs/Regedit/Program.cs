// Stand-in for Windows' regedit.exe, the two calls 001's BackupAndRestore makes, on Mono's registry:
//   regedit /e <file> <key>     writes the key with its values and subkeys to <file> as a .reg file (UTF-16)
//   regedit /s <file> [<key>]   imports a .reg file silently (the key argument is ignored, as regedit does)
// Values: strings and dwords, the kinds the product writes. Mono finds the program on PATH or in the current folder (regedit.exe is started by name).
using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace Regedit
{
    internal static class Program
    {
        private const string Header = "Windows Registry Editor Version 5.00";

        private static int Main(string[] args)
        {
            try
            {
                if (args.Length >= 3 && args[0].Equals("/e", StringComparison.OrdinalIgnoreCase))
                {
                    using (RegistryKey key = Open(args[2], false) ?? throw new ArgumentException("Unable to find the specified registry key: " + args[2]))
                    {
                        var text = new StringBuilder(Header + "\r\n");
                        Export(key, text);
                        File.WriteAllText(args[1], text.ToString(), Encoding.Unicode);
                    }
                    return 0;
                }
                if (args.Length >= 2 && args[0].Equals("/s", StringComparison.OrdinalIgnoreCase))
                {
                    Import(File.ReadAllLines(args[1]));
                    return 0;
                }
                throw new ArgumentException("usage: regedit /e <file> <key> | regedit /s <file>");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        private static RegistryKey Root(string name, out string path)
        {
            string root = name.Split('\\')[0];
            path = name.Substring(root.Length).Trim('\\');
            if (root == "HKEY_LOCAL_MACHINE") return Registry.LocalMachine;
            if (root == "HKEY_CURRENT_USER") return Registry.CurrentUser;
            throw new ArgumentException("Unknown registry root " + root);
        }

        private static RegistryKey Open(string name, bool create)
        {
            RegistryKey root = Root(name, out string path);
            return create ? root.CreateSubKey(path) : root.OpenSubKey(path);
        }

        private static void Export(RegistryKey key, StringBuilder text)
        {
            text.Append("\r\n[" + key.Name + "]\r\n");
            foreach (string name in key.GetValueNames())
            {
                object value = key.GetValue(name);
                string data = key.GetValueKind(name) == RegistryValueKind.DWord ? "dword:" + ((int)value).ToString("x8") : Quote(value.ToString());
                text.Append((name.Length == 0 ? "@" : Quote(name)) + "=" + data + "\r\n");
            }
            foreach (string name in key.GetSubKeyNames())
                using (RegistryKey sub = key.OpenSubKey(name)) Export(sub, text);
        }

        private static void Import(string[] lines)
        {
            if (lines.Length == 0 || lines[0].Trim() != Header) throw new InvalidDataException("Not a registry file");
            RegistryKey key = null;
            foreach (string raw in lines.Skip(1))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";")) continue;
                if (line.StartsWith("["))
                {
                    key?.Close();
                    key = Open(line.Substring(1, line.Length - 2), true);
                }
                else if (key != null)
                {
                    int at = 0;
                    string name = line.StartsWith("@") ? "" : Unquote(line, ref at);
                    string data = line.Substring(line.IndexOf('=', name.Length == 0 ? 0 : at) + 1);
                    if (data.StartsWith("\"")) { at = 0; key.SetValue(name, Unquote(data, ref at), RegistryValueKind.String); }
                    else if (data.StartsWith("dword:")) key.SetValue(name, unchecked((int)Convert.ToUInt32(data.Substring(6), 16)), RegistryValueKind.DWord);
                    else throw new InvalidDataException("Unknown value " + line);
                }
            }
            key?.Close();
        }

        private static string Quote(string s) => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

        /// <summary>The quoted string starting at text[at]; at is left after its closing quote.</summary>
        private static string Unquote(string text, ref int at)
        {
            var s = new StringBuilder();
            for (at++; at < text.Length && text[at] != '"'; at++)
                s.Append(text[at] == '\\' && at + 1 < text.Length ? text[++at] : text[at]);
            at++;
            return s.ToString();
        }
    }
}
