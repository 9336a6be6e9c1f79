namespace Assets.Scripts.PrefabsSource
{
    /// <summary>
    /// Which SystemAlert buttons show; All shows Cancel and OK.
    /// </summary>
    public enum ButtonType
    {
        Ok,
        Cancel,
        All,
    }

    /// <summary>
    /// Told which button closed an alert; isTimeOut is true when its timer ran out.
    /// </summary>
    public delegate void CallBack(ButtonType buttonType, bool isTimeOut);

    /// <summary>
    /// Tags an alert so it can be closed by type (SystemAlert.DestroyDialog).
    /// </summary>
    public enum SystemAlertType
    {
        None,
        TourneyRebuy,
    }
}
