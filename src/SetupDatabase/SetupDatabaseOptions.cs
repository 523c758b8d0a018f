/*
 * Turns the process command line, or a parameter file named on it, into typed setup settings, and
 * fills the gaps from the application configuration file, the Windows registry, the temp folder
 * and a text file beside the executable. The two-argument constructor reads the argument text
 * once. It then walks every Token value in declaration order: GetCommandLinePar extracts the
 * token's value, the raw text goes into options, and a property setter validates or defaults it.
 * After that loop the Initialize helpers set the script path, the registry database server and
 * session database, the temp path and the setup-file paths. The raw values stay readable through
 * the uppercase token properties, and GetOptionsHelp builds help text from the same token set.
 */
namespace SetupDatabase
{
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Classe per la gestione della linea di comando.
    /// <para>-XPATHINSTALLAZIONE : percorso installazione applicazione che richiede aggiornamento della base dati (es. %XPATHESIGIP%).</para>
    /// <para>-XPATHEFISCALI : percorso installazione E/fiscali.</para>
    /// <para>-XPATHESIGIP : percorso installazione E/manufacturing.</para>
    /// <para>-XPATHORTEMS : percorso installazione setup configurazione BDE per Ortems (es. %XPATHESIGIP%\Utility\CONFBDE).</para>
    /// <para>-XPRGTORUN : percorso file setup configurazione BDE per Ortems (es. %XPATHESIGIP%\Utility\CONFBDE\Setup.exe).</para>
    /// <para>-XPATHSCRIPT : percorso installazione directory script di database da eseguire.</para>
    /// <para>-XORTEMS740 : 1 = versione 740 di Ortems da gestire.</para>
    /// <para>-MODIFYEFISCALI3 : codice temporaneo per eFiscali3.</para>
    /// <para>-XREBOOT : invocato dopo reboot del sistema.</para>
    /// <para>-XLOGIN_US : user per autenticazione al server di database.</para>
    /// <para>-XLOGIN_PW : password per autenticazione al server di database.</para>
    /// <para>-XLOGIN_AUT : 0 = WindowsAuthentication ; 1 = SqlAuthentication.</para>
    /// <para>-XLOGIN_SRV : nome server di database.</para>
    /// <para>-XDEFINTEGRTYPE : tipo integrazione (default: NonDefinito). 0 = IntegratoE ; 1 = Standalone ; </para>
    /// <para>-XDEFSETUPTYPE : tipo installazione (default: NonDefinito). 0 = Comune ; 1 = DedicataESIGIP ; 2 = DedicataEFISCALI ; 3 = DedicataESIGIPClientOrtems </para>
    /// </summary>
    public class SetupDatabaseOptions
    {
        #region Costanti

        /// <summary>
        /// Folder name that the PathE setter deletes to turn the PathESigip value into a root path;
        /// Contains and Replace match it case-sensitively, and Replace deletes every occurrence,
        /// not just the last segment.
        /// </summary>
        public const string ESIGIP_DIRECTORY = "eSigip";
        /// <summary>
        /// Second name PathE deletes, after ESIGIP_DIRECTORY and with the same every-occurrence
        /// Replace, so a trailing bin folder under the install path disappears too.
        /// </summary>
        public const string ESIGIP_DLL_DIRECTORY = "bin";

        /// <summary>
        /// Key read first by InitializeEDbServer and InitializeEDbSessioni; it carries the hive
        /// name because Registry.GetValue takes a full key path rather than an opened key.
        /// </summary>
        public const string EDatabaseRegistryKey32 = @"HKEY_LOCAL_MACHINE\Software\ESA Software\e\BaseDati\";
        /// <summary>
        /// Same key under the Wow6432Node branch, read only when the first key gives null or an
        /// empty string.
        /// </summary>
        public const string EDatabaseRegistryKey64 = @"HKEY_LOCAL_MACHINE\Software\Wow6432Node\ESA Software\e\BaseDati\";

        #endregion

        #region Enumeratori

        /// <summary>
        /// Switch names; ToString of each member is matched case-insensitively against the text
        /// after '-' or '/'. The constructor handles them in this declaration order, and NONE has
        /// neither a handling branch nor a help line.
        /// </summary>
        private enum Token
        {
            // Generali
            NONE,
            HELP,
            PARFILE,
            // Xtoke
            XPATHINSTALLAZIONE,
            XPATHEFISCALI,
            XPATHESIGIP,
            XPATHORTEMS,
            XPRGTORUN,
            XPATHSCRIPT,
            XORTEMS740,
            MODIFYEFISCALI3,
            XREBOOT,
            XLOGIN_US,
            XLOGIN_PW,
            XLOGIN_AUT,
            XLOGIN_SRV,
            XDEFINTEGRTYPE,
            XDEFSETUPTYPE
        }

        /// <summary>
        /// The XDEFSETUPTYPE digits '0' to '3' map in order onto the first four members; any other
        /// text, including an empty value with no config default, gives NonDefinito.
        /// </summary>
        public enum enTipoInstallazione
        {
            Comune,
            DedicataESIGIP,
            DedicataEFISCALI,
            DedicataESIGIPClientOrtems,
            NonDefinito
        }

        #endregion

        #region Variabili

        /// <summary>
        /// Raw text of every token after parsing. The two-argument constructor adds an empty entry
        /// for each token before looking it up, so the token properties never miss a key; the
        /// parameterless constructor leaves this field null.
        /// </summary>
        private Dictionary<Token, string> options;
        // Proprietà
        private string pathInstallazione;
        private string pathEFiscali;
        private bool reboot; // obsoleto
        private string pathESigip;
        private string pathE;
        private string pathOrtems;
        private bool ortems740;
        private bool bModifyeFiscali3; // obsoleto
        private string prgEXEToRUN;
        private string server;
        private string user;
        private string password;
        private bool bWinAut;
        /// <summary>
        /// Database server name read from the registry by InitializeEDbServer; it is separate from
        /// server, which comes only from XLOGIN_SRV.
        /// </summary>
        private string regDBServer;
        /// <summary>
        /// Session database name from the registry, or Program.DefaultDatabaseeSESSIONI when
        /// neither registry key gives a value.
        /// </summary>
        private string dbSessioni;
        private string pathScript;
        /// <summary>
        /// Startup folder; the two-argument constructor stores it with a trailing backslash.
        /// PathScript and InitializeMsde build their paths from it.
        /// </summary>
        private string appPath;
        private string pathTemp;

