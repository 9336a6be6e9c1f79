namespace Assets.Scripts.GameDataModels
{
    /// <summary>
    /// Callbacks of MaccuLobbyViewModel to its view.
    /// </summary>
    public interface IMaccuLobbyViewModel
    {
        void OnControllerTriggerChanged();
        void OnCurrentBlindTableCreated();
        void OnCurrentBlindTableClosed();
        void OnCurrentBlindTableUpdated();
    }
}
