/*
 * Declares a contract that lists web applications for a given topology type ID and repository key.
 */
using System.Collections.Generic;
using Tridion.Web.UI.Models.Interfaces.DTO;

namespace Tridion.Web.UI.Models.Interfaces.TTM
{
    public interface IWSTopologyItems
    {
        IEnumerable<WebApplicationData> GetWebApplications(string cdTopologyTypeId, string repositoryKey);
    }
}
