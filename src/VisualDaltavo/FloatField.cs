/*
 * Holds a single-precision value; ValidateAndSet formats it as text for the float rule, which only
 * rejects null or empty text, and stores the value only when nothing throws.
 */
using System;

namespace VisualDaltavo
{
    public class FloatField : Field
    {
        Single mValue;

        public FloatField(DaltavoFieldDefinition definition)
            : base(definition)
        {
        }

        public Single Value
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

        public void ValidateAndSet(Single value)
        {
            mDefinition.ValidateFloatField(value.ToString());
            mValue = value;
        }
    }
}
