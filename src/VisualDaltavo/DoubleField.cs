/*
 * Holds a double value; ValidateAndSet formats it as text for the float rule, which only rejects
 * null or empty text, and stores the value if nothing throws.
 */
namespace VisualDaltavo
{
    public class DoubleField : Field
    {
        double mValue;

        public DoubleField(DaltavoFieldDefinition definition)
            : base(definition)
        {
        }

        public double Value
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

        public void ValidateAndSet(double value)
        {
            mDefinition.ValidateFloatField(value.ToString());
            mValue = value;
        }
    }
}
