// Stand-in for Tridion.Localization (the Content Manager's localization library, part of a host program): a
// message given by its resource key and parameters; with no resource files here its text is the key and the
// parameters.
namespace Tridion.Localization
{
    /// <summary>A message to be localized: a resource key and its parameters.</summary>
    public class LocalizableMessage
    {
        public LocalizableMessage(string resourceKey) : this(resourceKey, new object[0])
        {
        }

        public LocalizableMessage(string resourceKey, object[] parameters)
        {
            ResourceKey = resourceKey;
            Parameters = parameters;
        }

        public string ResourceKey { get; private set; }
        public object[] Parameters { get; private set; }

        public override string ToString()
        {
            return Parameters.Length == 0 ? ResourceKey : ResourceKey + ": " + string.Join(", ", Parameters);
        }
    }
}
