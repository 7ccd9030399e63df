/*
 * Event signature for handlers that receive a symmetric key request through its own argument type.
 */
namespace BradeNor.Security
{
    public delegate void SymmetricKeyRequestEventHandler(object sender, SymmetricKeyRequestEventArgs e);
}
