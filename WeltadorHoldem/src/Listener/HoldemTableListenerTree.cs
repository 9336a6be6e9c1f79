namespace Weltador.Holdem.Listener
{
    /// <summary>
    /// The listeners of one table: the table's own and its player's.
    /// </summary>
    public class HoldemTableListenerTree
    {
        private readonly HoldemTableListener _holdemTableListener;
        private readonly IHoldemPlayerListener _holdemPlayerListener;

        public HoldemTableListenerTree(HoldemTableListener holdemTableListener, IHoldemPlayerListener holdemPlayerListener)
        {
            _holdemTableListener = holdemTableListener;
            _holdemPlayerListener = holdemPlayerListener;
        }

        public HoldemTableListener GetHoldemTableListener()
        {
            return _holdemTableListener;
        }

        public IHoldemPlayerListener GetHoldemPlayerListener()
        {
            return _holdemPlayerListener;
        }
    }
}
