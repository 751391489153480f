/*
 * Extends the payload claims with a benefits list and reduces that list to one subscription tier.
 * Only the tier is derived here: the source id is never filled in and always comes back as
 * unknown.
 */
using System;

namespace PeltaNor.Models
{
    [Serializable]
    public class JwtRefreshPayload : JwtPayload
    {
        public string[] benefits;

        public void GetSubscriptionTierAndSource(out SubscriptionTier subscriptionTier, out SourceIds sourceId)
        {
            subscriptionTier = SubscriptionTier.unknown;
            sourceId = SourceIds.unknown;

            if (benefits == null)
                return;

            foreach (string benefit in benefits)
            {
                // Each recognised benefit can only raise the tier, because the < guard skips a
                // benefit whose tier is not above the current one, so the order of the array does
                // not matter and unrecognised strings are ignored. Example: ["free",
                // "cr_premium_plus"] gives tier3, given that the enum ranks free below tier3.
                if (benefit == "cr_premium_plus" && subscriptionTier < SubscriptionTier.tier3)
                {
                    subscriptionTier = SubscriptionTier.tier3;
                }
                else if (benefit == "cr_fan_pack" && subscriptionTier < SubscriptionTier.tier2)
                {
                    subscriptionTier = SubscriptionTier.tier2;
                }
                else if (benefit == "cr_premium" && subscriptionTier < SubscriptionTier.tier1)
                {
                    subscriptionTier = SubscriptionTier.tier1;
                }
                else if (benefit == "free" && subscriptionTier < SubscriptionTier.free)
                {
                    subscriptionTier = SubscriptionTier.free;
                }
            }
        }
    }
}
