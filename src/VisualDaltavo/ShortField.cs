/*
 * Holds a 16-bit integer; ValidateAndSet validates its text with the integer rule first, so a
 * failed check leaves the previous value, while the Value setter skips all checks.
 */
using System;

namespace VisualDaltavo
{
    public class ShortField : Field
    {
        Int16 mValue;

        public ShortField(DaltavoFieldDefinition definition)
            : base(definition)
        {
        }

        public Int16 Value
        {
            get
            {
                return mValue;
            }
            set
            {
                mValue = value;
            }
        }

        public void ValidateAndSet(Int16 value)
        {
            mDefinition.ValidateIntegerField(value.ToString());
            mValue = value;
        }
    }
}
