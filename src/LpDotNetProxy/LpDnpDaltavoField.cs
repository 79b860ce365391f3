/*
 * Holds one field's definition as an immutable value. The constructor stores the name, type,
 * sizes, label, three column headings, default value and raw attribute string, then decodes that
 * string into boolean flags by searching it for fixed four-character codes. The properties only
 * read the stored values back, so every flag is settled at construction.
 */
using System;

namespace LpDotNetProxy
{
    /// <summary>
    /// A daltavo field definition structure.
    /// This is passed in the lpexchange dataexchanger event
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public struct LpDnpDaltavoField
    {
        private string mName;
        private LpDnpMap.FieldType mDaltavoType;
        private Int32 mLength;
        private Int16 mDecimals;
        private Char mKeyboardShift;
        private string mLabel;
        private string[] mColumnHeadings;
        /// <summary>
        /// Sets the heading array size; the constructor fills indexes 0 to 2 by hand, so a smaller
        /// value would throw there and a larger one would leave extra slots null.
        /// </summary>
        private const Int16 mcMaxColumnHeadings = 3;
        private object mDefaultValue;
        private string mInputAttributes;
        private Boolean mAllowSqlnull;
        private Boolean mUnsigned;
        private Boolean mDatetimeInUTC;
        private Boolean mAllowLowercase;
        private Boolean mAllowNull;
        private Boolean mFullLengthFillCheck;
        private Boolean mValidateName;
        private Boolean mAllowBlanks;

        /// <summary>
        /// Constructs a daltavo field structure
        /// </summary>
        /// <param name="name">Field name</param>
        /// <param name="daltavoType">DALTAVO field type code</param>
        /// <param name="length"></param>
        /// <param name="decimals">number of decimal places</param>
        /// <param name="keyboardShift"></param>
        /// <param name="label">Repository label description</param>
        /// <param name="heading1">Column heading 1</param>
        /// <param name="heading2">Column heading 2</param>
        /// <param name="heading3">Column heading 3</param>
        /// <param name="defaultValue"></param>
        /// <param name="inputAttributes">single character input attribute (online only)</param>
        public LpDnpDaltavoField(string name, LpDnpMap.FieldType daltavoType, Int32 length, Int16 decimals, Char keyboardShift,
            string label, string heading1, string heading2, string heading3, object defaultValue,
            string inputAttributes)
        {
            this.mName = name;
            this.mDaltavoType = daltavoType;
            this.mLength = length;
            this.mDecimals = decimals;
            this.mKeyboardShift = keyboardShift;
            this.mLabel = label;
            this.mColumnHeadings = new string[mcMaxColumnHeadings];
            this.mColumnHeadings[0] = heading1;
            this.mColumnHeadings[1] = heading2;
            this.mColumnHeadings[2] = heading3;
            this.mDefaultValue = defaultValue;
            this.mInputAttributes = inputAttributes;
            // The raw string is stored before this padding, so InputAttributes returns it
            // unchanged, even when it is null. A null string plus "  " gives "  ", so the Contains
            // calls below do not throw. The padding also lets a two-letter code match when it ends
            // the string: "MF" becomes "MF  ".
            inputAttributes += "  "; // Just in case the attribute string is null
            this.mAllowSqlnull = inputAttributes.Contains("ASQN");
            this.mUnsigned = inputAttributes.Contains("SUNS");
            this.mDatetimeInUTC = inputAttributes.Contains("DUTC");
            // Two-letter codes are searched for with two trailing spaces, filling them out to the
            // same four-character width as codes such as "ASQN".
            this.mAllowLowercase = inputAttributes.Contains("LC  ");
            // This flag is inverted: it is true unless "ME  " is present, so a null or empty
            // attribute string gives AllowNull true and every other flag false.
            this.mAllowNull = !inputAttributes.Contains("ME  ");
            this.mFullLengthFillCheck = inputAttributes.Contains("MF  ");
            this.mValidateName = inputAttributes.Contains("VN  ");
            this.mAllowBlanks = inputAttributes.Contains("AB  ");
        }

        public string Name { get { return mName; } }

        public LpDnpMap.FieldType DaltavoType { get { return mDaltavoType; } }

        public Int32 Length { get { return mLength; } }

        public Int16 Decimals { get { return mDecimals; } }

        public Char KeyboardShift { get { return mKeyboardShift; } }

        public string Label { get { return mLabel; } }

        /// <summary>
        /// Returns the stored array itself, which copies of the struct also share, so a change to
        /// an element shows through all of them.
        /// </summary>
        public string[] ColumnHeadings { get { return mColumnHeadings; } }

        public object DefaultValue { get { return mDefaultValue; } }

        public string InputAttributes { get { return mInputAttributes; } }

        public Boolean AllowSqlnull { get { return mAllowSqlnull; } }

        public Boolean UnsignedNumber { get { return mUnsigned; } }

        public Boolean DatetimeinUTC { get { return mDatetimeInUTC; } }

        public Boolean AllowLowercase { get { return mAllowLowercase; } }

        public Boolean AllowNull { get { return mAllowNull; } }

        public Boolean FullLengthFillCheck { get { return mFullLengthFillCheck; } }

        public Boolean ValidateName { get { return mValidateName; } }

        public Boolean AllowBlanks { get { return mAllowBlanks; } }
    }
}
