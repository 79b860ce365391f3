/*
 * Tests that have LpDnpPublisher write Orders.cs into a fresh temp folder, compile it with
 * CSharpCodeProvider against System.dll and the assembly holding Session, and then use the
 * generated VisualDaltavo types. Publish registers parts, classes, fields and methods, then
 * finalizes the source and compiles it. Create, Set, Get and Call reach the generated members only
 * through reflection, because those types exist only at run time. Failure turns a rejected value
 * into its FieldFormatStatus so tests can compare statuses.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using LpDotNetProxy;
using VisualDaltavo;
using Xunit;
using Mapping = LpDotNetProxy.LpDnpMap.ParameterMapping;

namespace LpDotNetProxy.Tests
{
    /// <summary>The host's own session, supplying UTF-8.</summary>
    public class Utf8Session : Session
    {
        public Utf8Session()
            : base(Encoding.UTF8)
        {
        }
    }

    /// <summary>
    /// A business object model published as the host drives LpDnpPublisher, compiled against
    /// VisualDaltavo.dll and used.
    /// </summary>
    public class PublisherTests
    {
        private static Assembly Publish(bool validateFieldValues)
        {
            // A new Guid suffix gives each call its own folder and assembly name, so repeated
            // publishes in one test run never share output files.
            string name = "Orders" + Guid.NewGuid().ToString("N");
            string folder = Path.Combine(Path.GetTempPath(), name);
            Directory.CreateDirectory(folder);
            LpDnpPublisher publisher = new LpDnpPublisher("Orders", folder, validateFieldValues);
            // Part 1 is five alphanumeric characters, which "TOOLONG" (seven) exceeds. Part 2 is
            // packed with 7 digits and 2 decimals: 12345.67 fits, but 123456.7 needs 6 integer
            // digits plus 2 decimals, which is 8.
            publisher.SetFieldDetailsForPart(1, "CustName", LpDnpMap.FieldType.FtAlphanumeric, 5, 0, ' ', "Name", "Cust", "Name", "", "", "ASQN");
            publisher.SetFieldDetailsForPart(2, "Amount", LpDnpMap.FieldType.FtPacked, 7, 2, ' ', "Amount", "Amt", "", "", "0", "");
            publisher.SetFieldDetailsForPart(3, "Quantity", LpDnpMap.FieldType.FtInteger, 4, 0, ' ', "Quantity", "Qty", "", "", "0", "");

            // Class number 10 also serves as a part number later, when Kinds uses part 10 for its
            // Order property and for the Take parameters.
            publisher.CreateClass("Order", 10, 'C', 'T');
            publisher.CreateClassField("Order", 1, "Name", "GS", 1, true);
            publisher.CreateClassField("Order", 2, "Total", "GS", 1, true);
            publisher.CreateClassField("Order", 3, "Count", "GS", 1, false);
            // Part 1 with a count of 3 is published as a MemberList<string> whose MaximumEntries
            // is 3.
            publisher.CreateClassField("Order", 1, "Names", "GS", 3, false);

            publisher.CreateClass("Service", 11, 'C', 'S');
            publisher.CreateMethod("Service", "Compute");
            publisher.AddMethodParameter("Service", "Compute", 1, "name", Mapping.Input, 1);
            publisher.AddMethodParameter("Service", "Compute", 3, "count", Mapping.InOut, 1);
            publisher.AddMethodParameter("Service", "Compute", 1, "echo", Mapping.Output, 1);
            publisher.AddMethodParameter("Service", "Compute", 2, "Result", Mapping.Result, 1);
            publisher.CreateClassField("Service", 1, "Label", "GS", 1, false);

            publisher.CreateClass("Kinds", 12, 'C', 'T');
            // Each FieldType gets part 100 plus its enum value and a property named "P" plus the
            // type. The length of 26 matches the 26-character timestamp string the theory stores
            // in PFtDateTime.
            foreach (LpDnpMap.FieldType type in Enum.GetValues(typeof(LpDnpMap.FieldType)))
            {
                publisher.SetFieldDetailsForPart(100 + (int)type, type.ToString(), type, 26, 0, ' ', "", "", "", "", "", "");
                publisher.CreateClassField("Kinds", 100 + (int)type, "P" + type, "GS", 1, false);
            }
            // The access string "G " has no S, and the test expects a property without a setter.
            publisher.CreateClassField("Kinds", 1, "ReadOnly", "G ", 1, false);
            publisher.CreateClassField("Kinds", 10, "Order", "GS", 1, true);
            publisher.CreateMethod("Kinds", "Take");
            publisher.AddMethodParameter("Kinds", "Take", 10, "order", Mapping.Input, 1);
            publisher.AddMethodParameter("Kinds", "Take", 1, "names", Mapping.InOut, 3);
            publisher.AddMethodParameter("Kinds", "Take", 1, "name", Mapping.Input, 1);
            publisher.AddMethodParameter("Kinds", "Take", 10, "made", Mapping.Output, 1);
            // Kind 'I' is expected to produce the interface IShape rather than a class.
            publisher.CreateClass("Shape", 13, 'I', 'T');
            publisher.CreateClassField("Shape", 1, "Label", "GS", 1, false);
            // The compile step below reads Orders.cs from the folder, so this call must follow
            // every definition.
            publisher.FinalizeSource();

            // The Session assembly is referenced because the generated code uses its types, such
            // as Session, Field and MemberList.
            CompilerParameters parameters = new CompilerParameters(new[] { "System.dll", typeof(Session).Assembly.Location });
            parameters.OutputAssembly = Path.Combine(folder, name + ".dll");
            CompilerResults results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromFile(parameters, Path.Combine(folder, "Orders.cs"));
            // Any error that is not a warning fails the test and shows the compiler message.
            foreach (CompilerError error in results.Errors)
            {
                Assert.True(error.IsWarning, error.ToString());
            }
            return results.CompiledAssembly;
        }

        private static object Create(Assembly assembly, string className, params object[] arguments)
        {
            return Activator.CreateInstance(assembly.GetType("VisualDaltavo." + className), arguments);
        }

        private static void Set(object target, string property, object value)
        {
            target.GetType().GetProperty(property).SetValue(target, value, null);
        }

        private static object Get(object target, string property)
        {
            return target.GetType().GetProperty(property).GetValue(target, null);
        }

        /// <summary>
        /// Exceptions thrown inside reflected setters and methods arrive wrapped in
        /// TargetInvocationException, so one level is unwrapped. If no exception was thrown, IsType
        /// fails on null.
        /// </summary>
        private static FieldFormatStatus Failure(Action action)
        {
            Exception error = Record.Exception(action);
            if (error is TargetInvocationException)
            {
                error = error.InnerException;
            }
            return Assert.IsType<FieldValueValidationException>(error).Status;
        }

        private static object Call(object target, string method, params object[] arguments)
        {
            return target.GetType().GetMethod(method).Invoke(target, arguments);
        }

        [Fact]
        public void PublishedPropertiesValidateAndNotify()
        {
            Assembly assembly = Publish(true);
            object order = Create(assembly, "Order");
            string changed = null;
            // The handler records only the last property name raised, so the check follows the
            // Name set directly.
            order.GetType().GetEvent("PropertyChanged").AddEventHandler(order, new PropertyChangedEventHandler((s, e) => changed = e.PropertyName));
            Set(order, "Name", "ABC");
            Assert.Equal("ABC", Get(order, "Name"));
            Assert.Equal("Name", changed);
            Set(order, "Total", 12345.67m);
            Set(order, "Count", 3);
            Assert.Equal(3, Get(order, "Count"));

            Assert.Equal(FieldFormatStatus.ValueTooLarge, Failure(() => Set(order, "Name", "TOOLONG")));
            Assert.Equal(FieldFormatStatus.ValueTooLarge, Failure(() => Set(order, "Total", 123456.7m)));
            // SetValueName takes the value and a Session, which lets the check run with UTF-8.
            Assert.Equal(FieldFormatStatus.DBCSCharactersNotAllowed, Failure(() => Call(order, "SetValueName", "\u00e9", new Utf8Session())));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EveryFieldTypeAndMemberKindIsPublished(bool validateFieldValues)
        {
            Assembly assembly = Publish(validateFieldValues);
            object kinds = Create(assembly, "Kinds");
            Set(kinds, "PFtBoolean", (sbyte)1);
            Assert.Equal((sbyte)1, Get(kinds, "PFtBoolean"));
            Set(kinds, "PFtBinary", new byte[] { 1, 2 });
            Assert.Equal(new byte[] { 1, 2 }, Get(kinds, "PFtBinary"));
            Set(kinds, "PFtDateTime", "2026-12-14-09.30.00.000000");
            Assert.Equal("2026-12-14-09.30.00.000000", Get(kinds, "PFtDateTime"));
            Assert.False(kinds.GetType().GetProperty("ReadOnly").CanWrite);

            // Invoke writes ref and out values back into this array. Index 1 is the InOut list
            // passed as null, and index 3 is the Output order.
            object[] arguments = { Create(assembly, "Order"), null, "AB", null };
            Call(kinds, "Take", arguments);
            Assert.Null(arguments[3]);
            // Both the true and false runs of this theory check the same generated shapes.
            Assert.True(assembly.GetType("VisualDaltavo.IShape").IsInterface);
        }

        [Fact]
        public void WithoutValidationValuesAreStored()
        {
            object order = Create(Publish(false), "Order");
            Set(order, "Name", "TOOLONG");
            Assert.Equal("TOOLONG", Get(order, "Name"));
        }

        [Fact]
        public void ListsAndNillableFieldsFollowTheirDefinitions()
        {
            object order = Create(Publish(true), "Order");
            MemberList<string> names = (MemberList<string>)Get(order, "Names");
            Assert.Equal(3, names.MaximumEntries);
            // Add reports whether the entry fit, so the fourth call returns false once three
            // entries are held.
            Assert.True(names.Add("A") && names.Add("B") && names.Add("C"));
            Assert.False(names.Add("D"));

            Call(order, "SetNillValueName");
            // The value sits in the private field mName, so reflection is needed to check its
            // SqlNull flag.
            Field name = (Field)order.GetType().GetField("mName", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(order);
            Assert.True(name.SqlNull);
            Assert.Equal(FieldFormatStatus.SQLNullNotAllowed, Failure(() => Call(order, "SetNillValueTotal")));
        }

        [Fact]
        public void PublishedMethodsCopyBackAndReturn()
        {
            object service = Create(Publish(true), "Service", new Utf8Session());
            // Compute(name, count, echo) maps to Input, InOut and Output. The Result part 2 comes
            // back as the return value, 0m here. Count keeps 5, and echo is reset from "unset" to
            // null.
            object[] arguments = { "AB", 5, "unset" };
            Assert.Equal(0m, Call(service, "Compute", arguments));
            Assert.Equal(5, arguments[1]);
            Assert.Null(arguments[2]);
            // The same DBCS check applies to a method's Input parameter as to a property setter.
            Assert.Equal(FieldFormatStatus.DBCSCharactersNotAllowed, Failure(() => Call(service, "Compute", "\u00e9", 1, null)));
        }
    }
}
