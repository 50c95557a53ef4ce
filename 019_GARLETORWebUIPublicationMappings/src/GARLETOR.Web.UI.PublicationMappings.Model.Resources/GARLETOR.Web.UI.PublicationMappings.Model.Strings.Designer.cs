using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace GARLETOR.Web.UI.PublicationMappings.Model.Resources
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    internal class GARLETOR_Web_UI_PublicationMappings_Model_Strings
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal GARLETOR_Web_UI_PublicationMappings_Model_Strings()
        {
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager temp = new ResourceManager("GARLETOR.Web.UI.PublicationMappings.Model.Resources.GARLETOR.Web.UI.PublicationMappings.Model.Strings", typeof(GARLETOR_Web_UI_PublicationMappings_Model_Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
    }
}
