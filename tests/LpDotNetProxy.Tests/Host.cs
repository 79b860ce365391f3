using System;
using System.Collections.Generic;
using System.Linq;
using LpDotNetProxy;
using Microsoft.Win32;

namespace LpDotNetProxy.Tests
{
    /// <summary>
    /// What the tests share of the host's part: the fixture assembly, a domain as the host gets it,
    /// and folders registered under AssemblyFolders for the length of a test.
    /// </summary>
    public static class Host
    {
        public const string cAssemblyFolders = @"SOFTWARE\Microsoft\.NETFramework\AssemblyFolders";

        public static string TypesFile
        {
            get { return typeof(LpDnpTestTypes.Widget).Assembly.Location; }
        }

        public static AppDomain Domain(string name)
        {
            return LpDnpUtility.GetDomain(name, '#');
        }

        public static List<string> Names<T>(IEnumerable<T> members, Func<T, string> name)
        {
            return members.Select(name).ToList();
        }

        /// <summary>Registers folder under keyName and removes the key when disposed.</summary>
        public static IDisposable RegisterFolder(string keyName, string folder)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(cAssemblyFolders + "\\" + keyName);
            key.SetValue("", folder);
            key.Close();
            return new Registration(keyName);
        }

        private class Registration : IDisposable
        {
            private string mKeyName;

            public Registration(string keyName)
            {
                mKeyName = keyName;
            }

            public void Dispose()
            {
                Registry.LocalMachine.DeleteSubKeyTree(cAssemblyFolders + "\\" + mKeyName, false);
            }
        }
    }
}
