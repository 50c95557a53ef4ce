/*
 * Field-only classes that pair a publication with its business process type and a list of URL
 * entries.
 */
using System;
using System.Collections.Generic;

namespace Tridion.Web.UI.Models.Interfaces.DTO
{
    #region SiteTypesPublication
    public class SiteTypePublication
    {
        public string Id;
        public string Title;
        public BusinessProcessType BusinessProcessType;
        /// <summary>
        /// Uri here resolves to this namespace's own Uri class, not System.Uri, because the
        /// namespace's types are looked up before the using directive; the list starts empty, so
        /// callers can add to it at once.
        /// </summary>
        public List<Uri> Uris = new List<Uri>();
    }
    #endregion

    public class BusinessProcessType
    {
        public string Id;
        public string Title;
        public string Description;
    }

    
}
