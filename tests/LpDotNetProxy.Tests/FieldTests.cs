/*
 * Checks field validation at three levels. First, how LpDnpDaltavoField turns an attribute string
 * into flags. Second, how DaltavoFieldDefinition validates text by field type, length, decimals,
 * keyboard shift and name rules. Third, how the typed field classes and MemberList validate a
 * value before storing it. Each failure comes back as a FieldValueValidationException, and the
 * Status helper turns it into its FieldFormatStatus so each case fits on one line. A call that
 * throws nothing counts as Ok. Any other kind of exception fails the test through Assert.IsType.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using LpDotNetProxy;
using VisualDaltavo;
using Xunit;
using FT = VisualDaltavo.DaltavoFieldType;

namespace LpDotNetProxy.Tests
{
    public class FieldTests
    {
        /// <summary>
        /// Builds a definition named "F" whose CLR type is string for every field type. Only the
        /// named parameters change between tests. The shift defaults to a blank, and the null,
        /// lowercase and blank flags default to the common case.
        /// </summary>
        private static DaltavoFieldDefinition Definition(FT type, uint length, short decimals, char shift = ' ', bool allowSqlnull = false,
            bool allowLowercase = true, bool allowNull = true, bool fullLength = false, bool validateName = false, bool allowBlanks = false)
        {
            return new DaltavoFieldDefinition("F", typeof(string), type, length, decimals, shift, "F", new[] { "", "", "" }, "",
                allowSqlnull, false, false, allowLowercase, allowNull, fullLength, validateName, allowBlanks);
        }

        private static FieldFormatStatus Status(Action action)
        {
            Exception error = Record.Exception(action);
            // Record.Exception returns null when nothing is thrown, which maps to Ok. A thrown
            // exception of any type other than FieldFormatStatus's exception makes Assert.IsType
            // fail the test.
            return error == null ? FieldFormatStatus.Ok : Assert.IsType<FieldValueValidationException>(error).Status;
        }

        [Fact]
        public void InputAttributeCodesSetTheFlags()
        {
            // The full attribute string turns on all seven flags asserted below and turns
            // AllowNull off. The call at the bottom passes null instead, which leaves every flag
            // off and AllowNull on.
            LpDnpDaltavoField all = new LpDnpDaltavoField("F", LpDnpMap.FieldType.FtAlphanumeric, 5, 0, ' ', "", "", "", "", "",
                "ASQN SUNS DUTC MF  VN  AB  ME  LC");
            Assert.True(all.AllowSqlnull && all.UnsignedNumber && all.DatetimeinUTC && all.AllowLowercase);
            Assert.True(all.FullLengthFillCheck && all.ValidateName && all.AllowBlanks);
            Assert.False(all.AllowNull);

            LpDnpDaltavoField none = new LpDnpDaltavoField("F", LpDnpMap.FieldType.FtAlphanumeric, 5, 0, ' ', "", "", "", "", "", null);
            Assert.False(none.AllowSqlnull || none.UnsignedNumber || none.DatetimeinUTC || none.AllowLowercase);
            Assert.False(none.FullLengthFillCheck || none.ValidateName || none.AllowBlanks);
            Assert.True(none.AllowNull);
        }

        [Fact]
        public void ValidateFieldDispatchesOnTheFieldType()
        {
            // ValidateField picks its check by field type. A 4-character value in a 3-long
            // NVarChar is too large. An empty Integer, DateTime, VarBinary or Float is refused
            // when nulls are not allowed. A Signed field with 2 decimals refuses 3. A Packed 7,2
            // field refuses 9 integer digits.
            Assert.Equal(FieldFormatStatus.ValueTooLarge, Status(() => Definition(FT.FtNVarChar, 3, 0).ValidateField("ABCD")));
            Assert.Equal(FieldFormatStatus.ContainsNull, Status(() => Definition(FT.FtInteger, 4, 0, allowNull: false).ValidateField("")));
            Assert.Equal(FieldFormatStatus.TooManyDecimals, Status(() => Definition(FT.FtSigned, 7, 2).ValidateField("1.234")));
            Assert.Equal(FieldFormatStatus.ValueTooLarge, Status(() => Definition(FT.FtPacked, 7, 2).ValidateField("123456789")));
            Assert.Equal(FieldFormatStatus.ContainsNull, Status(() => Definition(FT.FtDateTime, 26, 0, allowNull: false).ValidateField("")));
            Assert.Equal(FieldFormatStatus.ContainsNull, Status(() => Definition(FT.FtVarBinary, 8, 0, allowNull: false).ValidateField("")));
            Assert.Equal(FieldFormatStatus.ContainsNull, Status(() => Definition(FT.FtFloat, 8, 0, allowNull: false).ValidateField("")));
            // A Boolean field accepts an empty value even when AllowNull is false, so the empty
            // check does not apply on that path.
            Assert.Equal(FieldFormatStatus.Ok, Status(() => Definition(FT.FtBoolean, 1, 0, allowNull: false).ValidateField("")));
        }

        [Fact]
        public void StringFieldsCheckLengthEmptinessFullLengthAndNames()
        {
            // An empty or null value fails only when AllowNull is false. With full length on, a
            // length-5 field refuses 4 characters and accepts exactly 5.
            Assert.Equal(FieldFormatStatus.ContainsNull, Status(() => Definition(FT.FtChar, 5, 0, allowNull: false).ValidateStringField("", null)));
            Assert.Equal(FieldFormatStatus.FieldNotFullLength, Status(() => Definition(FT.FtChar, 5, 0, fullLength: true).ValidateStringField("ABCD", null)));
            Assert.Equal(FieldFormatStatus.Ok, Status(() => Definition(FT.FtChar, 5, 0, fullLength: true).ValidateStringField("ABCDE", null)));
            Assert.Equal(FieldFormatStatus.ContainsNull, Status(() => Definition(FT.FtChar, 5, 0, allowNull: false).ValidateStringField(null, null)));
            Assert.Equal(FieldFormatStatus.Ok, Status(() => Definition(FT.FtChar, 5, 0).ValidateStringField(null, null)));

            // With name checks on: a leading digit, a hyphen or an embedded blank gives
            // InvalidIBMiName, while "$lib_1" passes. Trailing blanks pass only when allowBlanks
            // is set. When allowLowercase is true, the lowercase name "lib" is refused.
            DaltavoFieldDefinition name = Definition(FT.FtChar, 10, 0, allowLowercase: false, validateName: true);
            Assert.Equal(FieldFormatStatus.Ok, Status(() => name.ValidateStringField("$lib_1", null)));
            Assert.Equal(FieldFormatStatus.InvalidIBMiName, Status(() => name.ValidateStringField("1LIB", null)));
            Assert.Equal(FieldFormatStatus.InvalidIBMiName, Status(() => name.ValidateStringField("LI-B", null)));
            Assert.Equal(FieldFormatStatus.InvalidIBMiName, Status(() => name.ValidateStringField("LI B", null)));
            DaltavoFieldDefinition blanks = Definition(FT.FtChar, 10, 0, allowLowercase: false, validateName: true, allowBlanks: true);
            Assert.Equal(FieldFormatStatus.Ok, Status(() => blanks.ValidateStringField("QGPL      ", null)));
            DaltavoFieldDefinition lowercase = Definition(FT.FtChar, 10, 0, allowLowercase: true, validateName: true);
            Assert.Equal(FieldFormatStatus.InvalidIBMiName, Status(() => lowercase.ValidateStringField("lib", null)));
        }

        [Fact]
        public void KeyboardShiftsCheckTheByteWidthUnderAnEncoding()
        {
            Encoding utf8 = Encoding.UTF8;
            string wide = "\u00e9\u00e9";
            // Under shift O, "a" plus two wide characters comes to 1 + 4 = 5 bytes, which fits the
            // length of 5.
            Assert.Equal(FieldFormatStatus.Ok, Status(() => Definition(FT.FtChar, 5, 0, 'O').ValidateStringField("a" + wide, utf8)));
            Assert.Equal(FieldFormatStatus.Ok, Status(() => Definition(FT.FtChar, 5, 0, 'J').ValidateStringField(wide, utf8)));
            // G refuses one-byte characters. E accepts all one-byte text but refuses a mix. X
            // refuses a two-byte character.
            Assert.Equal(FieldFormatStatus.SBCSCharactersNotAllowed, Status(() => Definition(FT.FtChar, 5, 0, 'G').ValidateStringField("ab", utf8)));
            Assert.Equal(FieldFormatStatus.Ok, Status(() => Definition(FT.FtChar, 5, 0, 'E').ValidateStringField("ab", utf8)));
            Assert.Equal(FieldFormatStatus.MixedByteCharactersNotAllowed, Status(() => Definition(FT.FtChar, 5, 0, 'E').ValidateStringField("a\u00e9", utf8)));
            Assert.Equal(FieldFormatStatus.DBCSCharactersNotAllowed, Status(() => Definition(FT.FtChar, 5, 0, 'X').ValidateStringField("\u00e9", utf8)));
            // With no encoding the byte width cannot be measured, so the same X case passes.
            Assert.Equal(FieldFormatStatus.Ok, Status(() => Definition(FT.FtChar, 5, 0, 'X').ValidateStringField("\u00e9", null)));
        }

        [Fact]
        public void PackedFieldsCheckDigitsDecimalsAndFullLength()
        {
            DaltavoFieldDefinition packed = Definition(FT.FtPacked, 7, 2);
            // For 7 digits with 2 decimals, 12345.67 uses 5 + 2 digits and passes, and the minus
            // sign takes no digit. 123456.7 needs 6 integer digits where only 7 - 2 = 5 fit, so it
            // is too large. 1.234 has 3 decimals where 2 are allowed.
            Assert.Equal(FieldFormatStatus.Ok, Status(() => packed.ValidatePackedSignedField("12345.67", true)));
            Assert.Equal(FieldFormatStatus.Ok, Status(() => packed.ValidatePackedSignedField("-12345.67", true)));
            Assert.Equal(FieldFormatStatus.ValueTooLarge, Status(() => packed.ValidatePackedSignedField("123456.7", true)));
            Assert.Equal(FieldFormatStatus.TooManyDecimals, Status(() => packed.ValidatePackedSignedField("1.234", true)));
            // With full length on, "1.5" fills far fewer than the 7 digits.
            Assert.Equal(FieldFormatStatus.FieldNotFullLength, Status(() => Definition(FT.FtPacked, 7, 2, fullLength: true).ValidatePackedSignedField("1.5", true)));
            Assert.Equal(FieldFormatStatus.ContainsNull, Status(() => Definition(FT.FtPacked, 7, 2, allowNull: false).ValidatePackedSignedField("", false)));

            // Under the full-length flag, "12" fails for a 5-digit Packed field but passes as an
            // Integer field of the same length.
            Assert.Equal(FieldFormatStatus.FieldNotFullLength, Status(() => Definition(FT.FtPacked, 5, 0, fullLength: true).ValidateIntegerField("12")));
            Assert.Equal(FieldFormatStatus.Ok, Status(() => Definition(FT.FtInteger, 5, 0, fullLength: true).ValidateIntegerField("12")));
        }

        [Fact]
        public void FieldValuesValidateBeforeTheyAreStored()
        {
            // ValidateAndSet stores a value only after it passes, so Value changes only on the
            // successful "ABC".
            StringField text = new StringField(Definition(FT.FtChar, 3, 0));
            Assert.Equal(FieldFormatStatus.ValueTooLarge, Status(() => text.ValidateAndSet("ABCD")));
            text.ValidateAndSet("ABC");
            Assert.Equal("ABC", text.Value);

            DecimalField amount = new DecimalField(Definition(FT.FtPacked, 5, 2));
            // 1234.5 needs 4 integer digits, and a Packed 5,2 field has room for 5 - 2 = 3. The
            // call throws and Value keeps its starting 0.
            Assert.Equal(FieldFormatStatus.ValueTooLarge, Status(() => amount.ValidateAndSet(1234.5m)));
            Assert.Equal(0m, amount.Value);
            // 32000 has 5 digits, more than the 4 of the Packed definition, even though it fits in
            // a short.
            Assert.Equal(FieldFormatStatus.ValueTooLarge, Status(() => new ShortField(Definition(FT.FtPacked, 4, 0)).ValidateAndSet(32000)));

            // With full length on, a 3-digit field refuses 12 and accepts 123.
            ByteField small = new ByteField(Definition(FT.FtPacked, 3, 0, fullLength: true));
            Assert.Equal(FieldFormatStatus.FieldNotFullLength, Status(() => small.ValidateAndSet(12)));
            small.ValidateAndSet(123);
            Assert.Equal(123, small.Value);
        }

        [Fact]
        public void DecimalsAreCountedWhateverTheThreadCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The German culture writes decimals with a comma, so this checks that 1.234m still
            // counts as 3 decimals.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(FieldFormatStatus.TooManyDecimals, Status(() => new DecimalField(Definition(FT.FtPacked, 7, 2)).ValidateAndSet(1.234m)));
                // MemberList's ValidateAndAdd counts decimals the same way as DecimalField.
                Assert.Equal(FieldFormatStatus.TooManyDecimals, Status(() => new MemberList<decimal>(2, Definition(FT.FtPacked, 7, 2), false).ValidateAndAdd(1.234m)));
            }
            finally
            {
                // The culture is restored in finally so later code on this thread keeps its own
                // culture even when an assert fails.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SqlNullNeedsADefinitionThatAllowsIt()
        {
            // SqlNull can be set to true only when the definition has allowSqlnull. Setting it to
            // false twice in a row is accepted.
            IntegerField nillable = new IntegerField(Definition(FT.FtInteger, 4, 0, allowSqlnull: true));
            nillable.SqlNull = true;
            Assert.True(nillable.SqlNull);
            nillable.SqlNull = false;
            nillable.SqlNull = false;
            Assert.False(nillable.SqlNull);

            IntegerField plain = new IntegerField(Definition(FT.FtInteger, 4, 0));
            // On a definition without allowSqlnull, setting true throws SQLNullNotAllowed, while
            // setting false is still accepted.
            Assert.Equal(FieldFormatStatus.SQLNullNotAllowed, Status(() => plain.SqlNull = true));
            plain.SqlNull = false;
            Assert.False(plain.SqlNull);
        }

        [Fact]
        public void MemberListsHoldUpToTheirMaximum()
        {
            // The list holds at most 3 items, and each item must fit a 2-long Char definition. The
            // third argument lets SqlNull be set, as the last test shows.
            MemberList<string> list = new MemberList<string>(3, Definition(FT.FtChar, 2, 0), true);
            Assert.True(list.Add("B"));
            Assert.True(list.Insert(0, "A"));
            // The 3-character "TOO" fails validation and is not added, so the count stays at 2.
            Assert.Equal(FieldFormatStatus.ValueTooLarge, Status(() => list.ValidateAndAdd("TOO")));
            Assert.Equal(2, list.Count);
            Assert.True(list.ValidateAndAdd("C"));
            // Once 3 items are held, Add, Insert and both ValidateAndAdd overloads return false
            // instead of throwing.
            Assert.False(list.Add("D"));
            Assert.False(list.Insert(0, "D"));
            Assert.False(list.ValidateAndAdd("D"));
            Assert.False(list.ValidateAndAdd("D", Encoding.UTF8));
            // The indexer replaces an existing item and does not count against the maximum.
            list[2] = "Z";
            Assert.Equal(new[] { "A", "B", "Z" }, list.ToArray());
            // The list can be read through ToArray, as an IEnumerable, and through its own
            // MoveNext, Current and Reset.
            Assert.Equal(new List<string> { "A", "B", "Z" }, new List<string>(list));

            List<object> visited = new List<object>();
            while (list.MoveNext())
            {
                visited.Add(list.Current);
            }
            // Reset starts the list's own cursor over, so MoveNext lands on the first item, "A",
            // again.
            list.Reset();
            Assert.True(list.MoveNext());
            Assert.Equal("A", list.Current);
            Assert.Equal(new List<object> { "A", "B", "Z" }, visited);

            list.Clear();
            Assert.Equal(0, list.Count);
            Assert.True(list.ValidateAndAdd("AB", Encoding.UTF8));
            Assert.Equal(FieldFormatStatus.DBCSCharactersNotAllowed, Status(() => list.ValidateAndAdd("\u00e9", Encoding.UTF8)));
            Assert.Equal(1, list.Count);
        }

        [Fact]
        public void MemberListSqlNullNeedsANillableList()
        {
            // The definition is null here, so whether SqlNull may be set depends only on the third
            // constructor argument.
            MemberList<int> nillable = new MemberList<int>(100, null, true);
            nillable.SqlNull = true;
            Assert.True(nillable.SqlNull);
            nillable.SqlNull = false;
            Assert.False(nillable.SqlNull);
            // A list built with false refuses SqlNull = true.
            Assert.Equal(FieldFormatStatus.SQLNullNotAllowed, Status(() => new MemberList<int>(1, null, false).SqlNull = true));
        }
    }
}
