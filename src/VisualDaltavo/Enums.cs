using System;

namespace VisualDaltavo
{
    /// <summary>
    /// Codes carried by FieldValueValidationException; Ok is zero, so a status that was never set
    /// reads as Ok.
    /// </summary>
    public enum FieldFormatStatus
    {
        Ok = 0,                        // OK

        SQLNullNotAllowed = 1,         // Not allowed on *NULLABLE Type field (Relational Databases)
        ContainsLowerCase = 2,         // Lower-case alpha characters are not allowed - convert to Upper case
        ContainsNull = 3,              // Binary Zero or Null char not allowed - trim remove '\0' characters and/or ensure the size is specified from a zero based index.
        FieldNotFullLength = 4,        // Field is not full length - right pad with blanks or zeros.
        InvalidIBMiName = 5,           // Must match the pattern shown [$#@A-Z][$#@A-Z&0-9_]{0,9} - Contain alpha, national, numeric or underscore character set.
        NegativeNumberNotAllowed = 6,  // FtPACK,FtSIGN,FtINTEGER 'unsigned' number set to True. If FtINTEGER check C# types
        DBCSCharactersNotAllowed = 7,  // Attribute without DBCS support containing DBCS characters.
        SBCSCharactersNotAllowed = 8,  // J or G attribute containing SBCS characters.
        MixedByteCharactersNotAllowed = 9, // E attribute contains mixed SBCS and DBCS.
        ValueTooLarge = 10,           // The amount of digits in the whole part exceeds Field Length - Decimals.
        TooManyDecimals = 11,         // The amount of decimals exceeds the Field Decimals size.
        InvalidFormatForBaseType = 12 // Character content other than '-' or '.' encountered in the string to be converted ie: -12356.888.

    }

    /// <summary>
    /// FtUndefined is zero, so a default value of this enum means undefined and ValidateField does
    /// no checks for it.
    /// </summary>
    public enum DaltavoFieldType
    {
        FtUndefined = 0,
        FtAlphanumeric,
        FtPacked,
        FtSigned,
        FtChar,
        FtVarChar,
        FtBinary,
        FtVarBinary,
        FtDate,
        FtTime,
        FtDateTime,
        FtInteger,
        FtFloat,
        FtCLOB,
        FtBLOB,
        FtBoolean,
        FtVariant,
        FtNChar,
        FtNVarChar,
        FtNCLOB
    }

    /// <summary>
    /// Used as bit flags in mState; SQLNull is 1, so other flags need distinct powers of two.
    /// </summary>
    public enum SpecialFieldValue
    {
        None = 0,
        SQLNull
    }
  }
