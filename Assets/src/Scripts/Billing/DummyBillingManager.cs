/*
 * Fallback billing manager for setups with no supported backend. Initialization does nothing, and
 * each purchase shows a modal OK alert with the localized unsupported-environment text, whose
 * callback logs the same text.
 */
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;

namespace Assets.Scripts.Billing
{
    public class DummyBillingManager : IBillingManager
    {
        public void Initialize(System.Collections.Generic.List<ShopItem> itemList)
        {
        }

        public void Purchase(ShopItem item)
        {
            SystemAlert.SetMessage("AlertLabel", StringTableHelper.FromStringTable("NOT_SUPPORTED_Environment"), ButtonType.Ok, null, delegate
            {
                UnityEngine.Debug.Log(StringTableHelper.FromStringTable("NOT_SUPPORTED_Environment"));
            }).SetDialog(DialogType.Modal);
        }
    }
}
