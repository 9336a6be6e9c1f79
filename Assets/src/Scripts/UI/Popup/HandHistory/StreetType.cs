namespace Assets.Scripts.UI.Popup.HandHistory
{
    /// <summary>
    /// Columns of the hand history. Streets are parsed from GameHoldemState names (and from the
    /// pot labels' object names), so every betting state has a member of the same name; Blinds
    /// holds antes and blinds, End the showdown.
    /// </summary>
    public enum StreetType
    {
        Blinds,
        Opening,
        PreFlop,
        Flop,
        Turn,
        River,
        Closing,
        End
    }
}
