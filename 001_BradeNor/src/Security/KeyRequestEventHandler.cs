/*
 * Event signature for handlers that receive a key request through KeyRequestEventArgs.
 */
namespace BradeNor.Security
{
    public delegate void KeyRequestEventHandler(object sender, KeyRequestEventArgs e);
}
