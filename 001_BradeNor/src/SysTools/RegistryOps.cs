/*
 * Static helpers over the Windows registry. They open HKLM keys locally or on another machine,
 * store per-user settings in app and section subkeys of HKCU\Software, read file-type data from
 * HKCR and read values under HKLM. Each "safe open" catches only ArgumentNullException, so a null
 * name yields null or a default, while access or remote failures still throw. Methods that read a
 * value close the keys they open; those that return a RegistryKey leave closing it to the caller.
 */
using System;
using System.Collections.Specialized;
using Microsoft.Win32;

namespace BradeNor.SysTools
{
    public static class RegistryOps
    {
        public static RegistryKey OpenLocalMachineRegistryKey(string keyName)
        {
            RegistryKey target = null;

            //#### Safe Open
            try
            {
                // Opened writable, so a caller without write access gets a SecurityException,
                // which is not caught; a missing key returns null.
                target = Registry.LocalMachine.OpenSubKey(keyName, true);
            }

            catch (ArgumentNullException)
            {
                // Only a null keyName lands here; the method then returns null, the same as for a
                // missing key.
                target = null;
            }

            return target;
        }

        /// <summary>
        /// Opens an HKLM subkey of the named machine writable; "." or this machine's name opens it
        /// here. Returns null when the key is missing or the name is null.
        /// </summary>
        public static RegistryKey OpenLocalMachineRegistryKey(string keyName, string machineName)
        {
            RegistryKey target = null;

            // A null machine name matches neither test and reaches OpenRemoteBaseKey, whose
            // ArgumentNullException is caught below.
            if (machineName == "." || string.Equals(machineName, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                return OpenLocalMachineRegistryKey(keyName);

            //#### Safe Open
            try
            {
                // The using block closes the remote base key once the subkey is opened; the subkey
                // itself is returned open.
                using (RegistryKey machine = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, machineName))
                    target = machine.OpenSubKey(keyName, true);
            }

            catch (ArgumentNullException)
            {
                target = null;
            }

            return target;
        }

        //###########################
        //###########################
        public static object ReadSetting(string appName, string section, string itemName, object defaultValue)
        {
            RegistryKey app = null;
            RegistryKey key = null;
            object returnValue = null;

            //#### Safe Open
            try
            {
                // This is a read-only open, so OpenKey below cannot create a missing app or
                // section key. CreateSubKey on a read-only parent throws
                // UnauthorizedAccessException, which OpenKey turns into null. A missing setting
                // therefore returns defaultValue and nothing is created.
                app = Registry.CurrentUser.OpenSubKey("Software", false);
            }

            catch (ArgumentNullException)
            {
                app = null;           
            }

            if (app != null)
            {
                key = OpenKey(app, appName, section, false);

                if (key != null)
                {
                    // GetValue returns defaultValue when the item is missing. Values saved from
                    // long, float, double or DateTime come back as strings.
                    returnValue = key.GetValue(itemName, defaultValue);
                    key.Close();
                }

                else
                    returnValue = defaultValue;

                app.Close();
            }

            else
                returnValue = defaultValue;

            //#### Forcing Garbage Collection
            app = null;
            key = null;

            // Returns defaultValue whenever the Software key or the app and section key cannot be
            // opened.
            return returnValue;
        }

        //###################### string
        public static void SaveSetting(string appName, string section, string itemName, String value)
        {
            // Each typed overload boxes its value and forwards to the object overload, where
            // SetValue picks the registry kind from the runtime type.
            SaveSetting(appName, section, itemName, (object)value);
        }

        //###################### int
        public static void SaveSetting(string appName, string section, string itemName, int value)
        {
            SaveSetting(appName, section, itemName, (object)value);
        }

        public static void SaveSetting(string appName, string section, string itemName, DateTime value)
        {
            SaveSetting(appName, section, itemName, (object)value);
        }

        public static void SaveSetting(string appName, string section, string itemName, long value)
        {
            // A long is not an Int32, so SetValue stores it as a string through ToString, as it
            // does for float, double and DateTime; only the int overload gives a DWORD.
            SaveSetting(appName, section, itemName, (object)value);
        }

        public static void SaveSetting(string appName, string section, string itemName, float value)
        {
            SaveSetting(appName, section, itemName, (object)value);
        }

        public static void SaveSetting(string appName, string section, string itemName, double value)
        {
            SaveSetting(appName, section, itemName, (object)value);
        }

        public static string GetFileExtensionAppName(string extension)
        {
            RegistryKey key = null;
            string classId = string.Empty;
            string returnValue = string.Empty;

            // This is a two-step lookup. The extension's default value gives the class name, and
            // that class's shell\open\command default holds the open command line; for example,
            // "txt" leads to .txt, then its class, then the command.
            classId = GetFileExtDocumentObjectName(extension);
            //#### Safe Open
            try
            {
                // With no registered extension, classId is null or empty, and the path then starts
                // at \shell\open\command under HKCR.
                key = Registry.ClassesRoot.OpenSubKey(classId + "\\shell\\open\\command", false);
            }

            catch (ArgumentNullException)
            {
                key = null;
            }

            if (key != null)
            {
                // A missing default value gives null, so the result may be null as well as empty.
                returnValue = (string)key.GetValue(string.Empty);
                key.Close();
            }

            //#### Forcing Garbage Collection
            key = null;
            classId = null;

            return returnValue;
        }

        public static string GetFileExtensionTypeName(string extension)
        {
            RegistryKey key = null;
            string classId = string.Empty;
            string returnValue = string.Empty;

            classId = GetFileExtDocumentObjectName(extension);
            //#### Safe Open
            try
            {
                // If the extension has no default value, classId is null and OpenSubKey throws
                // ArgumentNullException, which is caught here, so the result stays empty.
                key = Registry.ClassesRoot.OpenSubKey(classId, false);
            }

            catch (ArgumentNullException)
            {
                key = null;
            }

            if (key != null)
            {
                returnValue = (string)key.GetValue(string.Empty);
                key.Close();
            }

            //#### Forcing Garbage Collection
            key = null;
            classId = null;

            return returnValue;
        }

        public static string GetFileContentDescription(string sExtension)
        {
            RegistryKey key = null;
            string returnValue = string.Empty;

            //#### Safe Open
            try
            {
                // The extension is passed without its dot, so "html" opens HKCR\.html; the result
                // is null when no Content Type value exists.
                key = Registry.ClassesRoot.OpenSubKey("." + sExtension, false);
            }

            catch (ArgumentNullException)
            {
                key = null;
            }

            if (key != null)
            {
                returnValue = (string)key.GetValue("Content Type");
                key.Close();
            }

            //#### Forcing Garbage Collection
            key = null;

            return returnValue;
        }

        /// <summary>
        /// Reads under HKLM\SOFTWARE read-only. A value that is not a string gives its text; a
        /// missing value gives an empty string.
        /// </summary>
        public static string GetValueForSoftwareKey(string sKey, string itemName)
        {
            RegistryKey key = null;
            string returnValue = string.Empty;

            //#### Safe Open
            try
            {
                key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + sKey);
            }

            catch (ArgumentNullException)
            {
                key = null;
            }

            if (key != null)
            {
                // A missing item returns the empty-string default, so ToString never sees null
                // here.
                returnValue = key.GetValue(itemName, string.Empty).ToString();
                key.Close();
            }

            //#### Forcing Garbage Collection
            key = null;

            return returnValue;
        }

