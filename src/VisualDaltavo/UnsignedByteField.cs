/*
 * Holds an unsigned byte value; ValidateAndSet applies the integer rule to its text before
 * storing, so with a Packed definition of Length 2 and Decimals 0, 255 fails as ValueTooLarge.
 */
namespace VisualDaltavo
{
    public class UnsignedByteField : Field
    {
        byte mValue;

        public UnsignedByteField(DaltavoFieldDefinition definition)
            : base(definition)
        {
            mDefinition = definition;
        }

        public byte Value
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

        public void ValidateAndSet(byte value)
        {
            mDefinition.ValidateIntegerField(value.ToString());
            mValue = value;
        }
    }
}
