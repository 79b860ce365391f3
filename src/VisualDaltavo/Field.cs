/*
 * Base for the typed field classes, sharing the field definition and a state word whose SQLNull
 * bit records whether the field is SQL null.
 */
namespace VisualDaltavo
{
    public class Field
    {

        protected uint mState;
        protected DaltavoFieldDefinition mDefinition;

        protected Field(DaltavoFieldDefinition definition)
        {
            mDefinition = definition;
        }

        public bool SqlNull
        {
            get
            {
                return ((mState & (uint)SpecialFieldValue.SQLNull) != 0);
            }

            // Setting true needs AllowSqlNull on the definition, otherwise it throws
            // SQLNullNotAllowed.
            set
            {
                if (value == true)
                {
                    if (!mDefinition.AllowSqlNull)
                    {
                        throw new FieldValueValidationException(FieldFormatStatus.SQLNullNotAllowed);
                    }
                    else
                    {
                        mState |= (uint)SpecialFieldValue.SQLNull;
                    }
                }
                else
                {
                    // The XOR runs only when the bit is set, so state 1 becomes 0, and clearing an
                    // already clear bit does nothing.
                    if ((mState & (uint)SpecialFieldValue.SQLNull) != 0)
                    {
                        mState = (mState ^ (uint)SpecialFieldValue.SQLNull);
                    }
                }
            }
        }

    }
}
