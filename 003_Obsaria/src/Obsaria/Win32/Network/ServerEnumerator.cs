/*
 * Lists network machines of one role in a domain. Each public static method passes one bitmask to
 * UnmanagedEnumerate together with the domain name and returns the array it builds. The private
 * constructor means the type is used only through these static methods.
 */
using BradeNor;


namespace Obsaria.Win32.Network
{
    public sealed partial class ServerEnumerator
    {
        private const int WorkstationType = 0x00000001;
        private const int ServerTypeValue = 0x00000002;
        private const int SqlServerType = 0x00000004;
        private const int PrimaryDcType = 0x00000008;
        private const int BackupDcType = 0x00000010;
        private const int NtServerType = 0x00008000;
        /// <summary>
        /// -1 has every bit set, so it selects every type.
        /// </summary>
        private const int AllTypes = -1;

        private ServerEnumerator()
        {
        }

        public static ServerInformation[] EnumerateWorkstations(string domain)
        {
            return UnmanagedEnumerate(WorkstationType, domain);
        }

        public static ServerInformation[] EnumerateServers(string domain)
        {
            return UnmanagedEnumerate(ServerTypeValue, domain);
        }
        public static ServerInformation[] EnumerateSqlServers(string domain)
        {
            return UnmanagedEnumerate(SqlServerType, domain);
        }

        public static ServerInformation[] EnumeratePrimaryDcs(string domain)
        {
            return UnmanagedEnumerate(PrimaryDcType, domain);
        }

        public static ServerInformation[] EnumerateBackupDcs(string domain)
        {
            return UnmanagedEnumerate(BackupDcType, domain);
        }
        public static ServerInformation[] EnumerateNtServers(string domain)
        {
            return UnmanagedEnumerate(NtServerType, domain);
        }

        public static ServerInformation[] EnumerateAll(string domain)
        {
            return UnmanagedEnumerate(AllTypes, domain);
        }

        public static ServerInformation[] EnumerateByType(ServerType typeOfServer, string domain)
        {
            // The enum value is passed as a raw integer, so values combined with a bitwise OR
            // select several types in one call.
            return UnmanagedEnumerate((int)(typeOfServer), domain);
        }


    }

}