        /// <summary>
        /// A missing value gives an empty string. A multi-string value is joined with CRLF after
        /// every line, so {"a","b"} becomes "a\r\nb\r\n". Other values give their text.
        /// </summary>
        public static string GetValueForLocalMachineKey(string keyName, string itemName)
        {
            System.Text.StringBuilder sbTempHolder = null;
            RegistryKey localMachine = null;
            object tempData = null;
            string tempString = string.Empty;
            string[] stringCollection = null;
            int loop = 0;
            int total = 0;

            //#### Safe Open
            try
            {
                // Opened read-only by the one-argument OpenSubKey; a missing key gives an empty
                // string as the result.
                localMachine = Registry.LocalMachine.OpenSubKey(keyName);
            }

            catch (ArgumentNullException)
            {
                localMachine = null;
            }

            if (localMachine != null)
            {
                tempData = localMachine.GetValue(itemName, string.Empty);

                // The run-time type picks the branch; the empty-string default for a missing item
                // lands in the first one.
                if (tempData.GetType() == typeof(string))
                    tempString = (string)tempData;

                else if (tempData.GetType() == typeof(string[]))
                {
                    stringCollection = (string[])tempData;
                    sbTempHolder = new System.Text.StringBuilder();
                    total = stringCollection.Length;

                    for(loop = 0; loop < total; loop++)
                        sbTempHolder.Append(stringCollection[loop] + "\r\n");

                    Array.Clear(stringCollection, 0, total);
                    stringCollection = null;

                    tempString = sbTempHolder.ToString();
                    sbTempHolder = null;
                }

                else
                    tempString = tempData.ToString();

                localMachine.Close();
            }

            //#### Forcing Garbage Collection
            stringCollection = null;
            localMachine = null;

            return tempString;
        }

