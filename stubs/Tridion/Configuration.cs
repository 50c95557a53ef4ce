// Stands in for the Tridion host configuration API (Tridion.Configuration.ConfigurationManager and
// Tridion.Security.Configuration.SecurityConfiguration) and Tridion.Collections.Set<T>, which the Web UI core (022) names.
// Sections are read from the application's own .config file; a missing section gives its defaults.
using System.Collections;
using System.Collections.Generic;
using System.Configuration;

namespace Tridion.Configuration
{
    public static class ConfigurationManager
    {
        public static T GetSection<T>(string sectionName) where T : class, new()
        {
            return System.Configuration.ConfigurationManager.GetSection(sectionName) as T ?? new T();
        }
    }
}

namespace Tridion.Security.Configuration
{
    /// <summary>&lt;tridion.security&gt;&lt;singleSignOn userNameHeader="..." /&gt;&lt;/tridion.security&gt;</summary>
    public class SecurityConfiguration : ConfigurationSection
    {
        public const string SectionName = "tridion.security";

        [ConfigurationProperty("singleSignOn")]
        public SingleSignOnElement SingleSignOn
        {
            get { return (SingleSignOnElement)this["singleSignOn"]; }
        }
    }

    public class SingleSignOnElement : ConfigurationElement
    {
        [ConfigurationProperty("userNameHeader", DefaultValue = "")]
        public string UserNameHeader
        {
            get { return (string)this["userNameHeader"]; }
        }
    }
}

namespace Tridion.Collections
{
    /// <summary>A set that keeps the order in which items were added.</summary>
    public class Set<T> : IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();

        public void Add(T item)
        {
            if (!_items.Contains(item)) _items.Add(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
