using System.Collections.Generic;

namespace Weltador.Holdem.Utility
{
    /// <summary>
    /// A read-only view over a dictionary.
    /// </summary>
    public class ReadOnlyDictionary<K, V> : System.Collections.ObjectModel.ReadOnlyDictionary<K, V>
    {
        public ReadOnlyDictionary(IDictionary<K, V> dictionary) : base(dictionary) { }
    }
}
