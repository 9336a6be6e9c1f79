using System.Collections.Generic;
using Assets.Scripts.GameDataModels;

namespace Assets.Scripts.Billing
{
    /// <summary>
    /// A store behind BillingProxy: set up with the market's paid items, then buys one.
    /// </summary>
    public interface IBillingManager
    {
        void Initialize(List<ShopItem> itemList);
        void Purchase(ShopItem item);
    }

    /// <summary>
    /// Marks the in-app stores, which report completion through BillingProxy.OnBillingCompleted.
    /// </summary>
    public interface IInAppBillingManager
    {
    }
}
