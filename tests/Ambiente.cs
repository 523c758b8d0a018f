/*
 * Test helpers that drive the setup wizard from start to end. Ambiente gives each test its own
 * folder tree under the base directory and copies the .sql scripts from the data folder into it.
 * It also sets two environment variables and offers sa connections, single-value queries and
 * GO-split script execution through SqlUtil. Sessione opens the main form and pumps its message
 * loop. A 100 ms timer answers message boxes and registered dialogs and records the message texts,
 * and reflection reaches private controls by field name. Processo runs an executable under mono
 * and captures its standard output.
 */
extern alias app;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EsaWizard.Controls;
using SetupDatabase;
using Xunit;
using OleDbConnection = app::System.Data.OleDb.OleDbConnection;

namespace SetupDatabase.Tests
{
	/// <summary>Server del sostituto di SQL Server, cartelle di installazione e script di una prova.</summary>
	public sealed class Ambiente
	{
		public static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
		/// <summary>
		/// Three levels above the base directory: with a base of /p/tests/bin/Debug/ the three ..
		/// steps climb to /p, giving /p/data.
		/// </summary>
		public static readonly string Dati = Path.GetFullPath(Path.Combine(Base, "../../../data"));
		public const string Password = "Prova.123";
		/// <summary>
		/// Server defaults to SRVTEST; the other fields are set once in the constructor and stay
		/// fixed for the instance.
		/// </summary>
		public readonly string Root, Server = "SRVTEST", Temp, Script, PathESigip, PathOrtems, PathEFiscali;

		public Ambiente()
		{
			// A new GUID in N format (32 hex digits) for each instance, so each test writes into
			// its own folder under prove.
			Root = Path.Combine(Base, "prove", Guid.NewGuid().ToString("N"));
			Temp = Crea("temp");
			PathESigip = Crea("esigip");
			PathOrtems = Crea("ortems");
			PathEFiscali = Crea("efiscali");
			Script = Crea("Script");
			// An empty folder for this server under sql, which is the same root published in the
			// first environment variable below.
			Directory.CreateDirectory(Path.Combine(Root, "sql", Server));
			foreach (string f in Directory.GetFiles(Path.Combine(Dati, "Script"), "*.sql", SearchOption.AllDirectories))
			{
				// Keeps the path relative to data/Script: for data/Script/a/b.sql the part after
				// the source root, /a/b.sql, is appended to Script, and the next line recreates
				// the subfolder.
				string dest = Script + f.Substring(Path.Combine(Dati, "Script").Length);
				Directory.CreateDirectory(Path.GetDirectoryName(dest));
				File.Copy(f, dest);
			}
			string configAdmin = Path.Combine(Base, "../ConfigAdmin/BelriVel.eSigip.ConfigAdmin.exe");
			Directory.CreateDirectory(Path.Combine(PathESigip, "bin"));
			// The ConfigAdmin executable is copied only if it exists next to the build output;
			// otherwise esigip/bin stays empty.
			if (File.Exists(configAdmin))
				File.Copy(configAdmin, Path.Combine(PathESigip, "bin/BelriVel.eSigip.ConfigAdmin.exe"));
			// These variables are process-wide and every constructor sets them, so the last
			// Ambiente created decides what later readers and child processes see.
			Environment.SetEnvironmentVariable("SQLSTANDIN_ROOT", Path.Combine(Root, "sql"));
			Environment.SetEnvironmentVariable("SQLSTANDIN_SA_PASSWORD", Password);
		}

		string Crea(string nome)
		{
			string path = Path.Combine(Root, nome);
			Directory.CreateDirectory(path);
			return path;
		}

		public SetupDatabaseOptions Opzioni()
		{
			// Built from the base directory with no arguments, then every path is redirected into
			// this instance's tree; each call returns a new object.
			SetupDatabaseOptions o = new SetupDatabaseOptions(Base, new string[0]);
			o.PathScript = Script;
			o.PathTemp = Temp;
			o.PathESigip = PathESigip;
			o.PathOrtems = PathOrtems;
			o.PathEFiscali = PathEFiscali;
			o.DBSessioni = "eSESSIONI";
			return o;
		}