        public static StringCollection GetDataSourceList()
        {
            StringCollection returnValue = null;
            RegistryKey odbcDataSources;
            int lastValue;
            int counter;
            string[] keys;

            //#### Ini Vars
            returnValue = new StringCollection();

            // Open ODBC Data Sources Key
            //#### Safe Open
            try
            {
                // Each value under this key maps a data source name to its driver description.
                odbcDataSources = Registry.LocalMachine.OpenSubKey("SOFTWARE\\ODBC\\ODBC.INI\\ODBC Data Sources");
            }

            catch (ArgumentNullException)
            {
                odbcDataSources = null;
            }

            if (odbcDataSources != null)
            {
                keys = odbcDataSources.GetValueNames();
                // ValueCount and GetValueNames describe the same key, so the loop visits each
                // value name once.
                lastValue = odbcDataSources.ValueCount - 1;

                for (counter = 0; counter <= lastValue; counter++)
                {
                    string value = (string)odbcDataSources.GetValue(keys[counter], string.Empty);
                    // Lowercasing makes the match ignore case: driver texts "SQL Server" and "SQL
                    // Server Native Client" both contain "sql server", so their data source names
                    // are added.
                    value = value.ToLower();

                    if (value.IndexOf("sql server") > -1)
                    {
                        returnValue.Add(keys[counter]);
                    }
                }

                keys = null;
                odbcDataSources.Close();
            }

            //#### Forcing Garbage Collection
            odbcDataSources = null;
            keys = null;

            // Returns an empty collection, never null, when the key is missing or no driver
            // matches.
            return returnValue;
        }

        public static void SaveSetting(string appName, string section, string itemName, object objValue)
        {
            // Opened writable so OpenKey can create the app and section subkeys when they are
            // missing.
            RegistryKey hkRoot = OpenMainKey();
            RegistryKey key;

            if (hkRoot != null)
            {
                key = OpenKey(hkRoot, appName, section, true);

                if (key != null)
                {
                    //#### Safe Open
                    try
                    {
                        // A null value makes SetValue throw ArgumentNullException, which is
                        // caught, so nothing is stored.
                        key.SetValue(itemName, objValue);
                        key.Close();
                    }

                    catch (ArgumentNullException)
                    {
                        key = null;
                    }
                }

                hkRoot.Close();
            }

            //#### Forcing Garbage Collection
            hkRoot = null;
            key = null;
        }

        public static RegistryKey OpenKey(RegistryKey objSoft, string appName, string section, bool bWrite)
        {
            RegistryKey result;

            //#### Ini vars
            if (objSoft != null)
            {
                try
                {
                    // For example, appName "Tool" and section "Window" open Tool\Window beneath
                    // objSoft; if it is missing, it is created.
                    result = objSoft.OpenSubKey(appName + "\\" + section, bWrite);
                    if (result == null)
                    {
                        // CreateSubKey returns a writable key even when bWrite is false, and it
                        // needs a writable parent; otherwise the UnauthorizedAccessException is
                        // caught and null is returned.
                        result = objSoft.CreateSubKey(appName + "\\" + section);
                    }
                }

                catch (ArgumentNullException)
                {
                    result = null;
                }

                catch (UnauthorizedAccessException)
                {
                    result = null;
                }
            }

            else
            {
                result = null;
            }

            return result;
        }

        public static RegistryKey OpenMainKey()
        {
            RegistryKey oRegKey;

            //#### Safe Open
            try
            {
                // Returned open and writable; callers close it, as SaveSetting does.
                oRegKey = Registry.CurrentUser.OpenSubKey("Software", true);
            }

            catch (ArgumentNullException)
            {
                oRegKey = null;
            }

            return oRegKey;
        }

        public static string GetFileExtDocumentObjectName(string extension)
        {
            RegistryKey key = null;
            string returnValue = string.Empty;

            //#### Safe Open
            try
            {
                // Reads the extension key's default value, the class name used by the two lookups
                // above; the result is null when that value is missing.
                key = Registry.ClassesRoot.OpenSubKey("." + extension, false);
            }

            catch (ArgumentNullException)
            {
                key = null;
            }

            if (key != null)
            {
                returnValue = (string)key.GetValue(string.Empty);
                key.Close();
            }

            //#### Forcing Garbage Collection
            key = null;

            return returnValue;
        }

        public static string ReadDefaultValue(RegistryKey root, string keyName)
        {
            string returnValue = string.Empty;
            RegistryKey key = null;

            //#### Safe Open
            try
            {
                // A null keyName is caught and an empty string returned; a missing default value
                // also gives an empty string, through the GetValue default.
                key = root.OpenSubKey(keyName, false);
                if (key != null)
                {
                    returnValue = (string)key.GetValue(string.Empty, string.Empty);
                    key.Close();
                }
            }

            catch (ArgumentNullException)
            {
            }

            //#### Forcing Garbage Collection
            key = null;

            return returnValue;
        }
    }
}
