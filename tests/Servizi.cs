/*
 * Drives the setup wizard's services step end to end through the Sessione helper and checks the
 * result on disk and on a second run. The first test fills the eWorks and PowerMES dialogs through
 * handlers registered before each button click. It then ticks web service, background and
 * logistics for a new company and installs. Next it checks the masked ConfigAdmin log and the keys
 * written to the config files. Finally it reopens the wizard to confirm the values are read back.
 * The second test checks that only one company keeps the web service and that a server name is
 * required.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace SetupDatabase.Tests
{
	/// <summary>eWorks, PowerMES, web service, background e logistica fino a ConfigAdmin e ritorno.</summary>
	public class Servizi
	{
		/// <summary>
		/// Fills a configuration dialog's server, database, user and password boxes by control
		/// name, then clicks OK to confirm it.
		/// </summary>
		static void Compila(Form f, string server, string database, string utente, string password)
		{
			Sessione.Campo<TextBox>(f, "txtDatabaseServer").Text = server;
			Sessione.Campo<TextBox>(f, "txtDatabaseName").Text = database;
			Sessione.Campo<TextBox>(f, "txtUserName").Text = utente;
			Sessione.Campo<TextBox>(f, "txtUserPassword").Text = password;
			Sessione.Campo<Button>(f, "btnOK").PerformClick();
		}

		/// <summary>
		/// Loads the XML file and returns the value attribute of the add element whose key matches,
		/// or null when no such element exists.
		/// </summary>
		static string Chiave(string file, string chiave)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			XmlNode node = doc.SelectSingleNode("//add[@key='" + chiave + "']/@value");
			return node == null ? null : node.Value;
		}

		[Fact]
		public void Configurazioni_dei_servizi_arrivano_ai_file_di_E_Manufacturing_e_tornano_alla_seconda_esecuzione()
		{
			Ambiente a = new Ambiente();
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				s.FinoADatabaseApp(a);
				DataGridViewRow row = s.NuovaAzienda("AZ1", "DBAZ1");
				// The handler is registered before the click because the dialog opens during that
				// click.
				s.Dialoghi["PDMConfigurationForm"] = f => Compila(f, "SRVPDM", "PDM", "pdmuser", "pdm.pwd");
				s.Clic("btnConfigEWorks");
				s.Dialoghi["PowerMESConfigurationForm"] = f => Compila(f, "SRVMES", "MES", "mesuser", "mes.pwd");
				s.Clic("btnConfigPowerMES");
				Assert.Equal("SRVPDM", s.Get<TextBox>("txtServerEWorks").Text);
				Assert.Equal("mes.pwd", s.Get<TextBox>("txtUserPswPowerMES").Text);
				s.Cella(row, "colWebService", true);
				s.Cella(row, "colBackground", true);
				s.Cella(row, "colLogistica", true);
				s.Get<TextBox>("txtWebServiceServerName").Text = "SRVWEB";

				Assert.Equal("Installazione completata con successo.", s.Installa());
				Assert.DoesNotContain(s.Messaggi, m => m.Contains("non è stato trovato il programma"));
				// Waits up to 60000 ms for the launched process, so its log file is complete
				// before it is read.
				Assert.True(s.Get<Process>("process").WaitForExit(60000));
				string parametri = File.ReadAllText(Path.Combine(s.Get<string>("strPathLog"), "Log_Parametri_ConfigAdmin.txt"));
				// The eWorks password must appear only as *** in the log, and the next assertion
				// checks that the plain text is absent.
				Assert.Contains("passwordDatabaseEWorks=\"\"***\"\"", parametri);
				Assert.DoesNotContain("pdm.pwd", parametri);
			}
			// These checks run after the first session is disposed, against the files the
			// installation wrote.
			string appConfig = Path.Combine(a.PathESigip, "bin/BelriVel.eSigip.exe.config");
			Assert.Equal("SRVWEB", Chiave(appConfig, "BackgroundSettings.Server"));
			Assert.Equal("SRVPDM", Chiave(appConfig, "Pdm.DBServer"));
			Assert.Equal("MES", Chiave(appConfig, "PowerMES.DBName"));
			Assert.NotEqual("pdm.pwd", Chiave(appConfig, "Pdm.DBUserPassword"));
			Assert.Equal("AZ1", Chiave(Path.Combine(a.PathESigip, "WebService/Web.config"), "WebSettings.LoginAziendaDefault"));
			Assert.Equal("AZ1", Chiave(Path.Combine(a.PathESigip, "bin/BelriVel.eSigip.BatchService.exe.config"), "BackgroundSettings.LoginAzienda"));

			// A second session on the same environment must load back what the first one saved.
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				s.FinoADatabaseApp(a);
				// Row 0 is the AZ1 company created in the first session.
				DataGridViewRow row = s.Griglia.Rows[0];
				Assert.Equal(true, row.Cells["colWebService"].Value);
				Assert.Equal(true, row.Cells["colBackground"].Value);
				Assert.Equal(true, row.Cells["colLogistica"].Value);
				Assert.Equal("SRVWEB", s.Get<TextBox>("txtWebServiceServerName").Text);
				Assert.Equal("pdmuser", s.Get<TextBox>("txtUserNameEWorks").Text);
				Assert.Equal("pdm.pwd", s.Get<TextBox>("txtUserPswEWorks").Text);
				Assert.Equal("SRVMES", s.Get<TextBox>("txtServerPowerMES").Text);
			}
		}

		[Fact]
		public void Web_service_su_una_sola_azienda_e_nome_server_obbligatorio()
		{
			Ambiente a = new Ambiente();
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				s.FinoADatabaseApp(a);
				DataGridViewRow primo = s.NuovaAzienda("AZ1", "DBAZ1");
				DataGridViewRow secondo = s.NuovaAzienda("AZ2", "DBAZ2");
				int colonna = s.Griglia.Columns["colWebService"].Index;
				s.Cella(primo, "colWebService", true);
				// Calls the grid handler directly after each value is set, as a user click would.
				s.Chiama("dgvApplication_CellContentClick", s.Griglia, new DataGridViewCellEventArgs(colonna, primo.Index));
				s.Cella(secondo, "colWebService", true);
				s.Chiama("dgvApplication_CellContentClick", s.Griglia, new DataGridViewCellEventArgs(colonna, secondo.Index));
				// Ticking the second company cleared the first, so only one company keeps the web
				// service.
				Assert.Equal(false, primo.Cells["colWebService"].Value);
				// The server name box was left empty, so advancing returns this message and the
				// wizard stays on the same page.
				Assert.Equal("Specificare il nome del server.", s.Avanti());
				Assert.Same(s.Pagina("pageDatabaseApp"), s.W.SelectedPage);
			}
		}
	}
}
