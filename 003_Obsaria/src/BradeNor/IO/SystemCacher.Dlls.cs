using System;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;

namespace BradeNor.IO
{
    public partial class SystemCacher
    {
        /// <summary>
        /// LOAD_LIBRARY_AS_DATAFILE: the file is mapped without running its code.
        /// </summary>
        private const uint LoadLibraryAsDatafile = 0x00000002;

        /// <summary>
        /// The full paths of the DLLs in the Windows system directory.
        /// </summary>
        private StringCollection GetSystemDlls()
        {
            StringCollection dlls = new StringCollection();
            dlls.AddRange(Directory.GetFiles(Environment.SystemDirectory, "*.dll"));
            return dlls;
        }

        /// <summary>
        /// Maps the DLL into memory and releases it again, so its pages are read into the
        /// system's file cache. A file that cannot be loaded is skipped.
        /// </summary>
        private void LoadDll(string fileName)
        {
            IntPtr module = LoadLibraryEx(fileName, IntPtr.Zero, LoadLibraryAsDatafile);
            if (module != IntPtr.Zero)
            {
                FreeLibrary(module);
            }
        }

        [DllImport("kernel32.dll", EntryPoint = "LoadLibraryExW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibraryEx(string fileName, IntPtr file, uint flags);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr module);
    }
}
