/*
 * xUnit tests that check LpDnpAssembly's catalog of the fixture assembly, along with domain
 * sharing, the registered-assembly list and LpDnpUtility's type checks. CatalogFixture builds the
 * catalog once in a domain from Host.Domain. The tests share that catalog through IClassFixture
 * and read it only, so their order does not matter. Other tests build their own domains, temporary
 * folders or registrations: a compiled assembly with no public types, folders under a unique
 * temporary name, and a registry registration removed when its using block ends. Expected names
 * show the conventions: '#' plus a number marks overloads and reserved names, and carets wrap
 * generic arguments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LpDotNetProxy;
using Xunit;

namespace LpDotNetProxy.Tests
{
    /// <summary>The fixture assembly cataloged once, in a domain from GetDomain, read through the proxy.</summary>
    public class CatalogFixture
    {
        /// <summary>
        /// Cataloguing happens once per test class, because xUnit creates one fixture and passes it
        /// to every CatalogTests instance.
        /// </summary>
        public LpDnpAssembly Assembly = LpDnpAssembly.Create(Host.Domain("Catalog"), Host.TypesFile, false);
        public Dictionary<string, LpDnpAssemblyClass> Classes;

        public CatalogFixture()
        {
            Classes = Assembly.Classes;
        }
    }

    public class CatalogTests : IClassFixture<CatalogFixture>
    {
        private LpDnpAssembly mAssembly;
        private Dictionary<string, LpDnpAssemblyClass> mClasses;

        public CatalogTests(CatalogFixture fixture)
        {
            mAssembly = fixture.Assembly;
            mClasses = fixture.Classes;
        }

        /// <summary>
        /// Looks classes up by full catalog name; a missing name throws KeyNotFoundException and
        /// fails the test.
        /// </summary>
        private LpDnpAssemblyClass Class(string fullName)
        {
            return mClasses[fullName];
        }

        [Fact]
        public void CatalogReadsHelpTextFromTheDocumentation()
        {
            LpDnpAssemblyClass calculator = Class("LpDnpTestTypes.Calculator");
            Assert.True(calculator.IsTopLevelClass);
            Assert.Equal("Adds two numbers.", calculator.Methods.Single(m => m.Name == "Add").HelpText);
            Assert.Equal(Host.TypesFile, mAssembly.PathFileName);
            Assert.True(mAssembly.IsComponentAssembly());
        }

        [Fact]
        public void OverloadsAndReservedNamesCarryTheHashCharacter()
        {
            LpDnpAssemblyClass overloads = Class("LpDnpTestTypes.Overloads");
            // The hidden string constructor is absent, and the remaining two are marked in order.
            Assert.Equal(new[] { "Overloads", "Overloads#1" }, Host.Names(overloads.Constructors, c => c.DisplayName));
            Assert.Equal(new[] { "Run", "Run#1", "Run#2" }, overloads.Methods.Where(m => m.Name == "Run").Select(m => m.DisplayName));
            // The field has a reserved name, so it is marked even though it has no overload.
            Assert.Equal("Name#1", overloads.Variables.Single().DisplayName);
            Assert.Equal("Owner#1", overloads.Properties.Single(p => p.Variable.Name == "Owner").DisplayName);
            Assert.Equal("Count", overloads.Properties.Single(p => p.Variable.Name == "Count").DisplayName);
        }

        [Fact]
        public void AccessorsHiddenAndReservedEventsAreNotListed()
        {
            LpDnpAssemblyClass overloads = Class("LpDnpTestTypes.Overloads");
            List<string> methods = Host.Names(overloads.Methods, m => m.Name);
            Assert.DoesNotContain("get_Count", methods);
            Assert.DoesNotContain("set_Count", methods);
            Assert.DoesNotContain("add_Changed", methods);
            Assert.DoesNotContain("remove_Hidden", methods);
            // Accessor methods never appear as methods, and events are filtered by Browsable and
            // by reserved name.
            Assert.Equal(new[] { "Changed" }, Host.Names(overloads.Events, e => e.Name));
        }

        [Fact]
        public void GenericTypesAreNamedWithCarets()
        {
            LpDnpAssemblyClass generic = Class("LpDnpTestTypes.Generic^T^");
            Assert.Equal(new[] { "T" }, generic.GenericTypes);
            Assert.Equal((uint)LpDnpMap.ExchangeType.EtGenericType, generic.Variables.Single().Variable.Type);
            // Each generic argument is wrapped in its own carets, so two arguments meet as a
            // doubled caret: String^^Int32.
            Assert.Equal("Dictionary^String^^Int32^", LpDnpAssembly.GenerateRdmlClassName(typeof(Dictionary<string, int>)));
        }

        [Fact]
        public void ArraysCarryTheirDimensions()
        {
            LpDnpAssemblyClass arrays = Class("LpDnpTestTypes.Arrays");
            LpDnpAssemblyVariable flat = arrays.Variables.Single(v => v.DisplayName == "Flat").Variable;
            LpDnpAssemblyVariable jagged = arrays.Variables.Single(v => v.DisplayName == "Jagged").Variable;
            Assert.Equal("System.Int32#1", flat.TypeName);
            Assert.Equal(new short[] { 1 }, flat.DimensionCounts);
            // For int[,][] the outer rank comes first: "#2" for the two-dimensional outer array,
            // then "#1" for each inner array.
            Assert.Equal("System.Int32#2#1", jagged.TypeName);
            Assert.Equal(new short[] { 2, 1 }, jagged.DimensionCounts);
            Assert.Equal(1, jagged.SubArrayCount);
            // The array type has a catalog entry of its own, and as an enumerable it gets
            // CreateIterator.
            Assert.True(mClasses["System.Int32#1"].IsArray);
            Assert.Contains("CreateIterator", Host.Names(mClasses["System.Int32#1"].Methods, m => m.Name));
        }

        [Fact]
        public void ConstructorsNestedTypesByRefArraysAndGenericParametersAreCatalogued()
        {
            LpDnpAssemblyClass documented = Class("LpDnpTestTypes.Documented");
            Assert.Equal("Makes an empty one.", documented.Constructors.Single(c => c.Parameters.Count == 0).HelpText);
            LpDnpAssemblyMethod sized = documented.Constructors.Single(c => c.Parameters.Count == 1);
            Assert.Equal("Makes one of a size.", sized.HelpText);
            Assert.Equal("The size to start with.", sized.Parameters[0].HelpText);
            Assert.Equal(new[] { "items", "map" }, documented.Constructors.Single(c => c.Parameters.Count == 2).Parameters.Select(p => p.Variable.Name));
            Assert.Equal(new short[] { 1 }, documented.Methods.Single(m => m.Name == "Fill").Parameters[0].Variable.DimensionCounts);
            Assert.Equal("Its own iterator.", documented.Methods.Single(m => m.Name == "CreateIterator").HelpText);

            // The nested class is found by its Work method rather than by name; its documentation
            // is read as for a top-level class.
            LpDnpAssemblyClass inner = mClasses.Values.Single(c => c.Methods != null && c.Methods.Any(m => m.Name == "Work"));
            Assert.Equal("Does the work.", inner.Methods.Single(m => m.Name == "Work").HelpText);
            Assert.Equal("The inner field.", inner.Variables.Single().HelpText);

            LpDnpAssemblyClass holder = Class("LpDnpTestTypes.Holder^T^");
            Assert.Equal(holder.GenericTypes, new[] { holder.Methods.Single(m => m.Name == "Swap").Parameters[0].Variable.TypeName });
        }

        [Fact]
        public void EnumerationsListTheirValues()
        {
            LpDnpAssemblyClass palette = Class("LpDnpTestTypes.Palette");
            // Flags decides the exchange type: Color is an enumeration and Options an enumeration
            // set.
            Assert.Equal((uint)LpDnpMap.ExchangeType.EtEnumeration, palette.Variables.Single(v => v.DisplayName == "Color").Variable.Type);
            Assert.Equal((uint)LpDnpMap.ExchangeType.EtEnumerationSet, palette.Variables.Single(v => v.DisplayName == "Options").Variable.Type);
            LpDnpAssemblyEnumeration color = mAssembly.Enumerations["LpDnpTestTypes.Color"];
            Assert.Equal(new[] { "Red=0", "Green=5" }, color.Values.Select(v => v.Name + "=" + v.Value));
            // An enumeration also appears as a class with a single Value variable and no methods.
            LpDnpAssemblyClass colorClass = Class("LpDnpTestTypes.Color");
            Assert.True(colorClass.IsEnum);
            Assert.Equal("Value", colorClass.Variables.Single().DisplayName);
            Assert.Empty(colorClass.Methods);
        }

        [Fact]
        public void EnumerableTypesGetCreateIterator()
        {
            Assert.Contains("CreateIterator", Host.Names(Class("LpDnpTestTypes.Bag").Methods, m => m.Name));
            // Only enumerable classes get the generated CreateIterator method; Palette is not
            // enumerable.
            Assert.DoesNotContain("CreateIterator", Host.Names(Class("LpDnpTestTypes.Palette").Methods, m => m.Name));
        }

        [Fact]
        public void InterfacesListInheritedMembersOnce()
        {
            LpDnpAssemblyClass derived = Class("LpDnpTestTypes.IDerived");
            Assert.True(derived.IsInterface);
            // The interface's own method comes first, then the inherited one, with no duplicates.
            Assert.Equal(new[] { "Pong", "Ping" }, Host.Names(derived.Methods, m => m.Name));
            Assert.Equal(new[] { "Id" }, Host.Names(derived.Properties, p => p.DisplayName));
            Assert.Equal(new[] { "Pinged" }, Host.Names(derived.Events, e => e.Name));
        }

        [Fact]
        public void UserControlsUseTheReservedControlNames()
        {
            LpDnpAssemblyClass control = Class("LpDnpTestTypes.EntryControl");
            Assert.True(control.IsUiControl);
            Assert.False(Class("LpDnpTestTypes.Widget").IsUiControl);
            // On a user control, Initialize, Left and Top are reserved names, so they get the
            // marked forms.
            Assert.Contains("Initialize#1", Host.Names(control.Methods, m => m.DisplayName));
            Assert.Contains("Left#1", Host.Names(control.Properties, p => p.DisplayName));
            Assert.Contains("Top#1", Host.Names(control.Properties, p => p.DisplayName));
        }

        [Fact]
        public void AnAssemblyWithoutPublicTypesIsNoComponentAssembly()
        {
            // The "N" format gives 32 hex digits without hyphens, so each run gets a fresh folder.
            string folder = Path.Combine(Path.GetTempPath(), "lpdnp-empty-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "Empty.dll");
            var parameters = new System.CodeDom.Compiler.CompilerParameters { OutputAssembly = file };
            // A class with no access modifier is internal, so the compiled assembly has no public
            // types.
            var results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, "class Hidden { }");
            Assert.False(results.Errors.HasErrors);
            Assert.False(LpDnpAssembly.Create(Host.Domain("Catalog"), file, false).IsComponentAssembly());
        }
    }

    public class DomainTests
    {
        [Fact]
        public void DomainsAreSharedByNameUntilTheLastRelease()
        {
            // Domains are counted by name: two GetDomain calls need two ReleaseDomain calls before
            // the domain is unloaded.
            AppDomain first = LpDnpUtility.GetDomain("Counted", '#');
            Assert.Same(first, LpDnpUtility.GetDomain("Counted", '#'));
            LpDnpUtility.ReleaseDomain("Counted");
            Assert.Equal("Counted", first.FriendlyName);
            LpDnpUtility.ReleaseDomain("Counted");
            // Once unloaded, any access to the old domain throws AppDomainUnloadedException, and
            // the next GetDomain builds a new one.
            Assert.Throws<AppDomainUnloadedException>(() => first.FriendlyName);
            AppDomain second = LpDnpUtility.GetDomain("Counted", '#');
            Assert.NotSame(first, second);
            LpDnpUtility.ReleaseDomain("Counted");
            // Releasing a name that was never opened must not throw.
            LpDnpUtility.ReleaseDomain("Unknown");
        }

        [Fact]
        public void TheHashCharacterReachesTheNewDomain()
        {
            // The mark character given to GetDomain replaces '#' in names catalogued inside that
            // domain, so Name becomes "Name$1".
            AppDomain domain = LpDnpUtility.GetDomain("Dollar", '$');
            LpDnpAssembly assembly = LpDnpAssembly.Create(domain, Host.TypesFile, false);
            Assert.Equal("Name$1", assembly.Classes["LpDnpTestTypes.Overloads"].Variables.Single().DisplayName);
            LpDnpUtility.ReleaseDomain("Dollar");
        }
    }

    public class AssemblyListTests
    {
        [Fact]
        public void RegisteredFoldersAreListedAndOtherFilesSkipped()
        {
            string folder = Path.Combine(Path.GetTempPath(), "lpdnp-list-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string copy = Path.Combine(folder, "LpDnpTestTypes.dll");
            File.Copy(Host.TypesFile, copy);
            // A .dll file that is only text must be skipped from the keys rather than make the
            // listing fail.
            File.WriteAllText(Path.Combine(folder, "Notes.dll"), "not an assembly");
            // The registration is removed when the using block ends, even if an assertion fails.
            using (Host.RegisterFolder("LpDnpListTest", folder))
            {
                LpDnpAssemblies assemblies = new LpDnpAssemblies();
                List<LpDnpAssemblySummary> list;
                assemblies.RetrieveList(out list);
                List<string> keys;
                assemblies.GetKeys(out keys);

                LpDnpAssemblySummary summary = list.Single(s => s.Path == copy);
                Assert.Equal("LpDnpTestTypes", summary.Name);
                Assert.Equal("1.0.0.0", summary.Version);
                Assert.StartsWith("v4.0", summary.RuntimeVersion);
                // The key is compared in lower case, so its stored case does not matter.
                Assert.Equal("lpdnplisttest", summary.RegistryKey.ToLowerInvariant());
                Assert.Contains(copy, keys);
                Assert.DoesNotContain(Path.Combine(folder, "Notes.dll"), keys);
            }
        }
    }

    public class TypeCheckTests
    {
        [Fact]
        public void IsAssignableFollowsInheritance()
        {
            // Assignability follows inheritance in one direction only; a missing file or type
            // gives false rather than an exception.
            Assert.True(LpDnpUtility.IsAssignable("LpDnpTestTypes.Derived", Host.TypesFile, "LpDnpTestTypes.Base", Host.TypesFile));
            Assert.False(LpDnpUtility.IsAssignable("LpDnpTestTypes.Base", Host.TypesFile, "LpDnpTestTypes.Derived", Host.TypesFile));
            Assert.False(LpDnpUtility.IsAssignable("LpDnpTestTypes.Derived", "/nowhere/Missing.dll", "LpDnpTestTypes.Base", Host.TypesFile));
            Assert.False(LpDnpUtility.IsAssignable("LpDnpTestTypes.Missing", Host.TypesFile, "LpDnpTestTypes.Base", Host.TypesFile));
        }

        [Fact]
        public void IsAssignableWithParametersComparesTheGenericArguments()
        {
            string mscorlib = typeof(List<>).Assembly.Location;
            // The full name of the closed List<int>, which is compared against the open List`1
            // plus the given type arguments.
            string closed = typeof(List<int>).FullName;
            // Both the open type and every generic argument must match: List`1 with int passes,
            // with string or as Dictionary`2 it fails.
            Assert.True(LpDnpUtility.IsAssignable(closed, mscorlib, "System.Collections.Generic.List`1", mscorlib, new[] { typeof(int) }));
            Assert.False(LpDnpUtility.IsAssignable(closed, mscorlib, "System.Collections.Generic.List`1", mscorlib, new[] { typeof(string) }));
            Assert.False(LpDnpUtility.IsAssignable(closed, mscorlib, "System.Collections.Generic.Dictionary`2", mscorlib, new[] { typeof(int) }));
            Assert.False(LpDnpUtility.IsAssignable(closed, "/nowhere/Missing.dll", "System.Collections.Generic.List`1", mscorlib, new[] { typeof(int) }));
        }

        [Fact]
        public void IsGenericallySimilarComparesSimpleNames()
        {
            // Only simple names are compared: the two Base classes match, while Derived and Base
            // do not, even though Derived inherits from Base.
            Assert.True(LpDnpUtility.IsGenericallySimilar("LpDnpTestTypes.Other.Base", Host.TypesFile, "LpDnpTestTypes.Base", Host.TypesFile));
            Assert.False(LpDnpUtility.IsGenericallySimilar("LpDnpTestTypes.Derived", Host.TypesFile, "LpDnpTestTypes.Base", Host.TypesFile));
            Assert.False(LpDnpUtility.IsGenericallySimilar("LpDnpTestTypes.Missing", Host.TypesFile, "LpDnpTestTypes.Base", Host.TypesFile));
        }
    }
}
