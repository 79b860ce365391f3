using System;
using System.Reflection;
using System.Xml.Serialization;

namespace LpDotNetProxy
{
    /// <summary>
    /// A mapping utility between Daltavo (LP) and Dot Net (DN) formats
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class LpDnpMap
    {
        /// <summary>
        /// An enumeration of the DALTAVO field types used during definition in the Daltavo repository
        /// </summary>
        [Serializable]
        public enum FieldType
        {
            /// <summary>An alphanumeric</summary>
            FtAlphanumeric = 1,

            /// <summary>A packed decimal field</summary>
            FtPacked = 2,

            /// <summary>A signed decimal field</summary>
            FtSigned = 3,

            /// <summary>Char</summary>
            FtChar = 4,

            /// <summary>Var Char</summary>
            FtVarChar = 5,

            /// <summary>A binary field</summary>
            FtBinary = 6,

            /// <summary>A variable length binary field</summary>
            FtVarBinary = 7,

            /// <summary>A date field</summary>
            FtDate = 8,

            /// <summary>A time field</summary>
            FtTime = 9,

            /// <summary>A date time field</summary>
            FtDateTime = 10,

            /// <summary>An integer field</summary>
            FtInteger = 11,

            /// <summary>A floating point field</summary>
            FtFloat = 12,

            /// <summary>A CLOB field</summary>
            FtCLOB = 13,

            /// <summary>A BLOB field</summary>
            FtBLOB = 14,

            /// <summary>A Boolean field</summary>
            FtBoolean = 15,

            /// <summary>A Variant field</summary>
            FtVariant = 16,

            /// <summary>An N Character field</summary>
            FtNChar = 17,

            /// <summary>An N Var Character field</summary>
            FtNVarChar = 18,

            /// <summary>An N CLOB field</summary>
            FtNCLOB = 19,

            /// <summary>A field type is not defined</summary>
            FtUndefined = 0
        };

        /// <summary>
        /// An enumeration of the parameter passing techniques.
        /// </summary>
        [Serializable]
        public enum ParameterMapping
        {
            /// <summary>This parameter is ignored.</summary>
            None = 0,

            /// <summary>This parameter is used for input only.</summary>
            Input = 1,

            /// <summary>This parameter is used for output only.</summary>
            Output = 2,

            /// <summary>This parameter is used for input and output.</summary>
            InOut = 3,

            /// <summary>This parameter is used for result.</summary>
            Result = 4
        };

        /// <summary>
        /// An enumeration of the Dot Net types provided by the Visual Daltavo Framework Extender
        /// These are the values used in the lpexchange and lpeventexchange 
        /// </summary>
        [Serializable]
        public enum ExchangeType
        {
            /// <summary>Undefined</summary>
            EtUndefined = 0,

            /// <summary>String fields as bytes in host encoding</summary>
            EtString = 0x100,

            /// <summary>Not used</summary>
            EtLong = 0x200,

            /// <summary>Not used</summary>
            EtDouble = 0x300,

            /// <summary>Not used</summary>
            EtReference = 0x400,

            /// <summary>Enumeration fields as an integer value</summary>
            EtEnumeration = 0x500,

            /// <summary>Enumeration set fields as an integer value</summary>
            EtEnumerationSet = 0x600,

            /// <summary>Not used</summary>
            EtLanguageString = 0x700,

            /// <summary>Not used</summary>
            EtConstantList = 0x800,

            /// <summary>Not used</summary>
            EtComReference = 0x900,

            /// <summary>Not used</summary>
            EtComVariant = 0xA00,

            /// <summary>Not used</summary>
            EtVariant = 0xB00,

            /// <summary>Not used</summary>
            EtType = 0xC00,

            /// <summary>Boolean fields as boolean</summary>
            EtBoolean = 0xD00,

            /// <summary>Not used</summary>
            EtEnumerationBoolean = 0xE00,

            /// <summary>Packed and decimal fields as string decimal values</summary>
            EtDecimal = 0xF00,

            /// <summary>Not used</summary>
            EtDate = 0x1000,

            /// <summary>Not used</summary>
            EtTime = 0x1100,

            /// <summary>Not used but Date Time fields are mapped to Dot Net DateTime values</summary>
            EtDateTime = 0x1200,

            /// <summary>Not used</summary>
            EtBinaryString = 0x1300,

            /// <summary>Not used</summary>
            EtBLOB = 0x1400,

            /// <summary>Not used</summary>
            EtCLOB = 0x1500,

            /// <summary>Not used</summary>
            EtBoundFeature = 0x1600,

            /// <summary>Not used</summary>
            EtLongLong = 0x1700,

            /// <summary>Not used</summary>
            EtSqlnull = 0x1800,

            /// <summary>A null value read through a variant getter</summary>
            EtNull = 0x1900,

            /// <summary>Not used</summary>
            EtFloat = 0x1A00,

            /// <summary>Integer fields are mapped to Dot Net int values</summary>
            EtInteger = 0x1B00,

            /// <summary>Not used</summary>
            EtLongInteger = 0x1C00,

            /// <summary>Not used</summary>
            EtUtf16String = 0x1D00,

            /// <summary>Not used</summary>
            EtStrictUtf16String = 0x1E00,

            /// <summary>Not used</summary>
            EtUnsignedInteger = 0x1F00,

            /// <summary>Not used</summary>
            EtUnsignedLongInteger = 0x2000,

            /// <summary>Not used</summary>
            EtGenericType = 0x2500,

            /// <summary>Not used</summary>
            EtMask = 0xFF00
        };

        /// <summary>Maps a Dot Net type to a Daltavo Type used for the library maps</summary>
        /// <param name="dotNetType"></param>
        /// <returns></returns>
        public static ExchangeType MapTypeToLpType(System.Type dotNetType)
        {
            ExchangeType daltavoType;

            // Checked before every exact type match so that every enum type, not only System.Enum
            // itself, lands here; the Flags attribute decides between a single value and a set.
            if (dotNetType.IsEnum)
            {
                if (dotNetType.GetCustomAttributes(typeof(System.FlagsAttribute), false).Length > 0)
                {
                    daltavoType = ExchangeType.EtEnumerationSet;
                }
                else
                {
                    daltavoType = ExchangeType.EtEnumeration;
                }
            }
            else if (dotNetType.Equals(typeof(string)))
            {
                // char also maps here, so both string and char reach the platform as
                // EtUtf16String.
                daltavoType = ExchangeType.EtUtf16String;
            }
            else if (dotNetType.Equals(typeof(short)) ||
                     dotNetType.Equals(typeof(int)) ||
                     dotNetType.Equals(typeof(ushort)) ||
                     dotNetType.Equals(typeof(uint)))
            {
                // Unsigned types share the signed codes, so a uint read back through
                // MapLpTypeToType comes back as int, and a ulong as long.
                daltavoType = ExchangeType.EtInteger;
            }
            else if (dotNetType.Equals(typeof(long)) ||
                     dotNetType.Equals(typeof(ulong)))
            {
                daltavoType = ExchangeType.EtLongInteger;
            }
            else if (dotNetType.Equals(typeof(decimal)))
            {
                daltavoType = ExchangeType.EtDecimal;
            }
            else if (dotNetType.Equals(typeof(bool)))
            {
                daltavoType = ExchangeType.EtBoolean;
            }
            else if (dotNetType.Equals(typeof(DateTime)))
            {
                daltavoType = ExchangeType.EtDateTime;
            }
            else if (dotNetType.Equals(typeof(Enum)))
            {
                // Reached only for typeof(Enum) itself, which is abstract and carries no Flags
                // attribute, so this branch always gives EtEnumeration.
                if (dotNetType.GetCustomAttributes(typeof(System.FlagsAttribute), false).Length > 0)
                {
                    daltavoType = ExchangeType.EtEnumerationSet;
                }
                else
                {
                    daltavoType = ExchangeType.EtEnumeration;
                }
            }
            else if (dotNetType.Equals(typeof(float)))
            {
                daltavoType = ExchangeType.EtFloat;
            }
            else if (dotNetType.Equals(typeof(double)))
            {
                daltavoType = ExchangeType.EtDouble;
            }
            else if (dotNetType.Equals(typeof(char)))
            {
                daltavoType = ExchangeType.EtUtf16String;
            }
            else if (dotNetType.Equals(typeof(byte)))
            {
                daltavoType = ExchangeType.EtBinaryString;
            }
            else if (dotNetType.Equals(typeof(object)))
            {
                daltavoType = ExchangeType.EtVariant;
            }
            else if (dotNetType.Equals(typeof(void)))
            { // Not yet supported
                // void maps to EtUndefined, and MapLpTypeToType maps EtUndefined back to void.
                daltavoType = ExchangeType.EtUndefined;
            }
            else if (dotNetType.IsGenericType)
            {
                // Constructed generic classes and interfaces, such as List<int>, are passed as
                // references; generic value types, such as Nullable<int>, get EtGenericType.
                if (dotNetType.IsClass || dotNetType.IsInterface)
                {
                    daltavoType = ExchangeType.EtReference;
                }
                else
                {
                    daltavoType = ExchangeType.EtGenericType;
                }
            }
            else if (dotNetType.IsGenericParameter)
            {
                // Type parameters such as T are checked after IsGenericType, which is false for
                // them, so they reach this branch.
                daltavoType = ExchangeType.EtGenericType;
            }
            else if (dotNetType.IsGenericTypeDefinition)
            {
                // Any generic type definition also reports IsGenericType as true and is caught
                // above, so this branch is never reached.
                daltavoType = ExchangeType.EtVariant;
            }
            else
            {
                // Everything else, including arrays and user classes and structs, is passed as a
                // reference.
                daltavoType = ExchangeType.EtReference;
            }
            return daltavoType;
        }

        /// <summary>Maps a Daltavo Type to a Dot Net Type used for the library maps</summary>
        /// <param name="daltavoType"></param>
        /// <returns></returns>
        public static System.Type MapLpTypeToType(ExchangeType daltavoType)
        {
            // All enums come back as System.Enum; the actual enum type cannot be recovered from
            // the exchange code.
            switch (daltavoType)
            {
                case ExchangeType.EtEnumeration:
                case ExchangeType.EtEnumerationSet:
                    return typeof(System.Enum);

                case ExchangeType.EtString:
                case ExchangeType.EtUtf16String:
                case ExchangeType.EtStrictUtf16String:
                    return typeof(string);

                case ExchangeType.EtInteger:
                    return typeof(int);

                case ExchangeType.EtUnsignedInteger:
                    return typeof(uint);

                case ExchangeType.EtLongInteger:
                    return typeof(long);

                case ExchangeType.EtUnsignedLongInteger:
                    return typeof(ulong);

                case ExchangeType.EtDecimal:
                    return typeof(decimal);

                case ExchangeType.EtBoolean:
                    return typeof(bool);

                case ExchangeType.EtDateTime:
                    return typeof(DateTime);

                case ExchangeType.EtFloat:
                    return typeof(float);

                case ExchangeType.EtDouble:
                    return typeof(double);

                case ExchangeType.EtBinaryString:
                    return typeof(byte);

                case ExchangeType.EtVariant:
                    return typeof(object);

                case ExchangeType.EtUndefined:
                    return typeof(void);
            }
            // Codes without a case, such as EtReference, EtLong or a combined value, fall back to
            // object.
            return typeof(object);
        }

        /// <summary>
        /// Picks the .NET type for a repository field and, through the out parameter, the name of
        /// the field value class that carries it.
        /// </summary>
        public static System.Type MapLpTypeToType(FieldType daltavoType, int length, short decimals, bool unsigned, out string fieldValueClassName)
        {
            switch (daltavoType)
            {
                case FieldType.FtAlphanumeric:
                case FieldType.FtChar:
                case FieldType.FtNVarChar:
                    fieldValueClassName = "StringField";
                    return typeof(string);

                case FieldType.FtInteger:
                    // For integers the length is a byte count: 1, 2 and 4 pick sbyte, short and
                    // int; any other length, such as 8 or 3, falls through to long.
                    if (length == 1)
                    {
                        fieldValueClassName = "ByteField";
                        return typeof(sbyte);
                    }
                    else if (length == 2)
                    {
                        fieldValueClassName = "ShortField";
                        return typeof(short);
                    }
                    else if (length == 4)
                    {
                        fieldValueClassName = "IntegerField";
                        return typeof(int);
                    }
                    fieldValueClassName = "LongField";
                    return typeof(long);

                case FieldType.FtPacked:
                case FieldType.FtSigned:
                    // For packed and signed fields the length is a digit count, compared with the
                    // digit count of each type's maximum: byte 3, short 5, int 10, long 19.
                    // Because the comparison is strict, 2 digits give sbyte, 4 give short, 9 give
                    // int and 18 give long; 19 digits or more, or any decimal places, give
                    // decimal.
                    if (decimals == 0)
                    {
                        if (length < Byte.MaxValue.ToString().Length)
                        {
                            fieldValueClassName = "ByteField";
                            return typeof(sbyte);
                        }
                        else if (length < Int16.MaxValue.ToString().Length)
                        {
                            fieldValueClassName = "ShortField";
                            return typeof(short);
                        }
                        else if (length < Int32.MaxValue.ToString().Length)
                        {
                            fieldValueClassName = "IntegerField";
                            return typeof(int);
                        }
                        else if (length < Int64.MaxValue.ToString().Length)
                        {
                            fieldValueClassName = "LongField";
                            return typeof(long);
                        }
                    }
                    fieldValueClassName = "DecimalField";
                    return typeof(decimal);

                // A Boolean travels in a ByteField and is presented as its sbyte Value.
                case FieldType.FtBoolean:
                    fieldValueClassName = "ByteField";
                    return typeof(sbyte);

                // A date time travels in a StringField and is presented as its string Value.
                case FieldType.FtDateTime:
                    fieldValueClassName = "StringField";
                    return typeof(string);

                case FieldType.FtFloat:
                    // A length of 4 bytes or less gives float; anything longer gives double.
                    if (length <= 4)
                    {
                        fieldValueClassName = "FloatField";
                        return typeof(float);
                    }
                    fieldValueClassName = "DoubleField";
                    return typeof(double);

                case FieldType.FtBinary:
                case FieldType.FtVarBinary:
                    fieldValueClassName = "BinaryField";
                    // Binary fields are presented as the byte array the BinaryField carries.
                    return typeof(byte[]);
            }
            // Types without a case here, such as FtDate, FtTime, FtVarChar, CLOB, BLOB and
            // Variant, travel as a StringField and are presented as its string Value.
            fieldValueClassName = "StringField";
            return typeof(string);
        }

        /// <summary>
        /// True for primitive types, string, DateTime, decimal and object; everything else, enums
        /// and arrays included, is false.
        /// </summary>
        public static bool IsSimpleVlType(System.Type type)
        {
            if (type.IsPrimitive ||
                type.Equals(typeof(string)) ||
                type.Equals(typeof(DateTime)) ||
                type.Equals(typeof(decimal)) ||
                type.Equals(typeof(object)))
            { // The parameter type can be passed as a string and coerced in the 4GL
                return true;
            }
            return false;
        }
    }
}
