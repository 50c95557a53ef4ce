/*
 * Gives typed access to three localized strings through one ResourceManager, which reads the
 * embedded resource named below from this type's assembly. Each property looks up its key with the
 * Culture property. When Culture is null, the manager falls back to the current UI culture.
 */
using System.Globalization;
using System.Resources;

namespace Tridion.Web.UI.DataExtenders.Resources
{
    /// <summary>
    /// The data extenders' strings (Tridion_Web_UI_DataExtenders_Strings.resx, embedded as Tridion.Web.UI.DataExtenders.Resources.Tridion_Web_UI_DataExtenders_Strings).
    /// </summary>
    public class Tridion_Web_UI_DataExtenders_Strings
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                // The manager is built on first use, and every property reuses it afterwards.
                if (_resourceManager == null)
                {
                    _resourceManager = new ResourceManager("Tridion.Web.UI.DataExtenders.Resources.Tridion_Web_UI_DataExtenders_Strings", typeof(Tridion_Web_UI_DataExtenders_Strings).Assembly);
                }
                return _resourceManager;
            }
        }

        public static CultureInfo Culture { get; set; }

        public static string CategoriesAndKeywords
        {
            // Returns null when neither the key's culture nor any of its fallbacks contains the
            // key.
            get { return ResourceManager.GetString("CategoriesAndKeywords", Culture); }
        }

        public static string IconsDoesNotExist
        {
            get { return ResourceManager.GetString("IconsDoesNotExist", Culture); }
        }

        public static string UnableToCreateMMTypeIcon
        {
            get { return ResourceManager.GetString("UnableToCreateMMTypeIcon", Culture); }
        }
    }
}
