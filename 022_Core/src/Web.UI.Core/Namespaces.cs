// Namespaces that files of 022 import but whose members live elsewhere in this build; each needs one type to exist.
namespace Tridion.Web.UI.Core.Analytics { internal static class NamespaceHolder { } }
namespace Tridion.Web.UI.Core.Logging { internal static class NamespaceHolder { } }
namespace Tridion.Web.UI.Extensions { internal static class NamespaceHolder { } }
namespace Tridion.Web.UI.Util { internal static class NamespaceHolder { } }
