/*
 * Turns error codes into text: GetErrorCodeString strips any "ClientErrorCodes." from the code's
 * ToString, while the ToStringTable extension returns ToString unchanged.
 */
namespace Weltador.Common
{
    public static class ClientErrorCodeHelper
    {
        public static string GetErrorCodeString(ClientErrorCode errorCode)
        {
            var stringErrorCode = errorCode.ToString();
            var errorString = stringErrorCode.Replace("ClientErrorCodes.",""); 

            return errorString;
        }

        public static string ToStringTable(this ClientErrorCode errorCode)
        {
            return errorCode.ToString();
        }
    }
}
