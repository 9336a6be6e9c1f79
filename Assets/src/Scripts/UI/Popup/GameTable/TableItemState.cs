namespace Assets.Scripts.UI.Popup.GameTable
{
    /// <summary>
    /// Look of an open-table tab. NotAssigned (the default) is the add-table tab.
    /// </summary>
    public enum TableItemState
    {
        NotAssigned,
        Selected,
        NotSelected
    }
}