		public OleDbConnection Connetti(string db = null, string server = null)
		{
			OleDbConnection con = new OleDbConnection();
			string err = string.Empty;
			// Fails the test with SqlUtil's error text if the sa login is refused; when server is
			// null, Server is used.
			Assert.True(SqlUtil.ConnectSQLServer(ref con, server ?? Server, "sa", Password, false, ref err), err);
			// With a database name the caller gets whatever ChangeDatabase returns; with null the
			// server-level connection is returned.
			return db == null ? con : SqlUtil.ChangeDatabase(con, db);
		}

		public DataTable Query(string db, string sql)
		{
			OleDbConnection con = Connetti(db);
			DataTable dt;
			string err = string.Empty;
			Assert.True(SqlUtil.OpenDataTable(ref con, out dt, sql, ref err), err);
			SqlUtil.DisconnectSQLServer(ref con);
			return dt;
		}

		public string Valore(string db, string sql)
		{
			DataTable dt = Query(db, sql);
			// First column of the first row as a string, or null when the query returns no rows.
			return dt.Rows.Count == 0 ? null : Convert.ToString(dt.Rows[0][0]);
		}

		public bool Esiste(string db)
		{
			OleDbConnection con = Connetti();
			bool esiste = SqlUtil.ExistDatabase(con, db);
			SqlUtil.DisconnectSQLServer(ref con);
			return esiste;
		}

		/// <summary>Esegue i batch separati da GO sulla stessa connessione (es. i database di E/ in data/E).</summary>
		public void Esegui(string db, string sql, string server = null)
		{
			OleDbConnection con = Connetti(db, server);
			string err = string.Empty;
			SqlUtil.ExtendedScriptSqlError ext = SqlUtil.ExtendedScriptSqlError.NO_EXT_ERROR;
			// {SERVER} is always replaced with Server, even when another server is given. For
			// "CREATE ...\nGO\nINSERT ..." the split yields two batches, and pieces that are only
			// whitespace are skipped.
			foreach (string batch in sql.Replace("{SERVER}", Server).Split(new[] { "\nGO" }, StringSplitOptions.RemoveEmptyEntries))
				if (batch.Trim().Length > 0)
					Assert.True(SqlUtil.ExecCommand(con, con.Database, Opzioni(), false, batch, ref err, ref ext), err + "\n" + batch);
			SqlUtil.DisconnectSQLServer(ref con);
		}

		public void CreaDatabaseE()
		{
			// A null database runs the creation script at server level.
			Esegui(null, File.ReadAllText(Path.Combine(Dati, "E/01_CreaDatabaseE.sql")));
		}
	}

	/// <summary>Una sessione del wizard: la finestra, i messaggi mostrati e le risposte ai dialoghi modali.</summary>
	public sealed class Sessione : IDisposable
	{
		/// <summary>
		/// Flags used by every reflection lookup, so that private instance members of the form and
		/// its controls are reachable.
		/// </summary>
		const BindingFlags Tutti = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		public readonly frmMain F;
		public readonly Wizard W;
		public readonly List<string> Messaggi = new List<string>();
		/// <summary>
		/// Every message box gets OK by default; a test can replace this to choose the answer by
		/// message text.
		/// </summary>
		public Func<string, DialogResult> Risposta = testo => DialogResult.OK;
		/// <summary>
		/// Keyed by form type name; each action runs only once, because its entry is removed when
		/// the dialog is first seen.
		/// </summary>
		public readonly Dictionary<string, Action<Form>> Dialoghi = new Dictionary<string, Action<Form>>();
		/// <summary>
		/// Set by a failing dialog action, with a later failure overwriting an earlier one; Dispose
		/// rethrows it.
		/// </summary>
		public Exception Errore;
		/// <summary>
		/// A Windows Forms timer ticks on the UI thread, also inside a modal dialog's message loop,
		/// which lets it close modals.
		/// </summary>
		readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };

