using System;
using System.Linq;
using LpDotNetProxy;
using Xunit;

namespace LpDotNetProxy.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void CatalogReadsHelpText()
        {
            AppDomain domain = LpDnpUtility.GetDomain("Smoke", '#');
            string file = typeof(LpDnpTestTypes.Calculator).Assembly.Location;
            LpDnpAssembly assembly = LpDnpAssembly.Create(domain, file, false);
            LpDnpAssemblyClass calculator = assembly.Classes["LpDnpTestTypes.Calculator"];
            Assert.Equal("Adds two numbers.", calculator.Methods.Single(m => m.Name == "Add").HelpText);
        }
    }
}
