using System.Collections.Generic;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts
{
    /// <summary>
    /// Information about a user.
    /// </summary>
    public interface IUser : IValueObject
    {
        /// <summary>
        /// Internal identifier of the user.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// User name.
        /// </summary>
        string Username { get; }

        /// <summary>
        /// Full name.
        /// </summary>
        string Fullname { get; }

        /// <summary>
        /// Indicates whether the user has adminstrative privileges. Administrators can query all items regardless of permissions.
        /// </summary>
        bool IsAdministrator { get; }

        /// <summary>
        /// JWT token for unattended operations calls from automated processes to the CMS.
        /// </summary>
        string JWTToken { get; }

        /// <inheritdoc cref="IUserGroup"/>
        IList<IUserGroup> Groups { get; }

        /// <summary>
        /// Preferred user language.
        /// </summary>
        string Language { get; }

        /// <summary>
        /// User's default locale Id.
        /// </summary>
        string Locale { get; }
    }

    /// <summary>
    /// Contains information about a group.
    /// </summary>
    public interface IUserGroup : IValueObject
    {
        /// <summary>
        /// Internal identifier of the group
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Group name.
        /// </summary>
        string Name { get; }
    }
}
