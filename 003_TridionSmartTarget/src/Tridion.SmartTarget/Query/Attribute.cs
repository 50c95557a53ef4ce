using System.Collections.Generic;

namespace Tridion.SmartTarget.Query
{
    /// <summary>
    ///     An attribute of an <see cref="Item" /> with its values.
    /// </summary>
    public class Attribute
    {
        public Attribute()
        {
            Values = new List<Value>();
        }

        public List<Value> Values { get; protected set; }
    }
}
