/*
 * Holds a 32-bit integer; ValidateAndSet checks its text against the definition's integer rule, so
 * a Packed definition with Length 5 and Decimals 2 rejects 1234 as ValueTooLarge.
 */
using System;

namespace VisualDaltavo
{
    public class IntegerField : Field
    {
        Int32 mValue;

        public IntegerField(DaltavoFieldDefinition definition)
            : base(definition)
        {
        }

        public Int32 Value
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

        public void ValidateAndSet(Int32 value)
        {
            mDefinition.ValidateIntegerField(value.ToString());
            mValue = value;
        }
    }
}
