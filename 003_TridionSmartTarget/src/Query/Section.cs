/*
 * Defines the section kinds and the Section model built from a client proxy section. FromProxy
 * copies the selection flag, type and title, copies each custom field into a new CustomField, and
 * converts each link with Link.FromProxy, handing it the new section as its parent. Both lists
 * start empty, so null proxy lists become empty lists.
 */
using System.Collections.Generic;
using System.Linq;
using S = Garletor.Web.Experience.Client.Proxies;

namespace Tridion.SmartTarget.Query
{
    /// <summary>
    /// FromProxy casts the proxy type to this enum by underlying number, so member order decides
    /// which kind each proxy value maps to.
    /// </summary>
    public enum SectionType
    {
        Int,
        Float,
        Text,
        List,
        Set, 
        Date,
        Ref,
        IntSet,
        Cat,
        Asset,
        Other
    }

    public class Section
    {
        public string Title { get; protected set; }
        public List<Link> Links { get; protected set; }

        public List<CustomField> CustomFields { get; private set; }
        
        public List<CustomField> GetCustomFields(string name)
        {
            // Name match is exact and case-sensitive; no match gives an empty list.
            return CustomFields.Where(field => field.Name == name).ToList();
        }

        public CustomField GetCustomField(string name)
        {
            // Returns the first field with that name, or null when none matches.
            return CustomFields.FirstOrDefault(field => field.Name == name);
        }

        public SectionType SectionType { get; set; }
        
        public bool IsSelected { get; set; } 

        internal static Section FromProxy(S.Section section)
        {
            var output = new Section
            {
                IsSelected = section.IsSelected,
                SectionType = (SectionType)section.SectionType,
                Title = section.Title,
                CustomFields = new List<CustomField>(),
                Links = new List<Link>()
            };

            if (section.CustomFields != null)
            {
                foreach (var e in section.CustomFields)
                {
                    output.CustomFields.Add(new CustomField()
                    {
                        Id = e.Id,
                        Name = e.Name,
                        Value = e.Value
                    });
                }
            }

            if (section.Links != null)
            {
                foreach (var e in section.Links)
                {
                   output.Links.Add(Link.FromProxy(e, output));
                }   
            }
            return output;
        }
    }
}
