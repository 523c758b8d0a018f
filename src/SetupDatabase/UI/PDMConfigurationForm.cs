namespace SetupDatabase.UI
{
    /// <summary>
    /// Parametri del database di eWorks (PDM).
    /// </summary>
    public class PDMConfigurationForm : DatabaseConfigurationForm
    {
        public PDMConfigurationForm()
        {
            this.Name = "PDMConfigurationForm";
            this.Text = "Configurazione eWorks";
        }
    }
}
