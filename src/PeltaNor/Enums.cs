/*
 * SourceIds gives each purchase source an explicit value. EventIds counts upward from _None = 0,
 * so Login is 1 and GetRefreshBenefits is 6.
 */
using UnityEngine;

namespace PeltaNor
{
    public enum SourceIds
    {
        itunes = 0,
        googlePlay = 1,
        roku = 2,
        altPayments = 3,
        vrv = 4,
        unknown = 5,
        debug = 6,
        appStore = 7
    }

    public enum EventIds
    {
        _None = 0,
        Login, // 1
        GetAccountInfo, // 2
        GetAccountBenefits, // 3
        NativePurchase, // 4
        VerifyPurchase, // 5
        GetRefreshBenefits, // 6
    }
}
