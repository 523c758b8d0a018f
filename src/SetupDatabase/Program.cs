/*
 * Entry point of a Windows Forms database setup tool, which also holds the shared names for
 * databases, menu modes, default-data states and logins. Main attaches to the parent console so
 * text output is visible when the tool is started from a command prompt. It then builds the
 * options from the startup path and the arguments, and either prints help and exits or echoes the
 * command line and runs the main form. The echoed text comes from the parameter file when PARFILE
 * is set, and otherwise from the process command line with the executable removed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace SetupDatabase
{
	static class Program
	{
		[System.Runtime.InteropServices.DllImport("kernel32.dll")]
		static extern bool AttachConsole(int dwProcessId);
		private const int ATTACH_PARENT_PROCESS = -1;

		public static string strAppPath = string.Empty;

		public static string DefaultDatabaseESASession = "ESASession";
		public static string DefaultDatabaseeSESSIONI = "eSESSIONI";
		public static string DefaultDatabaseeSYS = "eSYS";
		public static string DefaultDatabaseESAFramework = "ESAFramework";
		public static string DefaultDatabaseOrtemsUsr = "DBUSR";
		public static string DefaultDatabaseOrtemsConf = "CONF";
		public static string DefaultDatabaseOrtemsEnv = "ENV";

		public static class TipoDatabase
		{
			/// <summary>
			/// These fields copy the Default values when TipoDatabase is initialized, so later
			/// changes to the Default fields do not reach them.
			/// </summary>
			public static string ESASession = DefaultDatabaseESASession;
			public static string ESAFramework = DefaultDatabaseESAFramework;
			public static string eSESSIONI = DefaultDatabaseeSESSIONI;
			public static string eSYS = DefaultDatabaseeSYS;
			public static string eSigip = "eSigip";
			public static string eFiscali = "eFiscali";
			public static string eSigipOrtemsEnv = "ORTEnv";
			public static string eSigipOrtemsConf = "ORTConf";
			public static string eSigipOrtemsUsr = "ORTDBUsr";
		}
		public static class TipoMenu
		{
			public static string Ready = "Ready";
			public static string Full = "Full";
		}
		public static class DefaultData
		{
			public static string None = "Assenti";
			public static string Done = "Presenti";
			public static string ToUpdate = "Carica/Aggiorna";
		}
		public static string MESSAGE_CAPTION = "Setup DataBase";

		public static string ELOGIN_USER = "elogin";
		public static string LOGIN_USER = "login";

		public const string DEFAULT_EFISCALI_LOGIN = "eFiscaliDB";
		/// <summary>
		/// This is null when the DefaultEFiscaliPwd key is missing from the application settings.
		/// </summary>
		public static readonly string DEFAULT_EFISCALI_PWD = System.Configuration.ConfigurationManager.AppSettings["DefaultEFiscaliPwd"];
		public const string DEFAULT_WEBSERVICE_SERVER = "localhost";

		public const string ACQCLIENT_DIRECTORY = "AcqClient";

		public static string SPACE = " ";

		public const string DefaultCodeAppESigip = "eSigip";
		public const string DefaultDescrAppESigip = "Applicazione eSigip";
		public const string DefaultDatabaseESigip = "eSigip";

		public const string DefaultCodeAppEFiscali = "eFiscali";
		public const string DefaultDescrAppEFiscali = "Applicazione eFiscali";
		public const string DefaultDatabaseEFiscali = "eFiscali";

		public const string DefaultStartConverter = "startconverter.exe";

		public const string UpdateToolsDirectory = "UpdateTools";
		public const string UpdateToolsFilesDirectory = "UpdateToolsFiles";

		[STAThread]
		static void Main(params string[] args)
		{
			// The return value is ignored, so without a parent console the Console writes below
			// have nowhere visible to go.
			AttachConsole(ATTACH_PARENT_PROCESS);

			SetupDatabaseOptions options = new SetupDatabaseOptions(Application.StartupPath, args);
			// Help is checked before any form is created, so a help request never opens the UI.
			if (!string.IsNullOrEmpty(options.HELP))
			{
				PrintHelp(options);
				return;
			}
			Console.WriteLine("Parametri riga di comando:" + "\n" + GetCommandLine(options));

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new frmMain(options));
		}

		private static void PrintHelp(SetupDatabaseOptions options)
		{
			String name = Assembly.GetExecutingAssembly().GetName().Name;
			Console.WriteLine(Environment.NewLine);
			Console.WriteLine("Uso: {0}", name);
			Console.WriteLine(Environment.NewLine);
			foreach (String line in options.GetOptionsHelp())
			{
				Console.WriteLine(line);
			}
		}

		private static string GetCommandLine(SetupDatabaseOptions options)
		{
			if (options.PARFILE == null)
				return GetCommandLineFromEnvironment();
			else
				return GetCommandLineFromFile(options);
		}

		private static string GetCommandLineFromFile(SetupDatabaseOptions options)
		{
			string commandline = null;
			// If the file is missing this returns null, and Main then prints only the heading.
			if ((options.PARFILE != null) && File.Exists(options.PARFILE))
			{
				using (StreamReader file = new StreamReader(options.PARFILE))
				{
					commandline = file.ReadToEnd();
					// Line breaks become spaces so the file reads as one command line; each CRLF
					// turns into two spaces.
					commandline = commandline.Replace("\r", SPACE);
					commandline = commandline.Replace("\n", SPACE);
					file.Close();
				};
			};
			return commandline;
		}

		/// <summary>
		/// Drops the first token, which is the executable path, and a quoted path keeps its spaces.
		/// For "\"C:\My App\x.exe\" -a b" the loop stops at the space after the closing quote, and
		/// the method returns "-a b". With no unquoted space, i reaches the length and the result
		/// is empty.
		/// </summary>
		private static string GetCommandLineFromEnvironment()
		{
			string commandline = string.Empty;
			bool virgolette = false;
			string s = string.Empty;
			int i = 0;
			commandline = Environment.CommandLine.Trim();
			for (i = 0; i < commandline.Length; i++)
			{
				s = commandline.Substring(i, 1);
				if (s == "\"")
				{
					virgolette = !virgolette;
					continue;
				};
				if (!virgolette && (s == SPACE))
				{
					break;
				};
			};
			commandline = commandline.Substring(i);
			return commandline.Trim();
		}

		/// <summary>
		/// Use this overload when only the value matters and not whether the option was present.
		/// </summary>
		private static string GetCommandLinePar(string commandline, string par)
		{
			bool bDummy = false;
			return GetCommandLinePar(commandline, par, ref bDummy);
		}

		/// <summary>
		/// An unquoted '-' or '/' starts an option name, and the name is built one character at a
		/// time until it equals par. The characters after that, up to the next unquoted space,
		/// become the value; quotes toggle state and are dropped. For "-DBserver1 -U sa" with par
		/// "DB", the result is "server1". A later match resets strPar, so the last occurrence wins.
		/// </summary>
		private static string GetCommandLinePar(string commandline, string par, ref bool bExist)
		{
			int i = 0;
			string s = string.Empty;
			bool bOption = false;
			bool bStart = false;
			bool bStartVirgolette = false;
			string strOption = string.Empty;
			string strPar = string.Empty;
			bExist = false;
			for (i = 0; i < commandline.Length; i++)
			{
				s = commandline.Substring(i, 1);
				if (s == "\"")
				{
					bStartVirgolette = !bStartVirgolette;
					continue;
				};
				if ((s == SPACE) && !bStartVirgolette)
				{
					bOption = false;
					bStart = false;
					strOption = string.Empty;
					continue;
				};
				if ((s == "-") || (s == "/"))
				{
					if (!bStartVirgolette)
					{
						bOption = true;
						bStart = false;
						strOption = string.Empty;
						continue;
					};
				};
				if (bOption && !bStart)
				{
					strOption = strOption + s;
					// Matching is by prefix, so "-DBX" with par "DB" gives the value "X". bExist
					// is set even when the value is empty.
					bStart = (strOption == par);
					if (bStart)
					{
						bExist = true;
						strPar = string.Empty;
					};
					continue;
				};
				if (bOption && bStart)
				{
					strPar = strPar + s;
				};
			};
			return strPar;
		}
	} // END Program
} // END NameSpace
