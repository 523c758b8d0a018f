/*
 * Nested helper types for frmMain: a three-value enum, two combo-box item classes, and two readers
 * over an XML configuration file. Each combo item's identity is its display text, so equality and
 * hashing follow only that string, while the other fields ride along as data. ErpDocument
 * tolerates a missing file and then answers false to every lookup. ConfigDocument throws
 * FileNotFoundException instead, so a built instance always holds a loaded document.
 */
using System.IO;
using System.Xml;
using EsaSoftware.Framework.Configurations;

namespace SetupDatabase
{
	/// <summary>
	/// Summary description for frmMain.
	/// </summary>
	public partial class frmMain : System.Windows.Forms.Form
	{
		private enum OrtemsDBType
		{
			ENV = 0,
			CONF = 1,
			DBUSR = 2,
		}

		/// <summary>
		/// Text is fixed at construction; the remaining public fields are set freely afterwards and
		/// never affect equality.
		/// </summary>
		private class ComboItemAzienda
		{
			public readonly string Text = string.Empty;

			public string CodAzienda = string.Empty;
			public string DesAzienda = string.Empty;

			public string DesDatabase = string.Empty;
			public string DesDatabaseCom = string.Empty;

			public ComboItemAzienda(string Text)
			{
				this.Text = Text;
			}

			public override string ToString()
			{
				return (this.Text);
			}

			public override bool Equals(object obj)
			{
				// Compares the other object's ToString with Text, so any object, including a plain
				// string, whose text matches counts as equal.
				return (obj.ToString() == this.Text);
			}

			public override int GetHashCode()
			{
				return (this.Text.GetHashCode());
			}
		}

		/// <summary>
		/// Same text-based identity as ComboItemAzienda.
		/// </summary>
		private class ComboItemLicenziatario
		{
			public readonly string Text = string.Empty;

			public string CodLicenziatario = string.Empty;
			public string DBSessioni = string.Empty;
			public string DBSistema = string.Empty;
			public string RagSociale = string.Empty;
			public string Server = string.Empty;

			public ComboItemLicenziatario(string Text)
			{
				this.Text = Text;
			}

			public override string ToString()
			{
				return (this.Text);
			}

			public override bool Equals(object obj)
			{
				return (obj.ToString() == this.Text);
			}

			public override int GetHashCode()
			{
				return (this.Text.GetHashCode());
			}
		}

		private class ErpDocument
		{
			private XmlDocument document;
			public ErpDocument(string strAppConfigFile)
			{
				if (File.Exists(strAppConfigFile))
				{
					this.document = new XmlDocument();
					this.document.Load(strAppConfigFile);
				}
			}

			/// <summary>
			/// Scans child elements of the first "companies" element and returns true when an
			/// element's first child carries a companyName attribute equal to key; ordinal,
			/// case-sensitive.
			/// </summary>
			public bool Get(string key)
			{
				if (this.document != null)
				{
					foreach (XmlNode item in ((XmlElement)this.document.GetElementsByTagName("companies")[0]).ChildNodes)
						if (item is XmlElement && ((XmlElement)item).FirstChild != null && ((XmlElement)((XmlElement)item).FirstChild).GetAttribute("companyName").Equals(key))
							return true;
				}

				// Also reached when the file was missing and no document was loaded.
				return false;
			}
		}

		private class ConfigDocument
		{
			private XmlDocument document;
			public ConfigDocument(string strAppConfigFile)
			{
				if (File.Exists(strAppConfigFile))
				{
					this.document = new XmlDocument();
					this.document.Load(strAppConfigFile);
				}
				else
					throw new System.IO.FileNotFoundException("File non trovato.", strAppConfigFile);
			}

			/// <summary>
			/// Returns the node's "value" attribute, or null when FindKeyNode finds nothing for
			/// key.
			/// </summary>
			public string Get(string key)
			{
				XmlNode searcher = SettingsManager.FindKeyNode(this.document, key);
				if (searcher != null)
					return (searcher.Attributes["value"].Value);
				return null;
			}
		}
	}
}
