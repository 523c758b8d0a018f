/*
 * Tests startup behaviour: command-line options, the script path from the configuration file and
 * the first wizard pages. Main is the entry point that the tests relaunch under mono, one process
 * per command line. It prints page names and control values, which the tests then search for in
 * standard output. The configuration test reads PathScript inside a separate AppDomain, and the
 * last test drives an in-process Sessione through validation messages, Back and Cancel.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace SetupDatabase.Tests
{
	public class Avvio
	{
		/// <summary>Avviato come processo dalla prova sulle opzioni: apre il wizard con la riga di comando data e stampa lo stato.</summary>
		[STAThread]
		public static int Main(string[] args)
		{
			SetupDatabaseOptions o = new SetupDatabaseOptions(Application.StartupPath, args);
			// Scripts are read straight from the data folder; the other paths come from the parsed
			// arguments.
			o.PathScript = Path.Combine(Ambiente.Dati, "Script");
			using (Sessione s = new Sessione(o))
			{
				// With -XDEFSETUPTYPE1 the first step lands on pageTipoIntegrazioneESigip, as the
				// test checks; two more steps reach pageConnectDB.
				s.Avanti();
				Console.WriteLine("pagina=" + s.W.SelectedPage.Name + " esigip=" + s.Get<RadioButton>("rbTipoInstESIGIP").Checked);
				s.Avanti();
				s.Avanti();
				Console.WriteLine("pagina=" + s.W.SelectedPage.Name + " server=" + s.Get<ComboBox>("cmbDBServer").Text + " utente=" + s.Get<TextBox>("txtUser").Text);
			}
			return 0;
		}

		[Fact]
		public void Help_elenca_le_opzioni_ed_esce_senza_finestre()
		{
			int codice;
			// DISPLAY is removed, so -HELP must print its text and exit with code 0 without
			// creating windows.
			string output = Processo.Esegui(Path.Combine(Ambiente.Base, "SetupDatabase.exe"), "-HELP", out codice, true);
			Assert.Equal(0, codice);
			foreach (string opzione in new[] { "-HELP", "-PARFILE", "-XPATHSCRIPT", "-XLOGIN_SRV", "-XLOGIN_US", "-XDEFSETUPTYPE" })
				Assert.Contains(opzione, output);
			// due caratteri di tag prima del nome
			output = Processo.Esegui(Path.Combine(Ambiente.Base, "SetupDatabase.exe"), "--Help", out codice, true);
			Assert.Equal(0, codice);
			Assert.Contains("Uso: SetupDatabase", output);
		}

		static void LeggiPercorsoScript()
		{
			// Runs inside the new AppDomain, where the options read that domain's configuration
			// file; SetData passes the result back.
			AppDomain.CurrentDomain.SetData("PathScript", new SetupDatabaseOptions(Ambiente.Base, new string[0]).PathScript);
		}

		[Fact]
		public void Senza_XPATHSCRIPT_gli_script_sono_nel_percorso_del_file_di_configurazione()
		{
			Ambiente a = new Ambiente();
			string config = Path.Combine(a.Root, "SetupDatabase.config");
			File.WriteAllText(config, "<configuration><appSettings><add key=\"DefaultPathScript\" value=\"" + a.Script + "\" /></appSettings></configuration>");
			// A separate AppDomain is needed because a domain's configuration file is fixed when
			// the domain is created.
			AppDomain dominio = AppDomain.CreateDomain("config", null, new AppDomainSetup { ApplicationBase = Ambiente.Base, ConfigurationFile = config });
			dominio.DoCallBack(LeggiPercorsoScript);
			// The configured folder is expected back with a trailing backslash.
			Assert.Equal(a.Script + "\\", dominio.GetData("PathScript"));
			AppDomain.Unload(dominio);
		}

		[Fact]
		public void Opzioni_della_riga_di_comando_arrivano_al_wizard()
		{
			// Created only for its constructor's side effects: the environment variables and sql
			// folder that the child process inherits.
			new Ambiente();
			int codice;
			// Values follow the option name directly: -XLOGIN_SRVSRVTEST sets the server to
			// SRVTEST.
			string output = Processo.Esegui(Path.Combine(Ambiente.Base, "SetupDatabase.Tests.exe"), "-XDEFSETUPTYPE1 -XLOGIN_SRVSRVTEST -XLOGIN_USsa", out codice);
			Assert.Contains("pagina=pageTipoIntegrazioneESigip esigip=True", output);
			Assert.Contains("pagina=pageConnectDB server=SRVTEST utente=sa", output);
			// valore con trattino senza virgolette, parametro ripetuto: vale l'ultimo
			output = Processo.Esegui(Path.Combine(Ambiente.Base, "SetupDatabase.Tests.exe"), "-XDEFSETUPTYPE1 -XLOGIN_SRVSRV-TEST -XLOGIN_USxx -XLOGIN_USsa", out codice);
			Assert.Contains("pagina=pageConnectDB server=SRV-TEST utente=sa", output);
		}

		[Fact]
		public void Pagine_tipo_installazione_directory_indietro_e_annulla()
		{
			Ambiente a = new Ambiente();
			using (Sessione s = new Sessione(a.Opzioni()))
			{
				Assert.Same(s.Pagina("pageWelcome"), s.W.SelectedPage);
				Assert.Null(s.Avanti());
				Assert.Equal("Selezionare il tipo di installazione.", s.Avanti());
				Assert.Same(s.Pagina("pageTipoInstallazione"), s.W.SelectedPage);

				s.Get<RadioButton>("rbTipoInstEFISCALI").Checked = true;
				s.Avanti();
				Assert.Same(s.Pagina("pageTipoIntegrazioneEFiscali"), s.W.SelectedPage);
				s.W.Back();
				s.Get<RadioButton>("rbTipoInstESIGIP").Checked = true;
				s.Avanti();
				Assert.Same(s.Pagina("pageTipoIntegrazioneESigip"), s.W.SelectedPage);
				Assert.True(s.Get<RadioButton>("rbStandAlone").Checked);

				s.Avanti();
				TextBox dirScript = s.Get<TextBox>("txtDirScript");
				dirScript.Text = "";
				Assert.Equal("Selezionare la directory degli script.", s.Avanti());
				dirScript.Text = Path.Combine(a.Script, "manca");
				Assert.Equal("Directory " + dirScript.Text + " inesistente.", s.Avanti());
				// Temp exists but holds no scripts, so the page stays with "Directory errata".
				dirScript.Text = a.Temp;
				Assert.Equal("Directory errata: " + a.Temp, s.Avanti());
				Assert.Same(s.Pagina("pageDirectory"), s.W.SelectedPage);
				dirScript.Text = a.Script;
				Assert.Null(s.Avanti());
				Assert.Same(s.Pagina("pageConnectDB"), s.W.SelectedPage);
				// Accepting the directory also sets strPathLog, and that folder must exist.
				Assert.True(Directory.Exists(s.Get<string>("strPathLog")));

				// Back revisits the pages in reverse order, down to the welcome page.
				foreach (string pagina in new[] { "pageDirectory", "pageTipoIntegrazioneESigip", "pageTipoInstallazione", "pageWelcome" })
				{
					s.W.Back();
					Assert.Same(s.Pagina(pagina), s.W.SelectedPage);
				}
				// Cancel is a private button of the wizard; afterwards the form must be disposed
				// or hidden.
				Sessione.Campo<Button>(s.W, "buttonCancel").PerformClick();
				Sessione.Pump();
				Assert.True(s.F.IsDisposed || !s.F.Visible);
			}
		}
	}
}
