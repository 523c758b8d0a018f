// Plain stand-in for BelriVel.eSigip.ConfigAdmin.exe, E/Manufacturing's own configuration tool (not part of this
// program, not the vendor's code). It does only what SetupDatabase asks of it:
//   -ePath "<PathE>" -eSigipPath "<PathESigip>\bin" -batchMode migrareservizi -xmlDoc "<SetupDatabase><Company …/></SetupDatabase>"
// and writes the services settings carried by the XML into E/Manufacturing's config files under <PathESigip>:
//   bin/BelriVel.eSigip.exe.config              BackgroundSettings.Server, Pdm.*, PowerMES.*
//   WebService/Web.config                       WebSettings.LoginAziendaDefault, WebSettings.Server
//   bin/BelriVel.eSigip.BatchService.exe.config BackgroundSettings.LoginAzienda
//   bin/ErpServiceManager.xml                   <configuration><companies><company><settings companyName=…/></company>…
// Passwords are written encoded: Base64 of the UTF-8 bytes of the password, each byte XOR'ed with the byte of the
// UTF-8 user name at the same index modulo its length (no XOR for an empty user) — what LoginSettings.DecodePassword reverses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace ConfigAdmin
{
    static class Program
    {
        static readonly string[] Options = { "-epath", "-esigippath", "-batchmode", "-xmldoc" };

        static int Main(string[] args)
        {
            try
            {
                Dictionary<string, string> opt = ParseArgs(args);
                string batchMode, eSigipBin, xmlDoc;
                if (!opt.TryGetValue("-batchmode", out batchMode) || !batchMode.Equals("migrareservizi", StringComparison.OrdinalIgnoreCase))
                    throw new ArgumentException("batchMode non supportato: " + batchMode + " (solo migrareservizi)");
                if (!opt.TryGetValue("-esigippath", out eSigipBin) || !opt.TryGetValue("-xmldoc", out xmlDoc))
                    throw new ArgumentException("Uso: -ePath <path> -eSigipPath <path>\\bin -batchMode migrareservizi -xmlDoc <xml>");

                string pathESigip = Path.GetDirectoryName(eSigipBin.Replace('\\', '/').Trim('"').TrimEnd('/'));
                MigraServizi(LoadXml(xmlDoc), string.IsNullOrEmpty(pathESigip) ? "." : pathESigip);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("BelriVel.eSigip.ConfigAdmin: " + ex.Message);
                return 1;
            }
        }

        // "-name value" pairs; a value that the command line split in pieces is joined back up to the next option
        static Dictionary<string, string> ParseArgs(string[] args)
        {
            Dictionary<string, string> opt = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                string name = args[i].ToLowerInvariant();
                if (Array.IndexOf(Options, name) < 0)
                    throw new ArgumentException("Parametro sconosciuto: " + args[i]);
                List<string> parts = new List<string>();
                while (i + 1 < args.Length && Array.IndexOf(Options, args[i + 1].ToLowerInvariant()) < 0)
                    parts.Add(args[++i]);
                opt[name] = string.Join(" ", parts);
            }
            return opt;
        }

        // The XML as sent (quotes doubled inside the quoted argument): Windows hands it back with its quotes, Mono's
        // argument splitting drops them (eName=X eSigipName=Y …): put them back before parsing.
        static XmlDocument LoadXml(string text)
        {
            XmlDocument doc = new XmlDocument();
            foreach (string candidate in new[] { text, text.Replace("\"\"", "\""), Requote(text) })
            {
                try { doc.LoadXml(candidate); return doc; }
                catch (XmlException) { }
            }
            throw new ArgumentException("xmlDoc non valido: " + text);
        }

        static string Requote(string text)
        {
            return Regex.Replace(text, @"(?<=\s)([\w.:-]+)=(?![""'])(.*?)(?=\s+[\w.:-]+=|\s*/?>)",
                m => m.Groups[1].Value + "=\"" + m.Groups[2].Value.Replace("\"", "&quot;") + "\"");
        }

        static void MigraServizi(XmlDocument xml, string pathESigip)
        {
            List<XmlElement> companies = new List<XmlElement>();
            foreach (XmlNode node in xml.DocumentElement.ChildNodes)
                if (node is XmlElement && node.Name == "Company") companies.Add((XmlElement)node);

            string bin = Path.Combine(pathESigip, "bin");
            Dictionary<string, string> app = new Dictionary<string, string>();
            if (companies.Count > 0)
                app["BackgroundSettings.Server"] = companies[0].GetAttribute("webServer");
            AddDatabaseKeys(app, companies, "Pdm", "EWorks");
            AddDatabaseKeys(app, companies, "PowerMES", "PowerMES");
            SetAppSettings(Path.Combine(bin, "BelriVel.eSigip.exe.config"), app);

            XmlElement web = companies.Find(c => IsTrue(c, "chkServerJob"));
            if (web != null)
                SetAppSettings(Path.Combine(Path.Combine(pathESigip, "WebService"), "Web.config"), new Dictionary<string, string> {
                    { "WebSettings.LoginAziendaDefault", web.GetAttribute("eSigipName") }, { "WebSettings.Server", web.GetAttribute("webServer") } });

            XmlElement background = companies.Find(c => IsTrue(c, "chkBackGround"));
            if (background != null)
                SetAppSettings(Path.Combine(bin, "BelriVel.eSigip.BatchService.exe.config"), new Dictionary<string, string> {
                    { "BackgroundSettings.LoginAzienda", background.GetAttribute("eSigipName") } });

            WriteErpServiceManager(Path.Combine(bin, "ErpServiceManager.xml"), companies.FindAll(c => IsTrue(c, "chkLogistica")));
        }

        static bool IsTrue(XmlElement company, string attribute)
        {
            return company.GetAttribute(attribute).Equals("True", StringComparison.OrdinalIgnoreCase);
        }

        // <prefix>.DBServer/DBName/DBUserName/DBUserPassword from the first company that names server and database
        static void AddDatabaseKeys(Dictionary<string, string> keys, List<XmlElement> companies, string prefix, string suffix)
        {
            XmlElement c = companies.Find(x => x.GetAttribute("server" + suffix).Length > 0 && x.GetAttribute("database" + suffix).Length > 0);
            if (c == null) return;
            string user = c.GetAttribute("userDatabase" + suffix);
            keys[prefix + ".DBServer"] = c.GetAttribute("server" + suffix);
            keys[prefix + ".DBName"] = c.GetAttribute("database" + suffix);
            keys[prefix + ".DBUserName"] = user;
            keys[prefix + ".DBUserPassword"] = EncodePassword(c.GetAttribute("passwordDatabase" + suffix), user);
        }

        static string EncodePassword(string password, string user)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(password ?? string.Empty);
            byte[] key = Encoding.UTF8.GetBytes(user ?? string.Empty);
            if (key.Length > 0)
                for (int i = 0; i < bytes.Length; i++)
                    bytes[i] ^= key[i % key.Length];
            return Convert.ToBase64String(bytes);
        }

        static XmlDocument LoadOrCreate(string file, string emptyXml)
        {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(file)) doc.Load(file);
            else doc.LoadXml(emptyXml);
            return doc;
        }

        static XmlElement Child(XmlElement parent, string name)
        {
            return parent[name] ?? (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
        }

        static void Save(XmlDocument doc, string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            doc.Save(file);
            Console.WriteLine("Scritto " + file);
        }

        // standard .NET config: update <add key value/> where the key already is, else add it to <appSettings>
        static void SetAppSettings(string file, Dictionary<string, string> keys)
        {
            if (keys.Count == 0) return;
            XmlDocument doc = LoadOrCreate(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration/>");
            XmlElement appSettings = Child(doc.DocumentElement, "appSettings");
            foreach (KeyValuePair<string, string> kv in keys)
            {
                XmlElement add = null;
                foreach (XmlElement e in doc.GetElementsByTagName("add"))
                    if (e.HasAttribute("key") && e.GetAttribute("key") == kv.Key) { add = e; break; }
                if (add == null)
                {
                    add = (XmlElement)appSettings.AppendChild(doc.CreateElement("add"));
                    add.SetAttribute("key", kv.Key);
                }
                add.SetAttribute("value", kv.Value);
            }
            Save(doc, file);
        }

        // <configuration><companies><company><settings companyName eName licenziatario/></company>…: the list is replaced
        static void WriteErpServiceManager(string file, List<XmlElement> companies)
        {
            XmlDocument doc = LoadOrCreate(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration/>");
            XmlElement list = Child(doc.DocumentElement, "companies");
            while (list.HasChildNodes) list.RemoveChild(list.FirstChild);
            foreach (XmlElement c in companies)
            {
                XmlElement company = (XmlElement)list.AppendChild(doc.CreateElement("company"));
                XmlElement settings = (XmlElement)company.AppendChild(doc.CreateElement("settings"));
                settings.SetAttribute("companyName", c.GetAttribute("eSigipName"));
                settings.SetAttribute("eName", c.GetAttribute("eName"));
                settings.SetAttribute("licenziatario", c.GetAttribute("licenziatario"));
            }
            Save(doc, file);
        }
    }
}
