namespace Weltador.Holdem.Utility
{
    public class Pair<L, R>
    {
        public Pair(L left, R right)
        {
            Left = left;
            Right = right;
        }

        public L Left { get; private set; }
        public R Right { get; private set; }

        public override string ToString()
        {
            return "(" + Left + ", " + Right + ")";
        }
    }
}
