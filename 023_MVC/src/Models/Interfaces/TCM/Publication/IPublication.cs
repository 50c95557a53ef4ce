using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Models.Interfaces.DTO;

namespace Tridion.Web.UI.Models.Interfaces.TCM
{
    #region Service contract

    // GetSiteTypePublicationsCollection has no OperationContract, so WCF does not expose it. Only
    // code calling the interface directly can reach it. CreatePublication takes type as a plain
    // int, and its three parameters are read from the JSON body by name.
    [ServiceContractAttribute(Namespace = "http://Tridion/Web/UI/Models/TCM", Name = "Publication")]

    #endregion
    public interface IWSPublication
    {
        /// <summary>
        ///     Gets list of types a publication can have. In CME it is called "Publication"
        /// </summary>
        /// <returns>XML</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetSiteTypePublications();

        /// <summary>
        ///     Creates a new publication.
        /// </summary>
        /// <param name="name">The name (id will be automatically generated).</param>
        /// <param name="parentIds">List of parent ids.</param>
        /// <param name="type">Type of the publication.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string CreatePublication(string name, string[] parentIds, int type);

        /// <summary>
        ///     Gets list of publications that can be its parents, e.g. available blueprints.
        /// </summary>
        IEnumerable<SiteTypePublication> GetSiteTypePublicationsCollection();
    }
}
