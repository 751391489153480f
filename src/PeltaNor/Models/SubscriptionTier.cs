/*
 * Subscription levels ordered by implicit value, from unknown = 0 and free = 1 up to tier3 = 4.
 */
namespace PeltaNor.Models
{
    public enum SubscriptionTier
    {
        unknown,
        free,
        tier1,
        tier2,
        tier3
    }
}
