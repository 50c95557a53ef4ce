using Tridion.ConnectorFramework.Contracts;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{
    /// <summary>
    /// Represents a dynamic entity that is consumed by a dynamic JS extensions.
    /// </summary>
    /// <remarks>
    /// For C# extensions doesn't need to use this class - strong typed value objects should be used instead.
    /// </remarks>
    public class DynamicEntity : DynamicValueObjectBase, IEntity
    {
        // We need also IDynamicValueObject implementation of target object to support hydration of its fields.
        private readonly IDynamicValueObject _wrappedEntity;
#pragma warning disable S1144 // Constructor is required by serializer
        /// <summary>
        /// With this constructor _wrappedEntity stays null, so fields live only in the base
        /// dictionary.
        /// </summary>
        public DynamicEntity()
#pragma warning restore S1144
        {
        }

        /// <summary>
        /// Only Identity and ParentIdentity are copied. Other fields are reachable only when the
        /// entity implements IDynamicValueObject; otherwise the field store starts empty.
        /// </summary>
        public DynamicEntity(IEntity entity)
        {
            Identity = entity.Identity;
            ParentIdentity = entity.ParentIdentity;
            if (entity is IDynamicValueObject dynamicWrappedEntity)
            {
                _wrappedEntity = dynamicWrappedEntity;
            }
        }

        /// <inheritdoc />
        public IEntityIdentity Identity { get; set; }

        /// <inheritdoc />
        public IEntityIdentity ParentIdentity { get; set; }

        /// <inheritdoc />
        public override void SetField(string name, object value)
        {
            // Writes go to both stores. Reads consult only the wrapped entity when there is one,
            // so the local copy is read only when nothing is wrapped.
            _wrappedEntity?.SetField(name, value);
            base.SetField(name, value);
        }

        /// <inheritdoc />
        public override object GetField(string name)
        {
            return _wrappedEntity != null ? _wrappedEntity.GetField(name) : base.GetField(name);
        }

        /// <inheritdoc />
        public override System.Collections.Generic.IEnumerable<string> GetFieldNames(ValueObjectFieldSelector fieldSelector = ValueObjectFieldSelector.NativeFields)
        {
            return _wrappedEntity != null ? _wrappedEntity.GetFieldNames(fieldSelector) : base.GetFieldNames(fieldSelector);
        }
    }
}
