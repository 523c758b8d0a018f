namespace SetupDatabase.Properties
{
    /// <summary>
    /// Classe di risorse fortemente tipizzata per la ricerca di immagini (Properties/Resources.resx).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("SetupDatabase.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap esa
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("esa"); }
        }
    }
}