        /// <summary>
        /// Both defaults stay NonDefinito unless the matching token, or its app setting fallback,
        /// names a known type.
        /// </summary>
        private enTipoIntegrazione defaultTipoIntegrazione = enTipoIntegrazione.NonDefinito;
        private enTipoInstallazione defaultTipoInstallazione = enTipoInstallazione.NonDefinito;
        /// <summary>
        /// These three paths are filled only by InitializeMsde and only with files that exist when
        /// it runs; an empty value means no usable entry was found.
        /// </summary>
        private string strFileSetupSSE = string.Empty;
        private string strFileSetupMSDE = string.Empty;
        private string strFileRegMSDEProtocol = string.Empty;

        #endregion

        #region Proprietà

        /// <summary>
        /// Accepts only an existing folder: null, an empty string or a path that Directory.Exists
        /// rejects is stored as string.Empty, so readers get either a real directory or empty.
        /// </summary>
        public string PathInstallazione
        {
            get { return this.pathInstallazione; }
            set
            {
                if (value != null && value.Length > 0)
                {
                    if (!Directory.Exists(value))
                    {
                        value = string.Empty;
                    }
                }
                else
                {
                    value = string.Empty;
                }
                this.pathInstallazione = value;
            }
        }

        /// <summary>
        /// Same rule as PathInstallazione: the stored value is an existing directory or
        /// string.Empty, never null.
        /// </summary>
        public string PathEFiscali
        {
            get { return this.pathEFiscali; }
            set
            {
                if (value != null && value.Length > 0)
                {
                    if (!Directory.Exists(value))
                    {
                        value = string.Empty;
                    }
                }
                else
                {
                    value = string.Empty;
                }
                this.pathEFiscali = value;
            }
        }

        /// <summary>
        /// Set from XREBOOT; true only when that value is exactly '1'.
        /// </summary>
        public bool Reboot
        {
            get { return this.reboot; }
            set { this.reboot = value; }
        }

