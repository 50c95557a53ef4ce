using Tridion.ConnectorFramework.Connector.SDK.Attribute;
using Tridion.Remoting.Contracts;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Entities
{
    /// <summary> 
    /// The UserInfo class.
    /// </summary>
    public class UserInfo : IValueObject
    {
        #region Fields

        /// <summary>
        /// The Type.
        /// </summary>
        [SchemaField(false, true, "Type")]
        public virtual string Type { get; set; }

        /// <summary>
        /// The Id.
        /// </summary>
        [SchemaField(false, true, "Id")]
        public virtual string Id { get; set; }

        /// <summary>
        /// The Email.
        /// </summary>
        [SchemaField(false, true, "Email")]
        public virtual string Email { get; set; }

        #endregion
    }
}
