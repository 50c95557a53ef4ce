/*
 * Turns an attribute filter declared in page markup into an attribute criterion of a query. Values
 * come either from the Value property or from nested Value child controls, which are collected in
 * Values as each child is added. The two sources exclude each other, and mixing them throws.
 * GetQueryString chooses an operator from the value count or from an explicit Operator string, and
 * returns the criterion's location, or null when no criterion fits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using System.Web.UI;

using Tridion.SmartTarget.Query.Builder;
using Tridion.SmartTarget.Utils;

using Logger = Garletor.Web.Experience.Logging.Logger;

namespace Tridion.SmartTarget.Web.UI
{
    public class Attribute : Control
    {
        private const string ErrorMixingValues = "You must either use the Value property or the Values property. You cannot mix the two.";

        private string _value;
        
        public Attribute()
        {
            Values = new List<string>();
        }

        public string Name { get; set; }

        public bool Negate { get; set; }

        public string Operator { get; set; }

        public string Value
        {
            get { return _value; }
            set
            {
                // Setting Value throws once any Value child has added to Values; AddedControl
                // enforces the opposite order.
                if (Values.Count > 0)
                {
                    throw new SmartTargetException(ErrorMixingValues);
                }
                _value = value;
            }
        }

        public List<string> Values { get; protected set; }

        protected override void AddedControl(Control control, int index)
        {
            Value valueControl = control as Value;
            if (valueControl != null)
            {
                if (!string.IsNullOrWhiteSpace(Value))
                {
                    throw new SmartTargetException(ErrorMixingValues);
                }
                string value = valueControl.Content;
                // Empty child content is dropped, so a blank Value child adds nothing and does not
                // count toward the multi-value default below.
                if (!string.IsNullOrEmpty(value))
                {
                    Values.Add(value);
                }
            }
            base.AddedControl(control, index);
        }

        internal string GetQueryString()
        {
            // for backwards compatibility, still accept only setting the Value property
            if (Value != null)
            {
                // Value is appended to Values here, so the count below includes it; for example,
                // Value "x" with no children gives one value and the Equals default.
                Values.Add(Value);
            }

            Logger.Write(TraceEventType.Verbose, "Creating QueryString for Attribute with name: {0}, values {1}.", Name, string.Join(",", Values));

            Enum attributeOperator = SingleValueOperator.Equals;
            // Two or more values switch the default to Any, and an explicit Operator overrides
            // either default.
            if (Values.Count > 1)
            {
                attributeOperator = MultiValueOperator.Any;
            }
            if (Operator != null)
            {
                attributeOperator = AttributeCriteria.ParseOperator(Operator);
            }

            AttributeCriteria attributeCriteria = null;
            if (attributeOperator is SingleValueOperator)
            {
                attributeCriteria = new AttributeCriteria(Name, Values.FirstOrDefault(), (SingleValueOperator)attributeOperator, Negate);
            }
            else if (attributeOperator is MultiValueOperator)
            {
                attributeCriteria = new AttributeCriteria(Name, Values, (MultiValueOperator)attributeOperator, Negate);
            }
            else if (attributeOperator is RangeOperator && Values.Count == 2)
            {
                // A range needs exactly two values, lower then upper; with any other count no
                // criterion is built, and the method returns null.
                attributeCriteria = new AttributeCriteria(Name, Values[0], Values[1], (RangeOperator)attributeOperator, Negate);
            }

            return attributeCriteria?.GetLocation();
        }
    }
}
