using Assets.Scripts.Util;
using Xunit;

namespace Tests.Options
{
    public class ValidationCheckerTests
    {
        [Theory]
        [InlineData(null, ValidationCheckType.IsNullOrEmpty)]
        [InlineData("", ValidationCheckType.IsNullOrEmpty)]
        [InlineData("abc", ValidationCheckType.LengthNotSatisfiable)]
        [InlineData("abcd", ValidationCheckType.Success)]
        [InlineData("abcdefghijkl", ValidationCheckType.Success)]
        [InlineData("abcdefghijklm", ValidationCheckType.LengthNotSatisfiable)]
        [InlineData("ab cd", ValidationCheckType.PatternNotSatisfiable)]
        [InlineData("김철", ValidationCheckType.Success)]              // Hangul: 2 to 6
        [InlineData("김", ValidationCheckType.LengthNotSatisfiable)]
        [InlineData("김철수김철수김", ValidationCheckType.LengthNotSatisfiable)]
        [InlineData("ab 김", ValidationCheckType.PatternNotSatisfiable)]
        [InlineData("!?#$%", ValidationCheckType.PatternNotSatisfiable)]
        public void NickName(string nickName, ValidationCheckType expected)
        {
            Assert.Equal(expected, ValidationChecker.NickNameCheck(nickName));
        }

        [Theory]
        [InlineData("", ValidationCheckType.IsNullOrEmpty)]
        [InlineData("ab12", ValidationCheckType.LengthNotSatisfiable)]
        [InlineData("abc123", ValidationCheckType.Success)]
        [InlineData("abcdefghijk1234", ValidationCheckType.Success)]
        [InlineData("abcdefghijk12345", ValidationCheckType.LengthNotSatisfiable)]
        [InlineData("abcdef", ValidationCheckType.PatternNotSatisfiable)]
        [InlineData("123456", ValidationCheckType.PatternNotSatisfiable)]
        [InlineData("비밀번호1234", ValidationCheckType.PatternNotSatisfiable)]
        public void Password(string password, ValidationCheckType expected)
        {
            Assert.Equal(expected, ValidationChecker.PasswordCheck(password));
        }

        [Theory]
        [InlineData("", ValidationCheckType.IsNullOrEmpty)]
        [InlineData("alice@example.com", ValidationCheckType.Success)]
        [InlineData("a.b-c@mail-box.co.kr", ValidationCheckType.Success)]
        [InlineData("alice@example", ValidationCheckType.PatternNotSatisfiable)]
        [InlineData("alice@example.c", ValidationCheckType.PatternNotSatisfiable)]
        [InlineData("alice@example.info", ValidationCheckType.PatternNotSatisfiable)]
        [InlineData("alice example@x.com", ValidationCheckType.PatternNotSatisfiable)]
        public void Email(string email, ValidationCheckType expected)
        {
            Assert.Equal(expected, ValidationChecker.EmailCheck(email));
        }

        [Theory]
        [InlineData("abc", ValidationCheckType.LengthNotSatisfiable)]
        [InlineData("alice1", ValidationCheckType.Success)]
        [InlineData("abcdefghij12345", ValidationCheckType.Success)]
        [InlineData("abcdefghij123456", ValidationCheckType.LengthNotSatisfiable)]
        [InlineData("alice_1", ValidationCheckType.PatternNotSatisfiable)]
        public void Id(string id, ValidationCheckType expected)
        {
            Assert.Equal(expected, ValidationChecker.IdCheck(id));
        }
    }
}
