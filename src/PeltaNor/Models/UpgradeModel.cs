/*
 * Pairs a subscription tier with its source id as two public fields.
 */
namespace PeltaNor.Models
{
    public class UpgradeModel
    {
        public SubscriptionTier subscriptionTier;
        public SourceIds sourceId;
    }
}
