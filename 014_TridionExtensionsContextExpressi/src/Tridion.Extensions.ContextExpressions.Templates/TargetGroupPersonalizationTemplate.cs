/*
 * Wraps component presentations in a page's rendered output with conditional TCDL markup, based on
 * the target group conditions set on each presentation. Transform first builds one expression per
 * component presentation that has conditions, keyed by component and template URI. It then
 * rewrites the matching component presentation tags in the "Output" package item. Groups that
 * carry extension app data become a plain boolean expression inside a tcdl:if. Other groups are
 * written out as nested tcdl:Conditions XML inside a tcdl:TargetGroup element. A single
 * presentation that mixes both kinds is rejected with an exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Text;
using Tridion.ContentManager;
using Tridion.ContentManager.AudienceManagement;
using Tridion.ContentManager.CommunicationManagement;
using Tridion.ContentManager.Templating;
using Tridion.ContentManager.Templating.Assembly;
using Tridion.Localization;

namespace Tridion.Extensions.ContextExpressions.Templates
{
	/// <summary>
	/// TargetGroupPersonalizationTemplate.
	/// </summary>
	[TcmTemplateTitle("Target Group Personalization")]
	public class TargetGroupPersonalizationTemplate : ITemplate
	{
		/// <summary>
		/// Selects how Transform wraps a tag: PNPTargetGroup produces tcdl:TargetGroup markup,
		/// CETargetGroup produces a tcdl:if element.
		/// </summary>
		private enum TargetGroupType
		{
			PNPTargetGroup = 0,
			CETargetGroup = 1
		}

		/// <summary>
		/// Holds the text built for one component presentation (Value) and which wrapping it needs
		/// (Type).
		/// </summary>
		private class Expression
		{
			public string Value { get; set; }
			public TargetGroupType Type { get; set; }
		}

		public void Transform(Engine engine, Package package)
		{
		    // In limited preview mode the output is left untouched.
		    if (engine.IsInLimitedPreviewMode)
		    {
		        return;
		    }

		    Item pageItem = package.GetByName("Page");
			if (pageItem == null)
			{
				return;
			}
			Item outputItem = package.GetByName("Output");

			Page page = engine.GetObject(pageItem) as Page;
			// Without a Page object or an Output item there is nothing to rewrite, so the package
			// stays as it is.
			if (page == null || outputItem == null)
			{
				return;
			}

			IDictionary<string, Expression> cpExpressions = DetermineComponentPresentationExpressions(page);
			if (cpExpressions.Count == 0)
			{
				return;
			}

			// Process component presentation markup
			TcdlParser parser = new TcdlParser(TcdlParser.ComponentPresentationTagFilter);
			parser.Process(outputItem, tag =>
			{
				// The key is built by the same helper used when filling the dictionary, so a tag
				// matches only when both its component and its template URI match.
				string cpKey = GetComponentPresentationKey(tag.GetAttributeAsTcmUri("componentURI"), tag.GetAttributeAsTcmUri("templateURI"));
				if (cpExpressions.ContainsKey(cpKey))
				{
                    Expression expression = cpExpressions[cpKey];
					if (expression.Type == TargetGroupType.CETargetGroup)
					{
                        // The expression text goes into the attribute as built, for example
                        // expression="(A or B) and not (C)".
                        tag.Text = string.Format("<tcdl:if expression=\"{0}\">{1}</tcdl:if>", expression.Value, tag.Text);
                    }
					else
					{
                        // The Conditions XML is placed before the presentation's own markup,
                        // inside the TargetGroup element.
                        tag.Text = string.Format("<tcdl:TargetGroup>{0}{1}</tcdl:TargetGroup>", expression.Value, tag.Text);
				    }
				}
			});
		}

		/// <summary>
		/// Returns only the presentations that have at least one condition. A presentation that
		/// appears more than once with the same component and template keeps the expression of the
		/// last one that has conditions.
		/// </summary>
		private IDictionary<string, Expression> DetermineComponentPresentationExpressions(Page page)
		{
			IDictionary<string, Expression> dict = new Dictionary<string, Expression>();

			foreach (ComponentPresentation cp in page.ComponentPresentations)
			{
				bool hasCETargetGroup = false;
				bool hasPNPTargetGroup = false;

				List<string> ceTargetGroups = new List<string>();
				List<string> ceNegatedTargetGroups = new List<string>();

				StringBuilder ceIfExpression = new StringBuilder();
				StringBuilder pnpIfExpression = new StringBuilder();
				foreach (TargetGroupCondition condition in cp.Conditions)
				{
					TargetGroup targetGroup = condition.TargetGroup;
					// A group without extension app data is treated as PNP. Its full condition
					// tree is serialized right away: non-negated groups go to ceIfExpression,
					// negated ones to pnpIfExpression.
					if (targetGroup.GetTargetGroupExtensionAppData() == null)
					{
						// PNP Target group
						hasPNPTargetGroup = true;
						// topLevel is true, so this outer element always has negate="false".
						// Negation is expressed later by the wrapping element.
						AddTargetGroupConditions(condition.Negate ? pnpIfExpression : ceIfExpression, condition, true);
					}
					else
					{
						// CE Target group
						hasCETargetGroup = true;
						if (condition.Negate)
						{
							// For CE groups only the titles are kept. They are joined into the
							// expression after the loop.
							ceNegatedTargetGroups.Add(targetGroup.Title);
						}
						else
						{
							ceTargetGroups.Add(targetGroup.Title);
						}
					}
				}

				if (hasCETargetGroup && hasPNPTargetGroup)
				{
					// One presentation can use either kind of group, but not both.
					throw new ContextExpressionException(
						new LocalizableMessage("CECannotHaveBothCETargetGroupAndNonCETargetGroupOnComponentPresentation"),
						ErrorCode.CECannotHaveBothCETargetGroupAndNonCETargetGroupOnComponentPresentationError,
						LogCategory.TemplateModule,
						TraceEventType.Error,
						null);
				}

				// no target group conditions on this component presentation, skip it
				Expression expression = null;
				if (hasCETargetGroup)
				{
					// Create Context Expression from Target Group Extensions
					if (ceTargetGroups.Any())
					{
						// Example: plain groups A and B plus negated group C give "(A or B) and
						// not (C)". Only a negated C gives "not (C)", because the " and " needs
						// text before it.
						ceIfExpression.Append("(");
						ceIfExpression.Append(string.Join(" or ", ceTargetGroups));
						ceIfExpression.Append(")");
					}
					if (ceIfExpression.Length > 0 && ceNegatedTargetGroups.Any())
					{
						ceIfExpression.Append(" and ");
					}
					if (ceNegatedTargetGroups.Any())
					{
						ceIfExpression.Append("not (");
						ceIfExpression.Append(string.Join(" or ", ceNegatedTargetGroups));
						ceIfExpression.Append(")");
					}
					expression = new Expression {Type = TargetGroupType.CETargetGroup};
				}
				else if (hasPNPTargetGroup)
				{
					// Non-negated PNP groups are combined with OR. Negated ones are combined with
					// AND inside a block marked negate="true", so the content must match none of
					// them.
					if (ceIfExpression.Length > 0)
					{
						ceIfExpression.Insert(0, "<tcdl:Conditions operator=\"OR\" negate=\"false\">\r\n");
						ceIfExpression.Append("</tcdl:Conditions>");
					}
					if (pnpIfExpression.Length > 0)
					{
						ceIfExpression.Append("<tcdl:Conditions operator=\"AND\" negate=\"true\">\r\n");
						ceIfExpression.Append(pnpIfExpression);
						ceIfExpression.Append("</tcdl:Conditions>");
					}
					expression = new Expression {Type = TargetGroupType.PNPTargetGroup};
				}
				
			    // Both checks are needed: with no conditions the expression stays null, and the
			    // buffer may be empty.
			    if (expression != null && ceIfExpression.Length > 0)
			    {
			        string cpKey = GetComponentPresentationKey(cp.Component.Id, cp.ComponentTemplate.Id);
			        expression.Value = ceIfExpression.ToString();
			        dict[cpKey] = expression;
			    }
			}
			
            return dict;
		}

		/// <summary>
		/// Example: component "tcm:1-2" and template "tcm:1-3-32" give "tcm:1-2_tcm:1-3-32".
		/// </summary>
		private static string GetComponentPresentationKey(TcmUri componentUri, TcmUri templateUri)
		{
			return componentUri + "_" + templateUri;
		}

		/// <summary>
		/// Writes one group as a tcdl:Conditions element and recurses into nested groups. topLevel
		/// controls only the negate attribute of this outer element: it is "true" only for a nested
		/// group that is negated.
		/// </summary>
		private void AddTargetGroupConditions(StringBuilder target, TargetGroupCondition targetGroupCondition, bool topLevel)
		{
			target.AppendFormat(
				"<tcdl:Conditions operator=\"AND\" negate=\"{2}\" targetGroupUri=\"{0}\" targetGroupTitle=\"{1}\">",
				targetGroupCondition.TargetGroup.Id,
				SecurityElement.Escape(targetGroupCondition.TargetGroup.Title),
				(topLevel || !targetGroupCondition.Negate) ? "false" : "true");

			foreach (Condition tgc in targetGroupCondition.TargetGroup.Conditions)
			{
				// Names, values and operators pass through SecurityElement.Escape, which turns
				// XML-special characters such as < into entities.
				if (tgc is TrackingKeyCondition)
				{
					TrackingKeyCondition trackingKeyCondition = (TrackingKeyCondition) tgc;
					// The tracking key value is written as an integer. The operator string comes
					// from the overload that matches the operator's type.
					target.AppendFormat(
						"<tcdl:Condition type=\"TrackingKey\" operator=\"{0}\" negate=\"{1}\">\r\n" +
						"<tcdl:Name>{2}</tcdl:Name>\r\n" +
						"<tcdl:Value>{3}</tcdl:Value>\r\n" +
						"</tcdl:Condition>",
						SecurityElement.Escape(GetOperatorString(trackingKeyCondition.Operator)),
						trackingKeyCondition.Negate ? "true" : "false",
						SecurityElement.Escape(trackingKeyCondition.Keyword.Title),
						SecurityElement.Escape(Convert.ToString(Convert.ToInt32(trackingKeyCondition.Value))));
				}
				else if (tgc is CustomerCharacteristicCondition)
				{
					CustomerCharacteristicCondition customerCharacteristicCondition = (CustomerCharacteristicCondition)tgc;
					target.AppendFormat(
						"<tcdl:Condition type=\"CustomerCharacteristic\" operator=\"{0}\" negate=\"{1}\">\r\n" +
						"<tcdl:Name>{2}</tcdl:Name>\r\n" +
						"<tcdl:Value>{3}</tcdl:Value>\r\n" +
						"</tcdl:Condition>",
						SecurityElement.Escape(GetOperatorString(customerCharacteristicCondition.Operator)),
						customerCharacteristicCondition.Negate ? "true" : "false",
						SecurityElement.Escape(customerCharacteristicCondition.Name),
						SecurityElement.Escape(customerCharacteristicCondition.Value.ToString()));
				}
				else if (tgc is TargetGroupCondition)
				{
					// Nested groups are written with topLevel false, so their own Negate flag is
					// kept.
					AddTargetGroupConditions(target, tgc as TargetGroupCondition, false);
				}
				else
				{
					// Any other condition type stops the transform, naming the group that contains
					// it.
					throw new ContextExpressionException(
						new LocalizableMessage("CEUnknownTargetGroupCondition", new[] {targetGroupCondition.TargetGroup.Id}),
						ErrorCode.CEUnknownTargetGroupConditionTypeError,
						LogCategory.TemplateModule,
						TraceEventType.Error,
						null);
				}
			}
			target.Append("</tcdl:Conditions>");
		}

		/// <summary>
		/// Maps each comparison operator to the token used in tcdl:Condition. Unmapped values throw
		/// instead of writing an empty operator.
		/// </summary>
		private static string GetOperatorString(ConditionOperator theOperator)
		{
			switch (theOperator)
			{
				case ConditionOperator.EqualTo:
					return "=";
				case ConditionOperator.LessThan:
					return "<";
				case ConditionOperator.GreaterThan:
					return ">";
				case ConditionOperator.NotEqualTo:
					return "<>";
				case ConditionOperator.Equals:
					return "equals";
				case ConditionOperator.Contains:
					return "contains";
				case ConditionOperator.StartsWith:
					return "startswith";
				case ConditionOperator.EndsWith:
					return "endswith";
				default:
					throw new ContextExpressionException(
						new LocalizableMessage("CEUnknownConditionOperator"), ErrorCode.CEUnknownTargetGroupConditionTypeError, LogCategory.TemplateModule,	TraceEventType.Error, null);
			}
		}

		/// <summary>
		/// Numerical operators support only the four comparison tokens. Anything else throws.
		/// </summary>
		private static string GetOperatorString(NumericalConditionOperator theOperator)
		{
			switch (theOperator)
			{
				case NumericalConditionOperator.EqualTo:
					return "=";
				case NumericalConditionOperator.LessThan:
					return "<";
				case NumericalConditionOperator.GreaterThan:
					return ">";
				case NumericalConditionOperator.NotEqualTo:
					return "<>";
				default:
					throw new ContextExpressionException(
						new LocalizableMessage("CEUnknownNumericalConditionOperator"), ErrorCode.CEUnknownTargetGroupConditionTypeError, LogCategory.TemplateModule, TraceEventType.Error, null);
			}
		}
	}
}
