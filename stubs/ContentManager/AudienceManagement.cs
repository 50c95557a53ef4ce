// Stand-in for the Content Manager object model's Tridion.ContentManager.AudienceManagement (part of the Content
// Manager, a host program): target groups and their conditions (tracking keys, customer characteristics, nested
// target groups). Plain objects holding what the host (the template host example, the tests) sets.
using System.Collections.Generic;
using Tridion.ContentManager.ContentManagement;

namespace Tridion.ContentManager.AudienceManagement
{
    /// <summary>Operators of customer characteristic conditions.</summary>
    public enum ConditionOperator
    {
        EqualTo,
        LessThan,
        GreaterThan,
        NotEqualTo,
        Equals,
        Contains,
        StartsWith,
        EndsWith
    }

    /// <summary>Operators of tracking key conditions.</summary>
    public enum NumericalConditionOperator
    {
        EqualTo,
        LessThan,
        GreaterThan,
        NotEqualTo
    }

    /// <summary>A Target Group: a titled set of conditions.</summary>
    public class TargetGroup : RepositoryLocalObject
    {
        public TargetGroup(TcmUri id) : base(id)
        {
            Conditions = new List<Condition>();
        }

        public IList<Condition> Conditions { get; private set; }
    }

    /// <summary>A condition of a target group or component presentation.</summary>
    public abstract class Condition
    {
        public bool Negate { get; set; }
    }

    /// <summary>A condition that the visitor is in a target group.</summary>
    public class TargetGroupCondition : Condition
    {
        public TargetGroupCondition(TargetGroup targetGroup)
        {
            TargetGroup = targetGroup;
        }

        public TargetGroup TargetGroup { get; private set; }
    }

    /// <summary>A condition on the visitor's score for a tracking keyword.</summary>
    public class TrackingKeyCondition : Condition
    {
        public Keyword Keyword { get; set; }
        public NumericalConditionOperator Operator { get; set; }
        public double Value { get; set; }
    }

    /// <summary>A condition on a characteristic of the customer (contact).</summary>
    public class CustomerCharacteristicCondition : Condition
    {
        public string Name { get; set; }
        public ConditionOperator Operator { get; set; }
        public object Value { get; set; }
    }
}
