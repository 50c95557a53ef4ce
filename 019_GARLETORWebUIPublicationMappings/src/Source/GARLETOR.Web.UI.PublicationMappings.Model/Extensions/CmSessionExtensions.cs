/*
 * Answers whether the current CM user may manage a publication or edit its mappings. Both public
 * checks go through replaceable delegates into HasRights, which grants everything to
 * administrators and otherwise reads the publication's security descriptor from the core service.
 */
using System;
using Tridion.ContentManager.CoreService.Client;
using Tridion.Web.CMUtils;
using System.Linq;

namespace GARLETOR.Web.UI.PublicationMappings.Model.Extensions
{
    public static class CmSessionExtensions
    {
        /// <summary>
        /// Requires both Publication and Modify rights; AreMappingsEditableChecker below requires
        /// only Modify.
        /// </summary>
        internal static Func<ICMSession, string, bool> BptManagmentRightsChecker =
            (cmSession, publicationId) =>
            {
                Rights rightsToCheck = Rights.Publication | Rights.Modify;
                return HasRights(cmSession, publicationId, rightsToCheck);
            };


        internal static Func<ICMSession, string, bool> AreMappingsEditableChecker =
            (cmSession, publicationId) =>
            {
                Rights rightsToCheck = Rights.Modify;
                return HasRights(cmSession, publicationId, rightsToCheck);
            };

        public static bool HasBptManagmentRights(this ICMSession cmSession, string publicationId)
        {
            return BptManagmentRightsChecker(cmSession, publicationId);
        }

        public static bool AreMappingsEditable(this ICMSession cmSession, string publicationId)
        {
            return AreMappingsEditableChecker(cmSession, publicationId);
        }

        private static bool HasRights(ICMSession cmSession, string publicationId, Rights rightsToCheck)
        {
            if (cmSession.IsAdministrator)
            {
                return true;
            }
            // First throws if the core service returns no descriptor for the id.
            var securityDescriptorData = cmSession.CoreServiceClient.GetSecurityDescriptorsForSubjectsIds(new[] { publicationId }).First().Value;
            bool rightsToProcess = HasRight(securityDescriptorData.Rights, rightsToCheck);
            return rightsToProcess;
        }

        /// <summary>
        /// Every requested bit must be allowed: Publication|Modify|Read masked with
        /// Publication|Modify leaves Publication|Modify, so true; without Publication it is false.
        /// </summary>
        private static bool HasRight(Rights allow, Rights right)
        {
            return (allow & right) == right;
        }
    }
}
