namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// The value SwipeComponent passes to CallBackSwipe: a drag to the right (-1) brings the left
    /// page, a drag to the left (1) the right page.
    /// </summary>
    public enum SwipeDirect
    {
        Left = -1,
        None = 0,
        Right = 1,
    }
}