        /// <summary>
        /// A non-empty value is stored without any existence check; a null or empty value is
        /// replaced by the install path recorded in the registry.
        /// </summary>
        public string PathESigip
        {
            get { return this.pathESigip; }
            set
            {
                string path = value;
                if (value == null || (value != null && value.Length == 0))
                {
                    try
                    {
                        // Registry.GetValue returns the given default path when the key exists but
                        // has no such value, and null when the key is missing. Convert.ToString
                        // turns that null into an empty string, and the empty string triggers the
                        // Wow6432Node lookup.
                        path = Convert.ToString(Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\ESA Software\e/sigip",
                                                                  "PercorsoInstallazione",
                                                                  @"c:\programmi\e\exe\esigip"));
                        // alcune versioni vecchie di esigip hanno scritto solo nella parte 32 bit, controllo anche se
                        // devo cercare sotto wow6432node
                        if (path == null || (path != null && path.Length == 0))
                            path = Convert.ToString(Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Wow6432Node\ESA Software\e/sigip",
                                                                     "PercorsoInstallazione",
                                                                     @"c:\programmi\e\exe\esigip"));
                    }
                    catch
                    {
                        // If either registry read throws, the original null or empty value is
                        // kept.
                        path = value;
                    }
                }
                this.pathESigip = path;
            }
        }

        /// <summary>
        /// Derives a root folder from an install path. For example, C:\e\exe\eSigip\bin\ becomes
        /// C:\e\exe\\\ after both Replace calls and C:\e\exe after the trailing-backslash loop.
        /// </summary>
        public string PathE
        {
            get
            {
                return this.pathE;
            }

            set
            {
                if (value != null)
                {
                    if (value.Contains(ESIGIP_DIRECTORY))
                    {
                        value = value.Replace(ESIGIP_DIRECTORY, string.Empty);
                    }

                    if (value.Contains(ESIGIP_DLL_DIRECTORY))
                    {
                        value = value.Replace(ESIGIP_DLL_DIRECTORY, string.Empty);
                    }

                    // Removes every trailing backslash, including the ones the deletions leave
                    // next to each other; a value made only of backslashes ends up empty.
                    while (value.EndsWith("\\"))
                    {
                        value = value.Remove(value.Length - 1);
                    }
                }
                else
                {
                    // Null becomes string.Empty, so PathE is never null once set.
                    value = string.Empty;
                }

                this.pathE = value;
            }
        }

        /// <summary>
        /// Same validation as PathInstallazione: only an existing directory survives, and anything
        /// else is stored as string.Empty.
        /// </summary>
        public string PathOrtems
        {
            get { return this.pathOrtems; }
            set
            {
                if (value != null && value.Length > 0)
                {
                    if (!Directory.Exists(value))
                    {
                        value = string.Empty;
                    }
                }
                else
                {
                    value = string.Empty;
                }
                this.pathOrtems = value;
            }
        }

        /// <summary>
        /// Set from XORTEMS740; true only for the exact text '1'.
        /// </summary>
        public bool Ortems740
        {
            get { return this.ortems740; }
            set { this.ortems740 = value; }
        }

        /// <summary>
        /// Set true by any non-empty MODIFYEFISCALI3 value, whatever that text is.
        /// </summary>
        public bool ModifyeFiscali3
        {
            get { return this.bModifyeFiscali3; }
            set { this.bModifyeFiscali3 = value; }
        }

        /// <summary>
        /// Keeps a path only when File.Exists finds a file there; File.Exists is false for a
        /// directory, so a folder path is stored as string.Empty as well.
        /// </summary>
        public string PrgEXEToRun
        {
            get { return this.prgEXEToRUN; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if (!File.Exists(value))
                    {
                        value = string.Empty;
                    }
                }
                else
                {
                    value = string.Empty;
                }
                this.prgEXEToRUN = value;
            }
        }

        /// <summary>
        /// Server from XLOGIN_SRV, or string.Empty when that token is absent; nothing here copies
        /// RegDBServer into it.
        /// </summary>
        public string Server
        {
            get { return this.server; }
            set { this.server = value; }
        }

        public string User
        {
            get { return this.user; }
            set { this.user = value; }
        }

        public string Password
        {
            get { return this.password; }
            set { this.password = value; }
        }

        /// <summary>
        /// True selects Windows authentication. It stays false, meaning SQL authentication, when
        /// XLOGIN_AUT is absent or cannot be read.
        /// </summary>
        public bool BWinAut
        {
            get { return this.bWinAut; }
            set { bWinAut = value; }
        }

        public string RegDBServer
        {
            get { return this.regDBServer; }
            set { this.regDBServer = value; }
        }

        public string DBSessioni
        {
            get { return this.dbSessioni; }
            set { this.dbSessioni = value; }
        }

        /// <summary>
        /// A non-empty value is stored as given, with no existence check and no separator added. An
        /// empty value is replaced by the DefaultPathScript app setting, or by AppPath plus Script,
        /// so AppPath must already be set, as the two-argument constructor does before its loop.
        /// </summary>
        public string PathScript
        {
            get { return this.pathScript; }
            set
            {

                // In this branch the field is written directly, and the incoming empty value is
                // discarded.
                if (value == null || (value != null && value.Length == 0))
                {
                    // A failure reading the configuration is treated like a missing setting and
                    // leads to the AppPath fallback below.
                    try
                    {
                        // Leggo valore dichiarato nel file di configurazione
                        pathScript = ConfigurationManager.AppSettings["DefaultPathScript"];
                    }
                    catch
                    {
                        pathScript = string.Empty;
                    }

                    if (pathScript == null || pathScript.Length == 0)
                    {
                        // Example: AppPath C:\Setup\ gives C:\Setup\Script\; an AppPath without a
                        // trailing separator gets one before Script\ is appended.
                        pathScript = AppPath;
                        // Estraggo il path dell'applicazione, se non finisce con il carattere di separazione li aggiungo.
                        if (!pathScript.EndsWith("\\"))
                        {
                            pathScript += "\\";
                        }
                        pathScript += "Script\\";
                    }
                    else
                    {
                        // A configured path also gets a trailing separator, so callers can append
                        // a script file name directly.
                        if (!pathScript.EndsWith("\\"))
                        {
                            pathScript += "\\";
                        }
                    }
                }
                else
                {
                    this.pathScript = value;
                }
            }
        }

        /// <summary>
        /// The setter stores the value unchanged; only the constructor adds the trailing backslash.
        /// </summary>
        public string AppPath
        {
            get { return appPath; }
            set { appPath = value; }
        }

        public enTipoIntegrazione DefaultTipoIntegrazione { get { return defaultTipoIntegrazione; } set { defaultTipoIntegrazione = value; } }
        public enTipoInstallazione DefaultTipoInstallazione { get { return defaultTipoInstallazione; } set { defaultTipoInstallazione = value; } }

        /// <summary>
        /// Filled by InitializePathTemporary with a trailing separator.
        /// </summary>
        public string PathTemp { get { return pathTemp; } set { pathTemp = value; } }

        public string StrFileSetupSSE { get { return strFileSetupSSE; } set { strFileSetupSSE = value; } }

        public string StrFileSetupMSDE { get { return strFileSetupMSDE; } set { strFileSetupMSDE = value; } }

        public string StrFileRegMSDEProtocol { get { return strFileRegMSDEProtocol; } set { strFileRegMSDEProtocol = value; } }

        #endregion

        #region Token

        /// <summary>
        /// Raw, unvalidated text of each token: string.Empty when the token was absent, and the
        /// word HELP when HELP was present. These properties throw on an instance from the
        /// parameterless constructor, because options is then null.
        /// </summary>
        public string NONE { get { return options[Token.NONE]; } }
        public string HELP { get { return options[Token.HELP]; } }
        public string PARFILE { get { return options[Token.PARFILE]; } }
        public string XPATHINSTALLAZIONE { get { return options[Token.XPATHINSTALLAZIONE]; } }
        public string XPATHEFISCALI { get { return options[Token.XPATHEFISCALI]; } }
        public string XPATHESIGIP { get { return options[Token.XPATHESIGIP]; } }
        public string XPATHORTEMS { get { return options[Token.XPATHORTEMS]; } }
        public string XPRGTORUN { get { return options[Token.XPRGTORUN]; } }
        public string XPATHSCRIPT { get { return options[Token.XPATHSCRIPT]; } }
        public string XORTEMS740 { get { return options[Token.XORTEMS740]; } }
        public string MODIFYEFISCALI3 { get { return options[Token.MODIFYEFISCALI3]; } }
        public string XREBOOT { get { return options[Token.XREBOOT]; } }
        public string XLOGIN_US { get { return options[Token.XLOGIN_US]; } }
        public string XLOGIN_PW { get { return options[Token.XLOGIN_PW]; } }
        public string XLOGIN_AUT { get { return options[Token.XLOGIN_AUT]; } }
        public string XLOGIN_SRV { get { return options[Token.XLOGIN_SRV]; } }
        public string XDEFINTEGRTYPE { get { return options[Token.XDEFINTEGRTYPE]; } }
        public string XDEFSETUPTYPE { get { return options[Token.XDEFSETUPTYPE]; } }

        #endregion

        #region Costruttori

        /// <summary>
        /// Only loads RegDBServer from the registry. options and the other settings keep their
        /// defaults, so the token properties and GetOptionsHelp cannot be used on an instance built
        /// this way.
        /// </summary>
        public SetupDatabaseOptions()
        {
            InitializeEDbServer();
        }

        /// <summary>
        /// applicationStartupPath must be non-empty because its last character is read. The values
        /// come from GetCommandLine, which scans the process command line or the parameter file it
        /// names.
        /// </summary>
        public SetupDatabaseOptions(string applicationStartupPath, string[] args)
        {
            // Verifico che il path termini con il carattere separatore dell'albero
            if (applicationStartupPath.Substring(applicationStartupPath.Length - 1, 1) != "\\")
            {
                // The guaranteed trailing separator lets PathScript and InitializeMsde concatenate
                // or combine names onto appPath.
                applicationStartupPath += "\\";
            }

            appPath = applicationStartupPath;

            // A fresh dictionary per instance; each loop pass first adds its token with an empty
            // value, so a token that is absent still has a key.
            options = new Dictionary<Token, string>();
            // recupero la linea di comando
            string commandLine = GetCommandLine(); 
            // Iteratore
            foreach (Token t in Enum.GetValues(typeof(Token)))
            {
                // Valorizzo campo diispositivo
                options.Add(t, string.Empty);
                // Analizzo linea di comando
                var parsed = GetCommandLinePar(commandLine, t);
                // Leggo i parametri trovati
                switch (t)
                {
                    // Any match of HELP, even with text glued after it, records the token name
                    // itself and ignores that text.
                    case Token.HELP:
                        {
                            // Se presente il parametro HELP
                            if (parsed != null && parsed.Count > 0)
                            {
                                options[Token.HELP] = Token.HELP.ToString();
                            }
                        }
                        break;
                    // This is PARFILE as found in the text actually scanned. When a parameter file
                    // was used, that text is the file's content, so the value stays empty unless
                    // the file itself contains PARFILE.
                    case Token.PARFILE:
                        {
                            // Se presente il parametro PARFILE
                            if (parsed != null && parsed.Count > 0)
                            {
                                options[Token.PARFILE] = parsed[t];
                            }
                        }
                        break;
                    // Each path case stores the raw text before sending it through the validating
                    // setter, so XPATHINSTALLAZIONE keeps what was typed while PathInstallazione
                    // may be emptied.
                    case Token.XPATHINSTALLAZIONE:
                        {
                            // Se presente il parametro XPATHINSTALLAZIONE
                            if (parsed != null && parsed.Count > 0)
                            {
                                options[Token.XPATHINSTALLAZIONE] = parsed[t];
                            }

                            // Runs even when the token is absent, which puts string.Empty in
                            // PathInstallazione.
                            this.PathInstallazione = options[Token.XPATHINSTALLAZIONE];
                        }
                        break;
                    case Token.XPATHEFISCALI:
                        {
                            // Se presente il parametro XPATHEFISCALI
                            if (parsed != null && parsed.Count > 0)
                            {
                                options[Token.XPATHEFISCALI] = parsed[t];
                            }

                            // As above: an absent or non-existent folder leaves PathEFiscali
                            // empty.
                            this.PathEFiscali = options[Token.XPATHEFISCALI];
                        }
                        break;
                    case Token.XPATHESIGIP:
                        {
                            // Se presente il parametro XPATHESIGIP
                            if (parsed != null && parsed.Count > 0)
                            {
                                options[Token.XPATHESIGIP] = parsed[t];
                            }

                            // With no XPATHESIGIP this resolves the path from the registry, so
                            // PathE below is derived from that registry path.
                            this.PathESigip = options[Token.XPATHESIGIP];
                            // PathE reads the already resolved PathESigip, so this assignment must
                            // follow the one above.
                            this.PathE = this.PathESigip;
                        }
                        break;
                    case Token.XPATHORTEMS:
                        {
                            // Se presente il parametro XPATHORTEMS
                            if (parsed != null && parsed.Count > 0)
                            {
                                options[Token.XPATHORTEMS] = parsed[t];
                            }

                            // Runs for every instance; a missing folder gives string.Empty.
                            this.PathOrtems = options[Token.XPATHORTEMS];
                        }
                        break;
                    case Token.XPATHSCRIPT:
                        {
                            // Se presente il parametro XPATHSCRIPT
                            if (parsed != null && parsed.Count > 0)
                            {
                                options[Token.XPATHSCRIPT] = parsed[t];
                            }

                            // Runs even for an empty value, which makes the setter choose the
                            // configured default or AppPath plus Script.
                            this.PathScript = options[Token.XPATHSCRIPT];
                        }
                        break;
                    case Token.XPRGTORUN:
                        {
                            // Se presente il parametro XPRGTORUN
                            if (parsed != null && parsed.Count > 0)
                            {
                                options[Token.XPRGTORUN] = parsed[t];
                            }

                            // A missing or directory path becomes string.Empty in PrgEXEToRun,
                            // while XPRGTORUN still shows the raw text.
                            this.PrgEXEToRun = options[Token.XPRGTORUN];
                        }
                        break;
                    case Token.XORTEMS740:
                        {
                            // Se presente il parametro XORTEMS740
                            if (parsed != null && parsed.Count > 0)
                            {
                                options[Token.XORTEMS740] = parsed[t];
                            }

                            // Only '0' and '1' are understood; for example 'true' or '2' leave
                            // false.
                            bool bort740 = false;

                            if (!string.IsNullOrEmpty(options[Token.XORTEMS740]))
                            {
                                switch (options[Token.XORTEMS740])
                                {
                                    case "0":
                                        bort740 = false;
                                        break;
                                    case "1":
                                        bort740 = true;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            this.Ortems740 = bort740;
                        }
                        break;
                    case Token.MODIFYEFISCALI3:
                        {
                            // Se presente il parametro MODIFYEFISCALI3
                            if (parsed != null && parsed.Count > 0)
                            {
                                options[Token.MODIFYEFISCALI3] = parsed[t];
                            }

                            // Presence alone is not enough. A bare MODIFYEFISCALI3 switch parses
                            // to an empty value and gives false; only glued text, for example
                            // MODIFYEFISCALI3x, gives true.
                            bool bmod3 = false;

                            if (!string.IsNullOrEmpty(options[Token.MODIFYEFISCALI3]))
                            {
                                bmod3 = true;
                            }

                            this.ModifyeFiscali3 = bmod3;
                        }
                        break;
                    case Token.XREBOOT:
                        {
                            // Se presente il parametro XREBOOT
                            if (parsed != null && parsed.Count > 0)
                            {
                                options[Token.XREBOOT] = parsed[t];
                            }

                            // Same reading as XORTEMS740: only '1' gives true, and any other text
                            // or an absent token gives false.
                            bool breb = false;

                            if (!string.IsNullOrEmpty(options[Token.XREBOOT]))
                            {
                                switch (options[Token.XREBOOT])
                                {
                                    case "0":
                                        breb = false;
                                        break;
                                    case "1":
                                        breb = true;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            this.Reboot = breb;
                        }
                        break;
                    case Token.XLOGIN_US:
                        {
                            // Se presente il parametro XLOGIN_US
                            if (parsed != null && parsed.Count > 0)
                            {
                                options[Token.XLOGIN_US] = parsed[t];
                            }

                            // Absent and empty both give string.Empty, so User is never null after
                            // construction.
                            if (!string.IsNullOrEmpty(options[Token.XLOGIN_US]))
                            {
                                this.User = options[Token.XLOGIN_US];
                            }
                            else
                            {
                                this.User = string.Empty;
                            }
                        }
                        break;
                    case Token.XLOGIN_PW:
                        {
                            // Se presente il parametro XLOGIN_PW
                            if (parsed != null && parsed.Count > 0)
                            {
                                options[Token.XLOGIN_PW] = parsed[t];
                            }

                            // Same rule for the password: an absent or empty value becomes
                            // string.Empty.
                            if (!string.IsNullOrEmpty(options[Token.XLOGIN_PW]))
                            {
                                this.Password = options[Token.XLOGIN_PW];
                            }
                            else
                            {
                                this.Password = string.Empty;
                            }
                        }
                        break;
                    case Token.XLOGIN_AUT:
                        {
                            // Se presente il parametro XLOGIN_AUT
                            if (parsed != null && parsed.Count > 0)
                            {
                                options[Token.XLOGIN_AUT] = parsed[t];
                            }

                            // provo a interpretare il dato passato
                            if (!string.IsNullOrEmpty(options[Token.XLOGIN_AUT]))
                            {
                                // 0 = Windows Authentication ; 1 = Sql Authentication
                                if (options[Token.XLOGIN_AUT] == "0")
                                {
                                    // windows  authentication
                                    this.BWinAut = true;
                                }
                                else if (options[Token.XLOGIN_AUT] == "1")
                                {
                                    // '1' is the only other exact value understood before the
                                    // Boolean fallback below.
                                    this.BWinAut = false;
                                }
                                else
                                {

                                    // Other text is parsed as a Boolean with the meaning inverted:
                                    // 'true' selects SQL authentication and 'false' Windows. Text
                                    // that does not parse leaves BWinAut unchanged.
                                    bool bwinaut;
                                    if (Boolean.TryParse(options[Token.XLOGIN_AUT], out bwinaut))
                                    {
                                        this.BWinAut = !bwinaut;
                                    }
                                }
                            }
                        }
                        break;
                    case Token.XLOGIN_SRV:
                        {
                            // Se presente il parametro XLOGIN_SRV
                            if (parsed != null && parsed.Count > 0)
                            {
                                options[Token.XLOGIN_SRV] = parsed[t];
                            }

                            // An absent server gives string.Empty rather than any registry value.
                            if (!string.IsNullOrEmpty(options[Token.XLOGIN_SRV]))
                            {
                                this.Server = options[Token.XLOGIN_SRV];
                            }
                            else
                            {
                                this.Server = string.Empty;
                            }
                        }
                        break;
                    case Token.XDEFINTEGRTYPE:
                        {
                            // Se presente il parametro XDEFINTEGRTYPE
                            if (parsed != null && parsed.Count > 0)
                            {
                                options[Token.XDEFINTEGRTYPE] = parsed[t];
                            }

                            // An empty command-line value falls back to the DefaultIntegrationType
                            // app setting; a missing setting or a configuration error becomes
                            // string.Empty.
                            var strInt = options[Token.XDEFINTEGRTYPE];

                            if (strInt == null || (strInt != null && strInt.Length == 0))
                            {
                                try
                                {
                                    strInt = ConfigurationManager.AppSettings["DefaultIntegrationType"] ?? string.Empty;
                                }
                                catch
                                {
                                    strInt = string.Empty;
                                }
                            }

                            // Accepts a digit or a name through case-sensitive CompareTo. For
                            // example, '1' or 'Standalone' gives StandAlone, while 'standalone' in
                            // lower case gives NonDefinito.
                            if ((strInt.CompareTo("0") == 0)
                                 || (strInt.CompareTo("IntegratoE") == 0))
                            {
                                DefaultTipoIntegrazione = enTipoIntegrazione.IntegratoConE;
                            }
                            else if ((strInt.CompareTo("1") == 0)
                                      || (strInt.CompareTo("Standalone") == 0))
                            {
                                DefaultTipoIntegrazione = enTipoIntegrazione.StandAlone;
                            }
                            else
                            {
                                DefaultTipoIntegrazione = enTipoIntegrazione.NonDefinito;
                            }
                        }
                        break;
                    case Token.XDEFSETUPTYPE:
                        {
                            // Se presente il parametro XDEFSETUPTYPE
                            if (parsed != null && parsed.Count > 0)
                            {
                                options[Token.XDEFSETUPTYPE] = parsed[t];
                            }

                            // Same fallback through the DefaultSetupType app setting when the
                            // switch is empty or absent.
                            var strInst = options[Token.XDEFSETUPTYPE];

                            if (strInst == null || (strInst != null && strInst.Length == 0))
                            {
                                try
                                {
                                    strInst = ConfigurationManager.AppSettings["DefaultSetupType"] ?? string.Empty;
                                }
                                catch
                                {
                                    strInst = string.Empty;
                                }
                            }

                            // Only the digits are understood here; member names such as Comune
                            // fall through to NonDefinito.
                            if (strInst.CompareTo("0") == 0)
                            {
                                // Basi dati E Comune
                                DefaultTipoInstallazione = enTipoInstallazione.Comune;
                            }
                            else if (strInst.CompareTo("1") == 0)
                            {
                                // Esigip
                                DefaultTipoInstallazione = enTipoInstallazione.DedicataESIGIP;
                            }
                            else if (strInst.CompareTo("2") == 0)
                            {
                                // Efiscali
                                DefaultTipoInstallazione = enTipoInstallazione.DedicataEFISCALI;
                            }
                            else if (strInst.CompareTo("3") == 0)
                            {
                                // Esigip Client Ortems
                                DefaultTipoInstallazione = enTipoInstallazione.DedicataESIGIPClientOrtems;
                            }
                            else
                            {
                                DefaultTipoInstallazione = enTipoInstallazione.NonDefinito;
                            }
                        }
                        break;
                }
            }
            // These run after the loop. InitializePathScript checks the PathScript value the loop
            // already set, and the other four helpers do not read any token.
            InitializePathScript();
            InitializeEDbServer();
            InitializeEDbSessioni();
            InitializePathTemporary();
            InitializeMsde();
        }

        #endregion

        #region Metodi privati

        /// <summary>
        /// When the real command line contains PARFILE, the whole argument text is replaced by that
        /// file's content, so other switches typed beside it are not read. Otherwise the command
        /// line without the executable path is returned.
        /// </summary>
        private string GetCommandLine()
        {
            string commandLine = GetCommandLineFromEnvironment();
            var parsed = GetCommandLinePar(commandLine, Token.PARFILE);
            if (parsed != null && parsed.Count > 0)
            {
                // Errors opening or reading the file, such as a missing path, are not caught here
                // and propagate out of the constructor.
                commandLine = GetCommandLineFromFile(parsed[Token.PARFILE]);
            }

            return commandLine;
        }

        /// <summary>
        /// Reads the whole parameter file into one string so GetCommandLinePar can scan it exactly
        /// like a command line; carriage returns become Program.SPACE, the separator that ends a
        /// switch.
        /// </summary>
        private string GetCommandLineFromFile(string file)
        {
            string commandLine = null;
            using (var sr = new StreamReader(file))
            {
                commandLine = sr.ReadToEnd();
                commandLine = commandLine.Replace("\r", Program.SPACE);
                commandLine = commandLine.Replace(Environment.NewLine, Program.SPACE);
                sr.Close();
            }
            return commandLine;
        }

        /// <summary>
        /// Skips the executable path at the start of Environment.CommandLine and honours double
        /// quotes, so a quoted path containing spaces is skipped as a whole.
        /// </summary>
        private static string GetCommandLineFromEnvironment()
        {
            // Linea di comando
            string commandLine = string.Empty;
            // Se richiede di leggere un carattere tra virgolette
            bool readQuotes = false;
            // Temporaneo
            string tmp = string.Empty;
            // Iteratore
            int i = 0;
            // Recupero intera stringa comando
            commandLine = Environment.CommandLine.Trim();
            // Analizzo il percorso di installazione
            for (i = 0; i < commandLine.Length; i++)
            {
                // Carattere corrente
                tmp = commandLine.Substring(i, 1);
                // Letto carattere virgolette
                if (tmp == "\"")
                {
                    // Switch
                    readQuotes = !readQuotes;
                }
                else
                    // Se lettura percorso eseguibile finita, e non sto leggendo tra virgolette
                    if (readQuotes == false && tmp == Program.SPACE)
                    {
                        // Interrompo ciclo
                        break;
                    }
            }
            // Tolgo dalla stringa il percorso di installazione
            commandLine = commandLine.Substring(i);

            // Example: "C:\My App\setup.exe" -HELP stops at the space after the closing quote and
            // returns -HELP. With no unquoted space, i reaches the length and the result is empty.
            return commandLine.Trim();
        }

        /// <summary>
        /// Scans the text for one token and returns a dictionary that holds it only if found, with
        /// the text glued after the name as its value. For example, -XLOGIN_SRVdbhost gives dbhost,
        /// while -XLOGIN_SRV dbhost gives an empty value because the unquoted space ends the
        /// switch.
        /// </summary>
        private Dictionary<Token, string> GetCommandLinePar(string commandline, Token token)
        {
            // Iteratore
            int i = 0;
            // Stringa temporanea
            string tmp = string.Empty;
            // Tag d'inizio paramtro
            bool tag = false;
            // Flag check token
            bool equal = false;
            // Switch lettura tra virgolette
            bool setq = false;
            // Campo temporaneo per parametro cercato
            string check = string.Empty;
            // Dictionary per parametri trovati
            var parsed = new Dictionary<Token, string>();
            // Iterazione caratteri
            for (i = 0; i < commandline.Length; i++)
            {
                // Recupero prossimo carattere
                tmp = commandline.Substring(i, 1);
                // E' il carattere delle virgolette
                if (tmp.CompareTo("\"") == 0)
                {
                    // Switch
                    setq = !setq;
                }
                else
                    // E' il carattere spazio e non ho le virgolette
                    if (tmp.CompareTo(Program.SPACE) == 0 && setq == false)
                    {
                        // Disattivo tag
                        tag = false;
                        // Disattivo flag di check
                        equal = false;
                        // Azzero tmp
                        check = string.Empty;
                    }
                    else
                    {
                        // E' il carattere tag
                        if (tmp.CompareTo("-") == 0 || tmp.CompareTo("/") == 0)
                        {
                            // Se non sto leggendo una stringa tra virgolette né il nome o il valore di un parametro
                            if (setq == false && (tag == false || check.Length == 0))
                            {
                                // Attivo tag
                                tag = true;
                                // Disattivo di check
                                equal = false;
                                // Azzero tmp
                                check = string.Empty;

                                // A dash or slash starts a switch only outside quotes and before
                                // any name character has been read, so the same characters inside
                                // a value, as in srv-01 or C:/x, stay part of the value.
                                continue;
                            }
                        }
                        // Se ho trovato il token
                        if (tag == true && equal == false)
                        {
                            // Accodo a check
                            check += tmp;
                            // Cerco token
                            equal = check.Equals(token.ToString(), StringComparison.OrdinalIgnoreCase);
                            // Se trovato token
                            if (equal == true)
                            {
                                // Accodo content su dictionary
                                parsed[token] = string.Empty;
                            }
                        }
                        else
                        // Se ho token e sono sullo spazio successivo
                        if (tag == true && equal == true)
                        {
                            // Value characters are appended, spaces included while inside quotes,
                            // and the quotes themselves are dropped; for example,
                            // -XPATHSCRIPT"C:\My Scripts" yields C:\My Scripts.
                            parsed[token] += tmp;
                        }
                    }
            }
            // The match fires as soon as the collected characters equal the name, so -HELPME
            // reports HELP with value ME. A repeated switch resets the entry, so the last
            // occurrence wins. An absent token gives an empty dictionary, not null.
            return parsed;
        }

        /// <summary>
        /// Replaces a still-empty PathScript with Path.Combine of AppPath and Script; the setter
        /// stores this non-empty value as is, so this form has no trailing separator.
        /// </summary>
        private void InitializePathScript()
        {
            if (PathScript == null || (PathScript != null && PathScript.Length == 0))
            {
                PathScript = Path.Combine(AppPath, "Script");
            }          
        }

        /// <summary>
        /// If the file exists in appPath, reads it as ISO-8859-1 lines of the form name=path. The
        /// trimmed, upper-cased name picks one of StrFileSetupMSDE, StrFileRegMSDEProtocol or
        /// StrFileSetupSSE, and the path is kept only if that file exists.
        /// </summary>
        private void InitializeMsde()
        {

            StreamReader tr = null;
            string rigaLetta = string.Empty;
            string nomeFile = string.Empty;
            string pathFile = string.Empty;
            int itemp = 0;


            // Without the file, the three setup paths keep their initial string.Empty.
            if (File.Exists(Path.Combine(this.appPath, "msde_setup_info.txt")))
            {
                try
                {
                    tr = new StreamReader(Path.Combine(this.appPath, "msde_setup_info.txt"),
                                          Encoding.GetEncoding("iso-8859-1"));
 
                    while (!tr.EndOfStream)
                    {
                        rigaLetta = tr.ReadLine();

                        if (rigaLetta.Length > 0)
                        {
                            itemp = rigaLetta.IndexOf("=");

                            // itemp > 0 also rejects a line that starts with '=' and so has no
                            // name; that line, and one without '=', gets an empty path, which
                            // File.Exists rejects.
                            if (itemp > 0)
                            {
                                nomeFile = rigaLetta.Substring(0, itemp).Trim();
                                // Everything after the first '=' is the path, so further '='
                                // characters stay in it; for example ' Name = D:\x\setup.exe '
                                // splits into Name and D:\x\setup.exe.
                                pathFile = rigaLetta.Substring(itemp + 1).Trim();
                            }
                            else
                            {
                                nomeFile = string.Empty;
                                pathFile = string.Empty;
                            }

                            if (File.Exists(pathFile))
                            {
                                // Unknown names are ignored, and a later line with a known name
                                // overwrites the path from an earlier one.
                                if (nomeFile.ToUpper() == "MSDE")
                                {
                                    this.strFileSetupMSDE = pathFile;
                                }
                                else if (nomeFile.ToUpper() == "MSDEREG")
                                {
                                    this.strFileRegMSDEProtocol = pathFile;
                                }
                                else if (nomeFile.ToUpper() == "SQLEXPRESS")
                                {
                                    this.strFileSetupSSE = pathFile;
                                }
                            }
                        }
                    }
                }
                catch
                {

                }
                finally
                {
                    // Read errors are swallowed, so fields filled from earlier lines stay set; the
                    // reader is closed whether or not reading failed.
                    if (tr != null)
                    {
                        tr.Close();
                        tr.Dispose();
                    }
                }  
            }  
        }

        /// <summary>
        /// Imposta la directory temporanea del sistema.
        /// </summary>
        private void InitializePathTemporary()
        {
            // Path.GetTempPath usually returns a path with a trailing separator already; the check
            // below guarantees it for callers that append file names.
            PathTemp = Path.GetTempPath();

            if (PathTemp != null)
            {
                if (!PathTemp.EndsWith("\\"))
                {
                    PathTemp += "\\";
                }
            }
        }

        /// <summary>
        /// Reads DBServer from the first key, and from the Wow6432Node key when that gives null or
        /// empty. A missing key yields null, an existing key without the value yields the empty
        /// default, and errors such as a non-string value failing the cast are swallowed.
        /// </summary>
        private void InitializeEDbServer()
        {
            try
            {
                // Recupero server di database
                regDBServer = (string)Microsoft.Win32.Registry.GetValue(EDatabaseRegistryKey32, "DBServer", string.Empty);

                // se non ho trovato niente
                if (string.IsNullOrEmpty(RegDBServer))
                {
                    // recupero il valore dalle chiavi 64 bit
                    this.RegDBServer = (string)Microsoft.Win32.Registry.GetValue(EDatabaseRegistryKey64, "DBServer", string.Empty);
                }
            }
            catch
            {
                // do nothing
            }

            // Null is normalised to string.Empty, so RegDBServer is never null after this method.
            if (regDBServer == null)
            {
                regDBServer = string.Empty;
                 
            }
        }

        /// <summary>
        /// Same two-key lookup for the DBSessione value.
        /// </summary>
        private void InitializeEDbSessioni()
        {
            try
            {
                // Recupero database sessioni
                dbSessioni = (string)Microsoft.Win32.Registry.GetValue(EDatabaseRegistryKey32, "DBSessione", string.Empty);

                // se non ho trovato niente
                if (string.IsNullOrEmpty(dbSessioni))
                {
                    // recupero il valore dalle chiavi 64 bit
                    this.dbSessioni = (string)Microsoft.Win32.Registry.GetValue(EDatabaseRegistryKey64, "DBSessione", string.Empty);
                }
            }
            catch
            {
                // do nothing
            }


            // Any null or empty result, including one left by a swallowed error, falls back to
            // Program.DefaultDatabaseeSESSIONI, so DBSessioni is never empty afterwards.
            if (string.IsNullOrEmpty(dbSessioni))
            {
                dbSessioni = Program.DefaultDatabaseeSESSIONI;
            }
        }

        #endregion

        #region Metodi pubblici

        /// <summary>
        /// Builds the help text as an array: each handled token adds its formatted line followed by
        /// a separate Environment.NewLine element, and NONE adds nothing. It needs options from the
        /// two-argument constructor.
        /// </summary>
        public string[] GetOptionsHelp()
        {
            var description = new List<string>();
            var sb = new StringBuilder();

            // Walks the keys stored in options, which is the full Token set the constructor added.
            foreach (Token t in options.Keys)
            {
                switch (t)
                {
                    case Token.HELP:
                        {
                            sb.AppendFormat("-{0}\t\t\t Avvia help comandi.",
                                            t.ToString());
                            description.Add(sb.ToString());
                            description.Add(Environment.NewLine);
                        }
                        break;
                    case Token.PARFILE:
                        {
                            // Embedded \n\t\t\t sequences break long descriptions so their
                            // continuation lines align under the text column.
                            sb.AppendFormat("-{0}\t\t Percorso del file di testo contenente i \n\t\t\t parametri di lancio. Da utilizzare quando il numero \n\t\t\t di parametri da linea comando supera i 255 caratteri.",
                                            t.ToString());
                            description.Add(sb.ToString());
                            description.Add(Environment.NewLine);
                        }
                        break;
                    case Token.XPATHINSTALLAZIONE:
                        {
                            sb.AppendFormat("-{0}\t Percorso installazione applicazione che richiede \n\t\t\t aggiornamento della base dati (E/Manufacturing, E/Fiscali)",
                                            t.ToString());
                            description.Add(sb.ToString());
                            description.Add(Environment.NewLine);
                        }
                        break;
                    case Token.XPATHEFISCALI:
                        {
                            sb.AppendFormat("-{0}\t\t Percorso installazione E/Fiscali (Obsoleto).",
                                            t.ToString());
                                            description.Add(sb.ToString());
                            description.Add(Environment.NewLine);
                        }
                        break;
                    case Token.XPATHESIGIP:
                        {
                            sb.AppendFormat("-{0}\t\t Percorso installazione E/Manufacturing.",
                                            t.ToString());
                                            description.Add(sb.ToString());
                            description.Add(Environment.NewLine);

                        }
                        break;
                    case Token.XPATHORTEMS:
                        {
                            // {1} receives the XPATHESIGIP token name, so the example prints as
                            // %XPATHESIGIP%\Utility\CONFBDE.
                            sb.AppendFormat("-{0}\t\t Percorso installazione setup configurazione BDE \n\t\t\t per Ortems (es. %{1}%\\Utility\\CONFBDE).",
                                            t.ToString(),
                                            Token.XPATHESIGIP);
                            description.Add(sb.ToString());
                            description.Add(Environment.NewLine);
                        }
                        break;
                    case Token.XPRGTORUN:
                        {
                            sb.AppendFormat("-{0}\t\t Percorso file setup configurazione BDE per Ortems \n\t\t\t (es. %{1}%\\Utility\\CONFBDE\\Setup.exe).",
                                            t.ToString(),
                                            Token.XPATHESIGIP);
                            description.Add(sb.ToString());
                            description.Add(Environment.NewLine);
                        }
                        break;
                    case Token.XPATHSCRIPT:
                        {
                            sb.AppendFormat("-{0}\t\t Percorso installazione directory script di database \n\t\t\t da eseguire.",
                                            t.ToString());
                            description.Add(sb.ToString());
                            description.Add(Environment.NewLine);
                        }
                        break;
                    case Token.XORTEMS740:
                        {
                            sb.AppendFormat("-{0}\t\t 1 = Versione 740 di Ortems da gestire.",
                                            t.ToString());
                            description.Add(sb.ToString());
                            description.Add(Environment.NewLine);
                        }
                        break;
                    case Token.MODIFYEFISCALI3:
                        {
                            sb.AppendFormat("-{0}\t Codice temporaneo per eFiscali3 (Obsoleto).",
                                            t.ToString());
                            description.Add(sb.ToString());
                            description.Add(Environment.NewLine);
                        }
                        break;
                    case Token.XREBOOT:
                        {
                            sb.AppendFormat("-{0}\t\t Invocato dopo reboot del sistema (Obsoleto).",
                                            t.ToString());
                            description.Add(sb.ToString());
                            description.Add(Environment.NewLine);
                        }
                        break;
                    case Token.XLOGIN_US:
                        {
                            sb.AppendFormat("-{0}\t\t User per autenticazione al server di database.",
                                            t.ToString());
                            description.Add(sb.ToString());
                            description.Add(Environment.NewLine);
                        }
                        break;
                    case Token.XLOGIN_PW:
                        {
                            sb.AppendFormat("-{0}\t\t Password per autenticazione al server di database.",
                                            t.ToString());
                            description.Add(sb.ToString());
                            description.Add(Environment.NewLine);
                        }
                        break;
                    case Token.XLOGIN_AUT:
                        {
                            sb.AppendFormat("-{0}\t\t 0 = Windows Authentication ; 1 = Sql Authentication.",
                                            t.ToString());
                            description.Add(sb.ToString());
                            description.Add(Environment.NewLine);
                        }
                        break;
                    case Token.XLOGIN_SRV:
                        {
                            sb.AppendFormat("-{0}\t\t Nome server di database.",
                                            t.ToString());
                            description.Add(sb.ToString());
                            description.Add(Environment.NewLine);
                        }
                        break;
                    case Token.XDEFINTEGRTYPE:
                        {
                            sb.AppendFormat("-{0}\t\t Tipo integrazione (default: NonDefinito). \n\t\t\t 0 = IntegratoE ; 1 = Standalone ; ",
                                            t.ToString());
                            description.Add(sb.ToString());
                            description.Add(Environment.NewLine);
                        }
                        break;
                    case Token.XDEFSETUPTYPE:
                        {
                            sb.AppendFormat("-{0}\t\t Tipo installazione (default: NonDefinito). \n\t\t\t 0 = Comune ; 1 = DedicataESIGIP ; 2 = DedicataEFISCALI\n\t\t\t 3 = DedicataESIGIPClientOrtems",
                                            t.ToString());
                            description.Add(sb.ToString());
                            description.Add(Environment.NewLine);
                        }
                        break;
                }
                // Clearing the builder after each token stops one entry's AppendFormat output from
                // being prefixed to the next.
                sb.Length = 0;
            }
            return description.ToArray();
        }

        #endregion

        #region Enumeratori

        /// <summary>
        /// The constructor's parsing only ever sets IntegratoConE, StandAlone or NonDefinito;
        /// nothing in this class chooses Metropolis or Exploit.
        /// </summary>
        public enum enTipoIntegrazione
        {
            IntegratoConE,
            StandAlone,
            Metropolis,
            Exploit,
            NonDefinito
        }
        #endregion
    }

    /// <summary>
    /// Plain data holder for two groups of database login details (user, password, server, database
    /// name) plus web service server and company names; it has no behaviour, and nothing in this
    /// class creates or fills it.
    /// </summary>
    struct WebServiceInfo
    {
        public string PdmDBUserName { get; set; }
        public string PdmDBUserPassword { get; set; }
        public string PdmDBServer { get; set; }
        public string PdmDBName { get; set; }
        public string WebServiceServerName { get; set; }
        public string WebServiceCompanyName { get; set; }
        public string AziBackgroundCompanyName { get; set; }
        public string PowerMESDBUserName { get; set; }
        public string PowerMESDBUserPassword { get; set; }
        public string PowerMESDBServer { get; set; }
        public string PowerMESDBName { get; set; }
    }
}
