/*
 * Declares what every query criterion exposes: name, type, operation, a negation flag and values.
 * Location, parameter and search variants add methods that render the criterion as text, and the
 * operator enums give each member an explicit number.
 */
using System;
using System.Collections.Generic;
using Tridion.SmartTarget.Utils;
using Garletor.Web.Experience.Client.Proxies.Query;

namespace Tridion.SmartTarget.Query.Builder
{
	#region Criteria

	public interface ICriteria
	{
		string Name { get; }

		CriteriaType Type { get; }
		
		Operation Operation { get; }

		bool Negate { get; }

		/// <summary>
		/// A read-only list, so callers cannot change the criterion's values through it.
		/// </summary>
		IReadOnlyList<object> Values { get; }
	}

    #endregion

    #region LocationCriteria

    public interface ILocationCriteria : ICriteria
    {
        string GetLocation(string universe);

        string GetLocation();
    }

    #endregion

    #region ParameterCriteria

    public interface IParameterCriteria : ICriteria
    {
        object Value { get; }

        string GetParameter();

        string GetParameter(bool urlEncode);
    }

    #endregion

    #region SearchCriteria

    public interface ISearchCriteria : ICriteria
    {
        string GetSearchTerm();
    }

	#endregion

	#region LocationOperator

	public enum LocationOperator
	{
		Contains = 0
	}

	#endregion

	#region MultiValueOperator

	/// <summary>
	/// Explicit values fix each member's number, so a stored number keeps its meaning if members
	/// are reordered.
	/// </summary>
	public enum MultiValueOperator
	{
        All = 0,
        AllExclusive = 1,
        Any = 2,
        AnyExclusive = 3
	}

	#endregion

	#region PageViewOperator

	public enum PageViewOperator
	{
		Home = 0,
        Summary = 1,
        Lister = 2,
        Detail = 3,
        Compare = 4,
        Search = 5
    }

	#endregion

	#region RangeOperator

	public enum RangeOperator
	{
		Between = 0
	}

	#endregion

	#region SingleValueOperator

	public enum SingleValueOperator
	{
        Equals = 0,
        LessThan = 1,
        GreaterThanOrEquals = 2
	}

	#endregion

}
