/*
 * Fixed names for a profile INI file: the file name, its Client section, and an AnnounceDate key.
 */
namespace Weltador.Common
{
    public sealed class ClientINI
    {
        public static readonly string FileName = "Profile.ini";

        public class Sections
        {
            public static readonly string Client = "Client";
        }

        public class Keys
        {
            public static readonly string AnnounceDate = "AnnounceDate";
        }
    }
}
