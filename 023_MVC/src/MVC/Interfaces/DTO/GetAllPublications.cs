/*
 * Field-only entry giving one URL, its title and the web application it belongs to.
 */
using System;

namespace Tridion.Web.UI.Models.Interfaces.DTO
{
    public class Uri
    {
        public string WebApplicationId;

        public string Url;

        public string Title;
    }
}
