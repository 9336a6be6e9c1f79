/*
 * Supplies boolean logic through the shared binary-math and zero/one provider interfaces, so
 * generic arithmetic code can run on bool values.
 */
namespace Arithmetic
{
    public struct BooleanMath : IBinaryMath<bool>, IZeroProvider<bool>, IOneProvider<bool>
    {
        public bool And(bool a, bool b)
        {
            return a & b;
        }

        public bool Or(bool a, bool b)
        {
            return a | b;
        }

        public bool Xor(bool a, bool b)
        {
            return a ^ b;
        }

        public bool Not(bool a)
        {
            return !a;
        }

        /// <summary>
        /// The additive identity is false, because Or and Xor with false leave a value unchanged.
        /// </summary>
        public bool Zero
        {
            get { return false; }
        }

        public bool One
        {
            get { return true; }
        }
    }
}
