using System;
using System.Text;

namespace VisualDaltavo
{
    /// <summary>
    /// Immutable description of one field that holds the validation rules its wrapper classes
    /// apply.
    /// </summary>
    public class DaltavoFieldDefinition
    {
        // Name of the the GxField in DALTAVO
        private string mName;

        // .Net Object Type
        private Type mType;

        // DALTAVO Field Type
        private DaltavoFieldType mDaltavoType;

        // Byte Length of the field
        private UInt32 mLength;

        // No. of decimals for a PACK, or SIGNED field definition
        private Int16 mDecimals;

        // Is the field attribiute able to be stored by DBCS
        private bool mDbcsCapable;

        // Can field support SQL NULL, not relevant for AS400 but available for SQL.
        private bool mAllowSqlnull;

        // Keyboard shift for Character, VarChar and Alphanumeric fields
        // J/E/O/G/U fields are DB Capable but a runtime decision has to be made
        // by inspecting the Session encoding.
        private char mKeyboardShift;

        // Is a number signed or unsigned, mostly used for Packed Type Fields
        private bool mUnsignedNumber;

        // Used to signal if a date has to be converted to UTC. Typically implemented if 
        // the date is a used in an SQL transaction.
        private bool mDatetimeInUTC;

        // Allow lowercase characters
        private bool mAllowLowercase;

        // Allow null
        private bool mAllowNull;

        // Fill to full length
        private bool mFullLengthFillCheck;

        // Validate as a IBMi name
        private bool mValidateName;

        // Allow Blanks
        private bool mAllowBlanks;

        // Thia is the default value on the GxField, that inform us if the value was changed.
        // Implemented primarily to handle non essential SQLNULL updates (in relph) where we
        // attempt to send an 'Update' with a SQLNULL set... and, the original value was blank
        // and then assigned a value of SQLNULL. We want this type of 'Update' to generate a
        // VLS0250 - "Field is NULL capable and not SQLNULL" but do not want this a descriptive
        // message informing the user about a NULLABLE issue (really an SQL issue).
        private object mDefaultValue;

        // Maintain the Unicode label value of the attribute for help and
        // exception reporting.
        private string mLabel;

        // Maintains the simple or compound list of headings, each entry is no longer than
        // 3 characters.
        private string[] mColumnHeadings;

        // Maximum numner of column headings.
        private const Int16 mcMaxColumnHeadings = 3;

        public DaltavoFieldDefinition(string name, Type type, DaltavoFieldType daltavoType, UInt32 length, Int16 decimals, char keyboardShift,
                string label, string[] columnHeadings, object defaultValue, bool allowSqlnull, bool unsignedNumber, bool datetimeInUTC,
                bool allowLowercase, bool allowNull, bool fullLengthFillCheck, bool validateName, bool allowBlanks)
        {
            this.mName = name;
            this.mType = type;
            this.mDaltavoType = daltavoType;
            this.mLength = length;
            this.mDecimals = decimals;
            this.mKeyboardShift = keyboardShift;
            // Check J/E/O/G/U fields for 'Code Page' compatibility.
            if (keyboardShift == 'J' || keyboardShift == 'E' || keyboardShift == 'O' || keyboardShift == 'G' ||
                keyboardShift == 'U')
            {
                this.mDbcsCapable = true;
            }
            else
            {
                this.mDbcsCapable = false;
            }
            this.mLabel = label;
            this.mColumnHeadings = columnHeadings;
            this.mDefaultValue = defaultValue;
            this.mAllowSqlnull = allowSqlnull;
            this.mUnsignedNumber = unsignedNumber;
            this.mDatetimeInUTC = datetimeInUTC;
            this.mAllowLowercase = allowLowercase;
            this.mAllowNull = allowNull;
            this.mFullLengthFillCheck = fullLengthFillCheck;
            this.mValidateName = validateName;
            this.mAllowBlanks = allowBlanks;
        }

        #region Public Properties

        public string Name
        {
            get { return mName; }
        }
        
        public Type Type
        {
            get { return mType; }
        }

        public UInt32 Length
        {
            get { return mLength; }
        }

        public Int16 Decimals
        {
            get { return mDecimals; }
        }

        public char KeyboardShift
        {
            get { return mKeyboardShift; }
        }

        public string Label
        {
            get { return mLabel; }
        }

        public string[] ColumnHeadings
        {
            get { return mColumnHeadings; }
        }

        public object DefaultValue
        {
            get { return mDefaultValue; }
        }
        
        public bool AllowSqlNull
        {
            get { return mAllowSqlnull; }
        }

