namespace VisualDaltavo
{
    /// <summary>
    /// Byte array wrapper; its Value setter stores the reference given, with no check.
    /// </summary>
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

        protected void Validation(byte[] value)
        {
            // The length compared is that of the array's type name, not the number of bytes.
            if ((mDefinition.FullLengthFillCheck) && (value.ToString().Length < mDefinition.Length))
            {
                throw new FieldValueValidationException(FieldFormatStatus.FieldNotFullLength);
            }
            throw new FieldValueValidationException(FieldFormatStatus.Ok);
        }
    }
}
