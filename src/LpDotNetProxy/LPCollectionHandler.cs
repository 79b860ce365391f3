using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace LpDotNetProxy
{
    /// <summary>
    /// Provides support for collections that implement ICollection (eg, List&lt;object&gt; and Hastable)
    /// </summary>
    public class LpCollectionHandler
    {
        private object mEnumerator;
        private PropertyInfo mPropertyCurrent;
        private MethodInfo mMethodMoveNext;

        /// <summary>
        /// Constructs an List&lt;&gt; enumerator
        /// </summary>
        public LpCollectionHandler(object enumerator)
        {
            mEnumerator = enumerator;
            // Found by name through reflection, so any enumerator object with a public Current
            // property and MoveNext method works, including generic struct enumerators that do not
            // share one interface. Where they are only explicit interface members, as in a yield
            // iterator, IEnumerator's own are used.
            mPropertyCurrent = mEnumerator.GetType().GetProperty("Current") ?? typeof(IEnumerator).GetProperty("Current");
            // GetMethod by name alone throws AmbiguousMatchException if the enumerator has more
            // than one public MoveNext overload.
            mMethodMoveNext  = mEnumerator.GetType().GetMethod("MoveNext") ?? typeof(IEnumerator).GetMethod("MoveNext");
        }

        /// <summary>
        /// Returns the current element in the collection
        /// </summary>
        /// <value>the current element in the collection</value>
        public LpArrayObject Current
        {
            get
            {
                // Enum items are handed over as their int value, so the platform sees a number
                // rather than an enum object.
                if (mPropertyCurrent.PropertyType.IsEnum)
                {
                    // Convert.ChangeType to int throws OverflowException for an enum whose backing
                    // type holds a value outside the int range, such as a large long or uint.
                    return new LpArrayObject(
                        Convert.ChangeType(
                            mPropertyCurrent.GetValue(mEnumerator, null),
                            typeof(int)));
                }
                return new LpArrayObject(mPropertyCurrent.GetValue(mEnumerator, null));
            }
        }

        /// <summary>
        /// Moves to the next element in the collection
        /// </summary>
        /// <returns>true if there is another element in the collection</returns>
        public bool MoveNext()
        {
            // The cast assumes MoveNext returns bool; a MoveNext with any other return type fails
            // here with InvalidCastException.
            return (bool)mMethodMoveNext.Invoke(mEnumerator, null);
        }
    }

}
