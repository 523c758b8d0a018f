namespace SetupDatabase.UI
{
    /// <summary>
    /// Parametri del database di PowerMES.
    /// </summary>
    public class PowerMESConfigurationForm : DatabaseConfigurationForm
    {
        public PowerMESConfigurationForm()
        {
            this.Name = "PowerMESConfigurationForm";
            this.Text = "Configurazione PowerMES";
        }
    }
}
