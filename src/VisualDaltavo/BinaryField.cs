/*
 * Holds a byte array field value tied to a field definition. The Value setter stores without
 * checks, while ValidateAndSet first applies the full-length rule.
 */
namespace VisualDaltavo
{
    public class BinaryField : Field
    {
        byte[] mValue;

        public BinaryField(DaltavoFieldDefinition definition)
            : base(definition)
        {
        }

        public byte[] Value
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

        /// <summary>
        /// With FullLengthFillCheck on and Length 10, an 8-byte array throws FieldNotFullLength and
        /// the old value stays in place.
        /// </summary>
        public void ValidateAndSet(byte[] value)
        {
            // The length compared is the number of bytes in the array.
            if ((mDefinition.FullLengthFillCheck) && (value.Length < mDefinition.Length))
            {
                throw new FieldValueValidationException(FieldFormatStatus.FieldNotFullLength);
            }
            mValue = value;
        }
    }
}