		public Sessione(SetupDatabaseOptions opzioni)
		{
			F = new frmMain(opzioni);
			F.Show();
			W = Get<Wizard>("wizardSetup");
			timer.Tick += ChiudiModali;
			timer.Start();
			// Gives the shown form time to process its startup messages before the caller acts.
			Pump();
		}

		void ChiudiModali(object sender, EventArgs e)
		{
			// ToArray takes a snapshot, so the open-forms collection can change while forms are
			// being closed.
			foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
			{
				Action<Form> azione;
				if (f == F || !f.Visible)
					continue;
				// Message boxes are recognized by their runtime type name and their text is read
				// from the private msgbox_text field. Setting DialogResult closes the modal with
				// the chosen answer.
				if (f.GetType().Name == "MessageBoxForm")
				{
					string testo = (string)f.GetType().GetField("msgbox_text", Tutti).GetValue(f);
					Messaggi.Add(testo);
					f.DialogResult = Risposta(testo);
				}
				else if (Dialoghi.TryGetValue(f.GetType().Name, out azione))
				{
					// Removed before the action is posted, so later ticks every 100 ms while the
					// dialog is open do not queue it again.
					Dialoghi.Remove(f.GetType().Name);
					// BeginInvoke runs the action after this tick returns. On an exception the
					// error is stored and the dialog is cancelled, so the test does not hang on an
					// open modal.
					f.BeginInvoke((Action)(() =>
					{
						try { azione(f); }
						catch (Exception ex) { Errore = ex; f.DialogResult = DialogResult.Cancel; }
					}));
				}
			}
		}

		public static T Campo<T>(object o, string nome)
		{
			// Walks up the base types because GetField does not return private fields declared on
			// a base class. Throws MissingFieldException when no type in the chain has the field.
			for (Type t = o.GetType(); t != null; t = t.BaseType)
				if (t.GetField(nome, Tutti) != null)
					return (T)t.GetField(nome, Tutti).GetValue(o);
			throw new MissingFieldException(o.GetType().Name, nome);
		}

		public static object Esegui(object o, string nome, params object[] args)
		{
			// Only the runtime type is searched, and the name must not match several overloads, or
			// GetMethod throws.
			return o.GetType().GetMethod(nome, Tutti).Invoke(o, args);
		}

		public T Get<T>(string nome) { return Campo<T>(F, nome); }
		public object Chiama(string nome, params object[] args) { return Esegui(F, nome, args); }
		public WizardPage Pagina(string nome) { return Get<WizardPage>(nome); }
		public DataGridView Griglia { get { return Get<DataGridView>("dgvApplication"); } }

		public static void Pump(int ms = 50)
		{
			// Processes messages for at least ms milliseconds with 5 ms sleeps; the do-while runs
			// once even for zero.
			DateTime fine = DateTime.Now.AddMilliseconds(ms);
			do { Application.DoEvents(); Thread.Sleep(5); } while (DateTime.Now < fine);
		}

		public bool Attendi(Func<bool> condizione, int secondi = 120)
		{
			DateTime fine = DateTime.Now.AddSeconds(secondi);
			// Pumps in 100 ms slices until the condition holds or the deadline passes; the final
			// check decides the result.
			while (!condizione() && DateTime.Now < fine)
				Pump(100);
			return condizione();
		}

		/// <summary>Avanti: restituisce il primo messaggio mostrato (null se nessuno).</summary>
		public string Avanti()
		{
			// Messages recorded before this step: if 3 existed and Next raised one, Messaggi[3] is
			// returned.
			int n = Messaggi.Count;
			W.Next();
			Pump();
			return Messaggi.Count > n ? Messaggi[n] : null;
		}

		public void Clic(string bottone)
		{
			Get<Button>(bottone).PerformClick();
			Pump();
		}

