using System.Collections;
using System.Collections.Generic;

namespace LpDotNetProxy
{
    /// <summary>
    /// Provides support for array collections
    /// </summary>
    public class LpArrayHandler
    {
        /// <summary>
        /// Held as given; each read of Current and each MoveNext goes straight to it, so the caller
        /// must call MoveNext before the first read of Current, as with any enumerator.
        /// </summary>
        private IEnumerator mEnumerator;

        /// <summary>
        /// Constructs an array enumerator
        /// </summary>
        public LpArrayHandler(IEnumerator enumerator)
        {
            mEnumerator = enumerator;
        }

        /// <summary>
        /// Returns the current element in the collection
        /// </summary>
        /// <value>the current element in the collection</value>
        public LpArrayObject Current
        {
            // A new wrapper is built on every read, so two reads of the same position give two
            // distinct objects around the same item.
            get { return new LpArrayObject(mEnumerator.Current); }
        }

        /// <summary>
        /// Moves to the next element in the collection
        /// </summary>
        /// <returns>true if there is another element in the collection</returns>
        public bool MoveNext()
        {
            return mEnumerator.MoveNext();
        }
    }

}
