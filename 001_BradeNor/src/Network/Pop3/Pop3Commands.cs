/*
 * Lists POP3 command kinds, with None as the zero default value.
 */
namespace BradeNor.Network.Pop3
{
    public enum Pop3Commands
    {
        None = 0,
        User = 1,
        Pass = 2,
        Quit = 3,
        Noop = 4,
        Stat = 5,
    }
}