		/// <summary>Dalla pagina di benvenuto alla pagina dei database di sistema.</summary>
		public void FinoADatabaseSys(Ambiente a, string tipo = "ESIGIP", bool integratoE = false, bool ortems = false)
		{
			// The first step leaves the welcome page; "rbTipoInst" plus tipo selects the
			// installation type.
			Avanti();
			Get<RadioButton>("rbTipoInst" + tipo).Checked = true;
			Avanti();
			if (integratoE)
				Get<RadioButton>(tipo == "ESIGIP" ? "rbIntegratoConE" : "rbIntegratoConEEFiscali").Checked = true;
			Get<CheckBox>("checkOrtems").Checked = ortems;
			Avanti();
			Assert.Same(Pagina("pageDirectory"), W.SelectedPage);
			Avanti();
			// Connection page: server, sa user and the shared password; the step must raise no
			// message.
			Get<ComboBox>("cmbDBServer").Text = a.Server;
			Get<TextBox>("txtUser").Text = "sa";
			Get<TextBox>("txtPwd").Text = Ambiente.Password;
			Assert.Null(Avanti());
			Assert.Same(Pagina("pageDatabaseSys"), W.SelectedPage);
		}

		/// <summary>Dalla pagina di benvenuto alla pagina dei database applicativi.</summary>
		public void FinoADatabaseApp(Ambiente a, string tipo = "ESIGIP", bool integratoE = false, bool ortems = false, Action<Sessione> suDatabaseSys = null)
		{
			FinoADatabaseSys(a, tipo, integratoE, ortems);
			if (suDatabaseSys != null)
				suDatabaseSys(this);
			// The message from leaving the system-database page becomes the assertion text if
			// pageDatabaseApp is not reached.
			string messaggio = Avanti();
			Assert.True(W.SelectedPage == Pagina("pageDatabaseApp"), messaggio);
		}

		/// <summary>Valore di una cella come lo scrive l'utente: chiude prima la modifica in corso.</summary>
		public void Cella(DataGridViewRow row, string colonna, object valore)
		{
			// Commits any pending edit first, so it cannot overwrite the value written directly
			// into the cell.
			Griglia.EndEdit();
			row.Cells[colonna].Value = valore;
		}

		/// <summary>Nuova azienda E/Manufacturing nella griglia ("Nuova azienda").</summary>
		public DataGridViewRow NuovaAzienda(string codice, string database, string descrizione = "Azienda di prova")
		{
			// Reuses the first row with an empty company code, such as the grid's blank new row;
			// otherwise btnNewRow adds a row and the last one is taken.
			DataGridViewRow row = Griglia.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Cells["colCodAzienda"].Value == null);
			if (row == null)
			{
				Clic("btnNewRow");
				row = Griglia.Rows[Griglia.Rows.Count - 1];
			}
			Cella(row, "colCodAzienda", codice);
			Cella(row, "colDescAzienda", descrizione);
			Cella(row, "colDBAzienda", database);
			return row;
		}

		/// <summary>Riepilogo, esecuzione fino al termine; restituisce l'esito mostrato.</summary>
		public string Installa()
		{
			string messaggio = Avanti();
			Assert.True(W.SelectedPage == Pagina("pageCheck"), messaggio);
			// This Next, from pageCheck, starts the installation; the code then waits up to 120 s
			// for the final progress text.
			W.Next();
			Assert.True(Attendi(() => Get<Label>("labelProgress").Text == "Installazione terminata."), "installazione non terminata");
			return Get<Label>("labEsito").Text;
		}

		public void Dispose()
		{
			// The timer is stopped before the form is disposed, pending messages are pumped, and
			// any dialog error is rethrown wrapped.
			timer.Stop();
			F.Dispose();
			Pump();
			if (Errore != null)
				throw new Exception("Errore in un dialogo", Errore);
		}
	}

	public static class Processo
	{
		public static string Esegui(string exe, string argomenti, out int codice, bool senzaDisplay = false)
		{
			// The exe path is quoted for mono; only standard output is redirected.
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + argomenti) { UseShellExecute = false, RedirectStandardOutput = true };
			if (senzaDisplay)
				psi.EnvironmentVariables.Remove("DISPLAY");
			using (Process p = Process.Start(psi))
			{
				// Reading the output to the end before waiting keeps a full pipe from blocking the
				// child; over 60 s fails the test.
				string output = p.StandardOutput.ReadToEnd();
				Assert.True(p.WaitForExit(60000));
				codice = p.ExitCode;
				return output;
			}
		}
	}
}
