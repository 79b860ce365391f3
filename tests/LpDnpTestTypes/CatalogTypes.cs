/*
 * Fixture types that the catalog tests read back, each built to bring out one catalog rule. They
 * cover overload and reserved-name marking, hidden members, generic and array naming, plain and
 * flag enumerations, enumerable classes and interface inheritance. They also include two classes
 * named Base in different namespaces, documented constructors and parameters, a nested class and a
 * generic by-ref parameter. The bodies do nothing of interest; only the signatures and attributes
 * matter to the catalog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace LpDnpTestTypes
{
    /// <summary>A calculator.</summary>
    public class Calculator
    {
        /// <summary>Adds two numbers.</summary>
        public int Add(int a, int b)
        {
            return a + b;
        }
    }

    /// <summary>Overloads, reserved names and hidden members.</summary>
    public class Overloads
    {
        public Overloads()
        {
        }

        public Overloads(int value)
        {
        }

        /// <summary>
        /// EditorBrowsable Never keeps this constructor out of the catalog, leaving the two marked
        /// "Overloads" and "Overloads#1".
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Overloads(string hidden)
        {
        }

        /// <summary>
        /// Catalogued with display name "Name#1" because Name is a reserved name.
        /// </summary>
        public string Name;

        /// <summary>
        /// Owner is reserved too and shows as "Owner#1", while Count keeps its own name.
        /// </summary>
        public object Owner { get; set; }

        public int Count { get; set; }

        public void Run()
        {
        }

        public void Run(int times)
        {
        }

        public void Run(string text)
        {
        }

        /// <summary>
        /// Of the three events only Changed is listed: Hidden is Browsable(false) and
        /// CreateInstance is a reserved name.
        /// </summary>
        public event EventHandler Changed;

        [Browsable(false)]
        public event EventHandler Hidden;

        public event EventHandler CreateInstance;
    }

    public class Generic<T>
    {
        public T Item;
    }

    public class Arrays
    {
        public int[] Flat;
        /// <summary>
        /// A jagged array of two-dimensional arrays: type name "System.Int32#2#1" with dimension
        /// counts {2, 1}.
        /// </summary>
        public int[,][] Jagged;
    }

    public enum Color
    {
        /// <summary>
        /// Red gets the implicit value 0 and Green the explicit 5, listed as "Red=0", "Green=5".
        /// </summary>
        Red,
        Green = 5
    }

    /// <summary>
    /// With Flags, fields of this type are catalogued as an enumeration set, not a plain
    /// enumeration.
    /// </summary>
    [Flags]
    public enum Options
    {
        None = 0,
        Bold = 1,
        Italic = 2
    }

    public class Palette
    {
        public Color Color;
        public Options Options;
    }

    /// <summary>
    /// Implementing IEnumerable gives the class a generated CreateIterator method in the catalog.
    /// </summary>
    public class Bag : IEnumerable
    {
        public IEnumerator GetEnumerator()
        {
            return new List<int>().GetEnumerator();
        }
    }

    public interface IBase
    {
        int Id { get; }
        void Ping();
        event EventHandler Pinged;
    }

    /// <summary>
    /// The catalog lists Pong, then the inherited Ping, Id and Pinged once each.
    /// </summary>
    public interface IDerived : IBase
    {
        void Pong();
    }

    public class Base
    {
    }

    public class Derived : Base
    {
    }
}

namespace LpDnpTestTypes.Other
{
    /// <summary>
    /// Shares the simple name Base with LpDnpTestTypes.Base, which is what IsGenericallySimilar
    /// compares.
    /// </summary>
    public class Base
    {
    }
}

namespace LpDnpTestTypes
{
    /// <summary>Documented constructors, by-ref arrays and a CreateIterator of its own.</summary>
    public class Documented : IEnumerable
    {
        /// <summary>Makes an empty one.</summary>
        public Documented()
        {
        }

        /// <summary>Makes one of a size.</summary>
        /// <param name="size">The size to start with.</param>
        public Documented(int size)
        {
        }

        /// <summary>
        /// Has no documentation, but its parameter names, items and map, are still catalogued.
        /// </summary>
        public Documented(List<int> items, Dictionary<string, int> map)
        {
        }

        /// <summary>
        /// The out array parameter carries dimension counts {1}, like a by-value array.
        /// </summary>
        public void Fill(out int[] v)
        {
            v = new int[0];
        }

        public IEnumerator GetEnumerator()
        {
            return new List<int>().GetEnumerator();
        }

        /// <summary>Its own iterator.</summary>
        public IEnumerator CreateIterator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>Holds a nested type.</summary>
    public class Outer
    {
        /// <summary>
        /// Inner is found in the catalog through its Work method rather than by a key.
        /// </summary>
        public Inner Child;

        /// <summary>A nested type.</summary>
        public class Inner
        {
            /// <summary>The inner field.</summary>
            public int Field;

            /// <summary>Does the work.</summary>
            public void Work()
            {
            }
        }
    }

    /// <summary>
    /// The type name of the ref T parameter in Swap equals the class's generic type list, {"T"}.
    /// </summary>
    public class Holder<T>
    {
        public void Swap(ref T a)
        {
        }
    }
}
