using System;

namespace Weltador.Common.Utilities
{
    /// <summary>The range of values an enum member stands for (buy-in filters: 0 as upper bound = open).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public long Min { get; private set; }
        public long Max { get; private set; }

        public RangeAttribute(long min, long max)
        {
            Min = min;
            Max = max;
        }
    }

    /// <summary>The string-table keys that label an enum member.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringTableKeyNameAttribute : Attribute
    {
        public string[] KeyNames { get; private set; }

        public StringTableKeyNameAttribute(params string[] keyNames)
        {
            KeyNames = keyNames;
        }
    }
}
