/*
 * Checks LpDnpMap's type mapping both ways. It maps CLR types to exchange types, exchange types
 * back to CLR types, field definitions to a CLR type plus a field value class name, and it decides
 * which types count as simple. Each table is checked entry by entry, with the type or tuple given
 * as the assert message so a failure names the entry that broke. Some mappings are not inverses of
 * each other: several types share one exchange type, and the reverse map picks one of them.
 */
using System;
using System.Collections.Generic;
using LpDotNetProxy;
using Xunit;
using ET = LpDotNetProxy.LpDnpMap.ExchangeType;

namespace LpDotNetProxy.Tests
{
    public class MapTests
    {
        [Fact]
        public void MapTypeToLpTypeCoversEachBranch()
        {
            // The fixture's Color maps to an enumeration and its Options to an enumeration set.
            // ushort widens to EtInteger and ulong to EtLongInteger. char travels as a UTF-16
            // string and byte as a binary string.
            var cases = new Dictionary<Type, ET>
            {
                { typeof(LpDnpTestTypes.Color), ET.EtEnumeration },
                { typeof(LpDnpTestTypes.Options), ET.EtEnumerationSet },
                { typeof(string), ET.EtUtf16String },
                { typeof(ushort), ET.EtInteger },
                { typeof(ulong), ET.EtLongInteger },
                { typeof(decimal), ET.EtDecimal },
                { typeof(bool), ET.EtBoolean },
                { typeof(DateTime), ET.EtDateTime },
                { typeof(Enum), ET.EtEnumeration },
                { typeof(float), ET.EtFloat },
                { typeof(double), ET.EtDouble },
                { typeof(char), ET.EtUtf16String },
                { typeof(byte), ET.EtBinaryString },
                { typeof(object), ET.EtVariant },
                { typeof(void), ET.EtUndefined },
                { typeof(List<int>), ET.EtReference },
                { typeof(int?), ET.EtGenericType },
                { typeof(List<>).GetGenericArguments()[0], ET.EtGenericType },
                { typeof(int[]), ET.EtReference },
                { typeof(LpDnpTestTypes.Item), ET.EtReference },
            };
            foreach (KeyValuePair<Type, ET> pair in cases)
            {
                // Assert.True with the type as the message is used so a failing row names its
                // type.
                Assert.True(pair.Value == LpDnpMap.MapTypeToLpType(pair.Key), pair.Key.ToString());
            }
        }

        [Fact]
        public void MapLpTypeToTypeCoversEachCase()
        {
            // The reverse map is not an inverse. EtEnumerationSet gives Enum, EtReference gives
            // object just as EtVariant does, and EtBinaryString gives byte rather than a byte
            // array.
            var cases = new Dictionary<ET, Type>
            {
                { ET.EtEnumerationSet, typeof(Enum) },
                { ET.EtString, typeof(string) },
                { ET.EtInteger, typeof(int) },
                { ET.EtUnsignedInteger, typeof(uint) },
                { ET.EtLongInteger, typeof(long) },
                { ET.EtUnsignedLongInteger, typeof(ulong) },
                { ET.EtDecimal, typeof(decimal) },
                { ET.EtBoolean, typeof(bool) },
                { ET.EtDateTime, typeof(DateTime) },
                { ET.EtFloat, typeof(float) },
                { ET.EtDouble, typeof(double) },
                { ET.EtBinaryString, typeof(byte) },
                { ET.EtVariant, typeof(object) },
                { ET.EtUndefined, typeof(void) },
                { ET.EtReference, typeof(object) },
            };
            foreach (KeyValuePair<ET, Type> pair in cases)
            {
                Assert.True(pair.Value == LpDnpMap.MapLpTypeToType(pair.Key), pair.Key.ToString());
            }
        }

        [Fact]
        public void MapLpTypeToTypeForFieldsPicksTheValueClass()
        {
            // Each tuple gives field type, length, decimals, the expected CLR type and the
            // expected field value class name.
            var cases = new[]
            {
                Tuple.Create(LpDnpMap.FieldType.FtAlphanumeric, 10, (short)0, typeof(string), "StringField"),
                Tuple.Create(LpDnpMap.FieldType.FtInteger, 2, (short)0, typeof(short), "ShortField"),
                Tuple.Create(LpDnpMap.FieldType.FtInteger, 4, (short)0, typeof(int), "IntegerField"),
                Tuple.Create(LpDnpMap.FieldType.FtInteger, 8, (short)0, typeof(long), "LongField"),
                Tuple.Create(LpDnpMap.FieldType.FtPacked, 4, (short)0, typeof(short), "ShortField"),
                Tuple.Create(LpDnpMap.FieldType.FtSigned, 9, (short)0, typeof(int), "IntegerField"),
                Tuple.Create(LpDnpMap.FieldType.FtPacked, 18, (short)0, typeof(long), "LongField"),
                Tuple.Create(LpDnpMap.FieldType.FtPacked, 19, (short)0, typeof(decimal), "DecimalField"),
                Tuple.Create(LpDnpMap.FieldType.FtPacked, 7, (short)2, typeof(decimal), "DecimalField"),
                Tuple.Create(LpDnpMap.FieldType.FtBoolean, 1, (short)0, typeof(sbyte), "ByteField"),
                Tuple.Create(LpDnpMap.FieldType.FtDateTime, 26, (short)0, typeof(string), "StringField"),
                Tuple.Create(LpDnpMap.FieldType.FtFloat, 4, (short)0, typeof(float), "FloatField"),
                Tuple.Create(LpDnpMap.FieldType.FtFloat, 8, (short)0, typeof(double), "DoubleField"),
                Tuple.Create(LpDnpMap.FieldType.FtBinary, 16, (short)0, typeof(byte[]), "BinaryField"),
                Tuple.Create(LpDnpMap.FieldType.FtDate, 10, (short)0, typeof(string), "StringField"),
            };
            foreach (var c in cases)
            {
                string fieldValueClassName;
                // The out parameter gives the field value class name, which is checked after the
                // CLR type.
                Assert.True(c.Item4 == LpDnpMap.MapLpTypeToType(c.Item1, c.Item2, c.Item3, false, out fieldValueClassName), c.ToString());
                Assert.Equal(c.Item5, fieldValueClassName);
            }
        }

        [Fact]
        public void IsSimpleVlTypeTakesPrimitivesStringsDatesDecimalsAndObjects()
        {
            Assert.True(LpDnpMap.IsSimpleVlType(typeof(int)));
            Assert.True(LpDnpMap.IsSimpleVlType(typeof(string)));
            Assert.True(LpDnpMap.IsSimpleVlType(typeof(DateTime)));
            Assert.True(LpDnpMap.IsSimpleVlType(typeof(decimal)));
            Assert.True(LpDnpMap.IsSimpleVlType(typeof(object)));
            // An enum and an array are not simple. int, string, DateTime, decimal and object are.
            Assert.False(LpDnpMap.IsSimpleVlType(typeof(LpDnpTestTypes.Color)));
            Assert.False(LpDnpMap.IsSimpleVlType(typeof(int[])));
        }
    }
}
