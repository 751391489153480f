/*
 * Collection of benefit items, each naming a benefit and its source, reduced to the single highest
 * subscription tier and the source of the item that set it. The tier rules are the same as for the
 * refresh-token payload, but here the source name is also mapped to a SourceIds value through
 * QuameVexAPI.Instance.
 */
using System;

namespace PeltaNor.Models
{
    [Serializable]
    public class V1BenefitCollectionResponse
    {
        public string __class__ { get; set; }
        public string __href__ { get; set; }
        public string __links__ { get; set; }
        public string __actions__ { get; set; }
        public int total { get; set; }
        public Items[] items { get; set; }

        [Serializable]
        public class Items
        {
            public string __class__ { get; set; }
            public string __href__ { get; set; }
            public string __links__ { get; set; }
            public string __actions__ { get; set; }
            public string benefit { get; set; }
            public string source { get; set; }
        }

        /// <summary>
        /// Benefit strings recognised by the tier mapping; "free" is compared as a literal further
        /// down.
        /// </summary>
        public const string BenefitPremiumPlus = "cr_premium_plus";
        public const string BenefitPremium = "cr_premium";
        public const string BenefitFanPack = "cr_fan_pack";

        public void GetSubscriptionTierAndSource(out SubscriptionTier subscriptionTier, out SourceIds sourceId)
        {
            subscriptionTier = SubscriptionTier.unknown;
            sourceId = SourceIds.unknown;

            if (items == null)
                return;

            // The tier only ever rises, and sourceId changes together with it, so the reported
            // source belongs to the item that last raised the tier. Example: items (cr_premium,
            // source A) then (cr_premium_plus, source B) yield tier3 with B's id, given that tier3
            // ranks above tier1; a later cr_premium item changes nothing.
            foreach (Items item in items)
            {
                if (item.benefit == BenefitPremiumPlus && subscriptionTier < SubscriptionTier.tier3)
                {
                    subscriptionTier = SubscriptionTier.tier3;
                    sourceId = QuameVexAPI.Instance.SourceIdForName(item.source);
                }
                else if (item.benefit == BenefitFanPack && subscriptionTier < SubscriptionTier.tier2)
                {
                    subscriptionTier = SubscriptionTier.tier2;
                    sourceId = QuameVexAPI.Instance.SourceIdForName(item.source);
                }
                else if (item.benefit == BenefitPremium && subscriptionTier < SubscriptionTier.tier1)
                {
                    subscriptionTier = SubscriptionTier.tier1;
                    sourceId = QuameVexAPI.Instance.SourceIdForName(item.source);
                }
                else if (item.benefit == "free" && subscriptionTier < SubscriptionTier.free)
                {
                    subscriptionTier = SubscriptionTier.free;
                    sourceId = QuameVexAPI.Instance.SourceIdForName(item.source);
                }
            }
        }

        /// <summary>
        /// Looks only at the items array and ignores total; a null array counts as false.
        /// </summary>
        public bool HasZeroBenefits()
        {
            return items != null && items.Length == 0;
        }
    }
}
