/*
 * Describes one change to a user's favorites list: the action, the item IDs it applies to, and
 * reference items.
 */
using System.Runtime.Serialization;

namespace Tridion.Web.UI.Models
{
    /// <summary>
    /// Values are fixed explicitly, so reordering the members keeps each number.
    /// </summary>
    public enum UserFavoritesActionType
    {
        Add = 0,
        Update = 1,
        Remove = 2,
        MoveUp = 3,
        MoveDown = 4
    }
}

namespace Tridion.Web.UI.Models.Interfaces.DTO
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Tridion.Web.UI.Models.TCM54.Interfaces")]
    public struct UserFavoritesSaveAction
    {
        [DataMember]
        public UserFavoritesActionType action;

        [DataMember]
        public string[] items;

        [DataMember]
        public string[] refItems;
    }
}
