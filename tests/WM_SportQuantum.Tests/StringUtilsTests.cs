/*
 * Tests the string-to-number helpers that the imports rely on. Empty text gives null, and
 * non-numeric text gives zero. For IDs, -1 and 0 mean no ID. The last two tests cover the range
 * check and the numeric test.
 */
using System;
using Xunit;

namespace WM_SportQuantum.Tests
{
    /// <summary>
    /// Die Zahlenregeln, auf denen die Importe beruhen, in deutscher Kultur.
    /// </summary>
    public class StringUtilsTests
    {
        [Fact]
        public void NumericInteger_LeerIstNull_TextIstNull_GrenzeInt16()
        {
            Assert.Null("".NumericInteger());
            Assert.Equal(0, "abc".NumericInteger());
            Assert.Equal(11, "11".NumericInteger());
            // 40000 is above the Int16 maximum of 32767, so NumericInteger throws instead of
            // returning zero.
            Assert.Throws<OverflowException>(() => "40000".NumericInteger());
        }

        [Fact]
        public void NumericDecimal_LiestDeutscheBetraege()
        {
            Assert.Null("".NumericDecimal());
            // The comma is read as the decimal separator, so "12,5" gives 12.5.
            Assert.Equal(12.5m, "12,5".NumericDecimal());
            Assert.Equal(0m, "frei".NumericDecimal());
        }

        [Fact]
        public void NumericIntegerID_MinusEinsUndNullSindKeineID()
        {
            // Both -1 and 0 map to 0, meaning no ID.
            Assert.Equal(0, "-1".NumericIntegerID());
            Assert.Equal(0, "0".NumericIntegerID());
            Assert.Equal(0, "x".NumericIntegerID());
            Assert.Equal(2, "2".NumericIntegerID());
            // Unlike NumericInteger, the ID helpers accept 40000, so they are not limited to
            // Int16.
            Assert.Equal(40000, "40000".NumericIntegerID());
            Assert.Equal(40000, "40000".NumericIntegerFromKeyWithNullOrMinusEins());
        }

        [Fact]
        public void IsVonBisGroesser0_ZahlOderBereichPositiverZahlenOhneVorzeichen()
        {
            Assert.True(StringUtils.IsVonBisGroesser0("3"));
            Assert.True(StringUtils.IsVonBisGroesser0("3-5"));
            // A sign, a second dash or a non-digit makes the text invalid.
            Assert.False(StringUtils.IsVonBisGroesser0("+3"));
            Assert.False(StringUtils.IsVonBisGroesser0("3-x"));
            Assert.False(StringUtils.IsVonBisGroesser0("3--5"));
            Assert.False(StringUtils.IsVonBisGroesser0("3-+5"));
        }

        [Fact]
        public void IsNumeric_UebergehtTrennzeichen()
        {
            // Group and decimal separators are skipped, so "1.234,5" counts as numeric.
            Assert.True("1.234,5".IsNumeric());
            Assert.True("-3".IsNumeric());
            Assert.False("".IsNumeric());
            Assert.False("12a".IsNumeric());
        }
    }
}
