using System;

namespace LpDotNetProxy
{
    /// <summary>
    /// Provides support for array structures, wrapping every item in an object
    /// </summary>
    public class LpArrayObject
    {
        /// <summary>
        /// Any item, null included, is kept as it is; the wrapper adds no conversion.
        /// </summary>
        private Object mValue;

        /// <summary>
        /// Constructs an array item
        /// </summary>
        /// <param name="value">array item</param>
        public LpArrayObject(Object value)
        {
            this.mValue = value;
        }

        /// <summary>
        /// The value wrapped in an object
        /// </summary>
        /// <value>array item</value>
        public Object Value
        {
            get { return mValue; }
        }
    }

}