        public bool unsignedNumber
        {
            get { return mUnsignedNumber; }
        }

        public bool DatetimeInUTC
        {
            get { return mDatetimeInUTC; }
        }

        
        public bool AllowLowercase
        {
            get { return mAllowLowercase; }
        }

        public bool AllowNull
        {
            get { return mAllowNull; }
        }

        public bool FullLengthFillCheck
        {
            get { return mFullLengthFillCheck; }
        }

        public bool ValidateName
        {
            get { return mValidateName; }
        }
        
        public bool AllowBlanks
        {
            get { return mAllowBlanks; }
        }
        #endregion Public Properties

        #region Internal Methods

        /// <summary>
        /// Validates the string of the attribute according to the DN generic validation rules for the attribute type specified when created.
        /// Exceptions are generally raised for an invalid field value.
        /// </summary>
        /// <param name="valueAsString"></param>
        public void ValidateField(string valueAsString)
        {
            // Boolean, variant and undefined types pass with no check at all.
            switch (mDaltavoType)
            {
                case DaltavoFieldType.FtAlphanumeric:
                case DaltavoFieldType.FtChar:
                case DaltavoFieldType.FtVarChar:
                case DaltavoFieldType.FtCLOB:
                case DaltavoFieldType.FtBLOB:
                case DaltavoFieldType.FtNChar:
                case DaltavoFieldType.FtNVarChar:
                    ValidateStringField(valueAsString, null);
                    break;
                case DaltavoFieldType.FtInteger:
                    ValidateIntegerField(valueAsString);
                    break;
                case DaltavoFieldType.FtPacked:
                case DaltavoFieldType.FtSigned:
                    // Digit limits apply with or without a '.'. A null value throws here.
                    ValidatePackedSignedField(valueAsString, true);
                    break;
                case DaltavoFieldType.FtDate:
                case DaltavoFieldType.FtTime:
                case DaltavoFieldType.FtDateTime:
                    ValidateDateField(valueAsString);
                    break;
                case DaltavoFieldType.FtBinary:
                case DaltavoFieldType.FtVarBinary:
                    ValidateBinaryField(valueAsString);
                    break;
                case DaltavoFieldType.FtFloat:
                    ValidateFloatField(valueAsString);
                    break;
                case DaltavoFieldType.FtBoolean:
                case DaltavoFieldType.FtVariant:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// If no encoding is passed then field validation is based on DN only.
        /// In this instance all Unicode characters are accepted without error. If the encoding
        /// is set then further validation is carried out according
        /// to Keyboard Shift attribute of the field.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="encoding"></param>
        public void ValidateStringField(string value,System.Text.Encoding encoding )
        {
            // A null value is checked against AllowNull alone.
            if (value == null)
            {
                if (mAllowNull == false)
                {
                    throw new FieldValueValidationException(FieldFormatStatus.ContainsNull);
                }
                return;
            }

            // Length is counted in characters, not bytes, before any encoding check.
            if (value.Length > mLength)
            {
                throw new FieldValueValidationException(FieldFormatStatus.ValueTooLarge);
            }

            // encoding param empty if Dn used directly. 
            if (encoding != null)
            {
                // The byte count under the session encoding shows the character width. Example: 3
                // characters encoding to 6 bytes are all double-byte.
                byte[] unicodePayLoad = encoding.GetBytes(value);

                switch (mKeyboardShift)
                {
                    // O accepts any mix of single- and double-byte characters.
                    case 'O': 
                        break;
                    case 'J':
                    case 'G':
                        // J and G need every character to take two bytes.
                        if (unicodePayLoad.Length != (value.Length * 2))
                        {
                            throw new FieldValueValidationException(FieldFormatStatus.SBCSCharactersNotAllowed);
                        }
                        break;
                    case 'E':
                        // E allows all single-byte or all double-byte, but not a mix.
                        if (!((unicodePayLoad.Length == value.Length) || unicodePayLoad.Length == (value.Length * 2)))
                        {
                            throw new FieldValueValidationException(FieldFormatStatus.MixedByteCharactersNotAllowed);
                        }
                        break;
                    default:
                        // Any other shift needs exactly one byte per character.
                        if (unicodePayLoad.Length != value.Length)
                        {
                            throw new FieldValueValidationException(FieldFormatStatus.DBCSCharactersNotAllowed);
                        }
                        break;
                }
            }

            if (mAllowLowercase == false)
            {
                // Uppercasing applies only to the local copy used by the checks that follow; the
                // caller's value is not changed.
                value = value.ToUpper();
            }

            // Null is handled above, so this catches the empty string.
            if ((mAllowNull == false) && (value == null || value.Length == 0))
            {
                throw new FieldValueValidationException(FieldFormatStatus.ContainsNull);
            }

            if (mFullLengthFillCheck == true)
            {
                if (value.Length < mLength)
                {
                    throw new FieldValueValidationException(FieldFormatStatus.FieldNotFullLength);
                }
            }

            // Name checks accept uppercase letters and $ # @ first, then also digits and
            // underscore after. With AllowBlanks set, blanks pass the name check.
            if (mValidateName == true)
            {
                if ((value.Contains(" ")) && (!mAllowBlanks))
                {
                    throw new FieldValueValidationException(FieldFormatStatus.InvalidIBMiName);
                }

                value = value.Replace(" ", "");

                if (value.Length > 0 && ("$#@ABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(value[0]) == -1))
                {
                    throw new FieldValueValidationException(FieldFormatStatus.InvalidIBMiName);
                }

                for (Int32 i = 1; i < value.Length; i++)
                {
                    if (("$#@ABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(value[i]) == -1) &&
                        ("0123456789_".IndexOf(value[i]) == -1))
                    {
                        throw new FieldValueValidationException(FieldFormatStatus.InvalidIBMiName);
                    }
                }
            }
        }

        /// <summary>
        /// Checks digit counts against length and decimals. Example: length 7, decimals 2,
        /// "12345.67" passes, "123456.7" is ValueTooLarge and "1.234" is TooManyDecimals.
        /// </summary>
        public void ValidatePackedSignedField(string valueAsString, bool hasDecimal)
        {
            Int16 valueLength;
            Int16 decimalPart;
            Int16 decimalPtPosition;

            if (hasDecimal)
            {
                valueLength = (Int16)valueAsString.Length;
                decimalPtPosition = (Int16)valueAsString.IndexOf('.');

                if (decimalPtPosition == -1)
                {
                    decimalPtPosition = valueLength;
                    decimalPart = 0;
                }
                else
                {
                    decimalPart = (Int16)(valueLength - decimalPtPosition - 1);
                }

                // Only digits before the '.' count as whole digits, so a minus sign uses no place.
                Int16 wholeDigits = 0;
                for (Int16 i = 0; i < decimalPtPosition; i++)
                {
                    if (Char.IsDigit(valueAsString[i]))
                    {
                        wholeDigits++;
                    }
                }

                // Comparison is done in signed arithmetic after the unsigned length is widened.
                if (wholeDigits > mLength - mDecimals)
                {
                    throw new FieldValueValidationException(FieldFormatStatus.ValueTooLarge);
                }

                if (decimalPart > mDecimals)
                {
                    throw new FieldValueValidationException(FieldFormatStatus.TooManyDecimals);
                }
            }

            if ((mFullLengthFillCheck == true) && (valueAsString.Length < mLength))
            {
                throw new FieldValueValidationException(FieldFormatStatus.FieldNotFullLength);

            }

            if ((mAllowNull == false) && (valueAsString == null || valueAsString.Length == 0))
            {
                throw new FieldValueValidationException(FieldFormatStatus.ContainsNull);
            }
        }

        /// <summary>
        /// The packed branch applies only when this field's type is packed or signed.
        /// </summary>
        public void ValidateIntegerField(string valueAsString)
        {
            if (mDaltavoType == DaltavoFieldType.FtPacked || mDaltavoType == DaltavoFieldType.FtSigned)
            {
                ValidatePackedSignedField(valueAsString, true);
                return;
            }

            if ((mAllowNull == false) && (valueAsString == null || valueAsString.Length == 0))
            {
                throw new FieldValueValidationException(FieldFormatStatus.ContainsNull);
            }
        }

        public void ValidateDateField(string valueAsString)
        {
            if ((mAllowNull == false) && (valueAsString == null || valueAsString.Length == 0))
            {
                throw new FieldValueValidationException(FieldFormatStatus.ContainsNull);
            }
        }

        public void ValidateFloatField(string valueAsString)
        {
            if ((mAllowNull == false) && (valueAsString == null || valueAsString.Length == 0))
            {
                throw new FieldValueValidationException(FieldFormatStatus.ContainsNull);
            }
        }
        public void ValidateBinaryField(string valueAsString)
        {
            if ((mAllowNull == false) && (valueAsString == null || valueAsString.Length == 0))
            {
                throw new FieldValueValidationException(FieldFormatStatus.ContainsNull);
            }
        }
        #endregion Internal Methods
    }
}
