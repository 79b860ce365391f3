/*
 * Loads an assembly from a folder read from the registry and keeps instances of its classes as
 * named components. The folder is the default value of a key under HKLM, with the key path built
 * by LpDnpRegistry.CreatePath. AddClass creates a class by full name using its parameterless
 * constructor and adds it under that name, so LpDnpSystem can find it later in Components by name.
 * LpDnpRuntimeContainer is an empty Container subclass.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media.Effects;

namespace LpDotNetProxy
{
	public class LpDnpRuntimeContainer : System.ComponentModel.Container
	{
		public LpDnpRuntimeContainer()
		{
		}
	}

	
	public class LpDnpRuntimeAssembly : System.ComponentModel.Container
	{
		public LpDnpRuntimeAssembly(string assemblyRegistry, string assemblyName)
		{																													
			RegistryKey hklm = Registry.LocalMachine;																	
			string assemblyPath = LpDnpRegistry.CreatePath(LpDnpRegistry.cAssemblyRegistryLocation,
														  assemblyRegistry);
			// The folder lives under HKLM AssemblyFolders; a missing key or empty default value
			// leaves the assembly unloaded, and a file that does not load throws.
			RegistryKey assemblyFolders = hklm.OpenSubKey(assemblyPath);												
			if (assemblyFolders != null)
			{
				string assemblyLocation = (string)assemblyFolders.GetValue("", null);									
				if (!string.IsNullOrEmpty(assemblyLocation))															
				{
					mAssembly = Assembly.LoadFrom(Path.Combine(assemblyLocation, assemblyName));
				}
				assemblyFolders.Close();
			}
		}

		public void AddClass(string name)
		{
			// The created object must derive from Component, and Container.Add throws
			// ArgumentException when a component with the same name is already present.
			this.Add(((System.ComponentModel.Component)mAssembly.CreateInstance(name)), name);
		}

		public override void Add(System.ComponentModel.IComponent component)
		{
		    base.Add(component);
		}
			
		private Assembly mAssembly;
	}
}
