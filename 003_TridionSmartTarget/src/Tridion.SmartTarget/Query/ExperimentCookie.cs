using System;
using System.Collections.Generic;

namespace Tridion.SmartTarget.Query
{
    /// <summary>
    ///     The variant of an Experiment chosen for a visitor, kept in a cookie until after the Experiment ends.
    /// </summary>
    public class ExperimentCookie
    {
        public string ExperimentId { get; set; }

        public int ChosenVariant { get; set; }

        public DateTime ExpirationDate { get; set; }
    }

    /// <summary>
    ///     Experiment cookies by Experiment ID.
    /// </summary>
    public class ExperimentCookies : Dictionary<string, ExperimentCookie>
    {
    }
}
