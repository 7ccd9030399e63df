using System;
using System.Runtime.InteropServices;

/// <summary>
/// The global native functions that the library calls: the C runtime (memory and FILE streams)
/// and gdi32. The Winsock calls are in NativeCalls.Winsock.cs.
/// </summary>
internal static unsafe partial class NativeCalls
{
	#region C Runtime Memory

	[DllImport("msvcrt.dll", EntryPoint = "calloc")]
	private static extern void* calloc(UIntPtr count, UIntPtr size);

	/// <summary>
	/// Allocates a zeroed block of the given size; free it with Free.
	/// </summary>
	internal static void* AllocZeroed(uint size)
	{
		return calloc((UIntPtr)1u, (UIntPtr)size);
	}

	/// <summary>
	/// Frees a block that AllocZeroed allocated.
	/// </summary>
	[DllImport("msvcrt.dll", EntryPoint = "free")]
	internal static extern void Free(void* block);

	[DllImport("msvcrt.dll")]
	internal static extern void* memset(void* destination, int value, uint count);

	#endregion

	#region C Runtime Streams

	[DllImport("msvcrt.dll", CharSet = CharSet.Ansi, BestFitMapping = false)]
	internal static extern _iobuf* fopen(string fileName, string mode);

	/// <summary>
	/// Turns an operating system file handle into a C runtime descriptor; -1 on failure.
	/// </summary>
	[DllImport("msvcrt.dll")]
	internal static extern int _open_osfhandle(IntPtr osHandle, int flags);

	[DllImport("msvcrt.dll", CharSet = CharSet.Ansi, BestFitMapping = false)]
	internal static extern _iobuf* _fdopen(int descriptor, string mode);

	[DllImport("msvcrt.dll")]
	internal static extern int _filelength(int descriptor);

	[DllImport("msvcrt.dll")]
	internal static extern int fclose(_iobuf* stream);

	[DllImport("msvcrt.dll")]
	internal static extern int fflush(_iobuf* stream);

	[DllImport("msvcrt.dll")]
	internal static extern int feof(_iobuf* stream);

	[DllImport("msvcrt.dll")]
	internal static extern int ferror(_iobuf* stream);

	[DllImport("msvcrt.dll")]
	internal static extern void clearerr(_iobuf* stream);

	[DllImport("msvcrt.dll")]
	internal static extern void rewind(_iobuf* stream);

	/// <summary>
	/// The C long offset is 32 bits on Windows and 64 bits on 64-bit Unix; IntPtr carries a
	/// negative offset correctly to both.
	/// </summary>
	[DllImport("msvcrt.dll", EntryPoint = "fseek")]
	private static extern int fseek(_iobuf* stream, IntPtr offset, int origin);

	internal static int fseek(_iobuf* stream, int offset, int origin)
	{
		return fseek(stream, new IntPtr(offset), origin);
	}

	[DllImport("msvcrt.dll", EntryPoint = "fsetpos")]
	private static extern int fsetpos(_iobuf* stream, long* position);

	/// <summary>
	/// Sets an absolute position through fsetpos. The fpos_t is passed zeroed in a 16-byte
	/// block: its first 8 bytes hold the offset, which fills all of it on Windows.
	/// </summary>
	internal static int fsetpos(_iobuf* stream, int position)
	{
		long* block = stackalloc long[2];
		block[0] = position;
		block[1] = 0;
		return fsetpos(stream, block);
	}

	[DllImport("msvcrt.dll")]
	internal static extern uint fread(void* buffer, uint size, uint count, _iobuf* stream);

	[DllImport("msvcrt.dll")]
	internal static extern uint fwrite(void* buffer, uint size, uint count, _iobuf* stream);

	[DllImport("msvcrt.dll")]
	internal static extern int fgetc(_iobuf* stream);

	[DllImport("msvcrt.dll")]
	internal static extern int fputc(int character, _iobuf* stream);

	[DllImport("msvcrt.dll")]
	internal static extern sbyte* fgets(sbyte* buffer, int count, _iobuf* stream);

	[DllImport("msvcrt.dll")]
	internal static extern ushort fgetwc(_iobuf* stream);

	[DllImport("msvcrt.dll")]
	internal static extern ushort fputwc(int character, _iobuf* stream);

	[DllImport("msvcrt.dll")]
	internal static extern char* fgetws(char* buffer, int count, _iobuf* stream);

	[DllImport("msvcrt.dll")]
	internal static extern int fputws(char* text, _iobuf* stream);

	#endregion

	#region GDI

	[DllImport("gdi32.dll")]
	internal static extern int DeleteObject(void* gdiObject);

	[DllImport("gdi32.dll", EntryPoint = "GetObjectW")]
	internal static extern int GetObject(void* gdiObject, int bufferSize, void* buffer);

	[DllImport("gdi32.dll", EntryPoint = "CreateDCW", CharSet = CharSet.Unicode)]
	internal static extern IntPtr CreateDC(string driver, string device, string output, IntPtr initData);

	[DllImport("gdi32.dll")]
	internal static extern int GetDeviceCaps(IntPtr deviceContext, int index);

	[DllImport("gdi32.dll")]
	internal static extern int DeleteDC(IntPtr deviceContext);

	#endregion
}
