/*
 * Holds a signed byte value; ValidateAndSet formats it as text and runs the definition's integer
 * rule, which applies digit limits to Packed or Signed definitions, before storing it.
 */
using System;

namespace VisualDaltavo
{
    public class ByteField : Field
    {
        SByte mValue;

        public ByteField(DaltavoFieldDefinition definition)
            : base(definition)
        {
        }

        public SByte Value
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

        public void ValidateAndSet(SByte value)
        {
            mDefinition.ValidateIntegerField(value.ToString());
            mValue = value;
        }
    }
}
