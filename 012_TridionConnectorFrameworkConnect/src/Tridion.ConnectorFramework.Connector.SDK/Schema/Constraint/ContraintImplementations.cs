/*
 * Immutable value holders for the field constraint contracts, each storing its constructor
 * arguments in get-only properties. The validators read them through the contract interfaces and
 * pick the int or float variant of the min, max and allowed-value constraints by the kind of value
 * being checked.
 */
using System.Collections.Generic;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema.Constraint
{
    /// <summary>
    /// Only stores the filter text; nothing in this class applies it.
    /// </summary>
    public class RichTextConstraint : IRichTextConstraint
    {
        public RichTextConstraint(string xsltFilter)
        {
            XsltFilter = xsltFilter;
        }

        public string XsltFilter { get; }
    }

    public class ListConstraint : IListConstraint
    {
        public ListConstraint(ListType type, int height)
        {
            Type = type;
            Height = height;
        }

        public ListType Type { get; }
        public int Height { get; }
    }

    public class MultilineConstraint : IMultilineConstraint
    {
        public MultilineConstraint(int height)
        {
            Height = height;
        }

        public int Height { get; }
    }

    public class FloatConstraint : IFloatConstraint
    {
        public FloatConstraint(int totalDigits, int fractionDigits)
        {
            TotalDigits = totalDigits;
            FractionDigits = fractionDigits;
        }

        public int TotalDigits { get; }
        public int FractionDigits { get; }
    }

    public class RegexConstraint : IRegexConstraint
    {
        public RegexConstraint(string pattern)
        {
            Pattern = pattern;
        }

        public string Pattern { get; }
    }

    public class AllowedIntValuesConstraint : IAllowedIntValuesConstraint
    {
        /// <summary>
        /// Backing list owned by this instance. It is a copy, so later changes to the array passed
        /// in do not reach the constraint.
        /// </summary>
        private readonly List<int> _allowedValues;

        public AllowedIntValuesConstraint(int[] allowedValues)
        {
            _allowedValues = new List<int>();
            // AddRange on a null array throws ArgumentNullException, so a constraint cannot be
            // built without a values array. An empty array yields a constraint that
            // AllowedValuesValidator never satisfies.
            _allowedValues.AddRange(allowedValues);
        }

        /// <summary>
        /// Exposes the list itself rather than a copy, so additions or removals through this IList
        /// change what the validator accepts.
        /// </summary>
        public IList<int> AllowedValues => _allowedValues;
    }

     public class AllowedFloatValuesConstraint : IAllowedFloatValuesConstraint
    {
        private readonly List<float> _allowedValues;

        /// <summary>
        /// Follows the same copy-into-list rule as the int variant; the validator converts double
        /// values to float before looking them up here.
        /// </summary>
        public AllowedFloatValuesConstraint(float[] allowedValues)
        {
            _allowedValues = new List<float>();
            _allowedValues.AddRange(allowedValues);
        }

        public IList<float> AllowedValues => _allowedValues;
    }

    public class AllowedStringValuesConstraint : IAllowedStringValuesConstraint
    {
        private readonly List<string> _allowedValues;

        public AllowedStringValuesConstraint(string[] allowedValues)
        {
            _allowedValues = new List<string>();
            _allowedValues.AddRange(allowedValues);
        }

        public IList<string> AllowedValues => _allowedValues;
    }

    /// <summary>
    /// Int limits are compared after the value is widened to long, so long field values are checked
    /// against these int limits; the float variants receive values narrowed to float.
    /// </summary>
    public class MinIntValueConstraint : IMinIntValueConstraint
    {
        public MinIntValueConstraint(int minValue)
        {
            MinValue = minValue;
        }

        public int MinValue { get; }
    }

    public class MinFloatValueConstraint : IMinFloatValueConstraint
    {
        public MinFloatValueConstraint(float minValue)
        {
            MinValue = minValue;
        }

        public float MinValue { get; }
    }

    public class MaxIntValueConstraint : IMaxIntValueConstraint
    {
        public MaxIntValueConstraint(int maxValue)
        {
            MaxValue = maxValue;
        }

        public int MaxValue { get; }
    }

    public class MaxFloatValueConstraint : IMaxFloatValueConstraint
    {
        public MaxFloatValueConstraint(float maxValue)
        {
            MaxValue = maxValue;
        }

        public float MaxValue { get; }
    }

}
