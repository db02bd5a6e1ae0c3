/*
 * Tests the two-stage expression pipeline. The translator turns script syntax into tokens: it
 * expands IN and NOT IN into chains of comparisons, maps word operators to symbols and quotes bare
 * words. The evaluator takes those tokens joined by spaces and computes a typed result. Both
 * helpers join tokens with single spaces, so the expected strings show where token boundaries
 * fall.
 */
using System;
using DesktopSystemsManagement.SoftwareDistribution.BeldavikScript;
using Xunit;

public class ExpressionTranslatorTests
{
    private static string Tokens(string expression)
    {
        return string.Join(" ", ExpressionTranslator.TranslateGetTokens(expression));
    }

    [Fact]
    public void ExpandsInAndNotInIntoComparisonChains()
    {
        // IN becomes == comparisons joined by || and NOT IN becomes != comparisons joined by &&,
        // each wrapped in parentheses; the bare word a is quoted while numbers are not, and the
        // user's own parentheses stay as separate tokens.
        Assert.Equal("( ( \"a\" == 1 || \"a\" == 2 ) ) && ( 3 != 4 && 3 != 5 )", Tokens("(a IN (1, 2)) and 3 NOT IN (4, 5)"));
        // A one-item list gives a single comparison with no added parentheses or joiner.
        Assert.Equal("\"x\" == \"y\"", Tokens("x IN (y)"));
    }

    [Fact]
    public void MapsKeywordsAndQuotesBareWords()
    {
        // yes and no map to TRUE and FALSE, and BITAND, BITXOR and BITOR map to &, ^ and |
        // whatever their case.
        Assert.Equal("TRUE || FALSE & 1 ^ 2 | 3", Tokens("yes OR no BITAND 1 BITXOR 2 bitor 3"));
        // = becomes == and <> becomes !=; a dotted bare word like file.txt is quoted, but a dotted
        // number like 1.2.3 is left as it is.
        Assert.Equal("\"file.txt\" == \"two words\" != 1.2.3", Tokens("file.txt = \"two words\" <> 1.2.3"));
        Assert.Equal("( 1 ) && ( 2 )", Tokens("(1) AND (2)"));
    }

    [Theory]
    [InlineData("x IN 1, 2", "Invalid \"IN\" expression - Missing opening parenthesis after \"IN\" keyword!")]
    [InlineData("x IN (1, 2", "Invalid \"IN\" expression - Missing closing parenthesis in the \"IN\" expression!")]
    [InlineData("IN (1, 2)", "Invalid \"IN\" expression - Missing value before \"IN\" keyword!")]
    [InlineData("( IN (1, 2)", "Invalid \"IN\" expression - Missing value before \"IN\" keyword!")]
    public void RejectsABadIn(string expression, string message)
    {
        var e = Assert.Throws<InvalidExpressionException>(() => ExpressionTranslator.TranslateGetTokens(expression));
        Assert.Equal(message, e.Message);
        // The exception keeps the untranslated input, so callers can report exactly what was
        // written.
        Assert.Equal(expression, e.Expression);
    }
}

public class ExpressionEvaluatorTests
{
    private static object Eval(string expression)
    {
        return ExpressionEvaluator.Evaluate(string.Join(" ", ExpressionTranslator.TranslateGetTokens(expression)), false);
    }

    [Theory]
    [InlineData("1 + 2 * 3 - 4 / 2", 5.0)]
    [InlineData("(1 + 2) * 3", 9)]
    [InlineData("-2 * -3 + 17 % 5", 8)]
    [InlineData("7 \\ 2", 3)]
    [InlineData("1 << 4 >> 2", 4)]
    [InlineData("6 BITAND 3 BITOR 8 BITXOR 1", 11)]
    [InlineData("\"a\" + 1 + 2", "a12")]
    [InlineData("1 + 2 = 3 AND NOT 2 > 3 OR FALSE", true)]
    [InlineData("!TRUE OR 1 <> 1", false)]
    [InlineData("\"Abc\" = \"aBC\" AND \"a\" < \"B\"", true)]
    [InlineData("TRUE BITAND FALSE", false)]
    public void EvaluatesOperatorsByPrecedence(string expression, object expected)
    {
        var value = Eval(expression);
        Assert.Equal(expected, value);
        // Types are compared as well as values, so 5 and 5.0 differ: the first row expects a
        // double, the integer rows expect int, 7 \ 2 is integer division giving 3, and "a" + 1 + 2
        // concatenates left to right into a12; the string rows show that = and < compare text
        // without regard to case.
        Assert.Equal(expected.GetType(), value.GetType());
    }

    [Fact]
    public void ComparesVersionsWithNumbersAndDottedStrings()
    {
        // A bare dotted number evaluates to a Version with missing parts filled as zero; new
        // Version(6, 0, 6000) alone has revision -1 and would not be equal.
        Assert.Equal(new Version(6, 0, 6000, 0), Eval("6.0.6000"));
        // Versions compare part by part, so 10.0.1 beats 9.9.9 even though it sorts lower as text.
        Assert.Equal(true, Eval("10.0.1 > 9.9.9"));
        Assert.Equal(true, Eval("\"6.1.7600\" = 6.1.7600.0"));
        // A plain number compared with a dotted version does not count as greater here.
        Assert.Equal(false, Eval("6 > 6.0.1"));
    }

    [Theory]
    [InlineData("1 +")]
    [InlineData("(1 + 2")]
    [InlineData("1 2")]
    [InlineData("TRUE + 1")]
    [InlineData("1 AND TRUE")]
    [InlineData("1 / 0")]
    [InlineData("")]
    public void ThrowsOnAnExpressionItCantEvaluate(string expression)
    {
        // Incomplete operators, unbalanced parentheses, adjacent operands, booleans mixed with
        // numbers, division by zero and an empty string must all surface as
        // InvalidExpressionException.
        Assert.Throws<InvalidExpressionException>(() => Eval(expression));
    }
}
