/*
 * Holds a 64-bit integer; ValidateAndSet runs its text through the integer rule, where a minus
 * sign uses no digit place, and stores the value only if that passes.
 */
using System;

namespace VisualDaltavo
{
    public class LongField : Field
    {
        Int64 mValue;

        public LongField(DaltavoFieldDefinition definition)
            : base(definition)
        {
        }

        public Int64 Value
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

        public void ValidateAndSet(Int64 value)
        {
            mDefinition.ValidateIntegerField(value.ToString());
            mValue = value;
        }
    }
}
