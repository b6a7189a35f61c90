using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace STLView
{
    /// <summary>
    /// The recent-files list, kept under HKEY_CURRENT_USER with the most recent file first.
    /// </summary>
    internal static class RegAccess
    {
        private const string KeyName = @"Software\STLView";
        private const string MRUValue = "MRU";
        private const int MRUSize = 10;

        private static readonly object syncObject = new object();

        public static string[] GetMRU()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
            {
                return key == null ? new string[0] : (key.GetValue(MRUValue) as string[] ?? new string[0]);
            }
        }

        /// <summary>
        /// Puts the file at the top; an earlier entry of the same file is dropped.
        /// </summary>
        public static void AddMRU(string fileName)
        {
            lock (syncObject)
            {
                List<string> files = new List<string>(GetMRU());
                files.RemoveAll(f => string.Equals(f, fileName, StringComparison.OrdinalIgnoreCase));
                files.Insert(0, fileName);
                if (files.Count > MRUSize)
                    files.RemoveRange(MRUSize, files.Count - MRUSize);

                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
                {
                    key.SetValue(MRUValue, files.ToArray(), RegistryValueKind.MultiString);
                }
            }
        }
    }
}
