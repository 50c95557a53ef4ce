using System.Collections.Generic;
using Garletor.Web.Experience.Client.Proxies.Query;

namespace Garletor.Web.Experience.Client.Utils
{
    /// <summary>
    /// Registry of the three st_ names, mapped to the publication, page and region criteria types.
    /// Parse returns null for any other name.
    /// </summary>
    public class XoParameter
    {
        /// <summary>
        /// Declared above the instances, because static fields initialize in textual order and the
        /// constructors add to this dictionary.
        /// </summary>
        private static readonly Dictionary<string, XoParameter> KnownParameters = new Dictionary<string, XoParameter>();

        public static XoParameter Publication = new XoParameter("st_publication", CriteriaType.PUBLICATION);
        public static XoParameter Page = new XoParameter("st_page", CriteriaType.PAGE);
        public static XoParameter Region = new XoParameter("st_region", CriteriaType.REGION);

        public string Key { get; protected set; }
        public CriteriaType CriteriaType { get; protected set; }

        private XoParameter(string key, CriteriaType criteriaType)
        {
            Key = key;
            CriteriaType = criteriaType;
            KnownParameters.Add(key, this);
        }

        public static XoParameter Parse(string parameterName)
        {
            if (!KnownParameters.ContainsKey(parameterName))
                return null;

            return KnownParameters[parameterName];
        }
    }
}
