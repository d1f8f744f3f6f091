namespace ValnoTro.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// The driver's images, read from Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("ValnoTro.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Bitmap Setting_20 => (Bitmap)ResourceManager.GetObject("Setting_20");

        internal static Bitmap ImageList => (Bitmap)ResourceManager.GetObject("ImageList");

        internal static Bitmap Save_50 => (Bitmap)ResourceManager.GetObject("Save_50");

        internal static Bitmap Exit_20 => (Bitmap)ResourceManager.GetObject("Exit_20");
    }
}
