/*
 * Creates fixture objects in the "Objects" domain and reaches them only through proxies. Method
 * and property descriptors carry the arguments in and the results out. The helpers build a
 * descriptor, set each argument as a value or as a reference to another proxy, invoke it, and hand
 * the descriptor back to be read. Results come back as plain values, as proxy references, or as
 * variants that also report an exchange type and, for objects, a class name. Later sections hook
 * events back to a callback in this domain, and load a component through a folder registered for
 * the test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using LpDotNetProxy;
using LpDnpTestTypes;
using Xunit;
using ET = LpDotNetProxy.LpDnpMap.ExchangeType;
using Usage = LpDotNetProxy.LpDnpClassInstance.Usage;

namespace LpDotNetProxy.Tests
{
    /// <summary>
    /// Objects created in a domain from GetDomain through the static Create methods and reached
    /// only through the proxies they return, as the host reaches them.
    /// </summary>
    public class ObjectTests
    {
        /// <summary>
        /// Each test instance asks for the "Objects" domain by name through Host.Domain.
        /// </summary>
        private AppDomain mDomain = Host.Domain("Objects");

        private LpDnpClassInstance Create(string className)
        {
            return LpDnpClassInstance.Create(mDomain, Host.TypesFile, className, Usage.Instance);
        }

        private LpDnpMethodInstance Method(string name, params object[] arguments)
        {
            // A plain call: not overloaded and with an empty unique name, so the name and the
            // argument count pick the member.
            return Overloaded(false, name, "", arguments);
        }

        private LpDnpMethodInstance Overloaded(bool overloaded, string name, string uniqueName, params object[] arguments)
        {
            // The name fills both name slots. The parameter count comes from the number of
            // arguments.
            LpDnpMethodInstance method = LpDnpMethodInstance.Create(mDomain, name, (short)arguments.Length, overloaded, name, uniqueName);
            for (short index = 0; index < arguments.Length; index++)
            {
                // A proxy argument goes across as a reference to its object, and anything else,
                // null included, goes as a value. The false marks it not by-ref, unlike the by-ref
                // test, which passes true.
                LpDnpClassInstance reference = arguments[index] as LpDnpClassInstance;
                if (reference != null)
                {
                    method.SetParameterReferenceValue(index, reference, false);
                }
                else
                {
                    method.SetParameterValue(index, arguments[index], false);
                }
            }
            return method;
        }

        /// <summary>
        /// Returns the descriptor that was invoked, so callers read ReturnValue or its reference
        /// and variant forms from it.
        /// </summary>
        private LpDnpMethodInstance Call(LpDnpClassInstance instance, string name, params object[] arguments)
        {
            LpDnpMethodInstance method = Method(name, arguments);
            instance.InvokeMethod(method);
            return method;
        }

        private static object Variant(LpDnpMethodInstance method, out ET exchangeType, out string className)
        {
            return method.GetVariantReturnValue(out exchangeType, out className);
        }

        private LpDnpPropertyInstance Property(string name, string uniqueName, params object[] indexes)
        {
            LpDnpPropertyInstance property = LpDnpPropertyInstance.Create(mDomain, name, uniqueName, (short)indexes.Length);
            for (short index = 0; index < indexes.Length; index++)
            {
                property.SetIndexValue(index, indexes[index]);
            }
            return property;
        }

        private static string Unique(string name, params Type[] types)
        {
            // The reflection text of the Widget method with these parameter types, used as the
            // unique name that picks one overload.
            return typeof(Widget).GetMethod(name, types).ToString();
        }

        /// <summary>
        /// Iterates any enumerable proxy through the iterator that its CreateIterator call returns.
        /// It calls MoveNext through the proxy until it returns false, and reads each Current
        /// proxy's Value as a variant.
        /// </summary>
        private List<object> ReadAll(LpDnpClassInstance enumerable)
        {
            LpDnpMethodInstance create = Method("CreateIterator");
            enumerable.InvokeMethod(create);
            LpDnpClassInstance iterator = (LpDnpClassInstance)create.GetReferenceReturnValue();
            List<object> items = new List<object>();
            // One descriptor serves both the Current and the Value reads, because the property
            // name given to each call picks the property.
            LpDnpPropertyInstance none = Property("Current", "");
            while ((bool)Call(iterator, "MoveNext").ReturnValue)
            {
                LpDnpClassInstance item = (LpDnpClassInstance)iterator.InvokeGetReferenceProperty("Current", none);
                ET exchangeType;
                string className;
                items.Add(item.InvokeGetVariantProperty("Value", none, out exchangeType, out className));
            }
            return items;
        }

        [Fact]
        public void CreateWithTheDefaultConstructor()
        {
            LpDnpClassInstance widget = Create("LpDnpTestTypes.Widget");
            // The default constructor sets Text to "default". A non-control reports NotControl and
            // no window handle.
            Assert.Equal("default", widget.InvokeGetVariable("Text"));
            Assert.Equal(LpDnpClassInstance.ControlType.NotControl, widget.RenderType);
            Assert.Equal(IntPtr.Zero, widget.WindowHandle);
            // After DestroyInstance the proxy no longer holds a raw object.
            widget.DestroyInstance();
            Assert.Null(widget.DotNetRawValue);
        }

        [Fact]
        public void CreateWithConstructorParameters()
        {
            // Passing a method descriptor instead of a Usage picks the constructor that takes
            // "abc" and 7.
            LpDnpClassInstance widget = LpDnpClassInstance.Create(mDomain, Host.TypesFile, "LpDnpTestTypes.Widget", Method("Widget", "abc", 7));
            Assert.Equal("abc", widget.InvokeGetVariable("Text"));
            Assert.Equal(7, widget.InvokeGetVariable("Size"));

            LpDnpClassInstance special = Create("LpDnpTestTypes.SpecialItem");
            special.InvokeSetVariable("Label", "special");
            // The overloaded constructor taking Item is named by its reflection text and given a
            // SpecialItem proxy. Its Label becomes the Widget's Text.
            string uniqueName = typeof(Widget).GetConstructor(new[] { typeof(Item) }).ToString();
            widget = LpDnpClassInstance.Create(mDomain, Host.TypesFile, "LpDnpTestTypes.Widget", Overloaded(true, "Widget", uniqueName, special));
            Assert.Equal("special", widget.InvokeGetVariable("Text"));

            // A unique name that matches no constructor throws, and the exception text includes
            // the descriptor's name.
            Exception error = Record.Exception(() => LpDnpClassInstance.Create(mDomain, Host.TypesFile, "LpDnpTestTypes.Widget",
                Overloaded(true, "WidgetFromDouble", "Void .ctor(Double)", 1.5)));
            Assert.Contains("WidgetFromDouble", error.ToString());
        }

        [Fact]
        public void CreateGenericStaticAndArrayInstances()
        {
            // The `1 name plus one type argument closes the generic. GetGenericTypes reports
            // string as EtUtf16String.
            LpDnpClassInstance box = LpDnpClassInstance.Create(mDomain, Host.TypesFile, "LpDnpTestTypes.Box`1", new[] { typeof(string) }, Usage.Instance);
            Assert.Equal(new List<ET> { ET.EtUtf16String }, box.GetGenericTypes());
            box.InvokeSetVariable("Value", "boxed");
            Assert.Equal("boxed", box.InvokeGetVariable("Value"));

            // A static-usage proxy holds no object but can still call static methods: Twice(3)
            // returns 6.
            LpDnpClassInstance statics = LpDnpClassInstance.Create(mDomain, Host.TypesFile, "LpDnpTestTypes.Widget", Usage.Static);
            Assert.Null(statics.DotNetRawValue);
            Assert.Equal(6, Call(statics, "Twice", 3).ReturnValue);

            // The array proxy is created from a two-dimensional type name, and reads back Length
            // 10000 and Rank 2. Creating an array proxy from a non-array name throws.
            LpDnpArrayInstance array = LpDnpArrayInstance.Create(mDomain, Host.TypesFile, "LpDnpTestTypes.Item[,]", Usage.Instance);
            Assert.Equal(10000, array.InvokeGetProperty("Length", Property("Length", "")));
            Assert.Equal(2, array.InvokeGetProperty("Rank", Property("Rank", "")));
            Assert.NotNull(Record.Exception(() => LpDnpArrayInstance.Create(mDomain, Host.TypesFile, "LpDnpTestTypes.Item", Usage.Instance)));
        }

        [Fact]
        public void StaticGenericsNonOverloadedConstructorsAndYieldIteratorsAreReached()
        {
            // Static usage also works on a closed generic type, whose static Describe returns the
            // type argument's name.
            LpDnpClassInstance statics = LpDnpClassInstance.Create(mDomain, Host.TypesFile, "LpDnpTestTypes.Box`1", new[] { typeof(string) }, Usage.Static);
            Assert.Equal(new List<ET> { ET.EtUtf16String }, statics.GetGenericTypes());
            Assert.Equal("String", Call(statics, "Describe").ReturnValue);

            // With overloaded false, the only constructor is reached even though a unique name is
            // given. The int 4 arrives as Level.High.
            string uniqueName = typeof(Tinted).GetConstructors()[0].ToString();
            LpDnpClassInstance tinted = LpDnpClassInstance.Create(mDomain, Host.TypesFile, "LpDnpTestTypes.Tinted", Overloaded(false, "Tinted", uniqueName, 4));
            Assert.Equal(Level.High, tinted.InvokeGetVariable("Level"));

            // The Widget's Sequence iterator is read through the same CreateIterator path as
            // collections and yields 1 and 2.
            LpDnpClassInstance sequence = (LpDnpClassInstance)Call(Create("LpDnpTestTypes.Widget"), "Sequence").GetReferenceReturnValue();
            Assert.Equal(new List<object> { 1, 2 }, ReadAll(sequence));
        }

        [Fact]
        public void InvokeMethodReturnsPlainReferenceAndVariantValues()
        {
            LpDnpClassInstance widget = Create("LpDnpTestTypes.Widget");
            ET exchangeType;
            string className;
            // Add(2, 3) comes back as 5 tagged EtInteger. The enum returned by GetLevel comes back
            // as its value, 4, tagged EtEnumeration.
            Assert.Equal(5, Variant(Call(widget, "Add", 2, 3), out exchangeType, out className));
            Assert.Equal(ET.EtInteger, exchangeType);

            Assert.Equal(4, Variant(Call(widget, "GetLevel"), out exchangeType, out className));
            Assert.Equal(ET.EtEnumeration, exchangeType);

            // For an object result the variant is null but reports EtReference and the class name.
            // The object itself is reached through GetReferenceReturnValue.
            LpDnpMethodInstance make = Call(widget, "MakeItem", "made");
            Assert.Null(Variant(make, out exchangeType, out className));
            Assert.Equal(ET.EtReference, exchangeType);
            Assert.Equal("LpDnpTestTypes.Item", className);
            Assert.Equal("made", ((LpDnpClassInstance)make.GetReferenceReturnValue()).InvokeGetVariable("Label"));

            // A proxy created with only a domain gets bound to the returned object by
            // SetReturnValue, after which it reads that object's Label.
            LpDnpClassInstance owned = LpDnpClassInstance.Create(mDomain);
            make.SetReturnValue(owned);
            Assert.Equal("made", owned.InvokeGetVariable("Label"));

            // The null is wrapped in an object array so it reaches the params array as one null
            // argument. A null return is tagged EtNull.
            LpDnpMethodInstance boxed = Call(widget, "Box", new object[] { null });
            Assert.Null(boxed.GetParameterValue(0));
            Assert.Null(boxed.GetParameterVariantValue(0, out exchangeType, out className));
            Assert.Null(Variant(boxed, out exchangeType, out className));
            Assert.Equal(ET.EtNull, exchangeType);
        }

        [Fact]
        public void OverloadsAreFoundByDotNetNameAndTypesOrByUniqueName()
        {
            LpDnpClassInstance widget = Create("LpDnpTestTypes.Widget");
            // With an empty unique name, Join is picked by argument types: two strings give "a+b"
            // and two ints give "5".
            LpDnpMethodInstance join = Overloaded(true, "Join", "", "a", "b");
            widget.InvokeMethod(join);
            Assert.Equal("a+b", join.ReturnValue);

            join = Overloaded(true, "Join", "", 2, 3);
            widget.InvokeMethod(join);
            Assert.Equal("5", join.ReturnValue);

            // Rate is picked by its reflection text, so the int 4 reaches the Level overload and
            // comes back as "High".
            LpDnpMethodInstance rate = Overloaded(true, "Rate", Unique("Rate", typeof(Level)), 4);
            widget.InvokeMethod(rate);
            Assert.Equal("High", rate.ReturnValue);

            // A unique name that matches no method fails, and the message includes the
            // descriptor's name.
            join = Overloaded(true, "JoinMissing", "System.String Join(Double)", 1.5);
            Assert.Contains("JoinMissing", Record.Exception(() => widget.InvokeMethod(join)).Message);
        }

        [Fact]
        public void ByRefParametersAreReadBack()
        {
            LpDnpClassInstance widget = Create("LpDnpTestTypes.Widget");
            // Both parameters are set with byRef true. After the call they are read back with the
            // values Swap wrote: 40 and "4".
            LpDnpMethodInstance swap = LpDnpMethodInstance.Create(mDomain, "Swap", 2, false, "", "");
            swap.SetParameterValue(0, 4, true);
            swap.SetParameterValue(1, "", true);
            widget.InvokeMethod(swap);
            Assert.Equal(40, swap.GetParameterValue(0));
            Assert.Equal("4", swap.GetParameterValue(1));
            Assert.True(swap.GetParameterState(0).ByRef);

            LpDnpMethodInstance bump = LpDnpMethodInstance.Create(mDomain, "Bump", 1, false, "", "");
            // Bump's by-ref parameter goes in as 1 and comes back as 4.
            bump.SetParameterValue(0, 1, true);
            widget.InvokeMethod(bump);
            Assert.Equal(4, bump.GetParameterValue(0));

            // An object parameter reads back as a null variant carrying its class name. As a
            // reference it is the Item passed in, whose Label was never set.
            LpDnpMethodInstance box = Call(widget, "Box", Create("LpDnpTestTypes.Item"));
            ET exchangeType;
            string className;
            Assert.Null(box.GetParameterVariantValue(0, out exchangeType, out className));
            Assert.Equal("LpDnpTestTypes.Item", className);
            Assert.Null(((LpDnpClassInstance)box.GetParameterReferenceValue(0)).InvokeGetVariable("Label"));
        }

        [Fact]
        public void FieldsAndEnumsAreReadAndWritten()
        {
            LpDnpClassInstance widget = Create("LpDnpTestTypes.Widget");
            // Fields are read and written by name. A field holding an object is read and replaced
            // through the reference variants.
            widget.InvokeSetVariable("Size", 12);
            Assert.Equal(12, widget.InvokeGetVariable("Size"));

            LpDnpClassInstance part = (LpDnpClassInstance)widget.InvokeGetReferenceVariable("Part");
            Assert.Equal("part", part.InvokeGetVariable("Label"));
            LpDnpClassInstance other = Create("LpDnpTestTypes.Item");
            other.InvokeSetVariable("Label", "other");
            widget.InvokeSetReferenceVariable("Part", other);
            Assert.Equal("other", ((LpDnpClassInstance)widget.InvokeGetReferenceVariable("Part")).InvokeGetVariable("Label"));

            ET exchangeType;
            string className;
            // Read as variants, an int field gives its value and an enum field gives 4 tagged
            // EtEnumeration. An object field gives null plus its class name. After the field is
            // set to null it reads back as EtNull.
            Assert.Equal(5, widget.InvokeGetVariantVariable("Anything", out exchangeType, out className));
            Assert.Equal(4, widget.InvokeGetVariantVariable("Level", out exchangeType, out className));
            Assert.Equal(ET.EtEnumeration, exchangeType);
            Assert.Null(widget.InvokeGetVariantVariable("Part", out exchangeType, out className));
            Assert.Equal("LpDnpTestTypes.Item", className);
            widget.InvokeSetVariable("Anything", null);
            Assert.Null(widget.InvokeGetVariantVariable("Anything", out exchangeType, out className));
            Assert.Equal(ET.EtNull, exchangeType);

            // A proxy over an enum type is read and written through its integer value.
            LpDnpClassInstance level = Create("LpDnpTestTypes.Level");
            level.InvokeSetEnum(4);
            Assert.Equal(4, level.InvokeGetEnum());
        }

        [Fact]
        public void PropertiesAreReadAndWritten()
        {
            LpDnpClassInstance widget = Create("LpDnpTestTypes.Widget");
            // This one descriptor is reused for every plain property below, since the name given
            // to each call picks the property.
            LpDnpPropertyInstance none = Property("Caption", "");
            widget.InvokeSetProperty("Caption", none, "title");
            Assert.Equal("title", widget.InvokeGetProperty("Caption", none));

            // An enum value written to a property reads back as its value, 4.
            widget.InvokeSetProperty("Mode", none, Level.High);
            Assert.Equal(4, widget.InvokeGetProperty("Mode", none));

            LpDnpClassInstance child = Create("LpDnpTestTypes.Item");
            child.InvokeSetVariable("Label", "child");
            widget.InvokeSetReferenceProperty("Child", none, child);
            Assert.Equal("child", ((LpDnpClassInstance)widget.InvokeGetReferenceProperty("Child", none)).InvokeGetVariable("Label"));

            ET exchangeType;
            string className;
            // An object-typed property reads as EtNull while empty. Holding a string it reads as
            // EtUtf16String. Holding a proxy object it reads as a null variant that reports its
            // class name.
            Assert.Null(widget.InvokeGetVariantProperty("Tag", none, out exchangeType, out className));
            Assert.Equal(ET.EtNull, exchangeType);
            widget.InvokeSetProperty("Tag", none, "tagged");
            Assert.Equal("tagged", widget.InvokeGetVariantProperty("Tag", none, out exchangeType, out className));
            Assert.Equal(ET.EtUtf16String, exchangeType);
            widget.InvokeSetReferenceProperty("Tag", none, child);
            Assert.Null(widget.InvokeGetVariantProperty("Tag", none, out exchangeType, out className));
            Assert.Equal("LpDnpTestTypes.Item", className);
        }

        [Fact]
        public void IndexedPropertiesAreFoundByIndexTypeOrUniqueName()
        {
            LpDnpClassInstance widget = Create("LpDnpTestTypes.Widget");
            // The two indexers share the name Item, so each is picked by its reflection text. The
            // index values are set on the descriptor.
            string byKey = typeof(Widget).GetProperty("Item", new[] { typeof(string) }).ToString();
            string bySlot = typeof(Widget).GetProperty("Item", new[] { typeof(Level) }).ToString();

            LpDnpPropertyInstance key = Property("Item", byKey, "k");
            widget.InvokeSetProperty("Item", key, "value");
            Assert.Equal("value", widget.InvokeGetProperty("Item", key));

            LpDnpClassInstance item = Create("LpDnpTestTypes.Item");
            item.InvokeSetVariable("Label", "slotted");
            // The int 4 fills the Level index of the second indexer.
            LpDnpPropertyInstance slot = Property("Item", bySlot, 4);
            widget.InvokeSetReferenceProperty("Item", slot, item);
            Assert.Equal("slotted", ((LpDnpClassInstance)widget.InvokeGetReferenceProperty("Item", slot)).InvokeGetVariable("Label"));

            // An indexer text that matches neither gives an error whose message contains "not
            // found".
            LpDnpPropertyInstance missing = Property("Item", "System.String Item [Double]", 1.5);
            Assert.Contains("not found", Record.Exception(() => widget.InvokeGetProperty("Item", missing)).Message);
        }

        [Fact]
        public void ArraysAndCollectionsAreIterated()
        {
            LpDnpClassInstance widget = Create("LpDnpTestTypes.Widget");
            // An array returned by a method comes back as an LpDnpArrayInstance, which ReadAll
            // iterates like any other proxy.
            LpDnpClassInstance numbers = (LpDnpClassInstance)Call(widget, "Numbers").GetReferenceReturnValue();
            Assert.True(numbers is LpDnpArrayInstance);
            Assert.Equal(new List<object> { 1, 2, 3 }, ReadAll(numbers));

            // List`1 and Dictionary`2 are loaded from the framework assembly's own path and closed
            // with the given type arguments.
            string mscorlib = typeof(List<>).Assembly.Location;
            LpDnpClassInstance list = LpDnpClassInstance.Create(mDomain, mscorlib, "System.Collections.Generic.List`1", new[] { typeof(string) }, Usage.Instance);
            Call(list, "Add", "a");
            Call(list, "Add", "b");
            Assert.Equal(new List<object> { "a", "b" }, ReadAll(list));

            LpDnpClassInstance dictionary = LpDnpClassInstance.Create(mDomain, mscorlib, "System.Collections.Generic.Dictionary`2",
                new[] { typeof(string), typeof(int) }, Usage.Instance);
            Call(dictionary, "Add", "one", 1);
            // Iterating the dictionary yields KeyValuePair items.
            Assert.Equal(new List<object> { new KeyValuePair<string, int>("one", 1) }, ReadAll(dictionary));

            LpDnpClassInstance levels = (LpDnpClassInstance)Call(widget, "Levels").GetReferenceReturnValue();
            // Enum items read back as their values, 1 and 4.
            Assert.Equal(new List<object> { 1, 4 }, ReadAll(levels));
        }

        /// <summary>The host's own callback, in the calling domain.</summary>
        private class HostCallBack : LpDnpInstanceCallBack
        {
            /// <summary>
            /// Counts how many times the callback fires.
            /// </summary>
            public int Calls;
            /// <summary>
            /// Runs inside the callback, so the event's parameters are read and its results set
            /// while the event is still being raised.
            /// </summary>
            public Action Read;

            public override void EventTriggered()
            {
                Calls++;
                if (Read != null)
                {
                    Read();
                }
            }
        }

        private LpDnpEventInstance Hook(LpDnpClassInstance widget, string name, short parameterCount, bool hasReturnValue, HostCallBack host)
        {
            // The descriptor carries the event name, parameter count, whether it has a return
            // value, and the callback. ProcessEventHook with true hooks it on the widget.
            LpDnpEventInstance hooked = LpDnpEventInstance.Create(mDomain, name, parameterCount, hasReturnValue, host);
            widget.ProcessEventHook(hooked, true);
            return hooked;
        }

        [Fact]
        public void EventsReachTheHostWithTheirParameters()
        {
            LpDnpClassInstance widget = Create("LpDnpTestTypes.Widget");
            HostCallBack host = new HostCallBack();
            LpDnpEventInstance sent = Hook(widget, "Sent", 3, false, host);
            List<object> seen = new List<object>();
            // Parameter 0 is read as a value. Parameter 1 is read as a variant, which is null and
            // reports an Item, and then as a reference. Parameter 2 is read as a variant: 7 in the
            // first send and null in the second.
            host.Read = delegate
            {
                ET exchangeType;
                string className;
                seen.Add(sent.GetParameterValue(0));
                seen.Add(sent.GetParameterVariantValue(1, out exchangeType, out className));
                seen.Add(className);
                seen.Add(((LpDnpClassInstance)sent.GetParameterReferenceValue(1)).InvokeGetVariable("Label"));
                seen.Add(sent.GetParameterVariantValue(2, out exchangeType, out className));
            };
            Call(widget, "Send", "hello", "label", 7);
            Call(widget, "Send", "hello", "label", null);
            Assert.Equal(new List<object> { "hello", null, "LpDnpTestTypes.Item", "label", 7, "hello", null, "LpDnpTestTypes.Item", "label", null }, seen);

            // ProcessEventHook with false unhooks the event, so the third Send does not reach the
            // callback and Calls stays at 2.
            widget.ProcessEventHook(sent, false);
            Call(widget, "Send", "again", "label", 8);
            Assert.Equal(2, host.Calls);
            sent.DestroyInstance();
        }

        [Fact]
        public void EventsWithAReturnValueARefParameterOrNoParameterReachTheHost()
        {
            LpDnpClassInstance widget = Create("LpDnpTestTypes.Widget");
            HostCallBack host = new HostCallBack();
            List<object> seen = new List<object>();
            LpDnpEventInstance asked = Hook(widget, "Asked", 1, true, host);
            LpDnpEventInstance counted = Hook(widget, "Counted", 1, false, host);
            Hook(widget, "Pinged", 0, false, host);

            // Asked has a return value. The 90 that the callback sets becomes what Ask returns.
            host.Read = delegate { seen.Add(asked.GetParameterValue(0)); asked.ReturnValue = 90; };
            Assert.Equal(90, Call(widget, "Ask", 9).ReturnValue);
            // The 50 written into Counted's parameter is what Count returns, so a parameter
            // written by the callback is seen by the widget.
            host.Read = delegate { seen.Add(counted.GetParameterValue(0)); counted.SetParameterValue(0, 50); };
            Assert.Equal(50, Call(widget, "Count", 5).ReturnValue);
            // Pinged has no parameters and needs no Read; it still counts, bringing Calls to 3.
            host.Read = null;
            Call(widget, "Ping");

            Assert.Equal(new List<object> { 9, 5 }, seen);
            Assert.Equal(3, host.Calls);
        }

        [Fact]
        public void EventsWithFourParametersReachTheHostWhateverTheirRefPattern()
        {
            LpDnpClassInstance widget = Create("LpDnpTestTypes.Widget");
            HostCallBack host = new HostCallBack();
            LpDnpEventInstance tallied = Hook(widget, "Tallied", 4, false, host);
            List<object> seen = new List<object>();
            host.Read = delegate
            {
                // All four parameters read back as 1 to 4 in order.
                for (short index = 0; index < 4; index++)
                {
                    seen.Add(tallied.GetParameterValue(index));
                }
            };
            Call(widget, "Tally", 1, 2, 3, 4);
            Assert.Equal(new List<object> { 1, 2, 3, 4 }, seen);
        }

        [Fact]
        public void ComponentsComeFromARegisteredFolder()
        {
            // The registered key names the fixture's folder, so LpDnpSystem finds
            // LpDnpTestTypes.dll under the key name. Disposing the registration deletes the key
            // after the block.
            using (Host.RegisterFolder("LpDnpComponents", Path.GetDirectoryName(Host.TypesFile)))
            {
                LpDnpSystem system = new LpDnpSystem();
                // InvokeClass prepares the Counter before the calls below, which name it by key,
                // file and class. The first Next returns 1.
                system.InvokeClass("LpDnpComponents", "LpDnpTestTypes.dll", "LpDnpTestTypes.Counter");
                object result;
                system.InvokeMethod("LpDnpComponents", "LpDnpTestTypes.dll", "LpDnpTestTypes.Counter", "Next", null, out result);
                Assert.Equal(1, result);
                // Self returns the component itself, so the test can watch for it being disposed.
                system.InvokeMethod("LpDnpComponents", "LpDnpTestTypes.dll", "LpDnpTestTypes.Counter", "Self", null, out result);
                bool disposed = false;
                ((Component)result).Disposed += delegate { disposed = true; };
                // DestroyAssembly disposes the component created for that key and file, which
                // raises Disposed.
                system.DestroyAssembly("LpDnpComponents", "LpDnpTestTypes.dll");
                Assert.True(disposed);

                int before = Created.Instances;
                // Constructing an LpDnpRuntimeClass creates one Created instance, which raises the
                // fixture's static counter by exactly 1.
                new LpDnpRuntimeClass("LpDnpComponents", "LpDnpTestTypes.dll", "LpDnpTestTypes.Created");
                Assert.Equal(before + 1, Created.Instances);
            }
        }
    }
}
