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
            // Whole and decimal digit limits apply whether or not the string holds a '.', which
            // the invariant culture writes whatever the thread's culture.
            mDefinition.ValidatePackedSignedField(value.ToString(System.Globalization.CultureInfo.InvariantCulture), true);
            mValue = value;
        }
    }
}
