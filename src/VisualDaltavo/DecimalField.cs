namespace VisualDaltavo
{
    /// <summary>
    /// Decimal value whose ValidateAndSet checks whole and decimal digit counts.
    /// </summary>
    public class DecimalField : Field
    {
        private decimal mValue;

        public DecimalField(DaltavoFieldDefinition definition)
            : base(definition)
        {
        }

        public decimal Value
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

        public void ValidateAndSet(decimal value)
        {
            // Decimal rules apply only if the string holds a '.', so a whole decimal skips them.
            mDefinition.ValidatePackedSignedField(value.ToString(), true);
            mValue = value;
        }
    }
}
