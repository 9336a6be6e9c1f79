using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Assets.Scripts.Util
{
    public static class Versioning
    {
        /// <summary>
        /// Get version code from version string
        /// </summary>
        /// <param name="version">for example: 1.0.0.0</param>
        /// <returns>version code</returns>
        public static int GetVersionCode(string version)
        {
            // Each part is packed into one byte, so parts must be 0 to 255. int.Parse throws on
            // non-numeric parts. Missing parts are zero, so "1.0" packs as "1.0.0.0".
            var parts = version.Split('.').Select(int.Parse).ToList();
            while (parts.Count < 4)
            {
                parts.Add(0);
            }

            var value = 0;
            var totalCount = parts.Count;
            for (var i = 0; i < totalCount; i++)
            {
                var part = parts[totalCount - 1 - i]; //Reverse
                // Example: "1.2.3" becomes [1,2,3,0], giving 1<<24 + 2<<16 + 3<<8 = 16909056. A
                // first part of 128 or more reaches the sign bit and gives a negative code.
                var shiftBit = part << (i * 8);
                value += shiftBit;
            }
            return value;
        }

        /// <summary>
        /// Get version string from version code
        /// </summary>
        /// <param name="code">for example: 16777216</param>
        /// <returns>version string</returns>
        public static string GetVersion(long code)
        {
            var version = new StringBuilder();

            var shiftBit = 3;
            while (shiftBit >= 0)
            {
                var bit = shiftBit * 8;
                var v = code >> shiftBit * 8;
                code -= v << bit;

                if (shiftBit == 0 && v == 0)
                {
                    break;
                }

                if (shiftBit != 3) version.Append(".");
                version.Append(v);
                shiftBit -= 1;
            }

            return version.ToString();
        }

        public static string PrevVersion(long versionCode, int prevCnt = 1)
        {
            var ver = GetVersion(versionCode);
            return PrevVersion(ver, prevCnt);
        }

        public static string PrevVersion(this string version, int prevCnt = 1)
        {
            while (true)
            {
                var parts = version.Split('.').Select(int.Parse).ToList();
                var lastPart = parts.Last() - prevCnt;
                var count = parts.Count;
                if (parts.Count == 4)
                {
                    if (lastPart <= 0)
                    {
                        version = VersionStringConverter(parts, parts.Count - 1);
                        if (lastPart == 0)
                        {
                            return version;
                        }
                        prevCnt = Math.Abs(lastPart);
                        continue;
                    }
                    parts[count - 1] = lastPart;
                    return VersionStringConverter(parts, parts.Count);
                }
                //If parts count is not 4 and lastPart < 0, Return version that Total X.X.0 
                parts[count - 1] = lastPart < 0 ? 0 : lastPart;
                return VersionStringConverter(parts, parts.Count);
            }
        }

        public static string VersionStringConverter(List<int> versionSplit, int count)
        {
            // Keeps only the first count parts.
            var arrayVersion = versionSplit.ConvertAll(input => input.ToString()).Take(count).ToArray();
            var version = string.Join(".", arrayVersion);
            return version;
        }
    }
}
