using System;
using System.Collections.Generic;
using System.Reflection;

namespace LpDotNetProxy
{
    public interface ILpDnpAssemblies
    {
        void RetrieveList(out List<LpDnpAssemblySummary> list);
    }

    /// <summary>
    /// These summary structs are serializable so they can be passed across AppDomain boundaries.
    /// </summary>
    [Serializable]
    public struct LpDnpAssemblySummary
    {
        /// <summary>
        /// Assembly Name Name
        /// </summary>
        public string Name;

        /// <summary>
        /// Assembly version.
        /// </summary>
        public string Version;

        /// <summary>
        /// The assemblies runtime version.
        /// </summary>
        public string RuntimeVersion;

        /// <summary>
        /// Assembly path.
        /// </summary>
        public string Path;

        /// <summary>
        /// Registry Key
        /// </summary>
        public string RegistryKey;
    }

    [Serializable]
    public struct LpDnpAssemblyClass
    {
        /// <summary>
        /// Name of the class... only
        /// </summary>
        public string Name;

        /// <summary>
        /// Name of the namespace in .NET.
        /// </summary>
        public string Namespace;

        /// <summary>
        /// Full namespace and name.
        /// </summary>
        public string FullName;

        /// <summary>
        /// The path to the assembly.
        /// </summary>
        public string AssemblyPathFileName;

        /// <summary>
        /// Indicates whether this is a TopLevel class.
        /// </summary>
        public bool IsTopLevelClass;

        /// <summary>
        /// Indicates whether the type is a UI control.
        /// </summary>
        public bool IsUiControl;

        /// <summary>
        /// Indicates whether the type is an
        /// interface.
        /// </summary>
        public bool IsInterface;

        /// <summary>
        /// Indicates whether the variable is a
        /// an abstract class.
        /// </summary>
        public bool IsAbstract;

        /// <summary>
        /// Indicated whether the type is an array type.
        /// </summary>
        public bool IsArray;

        /// <summary>
        /// Indicated whether the type is an Enum.
        /// </summary>
        public bool IsEnum;

        /// <summary>
        /// Enumerations are keyed by name so each enum type is described once per class.
        /// </summary>
        public Dictionary<string, LpDnpAssemblyEnumeration> Enumerations;

        public List<LpDnpAssemblyMethod> Constructors;

        public List<LpDnpAssemblyExposedVariable> Variables;

        public List<LpDnpAssemblyProperty> Properties;
        /// <summary>
        /// Each identifier set is kept beside its list for fast duplicate checks when members are
        /// collected.
        /// </summary>
        public HashSet<string> PropertyIdentifiers;

        public List<LpDnpAssemblyMethod> Methods;
        public HashSet<string> MethodIdentifiers;

        public List<LpDnpAssemblyEvent> Events;
        public HashSet<string> EventIdentifiers;

        /// <summary>
        /// Counters per name track overloads and properties that share a name.
        /// </summary>
        public Dictionary<string, short> MethodCounter;
        public Dictionary<string, short> PropertyCounter;

        public List<string> DontListMethods;

        public List<string> GenericTypes;
    }

    [Serializable]
    public struct LpDnpAssemblyEnumeration
    {
        public string Name;
        public List<LpDnpAssemblyEnumValue> Values;
    }

    [Serializable]
    public struct LpDnpAssemblyEnumValue
    {
        public string Name;
        /// <summary>
        /// Int64 holds any underlying enum value except the upper half of ulong.
        /// </summary>
        public Int64 Value;
    }

    [Serializable]
    public struct LpDnpAssemblyEvent
    {
        public string Name;
        public bool HasReturnValue;
        public List<LpDnpAssemblyParameter> Parameters;
        public string HelpText;
    }

    [Serializable]
    public struct LpDnpAssemblyExposedVariable
    {
        public LpDnpAssemblyVariable Variable;
        public string DisplayName;
        public string HelpText;
        public bool IsStatic;
    }

    [Serializable]
    public struct LpDnpAssemblyMethod
    {
        public string DisplayName;
        public string Name;
        public bool HasReturnValue;
        public string UniqueName;
        public string HelpText;
        public List<LpDnpAssemblyParameter> Parameters;
        public bool IsPublic;
        public bool IsStatic;
    }

    [Serializable]
    public struct LpDnpAssemblyParameter
    {
        public LpDnpAssemblyVariable Variable;
        public bool ReturnValue;
        public bool In;
        public bool Out;
        /// <summary>
        /// ByRef state is kept separately for the platform side and the .NET side, since the two
        /// can differ.
        /// </summary>
        public bool ByRefContextVl;
        public bool ByRefContextDotNet;
        public bool Mandatory;
        public string HelpText;
    }

    [Serializable]
    public struct LpDnpAssemblyProperty
    {
        public LpDnpAssemblyVariable Variable;
        public string DisplayName;
        public string UniqueName;
        public bool Get;
        public bool Set;
        public string HelpText;
        public bool IsIndexed;
        public List<LpDnpAssemblyVariable> IndexTypes;
        public bool IsStatic;
    }

    [Serializable]
    public struct LpDnpAssemblyVariable
    {
        public string Name;
        public UInt32 Type;
        public string TypeName;
        /// <summary>
        /// SubArrayCount and DimensionCounts describe array shape; DimensionCounts holds one entry
        /// per dimension.
        /// </summary>
        public Int16 SubArrayCount;
        public List<Int16> DimensionCounts;
    }

    /// <summary>
    /// The LpDnpAppDomainTracker struct holds the app domains that we track while working
    /// with proxies.
    /// </summary>
    public struct LpDnpAppDomainTracker
    {
        /// <summary>
        /// The associated AppDomain.
        /// </summary>
        public AppDomain mAppDomain;

        /// <summary>
        /// The reference count.
        /// </summary>
        public int mReferenceCounter;
    }

    /// <summary>
    /// The LpDnpAssemblyLocation struct holds the path and
    /// key to the various locations in the registry
    /// we need to test.
    /// </summary>
    struct LpDnpAssemblyLocation
    {
        /// <summary>
        /// The registry keys.
        /// </summary>
        public string key;
        /// <summary>
        /// Paths to the keys in the registry.
        /// </summary>
        public string path;
    }

    /// <summary>
    /// Serializable so the by-reference flag survives marshalling between domains.
    /// </summary>
    [Serializable]
    public struct LpDnpParameterState
    {
        public bool ByRef;
    }
}
