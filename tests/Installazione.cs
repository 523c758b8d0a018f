/*
 * Tests the connection page, the system database page and stand-alone E/Manufacturing installs
 * with the company grid. Each fact builds a fresh Ambiente, drives a Sessione page by page and
 * then checks database contents, grid cells, progress bars and log files. The install tests run
 * the wizard again on the same server to check that only new update releases are applied. They
 * also check that a failing script is reported and that deleting a company removes its database
 * and framework rows.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SetupDatabase.Tests
{
	/// <summary>Connessione, database di sistema, installazione E/Manufacturing stand-alone, griglia ed eliminazione azienda.</summary>
	public class Installazione
	{
		[Fact]
		public void Connessione_elenco_server_password_errata_e_server_vuoto()
		{
			Ambiente a = new Ambiente();
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				// From the welcome page, choosing the E/Manufacturing type and three more steps
				// reach the connect page.
				s.Avanti();
				s.Get<RadioButton>("rbTipoInstESIGIP").Checked = true;
				s.Avanti();
				s.Avanti();
				s.Avanti();
				ComboBox server = s.Get<ComboBox>("cmbDBServer");
				// Filling the server list must include the test server.
				s.Clic("btnPopolaSQLServerInst");
				Assert.Contains(a.Server, server.Items.Cast<object>().Select(i => i.ToString()));

				server.Text = "";
				Assert.Equal("Selezionare il database server.", s.Avanti());
				server.Text = a.Server;
				s.Get<TextBox>("txtUser").Text = "sa";
				// A wrong password keeps the wizard on pageConnectDB. The error text must carry
				// details after the fixed prefix.
				s.Get<TextBox>("txtPwd").Text = "sbagliata";
				string messaggio = s.Avanti();
				Assert.StartsWith("Errore durante la connessione alla base dati:\r\n", messaggio);
				Assert.True(messaggio.Length > "Errore durante la connessione alla base dati:\r\n".Length);
				Assert.Same(s.Pagina("pageConnectDB"), s.W.SelectedPage);

				s.Get<TextBox>("txtPwd").Text = Ambiente.Password;
				// A null result means Avanti moved on without a message. pageDatabaseSys then
				// preselects the default session and framework database names.
				Assert.Null(s.Avanti());
				Assert.Same(s.Pagina("pageDatabaseSys"), s.W.SelectedPage);
				Assert.Equal("ESASession", s.Get<ComboBox>("cmbESASession").SelectedItem);
				Assert.Equal("ESAFramework", s.Get<ComboBox>("cmbESAFramework").SelectedItem);
			}
		}

		[Fact]
		public void Nuovo_ESASession_dal_dialogo_e_usato_dall_installazione()
		{
			Ambiente a = new Ambiente();
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				s.FinoADatabaseApp(a, suDatabaseSys: sys =>
				{
					// The dialog handler first confirms with no name, which gives the name prompt.
					// It then enters PROVA, which the combo shows as ESASession_PROVA.
					sys.Dialoghi["dlgNewDatabase"] = f =>
					{
						Sessione.Campo<Button>(f, "btnOK").PerformClick();
						Sessione.Campo<TextBox>(f, "txtDatabase").Text = "PROVA";
						Sessione.Campo<Button>(f, "btnOK").PerformClick();
					};
					sys.Clic("btnNewESASession");
					Assert.Equal("Digitare il nome del database.", sys.Messaggi.Last());
					Assert.Equal("ESASession_PROVA", sys.Get<ComboBox>("cmbESASession").SelectedItem);
				});
				s.NuovaAzienda("AZ1", "DBAZ1");
				Assert.Equal("Installazione completata con successo.", s.Installa());
			}
			// Only the new session database is created and upgraded; the default ESASession is
			// not.
			Assert.True(a.Esiste("ESASession_PROVA"));
			Assert.False(a.Esiste("ESASession"));
			Assert.Equal("01.01.00.00", a.Valore("ESASession_PROVA", "select max(version) from FW_SESSION_VERSION"));
		}

		[Fact]
		public void Installazione_nuova_azienda_poi_aggiornamento_solo_della_nuova_release_poi_errore_nel_log()
		{
			Ambiente a = new Ambiente();
			// The data script raises an error whenever the company code placeholder becomes AZ2.
			// AZ2's Company row is therefore missing while the install still reports success.
			File.WriteAllText(Path.Combine(a.Script, "eSigip/Data/00_Salta.sql"), "IF '{COD_COMPANY}' = 'AZ2' RAISERROR('{ERR_SKIP_DATABASE}',16,1)\n");
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				s.FinoADatabaseApp(a);
				DataGridViewRow row = s.NuovaAzienda("AZ1", "DBAZ1");
				// A new company defaults to loading or updating its base data.
				Assert.Equal("Carica/Aggiorna", row.Cells["colPrecaricaDatiESigip"].Value);
				s.NuovaAzienda("AZ2", "DBAZ2");
				Assert.Equal("Installazione completata con successo.", s.Installa());
				Assert.Equal(100, s.Get<ProgressBar>("prgBarMain").Value);
				Assert.Equal(100, s.Get<ProgressBar>("prgBar").Value);
			}
			Assert.Equal("01.01.00.00", a.Valore("ESASession", "select max(version) from FW_SESSION_VERSION"));
			Assert.Equal("01.01.00.00", a.Valore("ESAFramework", "select max(version) from FW_VERSION"));
			Assert.Equal("01.01.00.00", a.Valore("DBAZ1", "select max(version) from eSigipVersion"));
			Assert.Equal("DBAZ1", a.Valore("ESAFramework", "select DBName from FW_Companies where Code = 'AZ1'"));
			Assert.Equal("1", a.Valore("ESAFramework", "select count(1) from FW_ApplicationsCompanies where ApplicationCode = 'eSigip' and CompanyCode = 'AZ1'"));
			Assert.Equal("1", a.Valore("DBAZ1", "select count(1) from Company where CompanyId = 'AZ1'"));
			// The zero count for AZ2 is the effect of the skip script above.
			Assert.Equal("0", a.Valore("DBAZ2", "select count(1) from Company where CompanyId = 'AZ2'")); // dati di AZ2 saltati dallo script
			Assert.Equal("0", a.Valore("DBAZ1", "select count(1) from ParameterSysStd where ParameterSysId = 'NonEseguito'"));

			// seconda esecuzione: le due aziende sono in griglia; gira solo la release nuova
			string release = Path.Combine(a.Script, "eSigip/Update/01.02.00.00");
			Directory.CreateDirectory(release);
			File.WriteAllText(Path.Combine(release, "01_Nuova.sql"), "CREATE TABLE Nuova (Codice varchar(10))\nGO\nINSERT INTO eSigipVersion (version) VALUES ('01.02.00.00')\n");
			a.Esegui("DBAZ1", "delete from ParameterSysStd where ParameterSysId = 'ERP'");
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				s.FinoADatabaseApp(a);
				// Existing companies return as grid rows marked as existing, with their version
				// and data shown as present. Their description cannot be edited.
				Assert.Equal(2, s.Griglia.Rows.Count);
				DataGridViewRow row = s.Griglia.Rows[0];
				Assert.Equal("AZ1", row.Cells["colCodAzienda"].Value);
				Assert.Equal("01.01.00.00", row.Cells["colVersion"].Value);
				Assert.Equal(true, row.Cells["colExist"].Value);
				Assert.Equal("Presenti", row.Cells["colPrecaricaDatiESigip"].Value);
				s.Griglia.CurrentCell = row.Cells["colDescAzienda"];
				Assert.False(s.Griglia.BeginEdit(true)); // azienda esistente: la descrizione non si modifica
				Assert.Equal("Installazione completata con successo.", s.Installa());
			}
			Assert.Equal("01.02.00.00", a.Valore("DBAZ1", "select max(version) from eSigipVersion"));
			Assert.Equal("01.02.00.00", a.Valore("DBAZ2", "select max(version) from eSigipVersion"));
			Assert.Equal("0", a.Valore("DBAZ1", "select count(1) from ParameterSysStd where ParameterSysId = 'ERP'"));

			// uno script che fallisce: esito con errori e log con file ed errore
			release = Path.Combine(a.Script, "eSigip/Update/01.03.00.00");
			Directory.CreateDirectory(release);
			File.WriteAllText(Path.Combine(release, "01_Errore.sql"), "INSERT INTO TabellaInesistente (Codice) VALUES ('X')\n");
			Directory.CreateDirectory(Path.Combine(a.Script, "eSigip/Update/01.04.00.00")); // la più recente, non raggiunta dopo l'errore
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				s.FinoADatabaseApp(a);
				Assert.EndsWith("Aggiornamento alla versione: /01.04.00.00", s.Pagina("pageDatabaseApp").Description);
				Assert.Equal("Installazione completata con errori SQL.", s.Installa());
				// After an install with errors, moving on asks to open the log. The single log
				// file names the failing script and the missing table.
				Assert.Equal("Setup database terminato con errori, premere OK per aprire il log.", s.Avanti());
				string log = File.ReadAllText(Directory.GetFiles(s.Get<string>("strPathLog"), "*.log").Single());
				Assert.Contains("01_Errore.sql", log);
				Assert.Contains("TabellaInesistente", log);
			}
			Assert.Equal("01.02.00.00", a.Valore("DBAZ1", "select max(version) from eSigipVersion"));
		}

		[Fact]
		public void Controlli_della_griglia_prima_dell_installazione()
		{
			Ambiente a = new Ambiente();
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				// Grid checks fire in order: missing code first, then a company database equal to
				// the application database.
				s.FinoADatabaseApp(a);
				DataGridViewRow row = s.Griglia.Rows[0];
				s.Cella(row, "colDescAzienda", "Azienda");
				s.Cella(row, "colDBAzienda", "DBAZ1");
				Assert.Equal("Specificare il codice dell'azienda.", s.Avanti());
				s.Cella(row, "colCodAzienda", "AZ1");
				s.Cella(row, "colDBAzienda", row.Cells["colDatabaseAppl"].Value);
				Assert.Equal("Specificare un nome database dell'azienda diverso dall'applicazione.", s.Avanti());
				s.Cella(row, "colDBAzienda", "DBAZ1");
				// A duplicate code is caught next. After that comes a database that already exists
				// on the server, which also puts the current cell on that row's database cell.
				DataGridViewRow nuova = s.NuovaAzienda("AZ1", "DBAZ2");
				Assert.Equal("Attenzione: Codice azienda duplicato.", s.Avanti());
				a.Esegui(null, "CREATE DATABASE DBESISTENTE");
				s.Cella(nuova, "colCodAzienda", "AZ2");
				s.Cella(nuova, "colDBAzienda", "DBESISTENTE");
				Assert.Equal("Attenzione: Il database DBESISTENTE è già esistente nel server.", s.Avanti());
				Assert.Same(nuova.Cells["colDBAzienda"], s.Griglia.CurrentCell);
				Assert.Same(s.Pagina("pageDatabaseApp"), s.W.SelectedPage);
			}
		}

		[Fact]
		public void Elimina_azienda_esistente_toglie_database_e_righe_del_framework()
		{
			Ambiente a = new Ambiente();
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				s.FinoADatabaseApp(a);
				s.NuovaAzienda("AZ1", "DBAZ1");
				s.Installa();
			}
			// AZ2 is registered with no database, so its row must show an empty version instead of
			// AZ1's.
			a.Esegui("ESAFramework", "INSERT INTO FW_Companies (Code, Description, DBName) VALUES ('AZ2', 'Senza database', 'DBAZ2')\nGO\n" +
				"INSERT INTO FW_ApplicationsCompanies (ApplicationCode, CompanyCode) VALUES ('eSigip', 'AZ2')");
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				s.FinoADatabaseApp(a);
				Assert.Equal("", s.Griglia.Rows[1].Cells["colVersion"].Value); // non la versione di AZ1
				// Risposta answers Yes to the confirmation. That confirmation is the only message,
				// and only AZ2 stays in the grid.
				s.Risposta = testo => DialogResult.Yes;
				s.Griglia.CurrentCell = s.Griglia.Rows[0].Cells["colCodAzienda"];
				s.Griglia.Rows[0].Selected = true;
				s.Clic("btnDelRow");
				Assert.Equal("Sei sicuro di voler eliminare questa azienda? Verranno eliminati i database dalla base dati.", s.Messaggi.Single());
				Assert.Equal("AZ2", s.Griglia.Rows.Cast<DataGridViewRow>().Single().Cells["colCodAzienda"].Value);
			}
			// Deleting AZ1 drops DBAZ1 and clears its framework rows. FW_Companies is matched on
			// Code, the other tables on CompanyCode.
			Assert.False(a.Esiste("DBAZ1"));
			foreach (string tabella in new[] { "FW_Companies", "FW_ApplicationsCompanies", "FW_SubModuleCompany" })
				Assert.Equal("0", a.Valore("ESAFramework", "select count(1) from " + tabella + " where " + (tabella == "FW_Companies" ? "Code" : "CompanyCode") + " = 'AZ1'"));
		}
	}
}
