namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// A main screen that asks before the application quits.
    /// </summary>
    public interface IQuitApplication
    {
        void QuitApplication();
    }
}
