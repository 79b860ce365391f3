/*
 * Object types for proxy calls, centred on Widget. Widget has fields with non-default starting
 * values, constructor overloads, and indexers keyed by string and by Level over two private
 * dictionaries. Its methods return values, enums, objects, arrays, sequences and lists, and some
 * are overloaded only by parameter type. It also has ref and out parameters, a static method, and
 * events of several delegate shapes whose raising methods pass arguments and hand results or ref
 * values back. Box, Tinted, Counter and Created add a generic static method, an enum-only
 * constructor, per-instance state and a count shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace LpDnpTestTypes
{
    public enum Level
    {
        /// <summary>
        /// No member has the value 0, so default(Level) is not a named member.
        /// </summary>
        Low = 1,
        High = 4
    }

    public class Item
    {
        public string Label;

        public Item()
        {
        }

        public Item(string label)
        {
            Label = label;
        }
    }

    public class SpecialItem : Item
    {
    }

    /// <summary>
    /// These delegates add argument shapes to the events below: a mix of text, object and Item
    /// arguments, a return value, a single ref argument, and ref arguments mixed with a by-value
    /// one.
    /// </summary>
    public delegate void SentHandler(string text, Item item, object tag);
    public delegate int AskedHandler(int question);
    public delegate void CountedHandler(ref int count);
    public delegate void TalliedHandler(ref int a, int b, ref int c, ref int d);

    public class Widget
    {
        /// <summary>
        /// Backing stores for the two indexers; each getter throws KeyNotFoundException for a key
        /// that was never set.
        /// </summary>
        private Dictionary<string, string> mNamed = new Dictionary<string, string>();
        private Dictionary<Level, Item> mSlots = new Dictionary<Level, Item>();

        public string Text = "default";
        public int Size;
        public Level Level = Level.High;
        public Item Part = new Item("part");
        /// <summary>
        /// Starts as a boxed int, so the field's declared type is object while its value is 5.
        /// </summary>
        public object Anything = 5;

        public Widget()
        {
        }

        public Widget(string text, int size)
        {
            Text = text;
            Size = size;
        }

        public Widget(Item item)
        {
            Text = item.Label;
        }

        public string Caption { get; set; }
        public Level Mode { get; set; }
        public Item Child { get; set; }
        public object Tag { get; set; }

        public string this[string key]
        {
            get { return mNamed[key]; }
            set { mNamed[key] = value; }
        }

        public Item this[Level slot]
        {
            get { return mSlots[slot]; }
            set { mSlots[slot] = value; }
        }

        public int Add(int a, int b)
        {
            return a + b;
        }

        public Level GetLevel()
        {
            return Level;
        }

        public Item MakeItem(string label)
        {
            return new Item(label);
        }

        public object Box(object value)
        {
            return value;
        }

        public int[] Numbers()
        {
            return new int[] { 1, 2, 3 };
        }

        /// <summary>
        /// An iterator, so nothing runs until the caller enumerates it; it yields 1 then 2.
        /// </summary>
        public IEnumerable<int> Sequence()
        {
            yield return 1;
            yield return 2;
        }

        public List<Level> Levels()
        {
            return new List<Level> { Level.Low, Level.High };
        }

        public string Join(string a, string b)
        {
            return a + "+" + b;
        }

        /// <summary>
        /// Join and Rate each have two overloads that differ only in parameter types: Join(2, 3)
        /// gives "5", Join("a", "b") gives "a+b".
        /// </summary>
        public string Join(int a, int b)
        {
            return (a + b).ToString();
        }

        public string Rate(Level level)
        {
            return level.ToString();
        }

        public string Rate(string text)
        {
            return text;
        }

        public void Swap(ref int a, out string b)
        {
            // b is set before a changes, so it carries the old value: a = 3 gives b = "3" and a =
            // 30.
            b = a.ToString();
            a = a * 10;
        }

        public void Bump(ref Level level)
        {
            // Low becomes High, and any other value becomes Low.
            level = level == Level.Low ? Level.High : Level.Low;
        }

        public static int Twice(int x)
        {
            return x * 2;
        }

        public event Action Pinged;
        public event SentHandler Sent;
        public event AskedHandler Asked;
        public event CountedHandler Counted;
        public event TalliedHandler Tallied;

        public void Ping()
        {
            if (Pinged != null)
            {
                Pinged();
            }
        }

        public void Send(string text, string label, object tag)
        {
            if (Sent != null)
            {
                Sent(text, new Item(label), tag);
            }
        }

        public int Ask(int question)
        {
            // With several handlers attached, the delegate call returns the value from the last
            // one invoked.
            return Asked(question);
        }

        public int Count(int count)
        {
            // Handlers may change count by reference, and the changed value is returned: a handler
            // adding 1 turns 4 into 5.
            Counted(ref count);
            return count;
        }

        public void Tally(int a, int b, int c, int d)
        {
            // b goes by value and a, c and d by reference, so handlers see one another's changes
            // to those three.
            Tallied(ref a, b, ref c, ref d);
        }
    }

    public class Box<T>
    {
        public T Value;

        public static string Describe()
        {
            // Gives the simple name of the type argument: Box<int>.Describe() returns "Int32".
            return typeof(T).Name;
        }
    }

    public class Tinted
    {
        public Level Level;

        public Tinted(Level level)
        {
            Level = level;
        }
    }

    /// <summary>A component the tests create from a registered folder.</summary>
    public class Counter : Component
    {
        private int mCount;

        public int Next()
        {
            // Pre-increment, so each new Counter returns 1, 2, 3 on successive calls.
            return ++mCount;
        }

        public object Self()
        {
            return this;
        }
    }

    public class Created
    {
        /// <summary>
        /// Static, so it counts constructions across all instances in the domain.
        /// </summary>
        public static int Instances;

        public Created()
        {
            Instances++;
        }
    }
}
