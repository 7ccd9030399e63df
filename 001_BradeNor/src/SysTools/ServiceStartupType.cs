/*
 * Service startup modes whose numbers start at 2, so casting 1 yields no named member.
 */
namespace BradeNor.SysTools
{
    public enum ServiceStartupType
    {
        Unknown = 0,
        Automatic = 2,
        Manual = 3,
        Disabled = 4,
    }
}
