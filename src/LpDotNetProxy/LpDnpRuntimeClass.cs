/*
 * Loads an assembly from the folder named by a registry key's default value and creates one
 * instance of a named class into _class. A missing key or empty value skips loading, and any
 * exception while loading or creating is caught, leaving _class null.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;      

namespace LpDotNetProxy
{
    public class LpDnpRuntimeClass
    {
        public LpDnpRuntimeClass(string assemblyRegistry, string assemblyName, string name)
        {																													
			RegistryKey hklm = Registry.LocalMachine;																	
			string assemblyPath = LpDnpRegistry.CreatePath(LpDnpRegistry.cAssemblyRegistryLocation,
														  assemblyRegistry);
			RegistryKey assemblyFolders = hklm.OpenSubKey(assemblyPath);												
			if (assemblyFolders != null)
			{
				string assemblyLocation = (string)assemblyFolders.GetValue("", null);   
				if (!string.IsNullOrEmpty(assemblyLocation))															
				{
					try
					{
						Assembly assembly = Assembly.LoadFrom(Path.Combine(assemblyLocation, assemblyName));
						_class = assembly.CreateInstance(name);
					}
					catch (Exception) { }
				}
				assemblyFolders.Close();
			}
        }

        private object _class;
    }
}
