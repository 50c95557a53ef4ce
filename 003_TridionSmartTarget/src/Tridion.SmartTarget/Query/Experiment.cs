using System;
using System.Collections.Generic;

namespace Tridion.SmartTarget.Query
{
    /// <summary>
    ///     A Promotion that runs as an Experiment: each of its Items is a variant, one of which a visitor sees.
    /// </summary>
    public class Experiment : Promotion
    {
        private static readonly Random Random = new Random();

        public Experiment(string promotionId, string instanceId, string name, string title, string slogan, IEnumerable<string> regions,
                          DateTime startDate, DateTime endDate, bool visible, IEnumerable<Item> items)
            : base(promotionId, instanceId, name, title, slogan, regions, visible, items)
        {
            EndDate = endDate;
        }

        public DateTime EndDate { get; protected set; }

        /// <summary>
        ///     Chooses one variant at random, each with the same chance.
        /// </summary>
        /// <returns>The index of the chosen variant in <see cref="Promotion.Items" />, or -1 when there is none.</returns>
        public int ChooseVariant()
        {
            if (Items.Count == 0)
            {
                return -1;
            }
            lock (Random)
            {
                return Random.Next(Items.Count);
            }
        }
    }
}
