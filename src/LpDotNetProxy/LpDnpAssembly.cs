/*
 * Loads a .NET assembly, usually inside a separate AppDomain, and uses reflection to build a
 * catalogue of its public types: constructors, fields, properties, events and methods, with
 * parameter shapes, display names that avoid reserved names, and help text taken from the
 * assembly's XML documentation file. The constructor passes each public top-level type to
 * AddClass, which registers the class and then calls the Get* helpers. Each parameter, field,
 * property or return type goes through CreateVariable, which calls back into AddClass or
 * AddEnumeration, so referenced types are catalogued as well. Per-class lists, identifier sets and
 * counters are passed down, so overloads and inherited interface members are numbered and
 * deduplicated in one place. Static reserved-name sets are filled on the first construction in an
 * AppDomain and shared by every instance there, while parsed XML documents are cached per assembly
 * for the instance's lifetime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Windows.Controls;
using System.Windows.Forms;

namespace LpDotNetProxy
{
    /// <summary>
    /// Derives from MarshalByRefObject, so an instance created in another AppDomain is used through
    /// a proxy, and the reflection work and the assemblies it loads stay in that domain.
    /// </summary>
    public class LpDnpAssembly : MarshalByRefObject
    {
        /// <summary>
        /// The assembly named in the constructor. It stays null when the constructor gets a null or
        /// empty path.
        /// </summary>
        private Assembly mAssembly;
        /// <summary>
        /// Every catalogued type, keyed by namespace plus the name from GenerateRdmlClassName. It
        /// holds the scanned assembly's public types and also every type reached through a member
        /// signature, whatever assembly declares it.
        /// </summary>
        private Dictionary<string, LpDnpAssemblyClass> mClasses;
        /// <summary>
        /// Enumerations met in any signature, keyed by the enum's FullName. AddEnumeration fills
        /// it, and all classes share it.
        /// </summary>
        private Dictionary<string, LpDnpAssemblyEnumeration> mEnumerations;
        /// <summary>
        /// Parsed documentation per assembly. A null value records that no file was found, so the
        /// lookup is not repeated.
        /// </summary>
        private Dictionary<Assembly, XmlDocument> mXmlDocuments;

        /// <summary>
        /// Builds the instance inside assemblyDomain with CreateInstanceAndUnwrap, loading this
        /// assembly there by its full name and passing the path and flag to the public constructor.
        /// The caller gets back a proxy, so later calls and the assembly loading run in that
        /// domain.
        /// </summary>
        public static LpDnpAssembly Create(AppDomain assemblyDomain, string assemblyPathFileName, bool genericLoad)
        {
            return (LpDnpAssembly)assemblyDomain.CreateInstanceAndUnwrap(Assembly.GetExecutingAssembly().FullName, typeof(LpDnpAssembly).FullName, false, BindingFlags.Default, null, new object[] { assemblyPathFileName, genericLoad }, null, null);
        }

        /// <summary>
        /// An explicit static constructor, even an empty one, keeps the type from being marked
        /// beforefieldinit. The static name sets are filled by the instance constructor, not here.
        /// </summary>
        static LpDnpAssembly()
        {
        }

        public LpDnpAssembly(string assemblyPathFileName, bool genericLoad)
        {
            // The dictionaries are created before anything is loaded, so they exist even when no
            // path is given and the scan is skipped.
            mClasses = new Dictionary<string, LpDnpAssemblyClass>();
            mEnumerations = new Dictionary<string, LpDnpAssemblyEnumeration>();
            mXmlDocuments = new Dictionary<Assembly, XmlDocument>();

            // Statics are per AppDomain, so the first instance in each domain fills the
            // reserved-name sets that the Get* helpers read, and later instances reuse them.
            if (!msVlObjectsSet)
            {
                SetVlObjects();
            }

            if (!string.IsNullOrEmpty(assemblyPathFileName))
            {
                // With genericLoad true the argument is treated as an assembly name and resolved
                // by the normal load rules; with false it is treated as a file path for LoadFrom.
                if (genericLoad)
                {
                    mAssembly = Assembly.Load(assemblyPathFileName);
                }
                else
                {
                    mAssembly = Assembly.LoadFrom(assemblyPathFileName);
                }

                int runtimeVersion;
                // ImageRuntimeVersion reads like "v4.0.30319", so the single character at index 1
                // is taken as the major runtime version: "v4.0.30319" gives 4 and "v2.0.50727"
                // gives 2. A non-digit there leaves 0, which takes the pre-4 branch.
                if (!int.TryParse(mAssembly.ImageRuntimeVersion.Substring(1, 1), out runtimeVersion))
                {
                    runtimeVersion = 0;
                }

                Type[] assemblyTypes = mAssembly.GetTypes();
                // For images built against runtime versions below 4, types deriving from
                // System.Windows.Controls.Control are left out of the top-level scan; from 4 on,
                // every public type is scanned. IsPublic is false for nested types, so only
                // top-level public types start a scan here.
                if (runtimeVersion < 4)
                {
                    foreach (Type assemblyType in assemblyTypes)
                    {
                        if (!(typeof(System.Windows.Controls.Control).IsAssignableFrom(assemblyType)) && assemblyType.IsPublic)
                        {
                            // topLevelClass true marks these as entry types. Types reached only
                            // through signatures are added with false.
                            AddClass(assemblyType, true);
                        }
                    }
                }
                else
                {
                    foreach (Type assemblyType in assemblyTypes)
                    {
                        if (assemblyType.IsPublic)
                        {
                            AddClass(assemblyType, true);
                        }
                    }
                }
            }
        }

        #region Getter & setter

        public string PathFileName
        {
            get
            {
                // Reads from the loaded assembly, so this is only usable after a non-empty path
                // was given to the constructor.
                return mAssembly.Location;
            }
        }

        public Dictionary<string, LpDnpAssemblyClass> Classes
        {
            get
            {
                // This is the dictionary filled during construction, so it is complete once the
                // constructor returns.
                return mClasses;
            }
        }

        public Dictionary<string, LpDnpAssemblyEnumeration> Enumerations
        {
            get
            {
                return mEnumerations;
            }
        }

        #endregion

        #region Public Utility Functions

        /// <summary>
        /// Fills the static reserved-name sets. A component property name found on any type gives a
        /// field or property a numbered display name. A control property or method name does the
        /// same, but only on types whose IsUiControl is true. Events whose names are in the
        /// component set are dropped everywhere, and those in the control set are dropped on UI
        /// controls.
        /// </summary>
        private void SetVlObjects()
        {
            msVlComponentProperties = new HashSet<string> { "Name", "Owner", "Parent", "ComponentTag", "ComponentType", "ComponentMembers",
                "ComponentTypeName", "ComponentClassName", "ComponentPatternName" };
            msVlComponentEvents = new HashSet<string> { "CreateInstance", "DestroyInstance" };

            msVlControlProperties = new HashSet<string> { "Top", "Hint", "HintTitle", "Left", "Focus", "Width", "Handle", "Height", "Parent", "Enabled", "TabStop", "Visible",
                "CanFocus", "HintShow", "Modified", "DragStyle", "PopupMenu", "ScreenTop", "ScreenLeft", "SizingRule", "BusyUpdates", "VisualStyle", "TabPosition",
                "DisplayPosition", "HintShowOfParent", "BusyUpdatesOfParent", "VisualStyleOfParent", "Cursor", "Opacity", "OriginType",
                "OriginX", "OriginY", "ScaleX", "ScaleY", "SkewX", "SkewY", "Rotation", "VisualStyleOverrides" };
            msVlControlMethods = new HashSet<string> { "EndDrag", "DragDrop", "DragOver", "StartDrag", "Initialize", "MouseEnter", "MouseLeave" };
            msVlControlEvents = new HashSet<string> { "Realize", "SetFocus", "Unrealize", "UpdateDisplay", "ShowMessages" };

            // The flag is set last, so it only reports true once all five sets exist.
            msVlObjectsSet = true;
        }

        /// <summary>
        /// Returns true when at least one class was catalogued. Types reached through signatures
        /// count too, so a single public type that references others yields several entries. With
        /// no path given, or when no type was scanned, it returns false.
        /// </summary>
        public bool IsComponentAssembly()
        {
            if (mClasses.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the catalogue name. Arrays use GenerateArrayName, and generic types drop the
        /// arity suffix and append each argument's short Name wrapped in carets:
        /// Dictionary&lt;string,int&gt; gives "Dictionary^String^^Int32^", and open List&lt;T&gt;
        /// gives "List^T^". Other types keep Name as it is, with no namespace or declaring type.
        /// </summary>
        public static string GenerateRdmlClassName(Type type)
        {
            string className = type.Name;
            if (type.IsArray)
            {
                className = GenerateArrayName(type);
            }
            else if (type.IsGenericType)
            {
                // Name carries the arity after a backtick, as in "Dictionary`2". A generic type
                // name without one is kept whole.
                int pos = className.LastIndexOf('`');
                if (pos > -1)
                {
                    className = className.Remove(pos);
                }

                Type[] argumentTypes = type.GetGenericArguments();
                foreach (Type argumentType in argumentTypes)
                {
                    className = className + "^" + argumentType.Name + "^";
                }
            }

            return className;
        }
        #endregion

        #region Private Utility Functions

        /// <summary>
        /// Registers one type and returns its key, which is the namespace plus the generated name.
        /// The entry is added to mClasses before its members are scanned, so a type whose members
        /// refer back to it finds itself present and the recursion stops. LpDnpAssemblyClass is a
        /// value type, so the copy stored by Add shares its lists, sets and dictionaries with the
        /// local. That is why the Get* calls after the Add still fill the stored entry; scalar
        /// fields changed after the Add would not reach it.
        /// </summary>
        private string AddClass(Type type, bool topLevelClass)
        {
            // Starting from default clears every field. The two set here are the ones the branches
            // below may leave untouched.
            LpDnpAssemblyClass assemblyClass = default(LpDnpAssemblyClass);
            assemblyClass.GenericTypes = null;
            assemblyClass.IsArray = false;

            string rdmlClassName = GenerateRdmlClassName(type);

            string classFullName;
            if (type.IsArray)
            {
                assemblyClass.IsArray = true;
            }
            else if (type.IsGenericType)
            {
                // Only open generic parameters are recorded: List<T> gives ["T"], while List<int>
                // leaves GenericTypes null.
                Type[] argumentTypes = type.GetGenericArguments();
                foreach (Type argumentType in argumentTypes)
                {
                    if (argumentType.IsGenericParameter)
                    {
                        if (assemblyClass.GenericTypes == null)
                        {
                            assemblyClass.GenericTypes = new List<string>();
                        }
                        assemblyClass.GenericTypes.Add(argumentType.Name);
                    }
                }
            }

            // Types in the global namespace are keyed by the generated name alone.
            if (type.Namespace == null)
            {
                classFullName = rdmlClassName;
            }
            else
            {
                classFullName = type.Namespace + '.' + rdmlClassName;
            }

            // An existing entry is never rescanned. A later top-level registration only raises
            // IsTopLevelClass, and a non-top-level one leaves the entry untouched.
            if (mClasses.ContainsKey(classFullName))
            {
                if (topLevelClass)
                {
                    // The dictionary indexer returns a copy of the struct, so the flag is changed
                    // on the copy and then written back.
                    assemblyClass = mClasses[classFullName];
                    assemblyClass.IsTopLevelClass = true;
                    mClasses[classFullName] = assemblyClass;
                }
            }
            else
            {
                assemblyClass.Name = rdmlClassName;
                assemblyClass.Namespace = type.Namespace;
                assemblyClass.FullName = type.FullName;
                // Taken from the type's own assembly, which for types reached through signatures
                // can be a different file from the scanned one.
                assemblyClass.AssemblyPathFileName = type.Assembly.Location;
                assemblyClass.IsTopLevelClass = topLevelClass;

                // Both Windows Forms and WPF controls count as UI controls. The flag selects the
                // control reserved-name sets in the scans below.
                assemblyClass.IsUiControl = typeof(System.Windows.Forms.Control).IsAssignableFrom(type) || typeof(System.Windows.Controls.Control).IsAssignableFrom(type);
                assemblyClass.IsAbstract = type.IsAbstract;
                assemblyClass.IsInterface = type.IsInterface;
                assemblyClass.IsEnum = type.IsEnum;

                assemblyClass.DontListMethods = new List<string>();

                assemblyClass.Enumerations = new Dictionary<string, LpDnpAssemblyEnumeration>();

                assemblyClass.Constructors = new List<LpDnpAssemblyMethod>();

                assemblyClass.Variables = new List<LpDnpAssemblyExposedVariable>();

                assemblyClass.Properties = new List<LpDnpAssemblyProperty>();
                assemblyClass.PropertyIdentifiers = new HashSet<string>();

                assemblyClass.Methods = new List<LpDnpAssemblyMethod>();
                assemblyClass.MethodIdentifiers = new HashSet<string>();

                assemblyClass.Events = new List<LpDnpAssemblyEvent>();
                assemblyClass.EventIdentifiers = new HashSet<string>();

                assemblyClass.MethodCounter = new Dictionary<string, short>();
                assemblyClass.PropertyCounter = new Dictionary<string, short>();

                mClasses.Add(classFullName, assemblyClass);

                // An enum type gets no constructors or members from reflection, only the single
                // synthetic "Value" variable.
                if (type.IsEnum)
                {
                    AddEnumHandler(type, assemblyClass.Variables, assemblyClass.Enumerations);
                }
                else
                {
                    // Order matters here. GetProperties and GetEvents put accessor names such as
                    // get_X, set_X, add_X and remove_X into DontListMethods before GetMethods
                    // runs, and GetMethods skips those names. Constructors share MethodCounter
                    // with methods, so a method named like the type is numbered after the
                    // constructors.
                    GetConstructors(type, assemblyClass.Constructors, assemblyClass.MethodCounter, assemblyClass.Enumerations);

                    GetVariables(type, assemblyClass.Variables, assemblyClass.Enumerations, assemblyClass.IsUiControl);

                    GetProperties(type, assemblyClass.Properties, assemblyClass.PropertyIdentifiers, assemblyClass.PropertyCounter, assemblyClass.Enumerations,
                        assemblyClass.DontListMethods, assemblyClass.IsUiControl);

                    GetEvents(type, assemblyClass.Events, assemblyClass.EventIdentifiers, assemblyClass.Enumerations, assemblyClass.DontListMethods, assemblyClass.IsUiControl);

                    GetMethods(type, assemblyClass.Methods, assemblyClass.MethodIdentifiers, assemblyClass.MethodCounter, assemblyClass.Enumerations,
                        assemblyClass.DontListMethods, assemblyClass.IsUiControl);

                    // Arrays and all IEnumerable types get an extra CreateIterator method. A type
                    // that already declares a public CreateIterator keeps its own, and no second
                    // one is added.
                    if (type.IsArray || typeof(System.Collections.IEnumerable).IsAssignableFrom(type))
                    {
                        AddArrayHandler(assemblyClass.Methods, assemblyClass.MethodCounter);
                    }
                    // Reflection on an interface returns only the members it declares itself, not
                    // those of the interfaces it extends. Each base interface is therefore scanned
                    // into the same lists, and the identifier sets skip any member signature
                    // already present. Constructors and fields are not collected from base
                    // interfaces.
                    if (type.IsInterface)
                    {
                        Type[] interfaces = type.GetInterfaces();
                        foreach (Type interfaceType in interfaces)
                        {
                            GetProperties(interfaceType, assemblyClass.Properties, assemblyClass.PropertyIdentifiers, assemblyClass.PropertyCounter, assemblyClass.Enumerations,
                                assemblyClass.DontListMethods, assemblyClass.IsUiControl);

                            GetEvents(interfaceType, assemblyClass.Events, assemblyClass.EventIdentifiers, assemblyClass.Enumerations, assemblyClass.DontListMethods, assemblyClass.IsUiControl);

                            GetMethods(interfaceType, assemblyClass.Methods, assemblyClass.MethodIdentifiers, assemblyClass.MethodCounter, assemblyClass.Enumerations,
                                assemblyClass.DontListMethods, assemblyClass.IsUiControl);
                        }
                    }
                }
            }
            // Callers such as CreateVariable store this key as a variable's type name.
            return classFullName;
        }

        /// <summary>
        /// Collects instance constructors, public and non-public alike; BindingFlags.Instance
        /// leaves out static constructors. Constructors marked EditorBrowsable(Never) or
        /// Browsable(false), including inherited attributes, are skipped. The single assemblyMethod
        /// local is reused across constructors, which works because each one gets a new Parameters
        /// list and list.Add stores a copy.
        /// </summary>
        private void GetConstructors(Type type, List<LpDnpAssemblyMethod> list, Dictionary<string, short> methodCounter, Dictionary<string, LpDnpAssemblyEnumeration> enumerations)
        {
            LpDnpAssemblyMethod assemblyMethod = default(LpDnpAssemblyMethod);

            ConstructorInfo[] constructorInfos = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (ConstructorInfo constructorInfo in constructorInfos)
            {
                bool skipConstructor = false;
                Attribute[] attributes = Attribute.GetCustomAttributes(constructorInfo, true);
                foreach (Attribute attribute in attributes)
                {
                    if (attribute is System.ComponentModel.EditorBrowsableAttribute && ((System.ComponentModel.EditorBrowsableAttribute)attribute).State == System.ComponentModel.EditorBrowsableState.Never)
                    {
                        skipConstructor = true;
                    }
                    if (attribute is System.ComponentModel.BrowsableAttribute && ((System.ComponentModel.BrowsableAttribute)attribute).Browsable == false)
                    {
                        skipConstructor = true;
                    }
                }
                if (skipConstructor == false)
                {
                    assemblyMethod.Parameters = new List<LpDnpAssemblyParameter>(constructorInfo.GetParameters().Length + 1);
                    assemblyMethod.HasReturnValue = false;

                    string parameterTypeName = "";
                    ParameterInfo[] constructorParameterInfos = constructorInfo.GetParameters();
                    // Builds the parameter part of the documentation id: full type names joined by
                    // commas, with the by-ref '&' turned into '@'. A constructor (string s, ref
                    // int n) gives "System.String,System.Int32@". Parameters whose type FullName
                    // is null, such as generic parameters, are left out of the string.
                    foreach (ParameterInfo constructorParameterInfo in constructorParameterInfos)
                    {
                        if (constructorParameterInfo.ParameterType.FullName != null)
                        {
                            if (parameterTypeName.Length > 0)
                            {
                                parameterTypeName = parameterTypeName + ',';
                            }
                            parameterTypeName = parameterTypeName + constructorParameterInfo.ParameterType.FullName.Replace('&', '@');
                        }
                    }

                    XmlElement xmlNode;
                    if (parameterTypeName.Length > 0)
                    {
                        // ConstructorInfo.Name is ".ctor", but documentation ids use "#ctor", as in
                        // "M:Ns.Type.#ctor(System.String)". XMLQuery adds the dot between the type
                        // and the name.
                        xmlNode = XMLQuery(constructorInfo.DeclaringType, 'M', constructorInfo.Name.Replace('.', '#') + '(' + parameterTypeName + ')');
                    }
                    else
                    {
                        // Documentation ids of parameterless members have no parentheses, so only
                        // "#ctor" is looked up.
                        xmlNode = XMLQuery(constructorInfo.DeclaringType, 'M', constructorInfo.Name.Replace('.', '#'));
                    }

                    // When there is no documentation entry or no summary, the help text falls back
                    // to the reflection name ".ctor".
                    if (xmlNode == null || xmlNode["summary"] == null)
                    {
                        assemblyMethod.HelpText = constructorInfo.Name;
                    }
                    else
                    {
                        assemblyMethod.HelpText = xmlNode["summary"].InnerText.Trim();
                    }

                    constructorParameterInfos = constructorInfo.GetParameters();
                    foreach (ParameterInfo constructorParameterInfo in constructorParameterInfos)
                    {
                        LpDnpAssemblyParameter assemblyVariable;
                        // Parameters without a name get "Parameter#" plus their zero-based
                        // position, for example "Parameter#0".
                        string variableName = constructorParameterInfo.Name;
                        if (string.IsNullOrEmpty(variableName))
                        {
                            variableName = "Parameter#" + constructorParameterInfo.Position;
                        }
                        Type variableType = constructorParameterInfo.ParameterType;
                        assemblyVariable.Variable = CreateVariable(variableName, variableType, enumerations);
                        assemblyVariable.ReturnValue = false;
                        // A plain parameter is In only, a ref parameter (by-ref, IsOut false) is
                        // In and Out, and an out parameter (by-ref and IsOut) is Out only.
                        assemblyVariable.In = !constructorParameterInfo.IsOut || !constructorParameterInfo.ParameterType.IsByRef;
                        assemblyVariable.Out = constructorParameterInfo.IsOut || constructorParameterInfo.ParameterType.IsByRef;
                        // ByRefContextVl is true for by-ref parameters and for any type that
                        // LpDnpMap.IsSimpleVlType rejects, while ByRefContextDotNet follows
                        // IsByRef alone.
                        assemblyVariable.ByRefContextVl = constructorParameterInfo.ParameterType.IsByRef || !LpDnpMap.IsSimpleVlType(constructorParameterInfo.ParameterType);
                        assemblyVariable.ByRefContextDotNet = constructorParameterInfo.ParameterType.IsByRef;
                        assemblyVariable.Mandatory = !constructorParameterInfo.IsOptional;
                        assemblyVariable.HelpText = constructorParameterInfo.Name;
                        if (xmlNode != null)
                        {
                            // Each param element's first attribute is compared with the parameter
                            // name, and the first match supplies the help text. Without a match
                            // the parameter name stays.
                            foreach (XmlNode node in xmlNode.SelectNodes("param"))
                            {
                                if (node.Attributes[0].Value == constructorParameterInfo.Name)
                                {
                                    assemblyVariable.HelpText = node.InnerText.Trim();
                                    break;
                                }
                            }
                        }

                        assemblyMethod.Parameters.Add(assemblyVariable);
                    }

                    // The constructor's name is the type name without arity or generic arguments,
                    // unlike the class key; arrays use GenerateArrayName.
                    string name = type.Name;
                    if (type.IsArray)
                    {
                        name = GenerateArrayName(type);
                    }
                    if (type.IsGenericType)
                    {
                        int pos = name.LastIndexOf('`');
                        if (pos > -1)
                        {
                            name = name.Remove(pos);
                        }
                    }
                    assemblyMethod.Name = name;
                    // ConstructorInfo.ToString gives a signature such as "Void
                    // .ctor(System.String)", which differs for each overload.
                    assemblyMethod.UniqueName = constructorInfo.ToString();

                    // The first occurrence of a name is stored with count 0 and shown plainly, and
                    // each repeat increments the count and appends HashCharacter plus the count.
                    // Three constructors of Foo show as "Foo", then "Foo" with suffix 1, then
                    // suffix 2.
                    if (methodCounter.ContainsKey(name))
                    {
                        methodCounter[name]++;
                        assemblyMethod.DisplayName = name + LpDnpUtilityXRunParameters.HashCharacter + methodCounter[name];
                    }
                    else
                    {
                        methodCounter.Add(name, 0);
                        assemblyMethod.DisplayName = name;
                    }

                    assemblyMethod.IsPublic = constructorInfo.IsPublic;
                    assemblyMethod.IsStatic = false;

                    list.Add(assemblyMethod);
                }
            }
        }

        /// <summary>
        /// Lists public instance fields, including inherited ones, and public static fields
        /// declared on the type. Fields use no counter and no deduplication. A name in the
        /// component property set, or in the control property set on a UI control, is shown with
        /// HashCharacter and 1 appended.
        /// </summary>
        private void GetVariables(Type type, List<LpDnpAssemblyExposedVariable> list, Dictionary<string, LpDnpAssemblyEnumeration> enumerations, bool isUiControl)
        {
            LpDnpAssemblyExposedVariable exposedVariable;

            FieldInfo[] fieldInfos = type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            foreach (FieldInfo fieldInfo in fieldInfos)
            {
                if (msVlComponentProperties.Contains(fieldInfo.Name) || (isUiControl && msVlControlProperties.Contains(fieldInfo.Name)))
                {
                    exposedVariable.DisplayName = fieldInfo.Name + LpDnpUtilityXRunParameters.HashCharacter + 1;
                }
                else
                {
                    exposedVariable.DisplayName = fieldInfo.Name;
                }
                exposedVariable.Variable = CreateVariable(fieldInfo.Name, fieldInfo.FieldType, enumerations);
                exposedVariable.IsStatic = fieldInfo.IsStatic;

                // MemberType.ToString() is "Field", so its first letter 'F' is the
                // documentation-id prefix, giving "F:Namespace.Type.Name" against the declaring
                // type.
                XmlElement xmlNode = XMLQuery(fieldInfo.DeclaringType, fieldInfo.MemberType.ToString()[0], fieldInfo.Name);
                if (xmlNode == null || xmlNode["summary"] == null)
                {
                    exposedVariable.HelpText = fieldInfo.Name;
                }
                else
                {
                    exposedVariable.HelpText = xmlNode["summary"].InnerText.Trim();
                }

                list.Add(exposedVariable);
            }
        }

        /// <summary>
        /// Adds each public property not yet in listIdentifiers, keyed by PropertyInfo.ToString()
        /// such as "Int32 Count", so a base-interface scan never adds the same property twice. The
        /// property's public accessor names go into dontListMethods for GetMethods.
        /// </summary>
        private void GetProperties(Type type, List<LpDnpAssemblyProperty> list, HashSet<string> listIdentifiers, Dictionary<string, short> propertyCounter,
            Dictionary<string, LpDnpAssemblyEnumeration> enumerations, List<string> dontListMethods, bool isUiControl)
        {
            MethodInfo methodInfo;
            LpDnpAssemblyProperty assemblyProperty = default(LpDnpAssemblyProperty);

            PropertyInfo[] propertyInfos = type.GetProperties();
            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                if (!listIdentifiers.Contains(propertyInfo.ToString()))
                {
                    listIdentifiers.Add(propertyInfo.ToString());
                    assemblyProperty.IsStatic = false;

                    // GetGetMethod and GetSetMethod without arguments return only public
                    // accessors, so a property with a private setter is recorded with Set false.
                    methodInfo = propertyInfo.GetGetMethod();
                    if (methodInfo == null)
                    {
                        assemblyProperty.Get = false;
                    }
                    else
                    {
                        dontListMethods.Add(methodInfo.Name);
                        assemblyProperty.Get = true;
                        assemblyProperty.IsStatic = methodInfo.IsStatic;
                    }

                    methodInfo = propertyInfo.GetSetMethod();
                    if (methodInfo == null)
                    {
                        assemblyProperty.Set = false;
                    }
                    else
                    {
                        dontListMethods.Add(methodInfo.Name);
                        assemblyProperty.Set = true;
                        // IsStatic ends up taken from the setter when there is a public one,
                        // otherwise from the getter, and stays false when neither is public.
                        assemblyProperty.IsStatic = methodInfo.IsStatic;
                    }

                    assemblyProperty.IsIndexed = false;
                    assemblyProperty.IndexTypes = null;
                    // Indexers record one nameless variable per index parameter: this[int, string]
                    // gives two entries and IsIndexed true.
                    ParameterInfo[] parameterInfos = propertyInfo.GetIndexParameters();
                    if (parameterInfos.Length != 0)
                    {
                        assemblyProperty.IndexTypes = new List<LpDnpAssemblyVariable>(parameterInfos.Length);
                        foreach (ParameterInfo parameterInfo in parameterInfos)
                        {
                            assemblyProperty.IsIndexed = true;
                            assemblyProperty.IndexTypes.Add(CreateVariable("", parameterInfo.ParameterType, enumerations));
                        }
                    }

                    // Numbering works as for methods, except that reserved names start at 1. A
                    // first "Name" on any type shows as "Name" plus HashCharacter and 1, and a
                    // second gets suffix 2. An ordinary name shows plainly the first time and with
                    // suffix 1 on its repeat.
                    if (propertyCounter.ContainsKey(propertyInfo.Name))
                    {
                        propertyCounter[propertyInfo.Name]++;
                        assemblyProperty.DisplayName = propertyInfo.Name + LpDnpUtilityXRunParameters.HashCharacter + propertyCounter[propertyInfo.Name];
                    }
                    else if (msVlComponentProperties.Contains(propertyInfo.Name) || (isUiControl && msVlControlProperties.Contains(propertyInfo.Name)))
                    {
                        propertyCounter.Add(propertyInfo.Name, 1);
                        assemblyProperty.DisplayName = propertyInfo.Name + LpDnpUtilityXRunParameters.HashCharacter + 1;
                    }
                    else
                    {
                        propertyCounter.Add(propertyInfo.Name, 0);
                        assemblyProperty.DisplayName = propertyInfo.Name;
                    }

                    assemblyProperty.Variable = CreateVariable(propertyInfo.Name, propertyInfo.PropertyType, enumerations);
                    assemblyProperty.UniqueName = propertyInfo.ToString();
                    // The 'P' from "Property" forms "P:Namespace.Type.Name". The declaring type is
                    // used, so an inherited property is looked up in its base type's
                    // documentation.
                    XmlElement xmlNode = XMLQuery(propertyInfo.DeclaringType, propertyInfo.MemberType.ToString()[0], propertyInfo.Name);
                    if (xmlNode == null || xmlNode["summary"] == null)
                    {
                        assemblyProperty.HelpText = propertyInfo.Name;
                    }
                    else
                    {
                        assemblyProperty.HelpText = xmlNode["summary"].InnerText.Trim();
                    }

                    list.Add(assemblyProperty);
                }
            }
        }

        /// <summary>
        /// Adds public methods from type.GetMethods(), which returns public instance and static
        /// methods including inherited ones, and skips names in dontListMethods and signatures
        /// already present. The skip is by name alone, so any overload sharing a collected
        /// accessor's name is left out.
        /// </summary>
        private void GetMethods(Type type, List<LpDnpAssemblyMethod> list, HashSet<string> listIdentifiers, Dictionary<string, short> methodCounter,
            Dictionary<string, LpDnpAssemblyEnumeration> enumerations, List<string> dontListMethods, bool isUiControl)
        {
            LpDnpAssemblyMethod assemblyMethod = default(LpDnpAssemblyMethod);

            MethodInfo[] methodInfos = type.GetMethods();
            foreach (MethodInfo methodInfo in methodInfos)
            {
                if (methodInfo.IsPublic)
                {
                    if (!dontListMethods.Contains(methodInfo.Name))
                    {
                        if (!listIdentifiers.Contains(methodInfo.ToString()))
                        {
                            listIdentifiers.Add(methodInfo.ToString());
                            assemblyMethod.Parameters = new List<LpDnpAssemblyParameter>(methodInfo.GetParameters().Length + 1);

                            string parameterTypeName = "";
                            ParameterInfo[] parameterInfos = methodInfo.GetParameters();
                            foreach (ParameterInfo parameterInfo in parameterInfos)
                            {
                                if (parameterInfo.ParameterType.FullName != null)
                                {
                                    if (parameterTypeName.Length > 0)
                                    {
                                        parameterTypeName = parameterTypeName + ',';
                                    }
                                    parameterTypeName = parameterTypeName + parameterInfo.ParameterType.FullName.Replace('&', '@');
                                }
                            }

                            XmlElement xmlNode;
                            if (parameterTypeName.Length > 0)
                            {
                                // Unlike constructors, the method name is used directly:
                                // Parse(string) looks up "M:Namespace.Type.Parse(System.String)".
                                xmlNode = XMLQuery(methodInfo.DeclaringType, 'M', methodInfo.Name + '(' + parameterTypeName + ')');
                            }
                            else
                            {
                                xmlNode = XMLQuery(methodInfo.DeclaringType, 'M', methodInfo.Name);
                            }

                            if (xmlNode == null || xmlNode["summary"] == null)
                            {
                                assemblyMethod.HelpText = methodInfo.Name;
                            }
                            else
                            {
                                // Only method summaries get this step. Each CRLF followed by
                                // twelve spaces is replaced by the text "%0d%0a", and line breaks
                                // with other indentation stay as they are.
                                assemblyMethod.HelpText = xmlNode["summary"].InnerText.Trim().Replace("\r\n            ", "%0d%0a");
                            }

                            // A non-void result becomes the first entry in Parameters, named
                            // "ReturnValue", Out only and mandatory, ahead of the real parameters.
                            // Its help text comes from the returns element.
                            if (methodInfo.ReturnType != typeof(void))
                            {
                                assemblyMethod.HasReturnValue = true;

                                LpDnpAssemblyParameter assemblyVariable;
                                assemblyVariable.Variable = CreateVariable("ReturnValue", methodInfo.ReturnType, enumerations);
                                assemblyVariable.ReturnValue = true;
                                assemblyVariable.In = false;
                                assemblyVariable.Out = true;
                                assemblyVariable.ByRefContextVl = methodInfo.ReturnType.IsByRef || !LpDnpMap.IsSimpleVlType(methodInfo.ReturnType);
                                assemblyVariable.ByRefContextDotNet = methodInfo.ReturnType.IsByRef;
                                assemblyVariable.Mandatory = true;
                                if (xmlNode == null || xmlNode["returns"] == null)
                                {
                                    assemblyVariable.HelpText = "ReturnValue";
                                }
                                else
                                {
                                    assemblyVariable.HelpText = xmlNode["returns"].InnerText.Trim();
                                }

                                assemblyMethod.Parameters.Add(assemblyVariable);
                            }
                            else
                            {
                                assemblyMethod.HasReturnValue = false;
                            }

                            parameterInfos = methodInfo.GetParameters();
                            foreach (ParameterInfo parameterInfo in parameterInfos)
                            {
                                LpDnpAssemblyParameter assemblyVariable;
                                string variableName = parameterInfo.Name;
                                if (string.IsNullOrEmpty(variableName))
                                {
                                    variableName = "Parameter#" + parameterInfo.Position;
                                }
                                assemblyVariable.Variable = CreateVariable(variableName, parameterInfo.ParameterType, enumerations);
                                assemblyVariable.ReturnValue = false;
                                assemblyVariable.In = !parameterInfo.IsOut || !parameterInfo.ParameterType.IsByRef;
                                assemblyVariable.Out = parameterInfo.IsOut || parameterInfo.ParameterType.IsByRef;
                                assemblyVariable.ByRefContextVl = parameterInfo.ParameterType.IsByRef || !LpDnpMap.IsSimpleVlType(parameterInfo.ParameterType);
                                assemblyVariable.ByRefContextDotNet = parameterInfo.ParameterType.IsByRef;
                                assemblyVariable.Mandatory = !parameterInfo.IsOptional;
                                assemblyVariable.HelpText = parameterInfo.Name;
                                if (xmlNode != null)
                                {
                                    foreach (XmlNode node in xmlNode.SelectNodes("param"))
                                    {
                                        if (node.Attributes[0].Value == parameterInfo.Name)
                                        {
                                            assemblyVariable.HelpText = node.InnerText.Trim();
                                            break;
                                        }
                                    }
                                }

                                assemblyMethod.Parameters.Add(assemblyVariable);
                            }

                            assemblyMethod.Name = methodInfo.Name;
                            assemblyMethod.UniqueName = methodInfo.ToString();

                            // Numbering works as for constructors and shares the counter with
                            // them. On a UI control, a name from the control method set starts at
                            // 1, so a first "Initialize" shows with suffix 1. Component property
                            // names do not affect methods.
                            if (methodCounter.ContainsKey(methodInfo.Name))
                            {
                                methodCounter[methodInfo.Name]++;
                                assemblyMethod.DisplayName = methodInfo.Name + LpDnpUtilityXRunParameters.HashCharacter + methodCounter[methodInfo.Name];
                            }
                            else if (isUiControl && msVlControlMethods.Contains(methodInfo.Name))
                            {
                                methodCounter.Add(methodInfo.Name, 1);
                                assemblyMethod.DisplayName = methodInfo.Name + LpDnpUtilityXRunParameters.HashCharacter + 1;
                            }
                            else
                            {
                                methodCounter.Add(methodInfo.Name, 0);
                                assemblyMethod.DisplayName = methodInfo.Name;
                            }

                            assemblyMethod.IsPublic = methodInfo.IsPublic;
                            assemblyMethod.IsStatic = methodInfo.IsStatic;

                            list.Add(assemblyMethod);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records each event once, keyed by EventInfo.ToString(), and puts its add, remove and
        /// raise accessor names into dontListMethods before any filtering, so the accessors of a
        /// dropped event still stay out of the method list. Events named in the component event set
        /// are dropped on every type, those in the control event set only on UI controls, and those
        /// marked Browsable(false) directly on the event are dropped as well. Events are not
        /// numbered, so each keeps its own name.
        /// </summary>
        private void GetEvents(Type type, List<LpDnpAssemblyEvent> list, HashSet<string> listIdentifiers,
            Dictionary<string, LpDnpAssemblyEnumeration> enumerations, List<string> dontListMethods, bool isUiControl)
        {
            MethodInfo methodInfo;
            EventInfo[] eventInfos = type.GetEvents();
            foreach (EventInfo eventInfo in eventInfos)
            {
                if (!listIdentifiers.Contains(eventInfo.ToString()))
                {
                    listIdentifiers.Add(eventInfo.ToString());

                    methodInfo = eventInfo.GetAddMethod();
                    if (methodInfo != null)
                    {
                        dontListMethods.Add(methodInfo.Name);
                    }

                    methodInfo = eventInfo.GetRemoveMethod();
                    if (methodInfo != null)
                    {
                        dontListMethods.Add(methodInfo.Name);
                    }

                    // C# events have no raise accessor, so this is usually null.
                    methodInfo = eventInfo.GetRaiseMethod();
                    if (methodInfo != null)
                    {
                        dontListMethods.Add(methodInfo.Name);
                    }

                    if (!msVlComponentEvents.Contains(eventInfo.Name))
                    {
                        if (!isUiControl || !msVlControlEvents.Contains(eventInfo.Name))
                        {
                            LpDnpAssemblyEvent assemblyEvent;
                            object[] attributes = eventInfo.GetCustomAttributes(typeof(System.ComponentModel.BrowsableAttribute), false);
                            if (attributes.Length == 0 || ((System.ComponentModel.BrowsableAttribute)attributes[0]).Browsable)
                            {
                                assemblyEvent.Name = eventInfo.Name;

                                // The event's parameters are those of the delegate's Invoke
                                // method, so an EventHandler event yields sender and e.
                                methodInfo = eventInfo.EventHandlerType.GetMethod("Invoke");
                                assemblyEvent.Parameters = new List<LpDnpAssemblyParameter>(methodInfo.GetParameters().Length + 1);

                                XmlElement xmlNode = XMLQuery(eventInfo.DeclaringType, eventInfo.MemberType.ToString()[0], eventInfo.Name);
                                if (xmlNode == null || xmlNode["summary"] == null)
                                {
                                    assemblyEvent.HelpText = eventInfo.Name;
                                }
                                else
                                {
                                    assemblyEvent.HelpText = xmlNode["summary"].InnerText.Trim();
                                }

                                // Parameter and return help come from the delegate type's own
                                // entry, such as "T:System.EventHandler", while the summary above
                                // came from the event entry "E:Type.Name".
                                xmlNode = XMLQuery(eventInfo.EventHandlerType, 'T', "");

                                if (methodInfo.ReturnType != typeof(void))
                                {
                                    assemblyEvent.HasReturnValue = true;

                                    LpDnpAssemblyParameter eventParameter;
                                    eventParameter.Variable = CreateVariable("ReturnValue", methodInfo.ReturnType, enumerations);
                                    eventParameter.ReturnValue = true;
                                    eventParameter.In = false;
                                    eventParameter.Out = true;
                                    eventParameter.ByRefContextVl = methodInfo.ReturnType.IsByRef || !LpDnpMap.IsSimpleVlType(methodInfo.ReturnType);
                                    eventParameter.ByRefContextDotNet = methodInfo.ReturnType.IsByRef;
                                    eventParameter.Mandatory = true;
                                    if (xmlNode == null || xmlNode["returns"] == null)
                                    {
                                        eventParameter.HelpText = "ReturnValue";
                                    }
                                    else
                                    {
                                        eventParameter.HelpText = xmlNode["returns"].InnerText.Trim();
                                    }

                                    assemblyEvent.Parameters.Add(eventParameter);
                                }
                                else
                                {
                                    assemblyEvent.HasReturnValue = false;
                                }

                                ParameterInfo[] parameterInfos = methodInfo.GetParameters();
                                foreach (ParameterInfo parameterInfo in parameterInfos)
                                {
                                    LpDnpAssemblyParameter eventParameter;
                                    string variableName = parameterInfo.Name;
                                    if (string.IsNullOrEmpty(variableName))
                                    {
                                        variableName = "Parameter#" + parameterInfo.Position;
                                    }
                                    eventParameter.Variable = CreateVariable(variableName, parameterInfo.ParameterType, enumerations);
                                    eventParameter.ReturnValue = false;
                                    eventParameter.In = !parameterInfo.IsOut || !parameterInfo.ParameterType.IsByRef;
                                    eventParameter.Out = parameterInfo.IsOut || parameterInfo.ParameterType.IsByRef;
                                    // A parameter typed by a generic parameter is marked by value
                                    // on both sides, without consulting LpDnpMap.IsSimpleVlType.
                                    if (parameterInfo.ParameterType.IsGenericParameter)
                                    {
                                        eventParameter.ByRefContextVl = false;
                                        eventParameter.ByRefContextDotNet = false;
                                    }
                                    else
                                    {
                                        eventParameter.ByRefContextVl = parameterInfo.ParameterType.IsByRef || !LpDnpMap.IsSimpleVlType(parameterInfo.ParameterType);
                                        eventParameter.ByRefContextDotNet = parameterInfo.ParameterType.IsByRef;
                                    }
                                    eventParameter.Mandatory = !parameterInfo.IsOptional;
                                    eventParameter.HelpText = parameterInfo.Name;
                                    if (xmlNode != null)
                                    {
                                        foreach (XmlNode node in xmlNode.SelectNodes("param"))
                                        {
                                            if (node.Attributes[0].Value == parameterInfo.Name)
                                            {
                                                eventParameter.HelpText = node.InnerText.Trim();
                                                break;
                                            }
                                        }
                                    }

                                    assemblyEvent.Parameters.Add(eventParameter);
                                }

                                list.Add(assemblyEvent);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Describes one typed value. One level of by-ref or pointer is removed first, so ref int
        /// and int* are both described as int, and direction is kept in the caller's own flags.
        /// LpDnpMap.MapTypeToLpType then classifies the type: EtReference registers it through
        /// AddClass as non-top-level, the enumeration kinds register it through AddEnumeration, and
        /// EtGenericType keeps the short Name. Any other kind gets an empty type name, and the
        /// numeric ExchangeType value is stored in Type.
        /// </summary>
        private LpDnpAssemblyVariable CreateVariable(string name, Type variableType, Dictionary<string, LpDnpAssemblyEnumeration> enumerations)
        {
            LpDnpAssemblyVariable assemblyVariable = default(LpDnpAssemblyVariable);
            assemblyVariable.Name = name;

            Type variableElementType;
            if (variableType.IsByRef || variableType.IsPointer)
            {
                variableElementType = variableType.GetElementType();
            }
            else
            {
                variableElementType = variableType;
            }

            // Checks the stripped element type, so a by-ref array parameter (int[]&) has its
            // dimensions recorded too.
            if (variableElementType.IsArray)
            {
                // Ranks are listed from the outermost array inward, and SubArrayCount counts the
                // nested array levels. For int[][,], a one-dimensional array of two-dimensional
                // arrays, DimensionCounts is [1, 2] and SubArrayCount is 1; int[,] gives [2] and
                // 0.
                assemblyVariable.DimensionCounts = new List<short>();
                assemblyVariable.DimensionCounts.Add((short)variableElementType.GetArrayRank());
                short subArrayCount = 0;
                Type elementType = variableElementType.GetElementType();
                while (elementType != null && elementType.IsArray)
                {
                    assemblyVariable.DimensionCounts.Add((short)elementType.GetArrayRank());
                    subArrayCount++;
                    elementType = elementType.GetElementType();
                }
                assemblyVariable.SubArrayCount = subArrayCount;
            }
            else
            {
                assemblyVariable.SubArrayCount = 0;
                assemblyVariable.DimensionCounts = null;
            }

            // The array type itself is classified, not its innermost element, so an array mapped
            // as a reference is registered by AddClass under its array name.
            LpDnpMap.ExchangeType typeExchange = LpDnpMap.MapTypeToLpType(variableElementType);
            if (typeExchange == LpDnpMap.ExchangeType.EtReference)
            {
                assemblyVariable.TypeName = AddClass(variableElementType, false);
            }
            else if (typeExchange == LpDnpMap.ExchangeType.EtEnumeration || typeExchange == LpDnpMap.ExchangeType.EtEnumerationSet)
            {
                assemblyVariable.TypeName = AddEnumeration(variableElementType);
            }
            else if (typeExchange == LpDnpMap.ExchangeType.EtGenericType)
            {
                assemblyVariable.TypeName = variableElementType.Name;
            }
            else
            {
                assemblyVariable.TypeName = "";
            }
            assemblyVariable.Type = (uint)typeExchange;

            return assemblyVariable;
        }

        /// <summary>
        /// Registers an enumeration once under its FullName and returns that name. An enum's public
        /// static fields are its members, and each gives a name and a value. GetRawConstantValue
        /// returns the underlying number, which is printed and parsed to long, so a byte member of
        /// 3 becomes 3 and a negative int member keeps its sign.
        /// </summary>
        private string AddEnumeration(Type type)
        {
            string enumerationName = type.FullName;

            if (!mEnumerations.ContainsKey(enumerationName))
            {
                LpDnpAssemblyEnumeration assemblyEnumeration;
                assemblyEnumeration.Name = enumerationName;
                assemblyEnumeration.Values = new List<LpDnpAssemblyEnumValue>();

                FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public);
                foreach (FieldInfo fieldInfo in fields)
                {
                    LpDnpAssemblyEnumValue assemblyEnumeratedValue;
                    assemblyEnumeratedValue.Name = fieldInfo.Name;
                    assemblyEnumeratedValue.Value = long.Parse(fieldInfo.GetRawConstantValue().ToString());
                    assemblyEnumeration.Values.Add(assemblyEnumeratedValue);
                }

                mEnumerations.Add(enumerationName, assemblyEnumeration);
            }

            return enumerationName;
        }

        /// <summary>
        /// Adds the synthetic CreateIterator method, which returns an LpArrayHandler.
        /// Nothing is added if the type already has a method of that name.
        /// </summary>
        private void AddArrayHandler(List<LpDnpAssemblyMethod> list, Dictionary<string, short> methodCounter)
        {
            LpDnpAssemblyMethod assemblyMethod = default(LpDnpAssemblyMethod);
            assemblyMethod.Name = "CreateIterator";
            // The counter entry added below makes a CreateIterator found later, during a
            // base-interface scan, appear with HashCharacter and 1 appended.
            if (methodCounter.ContainsKey(assemblyMethod.Name))
            {
                return;
            }
            assemblyMethod.DisplayName = assemblyMethod.Name;
            assemblyMethod.UniqueName = assemblyMethod.Name;
            assemblyMethod.HelpText = assemblyMethod.Name;
            methodCounter.Add(assemblyMethod.Name, 0);
            assemblyMethod.Parameters = new List<LpDnpAssemblyParameter>(1);
            assemblyMethod.HasReturnValue = true;

            LpDnpAssemblyParameter parameter;

            // The return type goes through CreateVariable like any other, so LpArrayHandler is
            // catalogued through AddClass when it maps to a reference type.
            parameter.Variable = CreateVariable("ReturnValue", typeof(LpArrayHandler), null);
            parameter.ReturnValue = true;
            parameter.In = false;
            parameter.Out = true;
            parameter.ByRefContextVl = true;
            parameter.ByRefContextDotNet = true;
            parameter.Mandatory = true;
            parameter.HelpText = "";
            assemblyMethod.Parameters.Add(parameter);

            assemblyMethod.IsPublic = true;
            assemblyMethod.IsStatic = false;

            list.Add(assemblyMethod);
        }

        /// <summary>
        /// The single "Value" variable is typed by the enum itself, so CreateVariable registers the
        /// enum through AddEnumeration when LpDnpMap classifies it as an enumeration.
        /// </summary>
        private void AddEnumHandler(Type type, List<LpDnpAssemblyExposedVariable> list, Dictionary<string, LpDnpAssemblyEnumeration> enumerations)
        {
            LpDnpAssemblyExposedVariable exposedVariable;
            exposedVariable.Variable = CreateVariable("Value", type, enumerations);
            exposedVariable.DisplayName = "Value";
            exposedVariable.HelpText = "Value";
            exposedVariable.IsStatic = false;

            list.Add(exposedVariable);
        }

        /// <summary>
        /// Finds the documentation element for a member. The id is the prefix letter, a colon and
        /// the type's full name with '+' replaced by '.', followed by '.' and the member name when
        /// one is given: property Count on nested Outer+Inner in Ns gives "P:Ns.Outer.Inner.Count".
        /// Returns null when the assembly has no documentation, when no full name can be formed, or
        /// when no member matches.
        /// </summary>
        private XmlElement XMLQuery(Type type, char prefix, string name)
        {
            XmlDocument xmlDocument = GetXMLDocument(type.Assembly);
            if (xmlDocument == null)
            {
                return null;
            }

            // FullName is null for generic parameters and some open generic types. In that case
            // the declaring type's full name plus the short name is tried, and a type with no
            // declaring type gets no lookup.
            string fullName = type.FullName;
            if (string.IsNullOrEmpty(fullName))
            {
                if (type.DeclaringType != null)
                {
                    fullName = type.DeclaringType.FullName + '.' + type.Name;
                    if (string.IsNullOrEmpty(fullName))
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }

            string xmlAddress;
            if (string.IsNullOrEmpty(name))
            {
                // Type and member lookups turn nested '+' into '.', as documentation ids require.
                xmlAddress = prefix + ":" + fullName.Replace('+', '.');
            }
            else
            {
                xmlAddress = prefix + ":" + fullName.Replace('+', '.') + '.' + name;
            }

            XmlElement xmlElement = null;
            // The file is expected in the standard .NET documentation layout, a doc root with a
            // members element. Members are compared in order against the exact id, and the first
            // match wins.
            XmlElement xmlNodes = xmlDocument["doc"]["members"];
            foreach (XmlNode xmlNode in xmlNodes)
            {
                if (xmlNode.Attributes["name"].Value.Equals(xmlAddress))
                {
                    xmlElement = (XmlElement)xmlNode;
                    break;
                }
            }

            return xmlElement;
        }

        public XmlDocument GetXMLDocument(Assembly assembly)
        {
            XmlDocument xmlDocument = null;
            if (mXmlDocuments.ContainsKey(assembly))
            {
                xmlDocument = mXmlDocuments[assembly];
            }
            else
            {
                string codeBase = assembly.CodeBase;
                if (codeBase.StartsWith("file:///"))
                {
                    try
                    {
                        using (StreamReader sr = new StreamReader(Path.ChangeExtension(new Uri(codeBase).LocalPath, ".xml")))
                        {
                            xmlDocument = new XmlDocument();
                            // With XmlResolver set to null, external entities and DTDs referenced
                            // by the file are not resolved during Load.
                            xmlDocument.XmlResolver = null;
                            xmlDocument.Load(sr);
                        }
                    }
                    catch (FileNotFoundException)
                    {
                        xmlDocument = null;
                    }
                }

                // The result is stored even when it is null, so later lookups for the same
                // assembly return straight from the cache.
                mXmlDocuments[assembly] = xmlDocument;
            }

            return xmlDocument;
        }

        /// <summary>
        /// Expects an array type. Starting with the outer rank, it appends HashCharacter and each
        /// rank while walking the nested array element types, then puts the innermost element's
        /// Name in front. int[] gives "Int32" followed by HashCharacter and 1, and int[][,] gives
        /// "Int32" with suffix 1 and then suffix 2.
        /// </summary>
        public static string GenerateArrayName(Type type)
        {
            string name = "";

            name += LpDnpUtilityXRunParameters.HashCharacter + type.GetArrayRank().ToString();
            Type elementType;
            for (elementType = type.GetElementType(); elementType.IsArray; elementType = elementType.GetElementType())
            {
                name += LpDnpUtilityXRunParameters.HashCharacter + elementType.GetArrayRank().ToString();
            }

            return elementType.Name + name;
        }

        #endregion

        #region Private static variables

        /// <summary>
        /// Static, so there is one copy per AppDomain, set by the first instance constructed there.
        /// </summary>
        private static bool msVlObjectsSet;
        /// <summary>
        /// Reserved property names applied to the fields and properties of every type.
        /// </summary>
        private static HashSet<string> msVlComponentProperties;
        /// <summary>
        /// Event names dropped from every type's event list.
        /// </summary>
        private static HashSet<string> msVlComponentEvents;
        /// <summary>
        /// Reserved names applied to fields and properties only on UI controls.
        /// </summary>
        private static HashSet<string> msVlControlProperties;
        /// <summary>
        /// Method names numbered from 1 only on UI controls.
        /// </summary>
        private static HashSet<string> msVlControlMethods;
        /// <summary>
        /// Event names dropped only from UI controls' event lists.
        /// </summary>
        private static HashSet<string> msVlControlEvents;
        #endregion
    }
}
