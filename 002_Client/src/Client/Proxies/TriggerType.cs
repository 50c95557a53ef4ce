/*
 * TriggerType describes a kind of trigger, with its values grouped by string key in a dictionary
 * the constructor creates empty.
 */
using System.Collections.Generic;

namespace Garletor.Web.Experience.Client.Proxies
{
    public class TriggerType : ProxyObject
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string BaseType { get; set; }
        public string UrlParam { get; set; }
        public bool CanMultiSelect { get; set; }
        public Dictionary<string, List<object>> TriggerValues { get; set; }

        public TriggerType()
        {
            TriggerValues = new Dictionary<string, List<object>>();
        }
    }
}
