namespace Assets.Scripts.UI.Popup.Lobby
{
    /// <summary>
    /// The axis a drag was locked to (SwipeComponent.HoldSlide): lobby pages scroll sideways,
    /// lists scroll vertically.
    /// </summary>
    public enum SlideDirection
    {
        None,
        Horizon,
        Vertical,
    }
}
