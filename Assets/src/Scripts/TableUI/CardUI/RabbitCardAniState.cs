namespace Assets.Scripts.TableUI.CardUI
{
    /// <summary>
    /// Values of the rabbit card back animator's integer "State" parameter.
    /// </summary>
    public enum RabbitCardAniState
    {
        E_IDLE,
        E_MOVE,
        E_END
    }
}
