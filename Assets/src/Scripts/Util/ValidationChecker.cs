/*
 * Checks user-entered nickname, password, email and id strings, each static method returning a
 * ValidationCheckType that names the first failed rule or Success. Where present, checks run
 * empty, then length, then pattern, so a too-short malformed string reports LengthNotSatisfiable.
 */
using Assets.Scripts.Common;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Assets.Scripts.Util
{
    public class ValidationChecker
    {
        public static Regex NickNameRegex
        {
            get
            {
                // Built on first access and cached in _nickNameRegex; being unanchored, it matches
                // any string holding one listed character, which is why NickNameCheck tests it per
                // character.
                return _nickNameRegex ?? ( _nickNameRegex = new Regex(@".*[ㄱ-ㅎㅏ-ㅣ가-힣ㆍᆞᆢ•‥a·﹕0-9a-zA-Z]+.*") );
            }
        }

        private static Regex _nickNameRegex;

        public static ValidationCheckType NickNameCheck(String str)
        {
            if (string.IsNullOrEmpty(str)) return ValidationCheckType.IsNullOrEmpty;

            var koreanRegex = new Regex(".*[ㄱ-ㅎㅏ-ㅣ가-힣]+.*");

            // A single Hangul character switches the string to the 2 to 6 length rule.
            if (koreanRegex.Match(str).Success)
            {
                // For example, a three-character Hangul string passes this length check, while a
                // seven-character one fails.
                if (str.Length < 2 || str.Length > 6) return ValidationCheckType.LengthNotSatisfiable;
            }
            else
            {
                // Without Hangul, "abc" fails for length while "abcd" passes on to the whitespace
                // and character checks.
                if (str.Length < 4 || str.Length > 12) return ValidationCheckType.LengthNotSatisfiable;

                var r1 = new Regex(@"\s");
                if (r1.Match(str).Success) return ValidationCheckType.PatternNotSatisfiable;
            }

            // Each character must be one that the nickname fields let through (NickNameRegex), so
            // spaces, symbols and punctuation fail.
            if (str.Any(c => !NickNameRegex.IsMatch(c.ToString()))) return ValidationCheckType.PatternNotSatisfiable;

            return ValidationCheckType.Success;
        }

        public static ValidationCheckType PasswordCheck(String str)
        {
            if (string.IsNullOrEmpty(str)) return ValidationCheckType.IsNullOrEmpty;

            var regex = new Regex(@"^.*(?=.{6,20})(?=.*[0-9])(?=.*[a-zA-Z]).*$");
            // The regex needs at least one digit and one ASCII letter: "abc123" passes, "abcdef"
            // fails the pattern.
            if (str.Length < 6 || str.Length > 15) return ValidationCheckType.LengthNotSatisfiable;

            if (!regex.Match(str).Success) return ValidationCheckType.PatternNotSatisfiable;

            return ValidationCheckType.Success;
        }

        public static ValidationCheckType EmailCheck(String str)
        {
            if(string.IsNullOrEmpty(str)) return ValidationCheckType.IsNullOrEmpty;

            var r1 = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$");
            if (!r1.Match(str).Success) return ValidationCheckType.PatternNotSatisfiable;

            return ValidationCheckType.Success;
        }

        public static ValidationCheckType IdCheck( string str)
        {
            // r1 finds any character other than an ASCII letter or digit, so a match means
            // rejection.
            Regex r1 = new Regex(@"[^a-zA-Z0-9]");

            if ( str.Length < 4 || str.Length > 15) return ValidationCheckType.LengthNotSatisfiable;
            if ( r1.Match( str ).Success) return ValidationCheckType.PatternNotSatisfiable;

            return ValidationCheckType.Success;
        }
    }
}
