/*
 * Command-line host that picks one of three actions from its first argument. It can list the
 * assemblies that LpDnpAssemblies finds, print the catalog of one assembly file, or call one
 * method of a class in that file with arguments parsed from text. Catalog and Invoke both get an
 * AppDomain from LpDnpUtility.GetDomain under the same name, with '#' as the mark character, and
 * build an LpDnpAssembly catalog in it before reading any class. Invoke goes from catalog to class
 * to method description, and only then builds the LpDnpClassInstance and LpDnpMethodInstance
 * proxies that make the call. Exit code 0 means done, 1 a failed lookup or argument count, and 2 a
 * bad command line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LpDotNetProxy;

namespace LpDnpHost
{
    /// <summary>
    /// Does the host runtime's part, and no more: lists the registered assemblies, catalogs one
    /// assembly and calls one method through the proxies.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Name of the domain for both Catalog and Invoke; GetDomain hands back the same domain for
        /// the same name until it is released.
        /// </summary>
        private const string mcDomainName = "LpDnpHost";

        /// <summary>
        /// Each command needs an exact argument count, except invoke, which takes any number after
        /// the first four; anything else prints the usage line and returns 2.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length == 1 && args[0] == "list")
            {
                return List();
            }
            if (args.Length == 2 && args[0] == "catalog")
            {
                return Catalog(Path.GetFullPath(args[1]));
            }
            if (args.Length >= 4 && args[0] == "invoke")
            {
                // Everything after the method name is a method argument: "invoke T.dll Calculator
                // Add 2 3" has six args, so arguments becomes {"2", "3"}.
                string[] arguments = new string[args.Length - 4];
                Array.Copy(args, 4, arguments, 0, arguments.Length);
                return Invoke(Path.GetFullPath(args[1]), args[2], args[3], arguments);
            }
            Console.Error.WriteLine("usage: LpDnpHost list | catalog <assembly file> | invoke <assembly file> <class> <method> [arguments...]");
            return 2;
        }

        private static int List()
        {
            List<LpDnpAssemblySummary> list;
            // RetrieveList fills the list through its out parameter; each summary then prints as
            // five space-separated fields.
            new LpDnpAssemblies().RetrieveList(out list);
            foreach (LpDnpAssemblySummary summary in list)
            {
                Console.WriteLine("{0} {1} {2} {3} {4}", summary.Name, summary.Version, summary.RuntimeVersion, summary.RegistryKey, summary.Path);
            }
            return 0;
        }

        private static int Catalog(string assemblyFile)
        {
            // The false argument is passed the same way as in Invoke and in the tests.
            LpDnpAssembly assembly = LpDnpAssembly.Create(LpDnpUtility.GetDomain(mcDomainName, '#'), assemblyFile, false);
            foreach (LpDnpAssemblyClass assemblyClass in assembly.Classes.Values)
            {
                // Nested classes are also keys in Classes, so only top-level ones are printed as
                // headings.
                if (!assemblyClass.IsTopLevelClass)
                {
                    continue;
                }
                Console.WriteLine("class " + assemblyClass.FullName);
                foreach (LpDnpAssemblyMethod constructor in assemblyClass.Constructors)
                {
                    Console.WriteLine("  constructor " + constructor.DisplayName);
                }
                foreach (LpDnpAssemblyExposedVariable variable in assemblyClass.Variables)
                {
                    Console.WriteLine("  field " + variable.DisplayName);
                }
                foreach (LpDnpAssemblyProperty property in assemblyClass.Properties)
                {
                    Console.WriteLine("  property " + property.DisplayName);
                }
                foreach (LpDnpAssemblyMethod method in assemblyClass.Methods)
                {
                    Console.WriteLine("  method " + method.DisplayName);
                }
                foreach (LpDnpAssemblyEvent assemblyEvent in assemblyClass.Events)
                {
                    Console.WriteLine("  event " + assemblyEvent.Name);
                }
            }
            // Enumerations are kept in their own dictionary, so they print after all the classes,
            // each with its name = value pairs.
            foreach (LpDnpAssemblyEnumeration enumeration in assembly.Enumerations.Values)
            {
                Console.WriteLine("enumeration " + enumeration.Name);
                foreach (LpDnpAssemblyEnumValue value in enumeration.Values)
                {
                    Console.WriteLine("  {0} = {1}", value.Name, value.Value);
                }
            }
            return 0;
        }

        private static int Invoke(string assemblyFile, string className, string methodName, string[] arguments)
        {
            AppDomain domain = LpDnpUtility.GetDomain(mcDomainName, '#');
            LpDnpAssembly assembly = LpDnpAssembly.Create(domain, assemblyFile, false);
            // Holds the default value until a top-level class matches either its full or its short
            // name; a null FullName afterwards means none matched.
            LpDnpAssemblyClass assemblyClass = default(LpDnpAssemblyClass);
            foreach (LpDnpAssemblyClass candidate in assembly.Classes.Values)
            {
                // There is no break, so if several classes match, the last one in dictionary order
                // is kept.
                if (candidate.IsTopLevelClass && (candidate.FullName == className || candidate.Name == className))
                {
                    assemblyClass = candidate;
                }
            }
            if (assemblyClass.FullName == null)
            {
                Console.Error.WriteLine("No class " + className + " in " + assemblyFile);
                return 1;
            }

            LpDnpAssemblyMethod method = default(LpDnpAssemblyMethod);
            bool overloaded = false;
            foreach (LpDnpAssemblyMethod candidate in assemblyClass.Methods)
            {
                // Matching is on DisplayName, so an overload is chosen by its marked name, e.g.
                // "Run#2", while a plain "Run" picks the unmarked one.
                if (candidate.DisplayName == methodName)
                {
                    method = candidate;
                }
            }
            if (method.Name == null)
            {
                Console.Error.WriteLine("No method " + methodName + " in class " + assemblyClass.FullName);
                return 1;
            }
            // Overloaded is true when another method has the same Name but a different UniqueName;
            // the method proxy gets this flag along with both names.
            foreach (LpDnpAssemblyMethod candidate in assemblyClass.Methods)
            {
                overloaded |= candidate.Name == method.Name && candidate.UniqueName != method.UniqueName;
            }

            List<LpDnpAssemblyParameter> parameters = new List<LpDnpAssemblyParameter>();
            foreach (LpDnpAssemblyParameter parameter in method.Parameters)
            {
                // Parameters can include an entry for the return value, which takes no argument
                // and so is left out of the count check.
                if (!parameter.ReturnValue)
                {
                    parameters.Add(parameter);
                }
            }
            if (parameters.Count != arguments.Length)
            {
                Console.Error.WriteLine("Method " + methodName + " takes " + parameters.Count + " arguments, not " + arguments.Length);
                return 1;
            }

            // A static method gets a static-usage instance, so no object of the class is
            // constructed for it.
            LpDnpClassInstance instance = LpDnpClassInstance.Create(domain, assemblyFile, assemblyClass.FullName,
                method.IsStatic ? LpDnpClassInstance.Usage.Static : LpDnpClassInstance.Usage.Instance);
            LpDnpMethodInstance methodInstance = LpDnpMethodInstance.Create(domain, method.Name, (short)parameters.Count, overloaded, method.Name, method.UniqueName);
            for (short index = 0; index < parameters.Count; index++)
            {
                // Each text argument is converted to the .NET type mapped from the parameter's
                // exchange type: for an int parameter, "3" becomes 3.
                Type type = LpDnpMap.MapLpTypeToType((LpDnpMap.ExchangeType)parameters[index].Variable.Type);
                // Enum parameters get their numeric value, so an enum argument is given as a
                // number such as "5", not as a member name.
                if (type == typeof(Enum))
                {
                    type = typeof(int);
                }
                methodInstance.SetParameterValue(index, Convert.ChangeType(arguments[index], type), parameters[index].ByRefContextDotNet);
            }
            instance.InvokeMethod(methodInstance);

            // A reference result prints its qualified class name rather than the object; any other
            // value prints through Convert.ToString.
            if (method.HasReturnValue)
            {
                LpDnpMap.ExchangeType exchangeType;
                string qualifiedReferenceClassName;
                object value = methodInstance.GetVariantReturnValue(out exchangeType, out qualifiedReferenceClassName);
                Console.WriteLine(exchangeType == LpDnpMap.ExchangeType.EtReference ? qualifiedReferenceClassName : Convert.ToString(value));
            }
            return 0;
        }
    }
}
