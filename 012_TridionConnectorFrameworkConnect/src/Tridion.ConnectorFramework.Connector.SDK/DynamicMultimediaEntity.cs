using System;
using System.Collections.Generic;
using Tridion.ConnectorFramework.Connector.SDK.Content;
using Tridion.ConnectorFramework.Contracts.Content;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{
    /// <summary>
    /// Represents a dynamic multimedia entity that is consumed by dynamic JS extensions.
    /// </summary>
    /// <remarks>
    /// This class should not be inherited by custom entity classes. Use <see cref="MultimediaBase"/> instead.
    /// </remarks>
    public class DynamicMultimediaEntity : MultimediaBase, IDynamicValueObject
    {
        /// <summary>
        /// Field access goes through a DynamicValueObject over this instance. Names that match
        /// public properties go through reflection, and any other name goes to a dictionary.
        /// </summary>
        private readonly IDynamicValueObject _entity;

        // Parameter-less constructor is required for dynamic JS.
        public DynamicMultimediaEntity()
        {
            // This passes "this" so that reflection sees the runtime type, including the
            // properties of any subclass.
            _entity = new DynamicValueObject(this);
        }

        /// <inheritdoc />
        public DynamicMultimediaEntity(IMultimedia multimedia) : this()
        {
            // A null argument throws before any field is copied.
            if(multimedia == null) throw new ArgumentNullException(nameof(multimedia));

            this.Update(multimedia);
        }

        /// <inheritdoc />
        public object GetField(string name)
        {
            return _entity.GetField(name);
        }

        /// <inheritdoc />
        public void SetField(string name, object value)
        {
            _entity.SetField(name, value);
        }

        /// <inheritdoc />
        public IEnumerable<string> GetFieldNames(ValueObjectFieldSelector fieldSelector = ValueObjectFieldSelector.NativeFields)
        {
            return _entity.GetFieldNames(fieldSelector);
        }
    }
}
