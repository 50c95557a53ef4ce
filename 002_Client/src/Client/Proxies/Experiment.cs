/*
 * Promotion that also carries start and end dates, as built by Promotion.Deserialize.
 */
using System;

namespace Garletor.Web.Experience.Client.Proxies
{
    public class Experiment : Promotion
    {
        public DateTimeOffset? EndDate { get; set; }
        public DateTimeOffset? StartDate { get; set; }
    }
}
