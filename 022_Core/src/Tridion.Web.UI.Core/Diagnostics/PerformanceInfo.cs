using System.Collections.Generic;
using System.Diagnostics;

namespace Tridion.Web.UI.Core.Diagnostics
{
	/// <summary>
	/// Utility class to help manage performance counters for Tridion.Web.UI. 
	/// This class should be used in performance critical sections, since it will aumatically create
	/// needed performance info categories and counters. 
	/// </summary>
	public static class PerformanceInfo
	{
		/// <summary>
		/// Counter enum, defines available counters and their names.
		/// </summary>
		public enum CounterType
		{
			Localization,
			Preferences,
			Resources,
			WebServiceMethod,
			Localize,
			Unlocalize,
			Authenticate
		}

		/// <summary>
		/// List of counter descriptions. Used to create the performance category and
		/// to create the actual counters. This list must be synced with contents of enum CounterType above
		/// </summary>
		private static List<object[]> GetCountersInfo()
		{
			// Each name must equal a CounterType member name, because Increment looks counters up
			// by counter.ToString(). WebServiceMethod is shown as a per-second rate; the others
			// are running totals.
			return new List<object[]>
			       {
			       	new object[] {"Localization", "Amount of times localization of framework texts are performed", PerformanceCounterType.NumberOfItems64},
			       	new object[] {"Preferences", "Incremented each time preferences are requested", PerformanceCounterType.NumberOfItems64},
			       	new object[] {"Resources", "Incremented each time resources are requested", PerformanceCounterType.NumberOfItems64},
			       	new object[] {"WebServiceMethod", "Average method calls per second", PerformanceCounterType.RateOfCountsPerSecond32},
			       	new object[] {"Localize", "Incremented each time an item is localized", PerformanceCounterType.NumberOfItems64},
			       	new object[] {"Unlocalize", "Incremented each time an item is unlocalized", PerformanceCounterType.NumberOfItems64},
			       	new object[] {"Authenticate", "Incremented each time an authentication is made", PerformanceCounterType.NumberOfItems64}
			       };
		}

		private static PerformanceCounterCategory pcCat = null;

		public static readonly string performanceInfoCategory = "Tridion.Web.UI";
		public static readonly string performanceInfoCategoryHelp = "Performance category for the Tridion.Web.UI user interface";

		/// <summary>
		/// Static constructor. Initialize permormance counters and categories
		/// </summary>
		static PerformanceInfo()
		{
			// Any failure here, such as lacking the rights to create the category, leaves pcCat
			// null and turns Increment into a no-op.
			try
			{
				List<object[]> counters;
				// An existing category is used as it is. Counters are created only together with a
				// new category, so a member added later has no counter in an existing category.
				if (!PerformanceCounterCategory.Exists(performanceInfoCategory))
				{
					counters = GetCountersInfo();

					// create the category
					var ccDC = new CounterCreationDataCollection();

					// create counter data for each counter, and add it to the category creation collection
					counters.ForEach(delegate(object[] counterInfo)
					                 {
					                 	ccDC.Add(new CounterCreationData(
					                 	         	(string) counterInfo[0],
					                 	         	(string) counterInfo[1],
					                 	         	(PerformanceCounterType) counterInfo[2]
					                 	         	));
					                 });

					// Create the category in Windows.
					pcCat = PerformanceCounterCategory.Create(performanceInfoCategory, performanceInfoCategoryHelp,
					                                          PerformanceCounterCategoryType.SingleInstance, ccDC);
				}
				else
				{
					pcCat = new PerformanceCounterCategory(performanceInfoCategory);
				}
			}
			catch (System.Exception)
			{
				pcCat = null;
			}
		}

		/// <summary>
		/// Increment the specified performance counter with the value 1
		/// </summary>
		/// <param name="counter">The counter to increment</param>
		public static void Increment(CounterType counter)
		{
			if (pcCat == null)
			{
				// getting counters failed, therefore do not increment
				return;
			}

			// A new counter is opened and closed on every call. Passing false opens it writable;
			// Increment on a read-only counter throws.
			var perfCount = new PerformanceCounter(performanceInfoCategory, counter.ToString(), false);
			perfCount.Increment();
			perfCount.Close();
		}
	}
}
