namespace Assets.Scripts.Util
{
    /// <summary>
    /// Set by AnimationFrameEventHandler from the animation's start and end events.
    /// </summary>
    public enum AnimationFrameState
    {
        None,
        Start,
        End,
    }
}
