/*
 * Holdem variant of the cash-game preview page, with the base behaviour unchanged.
 */
using Assets.Scripts.UI.Item;

namespace Assets.Scripts.UI.Popup.Lobby
{
    public class SubPageCashGameHoldemDetail : SubPageCashGameDetailPreviewBase
    {
    }   
}
