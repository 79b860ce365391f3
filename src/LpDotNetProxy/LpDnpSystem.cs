/*
 * Keeps one LpDnpRuntimeAssembly per assembly and routes class creation and method calls to the
 * components it holds. InvokeClass creates the container on first use and adds a component.
 * InvokeMethod calls a public method on a component found by class name. DestroyAssembly disposes
 * the container, which disposes its components, then drops the key.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace LpDotNetProxy
{
	public class LpDnpSystem
	{
		public LpDnpSystem()
		{
			mAssemblyContainers = new Dictionary
				<string, LpDnpRuntimeAssembly>(1);
		}

		public void InvokeClass(string assemblyRegistry, string assemblyName, string name)
		{
			LpDnpRuntimeAssembly assemblyContainer = null;
			// The key is a plain concatenation; for example, "Reg" and "A.dll" give "RegA.dll".
			string key = assemblyRegistry + assemblyName;
			if (!mAssemblyContainers.TryGetValue(key, out assemblyContainer))
			{
				assemblyContainer = new LpDnpRuntimeAssembly(assemblyRegistry, assemblyName);
				mAssemblyContainers.Add(key, assemblyContainer);
			}
			assemblyContainer.AddClass(name);
		}

		public void InvokeMethod(string assemblyRegistry, string assemblyName, string className,
								string name, object[] parameters, out object returnType)
		{
			string key = assemblyRegistry + assemblyName;
			// The dictionary indexer throws KeyNotFoundException unless InvokeClass ran first for
			// this key, and Components returns null for an unknown class name.
			object component = mAssemblyContainers[key].Components[className];
			Type classType = component.GetType();
			// GetMethod(name) throws AmbiguousMatchException if the class has overloads with that
			// name.
			MethodInfo methodInfo = classType.GetMethod(name);
			returnType = methodInfo.Invoke(component, parameters);
		}

		public void DestroyAssembly(string assemblyRegistry, string assemblyName)
		{
			string key = assemblyRegistry + assemblyName;
			mAssemblyContainers[key].Dispose();
			mAssemblyContainers.Remove(key);
		}
		
		private Dictionary<string, LpDnpRuntimeAssembly> mAssemblyContainers;
	}
	
}
