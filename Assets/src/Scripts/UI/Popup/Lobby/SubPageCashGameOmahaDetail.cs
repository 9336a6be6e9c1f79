/*
 * Omaha variant of the cash-game preview page, with the base behaviour unchanged.
 */
namespace Assets.Scripts.UI.Popup.Lobby
{
    public class SubPageCashGameOmahaDetail : SubPageCashGameDetailPreviewBase
    {
    }
}
