/*
 * Tests the E/Fiscali installation and the Ortems option of the setup wizard. Each fact starts
 * from a fresh Ambiente, runs Sessione instances to the application grid and checks database
 * values, generated files and wizard messages. The E/Fiscali facts cover an empty server and an
 * old installation whose data is reloaded. The Ortems facts cover grid validation, client-only
 * mode, a failing install and the 7.4.0 conversion. The conversion is driven by a registry key and
 * fake executables.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace SetupDatabase.Tests
{
	/// <summary>Installazione E/Fiscali (nuova e su vecchia installazione) e opzione Ortems (anche client Ortems).</summary>
	public class EFiscaliOrtems
	{
		[Fact]
		public void EFiscali_su_server_vuoto_crea_i_database_e_scrive_la_configurazione()
		{
			Ambiente a = new Ambiente();
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				// On an empty server E/Fiscali gets a single row with database eFiscali_3, and
				// btnNewRow stays disabled.
				s.FinoADatabaseApp(a, "EFISCALI");
				Assert.Equal("eFiscali_3", s.Griglia.Rows.Cast<DataGridViewRow>().Single().Cells["colDatabaseAppl"].Value);
				Assert.False(s.Get<Button>("btnNewRow").Enabled);
				Assert.Equal("Installazione completata con successo.", s.Installa());
			}
			// The install creates ESASession and eFiscali_3 at 01.01.00.00. It writes
			// eFiscali.exe.config with the server and session database keys.
			Assert.Equal("01.01.00.00", a.Valore("ESASession", "select max(version) from FW_SESSION_VERSION"));
			Assert.Equal("01.01.00.00", a.Valore("eFiscali_3", "select max(Release) from EFiscaliRelease"));
			string config = File.ReadAllText(Path.Combine(a.PathEFiscali, "eFiscali.exe.config"));
			Assert.Contains("key=\"Server\" value=\"SRVTEST\"", config);
			Assert.Contains("key=\"DatabaseSession\" value=\"ESASession\"", config);

			// un'applicazione registrata senza database non prende la versione della riga precedente
			a.Esegui("ESAFramework", "INSERT INTO FW_Applications (Code, Description, DBName, ApplicationType) VALUES ('eFiscali_4', 'Senza database', 'eFiscali_4', 'eFiscali')");
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				s.FinoADatabaseApp(a, "EFISCALI");
				DataGridViewRow row = s.Griglia.Rows.Cast<DataGridViewRow>().Last();
				Assert.Equal("eFiscali_4", row.Cells["colDatabaseAppl"].Value);
				Assert.Equal("", row.Cells["colVersion"].Value);
				s.Cella(row, "colDatabaseAppl", "eFiscali_3"); // qui la colonna Database si vede: il duplicato è rifiutato
				Assert.Equal("Attenzione: Database applicativo duplicato.", s.Avanti());
			}
		}

		[Fact]
		public void EFiscali_su_vecchia_installazione_importa_il_database_e_ricarica_i_dati()
		{
			Ambiente a = new Ambiente();
			a.Esegui(null, "CREATE DATABASE ESASession\nGO\nuse ESASession\nGO\nCREATE TABLE FW_SESSION_VERSION (version varchar(20))\nGO\nINSERT INTO FW_SESSION_VERSION (version) VALUES ('03.02.00.00')\nGO\n" +
				"CREATE DATABASE ESAFramework\nGO\nuse ESAFramework\nGO\nCREATE TABLE FW_VERSION (version varchar(20))\nGO\nINSERT INTO FW_VERSION (version) VALUES ('03.02.00.00')\nGO\n" +
				"CREATE TABLE FW_Applications (Code varchar(50), Description varchar(100), DBName varchar(100), ApplicationType varchar(50), ECompanyCodeLink varchar(50))\nGO\n" +
				"CREATE TABLE FW_ApplicationsCompanies (ApplicationCode varchar(50), CompanyCode varchar(50))\nGO\nINSERT INTO FW_ApplicationsCompanies VALUES ('eFiscali', 'VECCHIA')\nGO\n" +
				"CREATE DATABASE eFiscali\nGO\nuse eFiscali\nGO\nCREATE TABLE EFiscaliRelease (Release varchar(20))\nGO\nINSERT INTO EFiscaliRelease VALUES ('01.01.00.00')\nGO\n" +
				"CREATE TABLE Aliquote (Codice varchar(10), Descrizione varchar(100), Percentuale int)\nGO\nINSERT INTO Aliquote VALUES ('VEC', 'Aliquota vecchia', 19)\nGO");
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				s.FinoADatabaseApp(a, "EFISCALI");
				DataGridViewRow row = s.Griglia.Rows.Cast<DataGridViewRow>().Single();
				Assert.Equal("eFiscali", row.Cells["colDatabaseAppl"].Value);
				Assert.Equal("01.01.00.00", row.Cells["colVersion"].Value);
				Assert.Equal("Installazione completata con successo.", s.Installa());
			}
			Assert.Equal("03.03.08.00", a.Valore("ESASession", "select max(version) from FW_SESSION_VERSION"));
			Assert.Equal("eFiscali", a.Valore("ESAFramework", "select ApplicationType from FW_Applications where DBName = 'eFiscali'"));
			Assert.Equal("0", a.Valore("eFiscali", "select count(1) from Aliquote where Codice = 'VEC'"));
			Assert.Equal("01.01.00.00", a.Valore("eFiscali", "select max(Release) from EFiscaliRelease"));
		}

		[Fact]
		public void Ortems_nomi_controllati_database_creati_poi_client_Ortems_scrive_solo_il_file_ini()
		{
			Ambiente a = new Ambiente();
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				// The Ortems columns are visible. A new row defaults to CONF and DBUSR, and its
				// default environment name is rejected first.
				s.FinoADatabaseApp(a, ortems: true);
				Assert.True(s.Griglia.Columns["colOrtemsEnv"].Visible);
				DataGridViewRow row = s.NuovaAzienda("AZ1", "DBAZ1");
				Assert.Equal("CONF", row.Cells["colOrtemsConf"].Value);
				Assert.Equal("DBUSR", row.Cells["colOrtemsUsr"].Value);
				Assert.Equal("Il nome del database Tecnico di Ortems deve essere specializzato. Motivo:ENV non valido.", s.Avanti());
				// ENV_NOME_TROPPO_LUNGO has 21 characters, beyond the 15-character limit. ENVAZ1
				// is valid, after which an empty configuration name is the next error.
				s.Cella(row, "colOrtemsEnv", "ENV_NOME_TROPPO_LUNGO");
				Assert.Equal("Il nome del database Tecnico di Ortems non può superare i 15 caratteri", s.Avanti());
				s.Cella(row, "colOrtemsEnv", "ENVAZ1");
				s.Cella(row, "colOrtemsConf", "");
				Assert.Equal("Specificare il nome del database di Configurazione di Ortems.", s.Avanti());
				s.Cella(row, "colOrtemsConf", "CONF");
				Assert.Equal("Installazione completata con successo.", s.Installa());
			}
			// All three Ortems databases are created at 01.01.00.00. The company database records
			// ENVAZ1 in eSigipOrtems, and Ortems.ini names it.
			foreach (string db in new[] { "CONF", "DBUSR", "ENVAZ1" })
				Assert.Equal("01.01.00.00", a.Valore(db, "select max(VERSION) from ESAVERSION"));
			Assert.Equal("ENVAZ1", a.Valore("DBAZ1", "select EnvName from eSigipOrtems"));
			string ini = Path.Combine(a.PathOrtems, "Ortems.ini");
			Assert.Contains("DatabaseEnv=ENVAZ1", File.ReadAllText(ini));

			// client Ortems: niente database di sistema, dati base o ConfigAdmin; solo aziende e file ini
			File.Delete(ini);
			foreach (string release in new[] { "ESASession/Update/01.02.00.00", "eSigip/Update/01.02.00.00" })
			{
				Directory.CreateDirectory(Path.Combine(a.Script, release));
				File.WriteAllText(Path.Combine(a.Script, release, "01_Versione.sql"), release.StartsWith("eSigip") ?
					"INSERT INTO eSigipVersion (version) VALUES ('01.02.00.00')" : "INSERT INTO FW_SESSION_VERSION (version) VALUES ('01.02.00.00')");
			}
			a.Esegui("DBAZ1", "delete from Company");
			SetupDatabaseOptions o = a.Opzioni();
			// Client Ortems mode is chosen through the options, not on the wizard's type page.
			o.DefaultTipoInstallazione = SetupDatabaseOptions.enTipoInstallazione.DedicataESIGIPClientOrtems;
			using (Sessione s = new Sessione(o))
			{
				Assert.Equal("Recupero configurazione database per Ortems ", s.Pagina("pageWelcome").Title);
				s.Avanti();
				Assert.Same(s.Pagina("pageConnectDB"), s.W.SelectedPage);
				s.Get<TextBox>("txtUser").Text = "sa";
				s.Get<TextBox>("txtPwd").Text = Ambiente.Password;
				s.Get<ComboBox>("cmbDBServer").Text = a.Server;
				s.Avanti();
				// Two steps from the connect page land directly on pageCheck. Back lands on
				// pageDatabaseSys, so only the application page is skipped in both directions.
				s.Avanti();
				Assert.Same(s.Pagina("pageCheck"), s.W.SelectedPage);
				s.W.Back(); // salta solo la pagina dei database applicativi
				Assert.Same(s.Pagina("pageDatabaseSys"), s.W.SelectedPage);
				s.Avanti();
				Assert.Same(s.Pagina("pageCheck"), s.W.SelectedPage);
				Assert.Equal("ENVAZ1", s.Griglia.Rows[0].Cells["colOrtemsEnv"].Value);
				s.W.Next();
				// Attendi polls until the progress label reports the end. The ConfigAdmin
				// parameter log must not be written in this mode.
				Assert.True(s.Attendi(() => s.Get<Label>("labelProgress").Text == "Installazione terminata."));
				Assert.Equal("Installazione completata con successo.", s.Get<Label>("labEsito").Text);
				Assert.False(File.Exists(Path.Combine(s.Get<string>("strPathLog"), "Log_Parametri_ConfigAdmin.txt")));
			}
			Assert.Equal("01.01.00.00", a.Valore("ESASession", "select max(version) from FW_SESSION_VERSION"));
			Assert.Equal("01.02.00.00", a.Valore("DBAZ1", "select max(version) from eSigipVersion"));
			Assert.Equal("0", a.Valore("DBAZ1", "select count(1) from Company"));
			Assert.Contains("DatabaseEnv=ENVAZ1", File.ReadAllText(ini));

			// un'eccezione durante l'installazione (qui manca eSigipOrtems) non è un'installazione riuscita
			a.Esegui("DBAZ1", "DROP TABLE eSigipOrtems");
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				s.FinoADatabaseApp(a, ortems: true);
				s.Cella(s.Griglia.Rows[0], "colCheck", true);
				s.Cella(s.Griglia.Rows[0], "colOrtemsEnv", "ENVAZ1");
				Assert.Equal("Installazione completata con errori SQL.", s.Installa());
				Assert.Contains("eSigipOrtems", File.ReadAllText(Directory.GetFiles(s.Get<string>("strPathLog"), "*.log").Single()));
			}
		}

		[Fact]
		public void Conversione_Ortems_740_si_ferma_al_primo_passo_fallito()
		{
			Ambiente a = new Ambiente();
			// Fakes an Ortems 7.4.0 installation with two executable shell scripts in a bin
			// folder. Their folder is stored under the registry PATH value.
			string installazione = Path.Combine(a.Root, "ortems740");
			Directory.CreateDirectory(Path.Combine(installazione, "bin"));
			foreach (string programma in new[] { "upddb.exe", "confvisu.exe" })
			{
				File.WriteAllText(Path.Combine(installazione, "bin", programma), "#!/bin/sh\n");
				Process.Start("chmod", "+x " + Path.Combine(installazione, "bin", programma)).WaitForExit();
			}
			Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\ORTEMS\MP\7.4.0\MP&PS", "PATH", installazione);
			// utenti già alla 7.4 (VERSION_740), configurazione alla 7.3 (nessuna tabella VERSION)
			a.Esegui(null, "CREATE DATABASE DBUSR\nGO\nuse DBUSR\nGO\nCREATE TABLE VERSION (VERSION_740 varchar(20))\nGO\nCREATE TABLE DBUSR_USER (LOGIN varchar(50))\nGO\nCREATE DATABASE CONF");
			string script = Path.Combine(a.Script, "ORTDBUsr/Update/7.4.0.1");
			Directory.CreateDirectory(script);
			string[] passi = { "01_Creazione_User_Ortems.sql", "02_Creazione_Environnement_standard.sql", "04_Creazione_Env_Class_Standard.sql" };
			string[] messaggi = { "Popolamento Environnement standard fallita.", "Creazione ENV_CLASS Stamdard fallita." };
			// In round i, script passi[i + 1] inserts into a missing table and the others succeed.
			// Round 0 fails at 02 with messaggi[0], and round 1 fails at 04 with messaggi[1].
			// passi has one more entry than messaggi, so i + 1 stays in range.
			for (int i = 0; i < messaggi.Length; i++)
			{
				foreach (string passo in passi)
					File.WriteAllText(Path.Combine(script, passo), passo == passi[i + 1] ? "INSERT INTO TabellaInesistente (Codice) VALUES ('X')" : "INSERT INTO DBUSR_USER (LOGIN) VALUES ('ORTEMS')");
				using (Sessione s = new Sessione(a.Opzioni()))
				{
					s.FinoADatabaseApp(a, ortems: true);
					// The conversion prompt is shown. The last message pairs the failed step's
					// text with the notice that the 7.4.0 update will not run.
					Assert.Contains("Procedere convertendo il database degli utenti alla versione 7.4.0.", s.Messaggi);
					Assert.StartsWith(messaggi[i] + " L'aggiornamento alla versione 7.4.0. non verrà effettuato.", s.Messaggi.Last());
				}
			}
			// With the Ortems registry tree removed, the last message reports the missing
			// installation key instead of attempting a conversion.
			Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ORTEMS");
			// senza la chiave di installazione di Ortems 7.40 la conversione non parte e si arriva alla griglia
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				s.FinoADatabaseApp(a, ortems: true);
				Assert.Equal("Chiave di installazione di Ortems 7.40 non trovata. I database NON potranno essere convertiti.", s.Messaggi.Last());
			}
		}
	}
}
