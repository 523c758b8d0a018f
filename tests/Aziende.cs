/*
 * Tests the setup wizard's company handling in three xUnit facts. Each fact builds a fresh
 * Ambiente, drives one or more Sessione instances through the wizard pages and then reads database
 * contents back with Ambiente.Valore. The first fact covers installing integrated with E/: the
 * single-user switch, choosing between two licensees, linking a new company to an E/ company and
 * going back to stand-alone. The second covers moving companies out of an older FW_Applications
 * layout. The third covers the duplication dialog end to end. Each dialog handler is registered in
 * Sessione.Dialoghi before the click that opens that dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SetupDatabase.Tests
{
	/// <summary>Integrazione con E/, utente unico e duplicazione azienda.</summary>
	public class Aziende
	{
		/// <summary>
		/// Turns a combo box's items into their display strings so a whole list can be compared
		/// with Assert.Equal. An empty combo gives an empty array, which Assert.Empty accepts.
		/// </summary>
		static string[] Voci(ComboBox cmb) { return cmb.Items.Cast<object>().Select(i => i.ToString()).ToArray(); }

		[Fact]
		public void Integrato_con_E_utente_unico_licenziatario_aziende_E_e_collegamento()
		{
			Ambiente a = new Ambiente();
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				// Runs before CreaDatabaseE, so enabling the single-user option must fail and the
				// last message carries the error prefix.
				s.FinoADatabaseSys(a, integratoE: true);
				s.Clic("btnUteUnico");
				Assert.StartsWith("Errore in abilitazione utente unico di database. Motivo:", s.Messaggi.Last());
			}
			a.CreaDatabaseE();
			// un secondo licenziatario con il database di sistema su un altro server
			Directory.CreateDirectory(Path.Combine(a.Root, "sql", "SRVALTRO"));
			// Builds a second licensee whose system database eSYS2 sits on SRVALTRO at version
			// 09.06.00.00. Its row in TS_LICENZIATARI makes it item 1 of the licensee combo, after
			// LICENZIATARIO_BASE.
			a.Esegui(null, "CREATE DATABASE eSYS2", "SRVALTRO");
			a.Esegui("eSYS2", "CREATE TABLE TS_VERSIONE (num_versione varchar(20) NULL)\nGO\nINSERT INTO TS_VERSIONE (num_versione) VALUES ('09.06.00.00')", "SRVALTRO");
			a.Esegui("eSESSIONI", "INSERT INTO TS_LICENZIATARI (cod_licenziatario, ragione_sociale, nome_server, nome_dbsistema) VALUES ('ALTRO', 'Altro', 'SRVALTRO', 'eSYS2')");
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				// The suDatabaseSys callback gets the session while the wizard is on the system
				// database page, before the company grid is reached.
				s.FinoADatabaseApp(a, integratoE: true, suDatabaseSys: sys =>
				{
					Assert.Equal("eSESSIONI", sys.Get<TextBox>("txtDatabaseESESSIONI").Text);
					Assert.Equal("LICENZIATARIO_BASE (Server: SRVTEST Sistema: eSYS Ver: 09.05.00.00)", sys.Get<ComboBox>("cmbLicenziatarioE").SelectedItem.ToString());
					Assert.Equal("ALTRO (Server: SRVALTRO Sistema: eSYS2 Ver: 09.06.00.00)", sys.Get<ComboBox>("cmbLicenziatarioE").Items[1].ToString());
					// The first attempt to move on only shows the integration warning and leaves
					// the wizard on pageDatabaseSys.
					Assert.StartsWith("Attenzione, si sta tentando di installare E/Manufacturing integrato ad E/ ", sys.Avanti());
					Assert.Same(sys.Pagina("pageDatabaseSys"), sys.W.SelectedPage);
					// The button is clicked twice and only the message after the second click is
					// checked. The global parameter flg_utenteunico_db in eSESSIONI must then hold
					// 1.
					sys.Clic("btnUteUnico");
					sys.Clic("btnUteUnico");
					Assert.StartsWith("Abilitazione utente unico DB su e/ avvenuta con successo.", sys.Messaggi.Last());
					Assert.Equal("1", a.Valore("eSESSIONI", "select count(1) from TS_PARAMETRI_GLOBALI where cod_parametro = 'flg_utenteunico_db' and des_valore = '1'"));
				});
				// The E/ company column lists both E/ companies as "code - description" strings.
				Assert.Equal(new[] { "AZ01 - Azienda uno", "AZ02 - Azienda due" }, s.Get<DataGridViewComboBoxColumn>("colAziendaE").Items.Cast<object>().Select(i => i.ToString()));
				DataGridViewRow row = s.NuovaAzienda("AZ1", "DBAZ1");
				// A new row with no E/ company blocks Avanti. The link is then set through the
				// display text, not the bare code.
				Assert.Equal("Specificare il collegamento all'azienda di e/.", s.Avanti());
				s.Cella(row, "colAziendaE", "AZ01 - Azienda uno");
				Assert.Equal("Installazione completata con successo.", s.Installa());
			}
			// After installing, the link is stored as the bare code AZ01. The company database
			// records eDBName as eAZ01.
			Assert.Equal("AZ01", a.Valore("ESAFramework", "select ECompanyCodeLink from FW_Companies where Code = 'AZ1'"));
			Assert.Equal("eAZ01", a.Valore("DBAZ1", "select ValueP from ParameterSysStd where ParameterSysId = 'eDBName'"));

			// da E/ si torna a Stand-alone: il licenziatario di E/ non resta
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				s.FinoADatabaseSys(a, integratoE: true);
				// Keeps a reference to the combo, so the emptiness check below runs on the same
				// control after the page round trip.
				ComboBox licenziatario = s.Get<ComboBox>("cmbLicenziatarioE");
				Assert.NotEmpty(licenziatario.Items);
				// Goes back three pages to the installation type choice, selects stand-alone, then
				// moves forward three pages to pageDatabaseSys again. The E/ licensee list must
				// not survive the switch.
				for (int i = 0; i < 3; i++)
					s.W.Back();
				s.Get<RadioButton>("rbStandAlone").Checked = true;
				for (int i = 0; i < 3; i++)
					s.Avanti();
				Assert.Same(s.Pagina("pageDatabaseSys"), s.W.SelectedPage);
				Assert.Empty(licenziatario.Items);
			}
		}

		[Fact]
		public void Aziende_registrate_come_applicazioni_da_un_vecchio_framework_passano_in_FW_Companies()
		{
			Ambiente a = new Ambiente();
			a.Esegui(null, "CREATE DATABASE DBOLD\nGO\nCREATE DATABASE ESAFramework\nGO\nuse ESAFramework\nGO\n" +
				"CREATE TABLE FW_VERSION (version varchar(20))\nGO\nINSERT INTO FW_VERSION (version) VALUES ('01.01.00.00')\nGO\n" +
				"CREATE TABLE FW_Applications (Code varchar(50), Description varchar(100), DBName varchar(100), ApplicationType varchar(50), ECompanyCodeLink varchar(50))\nGO\n" +
				"INSERT INTO FW_Applications VALUES ('AZOLD', 'Vecchia azienda', 'DBOLD', 'eSigip', NULL)\nGO\n" +
				"CREATE TABLE FW_Companies (Code varchar(50), Description varchar(100), ActivationKey varchar(50), DBName varchar(100), ECompanyCodeLink varchar(50))\nGO\n" +
				"CREATE TABLE FW_ApplicationsCompanies (ApplicationCode varchar(50), CompanyCode varchar(50))\nGO");
			// Two wizard runs show the move is not repeated. Single throws if the grid ever holds
			// more or fewer than one row, so each run must show just AZOLD.
			for (int volte = 0; volte < 2; volte++)
				using (Sessione s = new Sessione(a.Opzioni()))
				{
					s.FinoADatabaseApp(a);
					Assert.Equal("AZOLD", s.Griglia.Rows.Cast<DataGridViewRow>().Single().Cells["colCodAzienda"].Value);
				}
			// After the runs, AZOLD is in FW_Companies with its DBOLD database. FW_Applications
			// holds exactly one row coded eSigip.
			Assert.Equal("DBOLD", a.Valore("ESAFramework", "select DBName from FW_Companies where Code = 'AZOLD'"));
			Assert.Equal("1", a.Valore("ESAFramework", "select count(1) from FW_Applications where Code = 'eSigip'"));
		}

		[Fact]
		public void Duplica_azienda_nella_cartella_scelta_sul_server()
		{
			Ambiente a = new Ambiente();
			a.CreaDatabaseE();
			// Presets the single-user flag, so this fact does not need the btnUteUnico step.
			a.Esegui("eSESSIONI", "INSERT INTO TS_PARAMETRI_GLOBALI (cod_parametro, des_valore) VALUES ('flg_utenteunico_db', '1')");
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				s.FinoADatabaseApp(a, integratoE: true);
				s.Cella(s.NuovaAzienda("AZ1", "DBAZ1"), "colAziendaE", "AZ01 - Azienda uno");
				Assert.Equal("Installazione completata con successo.", s.Installa());
			}
			string backup = Path.Combine(a.Temp, "backup");
			Directory.CreateDirectory(Path.Combine(backup, "sotto"));
			// Renames the logical data and log files of DBAZ1. The check after the session still
			// expects the copy's data file to be named DBAZ2.
			a.Esegui(null, "ALTER DATABASE DBAZ1 MODIFY FILE (NAME = 'DBAZ1', NEWNAME = 'DBAZ1_dati')\nGO\nALTER DATABASE DBAZ1 MODIFY FILE (NAME = 'DBAZ1_log', NEWNAME = 'DBAZ1_registro')");
			// Registers AZ3 without a database. Using AZ3 as the new code later passes field
			// validation but fails at duplication with an error naming FW_Companies.
			a.Esegui("ESAFramework", "INSERT INTO FW_Companies (Code, Description, DBName) VALUES ('AZ3', 'Codice già usato', 'DBAZ3')");
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				s.FinoADatabaseApp(a, integratoE: true);
				// The first opening of the dialog is cancelled straight away. The handler is then
				// replaced before the second click.
				s.Dialoghi["frmDuplicationCompany"] = f => Sessione.Campo<Button>(f, "btnCancel").PerformClick();
				s.Clic("btnCompanyCopy");
				bool duplicata = false;
				s.Dialoghi["frmDuplicationCompany"] = f =>
				{
					// Only AZ1 can be the origin. The E/ combo starts with an empty entry and
					// offers only AZ02, because AZ01 is already linked to AZ1.
					Assert.Equal(new[] { "AZ1 - Azienda di prova" }, Voci(Sessione.Campo<ComboBox>(f, "cmbOriginCompanyManufact")));
					ComboBox aziendaE = Sessione.Campo<ComboBox>(f, "cmbCompanyE");
					Assert.Equal(new[] { "", "AZ02 - Azienda due" }, Voci(aziendaE));
					// Folder picker handler. Starting from the first root node, it expands each
					// level and descends to the single child whose text equals each '/'-separated
					// segment of the backup path. For example, /tmp/x/backup walks tmp, x, backup.
					// It then expects "sotto" as the only child and selects the backup node.
					s.Dialoghi["frmTreeView"] = t =>
					{
						TreeNode node = Sessione.Campo<TreeView>(t, "tvDirectory").Nodes[0];
						foreach (string parte in backup.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
						{
							node.Expand();
							node = node.Nodes.Cast<TreeNode>().Single(n => n.Text == parte);
						}
						node.Expand();
						Assert.Equal("sotto", node.Nodes.Cast<TreeNode>().Single().Text);
						node.TreeView.SelectedNode = node;
						Sessione.Campo<Button>(t, "btnOK").PerformClick();
					};
					Sessione.Campo<Button>(f, "btnBrowsePathTemp").PerformClick();
					// The chosen folder comes back with a trailing separator. Backslashes are
					// normalised so the comparison holds on either separator.
					Assert.Equal(backup + "/", Sessione.Campo<TextBox>(f, "txtPathTemp").Text.Replace('\\', '/'));

					// With no company code, duplication stops with the code message before
					// anything else is checked.
					Sessione.Campo<Button>(f, "btnDuplicate").PerformClick();
					Assert.Equal("Non è stato indicato il campo Codice azienda", s.Messaggi.Last());
					// Calls the Validating handler directly with its own CancelEventArgs. AZ1
					// already exists, so the handler must set Cancel.
					System.ComponentModel.CancelEventArgs convalida = new System.ComponentModel.CancelEventArgs();
					Sessione.Campo<TextBox>(f, "txtCompanyId").Text = "AZ1";
					Sessione.Esegui(f, "txtCompanyId_Validating", f, convalida);
					Assert.True(convalida.Cancel);
					Sessione.Campo<TextBox>(f, "txtCompanyId").Text = "AZ3";
					Sessione.Campo<TextBox>(f, "txtCompanyDescription").Text = "Copia di AZ1";
					Sessione.Campo<TextBox>(f, "txtDataBase").Text = "DBAZ3";
					aziendaE.SelectedIndex = 1;
					Sessione.Campo<Button>(f, "btnDuplicate").PerformClick();
					Assert.StartsWith("Errore in fase di duplica azienda ", s.Messaggi.Last());
					Assert.Contains("FW_Companies", s.Messaggi.Last());
					// With a free code and database name, duplication completes and the progress
					// bar reaches 100.
					Sessione.Campo<TextBox>(f, "txtCompanyId").Text = "AZ2";
					Sessione.Campo<TextBox>(f, "txtDataBase").Text = "DBAZ2";
					Sessione.Campo<Button>(f, "btnDuplicate").PerformClick();
					Assert.Equal(100, Sessione.Campo<ProgressBar>(f, "prgBar").Value);
					duplicata = true;
				};
				s.Clic("btnCompanyCopy");
				// The flag shows that the handler ran to its last line, so the dialog really went
				// through the successful duplication.
				Assert.True(duplicata);
				Assert.Equal("Procedura di duplicazione terminata con successo", s.Messaggi.Last());
				Assert.Contains("AZ2", s.Griglia.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["colCodAzienda"].Value));

				// azienda di E/ già collegata: un solo avviso, anche cambiando poi l'azienda di origine
				int prima = s.Messaggi.Count;
				s.Dialoghi["frmDuplicationCompany"] = f =>
				{
					Sessione.Campo<ComboBox>(f, "cmbCompanyE").SelectedIndex = 1;
					Sessione.Campo<ComboBox>(f, "cmbOriginCompanyManufact").SelectedIndex = 1;
					Sessione.Campo<Button>(f, "btnCancel").PerformClick();
				};
				s.Clic("btnCompanyCopy");
				Assert.Equal(new[] { "L'azienda di E/ selezionata è già linkata con un'azienda E/Manufacturing" }, s.Messaggi.Skip(prima));
			}
			// The copy's data file is named after the new database. The backup file
			// DATABASE_ORIG.bak is left in the chosen folder.
			Assert.Equal("DBAZ2", a.Valore("DBAZ2", "select name from sysfiles where type = 'D'"));
			Assert.True(File.Exists(Path.Combine(backup, "DATABASE_ORIG.bak")));
			Assert.Equal("AZ2", a.Valore("DBAZ2", "select CompanyId from Company"));
			// The copy takes the new E/ link: eCompanyName AZ02 and eDBName eAZ02, plus
			// ECompanyCodeLink AZ02 in FW_Companies.
			Assert.Equal("AZ02", a.Valore("DBAZ2", "select ValueP from ParameterSysStd where ParameterSysId = 'eCompanyName'"));
			Assert.Equal("eAZ02", a.Valore("DBAZ2", "select ValueP from ParameterSysStd where ParameterSysId = 'eDBName'"));
			Assert.Equal("DBAZ2", a.Valore("ESAFramework", "select DBName from FW_Companies where Code = 'AZ2'"));
			Assert.Equal("AZ02", a.Valore("ESAFramework", "select ECompanyCodeLink from FW_Companies where Code = 'AZ2'"));
			// Each of the three framework tables gets exactly one row for AZ2.
			foreach (string tabella in new[] { "FW_ApplicationsCompanies", "FW_SubModuleCompany", "FW_CompanyConfigurations" })
				Assert.Equal("1", a.Valore("ESAFramework", "select count(1) from " + tabella + " where CompanyCode = 'AZ2'"));

			// aziende registrate ma senza database: nessuna azienda di origine, la duplica la chiede
			a.Esegui(null, "DROP DATABASE DBAZ1\nGO\nDROP DATABASE DBAZ2");
			// With both company databases dropped, the origin combo is empty. Pressing Duplicate
			// then gives only the missing-origin message before the dialog is cancelled.
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				s.FinoADatabaseApp(a, integratoE: true);
				int n = s.Messaggi.Count;
				s.Dialoghi["frmDuplicationCompany"] = f =>
				{
					Assert.Empty(Voci(Sessione.Campo<ComboBox>(f, "cmbOriginCompanyManufact")));
					Sessione.Campo<Button>(f, "btnDuplicate").PerformClick();
					Sessione.Campo<Button>(f, "btnCancel").PerformClick();
				};
				s.Clic("btnCompanyCopy");
				Assert.Equal(new[] { "Non è stato indicato il campo Azienda di origine E/Manufacturing" }, s.Messaggi.Skip(n));
			}
		}
	}
}
