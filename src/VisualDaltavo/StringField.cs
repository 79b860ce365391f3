/*
 * Holds a string value with two validating setters. Without an encoding, the length, null, case,
 * full-length and name rules apply; with one, the encoded byte count is also checked against the
 * keyboard shift.
 */
using System.Text;

namespace VisualDaltavo
{
    public class StringField : Field
    {

        string mValue;

        public StringField(DaltavoFieldDefinition definition)
            : base(definition)
        {
        }

        public string Value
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

        public void ValidateAndSet(string value)
        {
            mDefinition.ValidateStringField(value, null);
            // Validation uppercases only its own copy, so the stored string keeps the caller's
            // case.
            mValue = value;
        }

        public void ValidateAndSet(string value, System.Text.Encoding encoding)
        {
            mDefinition.ValidateStringField(value, encoding);
            mValue = value;
        }
    }
}
