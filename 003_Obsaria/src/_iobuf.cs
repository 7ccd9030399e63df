/// <summary>
/// The C runtime's FILE structure. Its fields belong to the C runtime, so the library only
/// holds pointers to it and hands them back to the NativeCalls stream calls.
/// </summary>
internal struct _iobuf
{
}
