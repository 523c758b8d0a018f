// Stand-in for the vendor framework EsaSoftware.Framework (an outside assembly, not part of this program):
// only the two members SetupDatabase calls, as a plain replacement. Not the vendor's code.
// Password encoding used here (and written by the ConfigAdmin stand-in): Base64 of the UTF-8 bytes of the password,
// each byte XOR'ed with the byte of the UTF-8 user name at the same index modulo its length (no XOR for an empty user).
using System;
using System.Text;
using System.Xml;

namespace EsaSoftware.Framework.Configuration
{
    public static class LoginSettings
    {
        /// <summary>Reverses the encoding above; null or "" gives "".</summary>
        public static string DecodePassword(string encoded, string user)
        {
            if (string.IsNullOrEmpty(encoded))
                return string.Empty;
            byte[] bytes = Convert.FromBase64String(encoded);
            byte[] key = Encoding.UTF8.GetBytes(user ?? string.Empty);
            if (key.Length > 0)
                for (int i = 0; i < bytes.Length; i++)
                    bytes[i] ^= key[i % key.Length];
            return Encoding.UTF8.GetString(bytes);
        }
    }
}

namespace EsaSoftware.Framework.Configurations
{
    public static class SettingsManager
    {
        /// <summary>The &lt;add key="…" value="…"/&gt; node whose key is <paramref name="key"/>, anywhere in the document; null if none.</summary>
        public static XmlNode FindKeyNode(XmlDocument doc, string key)
        {
            if (doc == null || key == null)
                return null;
            foreach (XmlElement node in doc.GetElementsByTagName("add"))
                if (node.HasAttribute("key") && node.GetAttribute("key") == key)
                    return node;
            return null;
        }
    }
}
