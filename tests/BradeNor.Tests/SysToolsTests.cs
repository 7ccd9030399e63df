/*
 * Tests run the library's registry helpers and its reflection-based type loader against live
 * registry stores and the library's own assembly. The registry test writes under a key name made
 * fresh for each run. Its finally block removes both the current-user tree and the local-machine
 * tree, so a failed assertion leaves nothing behind. The loader test checks each ordering by
 * comparing the result with a sorted copy of itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using BradeNor.Reflection;
using BradeNor.SysTools;
using Microsoft.Win32;
using Xunit;

namespace BradeNor.Tests
{
    public class SysToolsTests
    {
        [Fact]
        public void RegistrySettingsAndValuesRoundTrip()
        {
            // The N format gives 32 hex digits with no dashes, so each run gets a new key name
            // that cannot clash with a key left over from an earlier run.
            string app = "BradeNorTests" + Guid.NewGuid().ToString("N");
            try
            {
                RegistryOps.SaveSetting(app, "Window", "Title", "main");
                RegistryOps.SaveSetting(app, "Window", "Width", 640);
                Assert.Equal("main", RegistryOps.ReadSetting(app, "Window", "Title", string.Empty));
                Assert.Equal(640, RegistryOps.ReadSetting(app, "Window", "Width", 0));
                // A section that was never written falls back to the default that is passed in,
                // here the empty string.
                Assert.Equal(string.Empty, RegistryOps.ReadSetting(app, "Missing", "Title", string.Empty));

                // As root, Mono's HKLM (a file store) is writable. A DWORD or QWORD value gives its text.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\" + app))
                {
                    key.SetValue("Count", 7);
                    key.SetValue("Size", 8L, RegistryValueKind.QWord);
                }
                Assert.Equal("7", RegistryOps.GetValueForSoftwareKey(app, "Count"));
                Assert.Equal("8", RegistryOps.GetValueForLocalMachineKey(@"SOFTWARE\" + app, "Size"));
            }
            finally
            {
                // Passing false stops DeleteSubKeyTree from throwing when the key is absent, as it
                // is when the test failed before creating it.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + app, false);
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\" + app, false);
            }
        }

        [Fact]
        public void AssemblyTypeLoaderSortsTypesAndNamespaces()
        {
            Assembly library = typeof(RegistryOps).Assembly;
            string[] names = AssemblyTypeLoader.GetSortedTypesList(library).Select(t => t.FullName).ToArray();
            // The names are compared with their ordered copy, so any name that is out of place
            // fails the check.
            Assert.Equal(names.OrderBy(n => n), names);

            OrderedDictionary byNamespace = AssemblyTypeLoader.SortIntoNamespaces(library);
            Assert.Contains(typeof(RegistryOps), (List<Type>)byNamespace["BradeNor.SysTools"]);
            string[] namespaces = AssemblyTypeLoader.GetOrderedNamespaceList(library.GetTypes());
            // Because of Distinct in the expected sequence, a repeated namespace also fails the
            // check.
            Assert.Equal(namespaces.Distinct().OrderBy(n => n), namespaces);

            Hashtable tree = AssemblyTypeLoader.CreateTypeTree(library);
            // The tree nests one Hashtable per namespace segment, so BradeNor.SysTools is reached
            // as tree["BradeNor"]["SysTools"], and its TypesList key holds that namespace's types.
            Assert.Contains(typeof(RegistryOps), (List<Type>)((Hashtable)((Hashtable)tree["BradeNor"])["SysTools"])["TypesList"]);

            Assert.True(File.Exists(Path.Combine(AssemblyTypeLoader.LocateMsCorlibPath(), "mscorlib.dll")));
        }
    }
}
