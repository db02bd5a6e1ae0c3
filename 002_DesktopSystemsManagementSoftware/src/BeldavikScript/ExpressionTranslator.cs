/*
 * Turns a condition written with words such as AND, OR, IN, NOT IN, YES and NO into an expression
 * that uses C-style operators. SplitExpression scans the text character by character into tokens,
 * and CompleteToken finishes each one, wrapping in quotes any bare word that is not a keyword,
 * operator, punctuation mark, number or version. TranslateGetTokens expands each IN list into a
 * chain of comparisons, maps word operators and "=" or "<>" to symbols, and strips one enclosing
 * pair of parentheses. Translate joins the result with single spaces. The shared static keyword,
 * punctuation and operator lists and the number and version patterns drive both scanning and token
 * completion.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace DesktopSystemsManagement.SoftwareDistribution.BeldavikScript
{ 
    public static class ExpressionTranslator
    {
        /// <summary>
        /// Logs the expression before and after translation through EngineParameters.DataLog.
        /// Because the tokens are joined with single spaces, the output spacing is always
        /// normalised.
        /// </summary>
        public static System.String Translate(System.String expression)
        {
            EngineParameters.DataLog.LogFormat("[EXPRESSION-TRANSLATOR]  Input: {0}", expression);
            expression = String.Join(" ", TranslateGetTokens(expression));
            EngineParameters.DataLog.LogFormat("[EXPRESSION-TRANSLATOR] Output: {0}", expression);
            return expression;
        }

        /// <summary>
        /// Works in three passes: IN expansion, word-to-symbol mapping, then outer-parenthesis
        /// removal. The removal runs last so that the parentheses added around an expanded list are
        /// dropped when that list makes up the whole expression.
        /// </summary>
        public static System.String[] TranslateGetTokens(System.String expression)
        {
            List<String> tokens = SplitExpression(expression);
            {
                Int32 i; // Index of "IN" keyword (if any)
                Int32 ib; // Beginning index of the "IN" operator content
                Int32 ie; // Ending index of the "IN" operator content
                String s;
                Boolean notIn; // "NOT IN"?
                Int32 iv; // Value index in the tokens list
                List<String> expList; // An IN expression list of items
                // Each pass removes the span from the value through ")" together with its IN
                // token, so the loop ends. Example: x IN (1, 2) gives "x" == 1 || "x" == 2 once
                // the outer parentheses are stripped.
                while (true) // Handling "IN" operator!
                {
                    if ((i = tokens.IndexOf("IN")) == -1)
                    {
                        break;
                    }
                    // A NOT directly before IN turns every comparison into != and joins them with
                    // && instead of ||.
                    notIn = i > 0 && tokens[i - 1] == "NOT";
                    if ((ib = (i + 1)) >= tokens.Count || (tokens[ib]) != "(") throw new InvalidExpressionException("Invalid \"IN\" expression - Missing opening parenthesis after \"IN\" keyword!", expression);
                    // The first ")" after the "(" closes the list, so the list cannot hold nested
                    // parentheses.
                    if ((ie = tokens.IndexOf(")", ib)) == -1) throw new InvalidExpressionException("Invalid \"IN\" expression - Missing closing parenthesis in the \"IN\" expression!", expression);
                    if ((iv = i - (notIn ? 2 : 1)) < 0) throw new InvalidExpressionException("Invalid \"IN\" expression - Missing value before \"IN\" keyword!", expression);
                    // The tested value must be a single token. For example, "(a) IN (1)" is
                    // rejected because the token before IN is ")".
                    if (Keywords.Contains(s = tokens[iv]) || Punctuations.Contains(s)) throw new InvalidExpressionException("Invalid \"IN\" expression - Missing value before \"IN\" keyword!", expression);
                    expList = tokens.GetRange(ib + 1, ie - ib - 1);
                    List<String> exp;
                    exp = new List<String>();
                    String v = tokens[iv];
                    // Once commas are dropped, every remaining token becomes its own comparison,
                    // so "(1 2)" yields the same result as "(1, 2)".
                    expList.RemoveAll(t => t == ",");  
                    expList.ForEach(t => exp.Add(String.Format("{0} {1} {2}", v, notIn ? "!=" : "==", t)));
                    tokens.RemoveRange(iv, ie - iv + 1);
                    // The chain is split again so that "(", ")", "==" and "||" become separate
                    // tokens. Values that are already quoted pass through CompleteToken unchanged.
                    tokens.InsertRange(iv, ExpressionTranslator.SplitExpression("("+String.Join(notIn ? " && " : " || " , exp.ToArray())+")"));
                }
            }

            { 
                Int32 i; // Index tracking variable
                String s; // Current string under evaluation/manipulation
                for (i = 0; i < tokens.Count; ++i)
                {
                    switch ((s = tokens[i]).ToUpper())
                    {
                        case "AND": tokens[i] = "&&"; break;
                        case "OR": tokens[i] = "||"; break;
                        case "BITAND": tokens[i] = "&"; break;
                        case "BITOR": tokens[i] = "|"; break;
                        case "BITXOR": tokens[i] = "^"; break;
                        case "YES": tokens[i] = "TRUE"; break;
                        case "NO": tokens[i] = "FALSE"; break;
                        case "<>": tokens[i] = "!="; break;
                        case "=": tokens[i] = "=="; break;
                    }
                }
            }
            // The parentheses are stripped only when the first ")" is the last token. This keeps
            // "(a) AND (b)" and "((a) OR b)" intact.
            if (tokens.Count > 0 && tokens[0] == "(" && tokens.IndexOf(")") == tokens.Count - 1) // Remove outer parentheses!
            {
                tokens.RemoveAt(0);
                tokens.RemoveAt(tokens.Count - 1);
            }
        
            return tokens.ToArray();
        }

        /// <summary>
        /// Returns an empty list when SiteTools.IsStringNullOrEmpty reports the input as null or
        /// empty. Inside double quotes, punctuation, operators and whitespace are kept as text.
        /// </summary>
        public static System.Collections.Generic.List<System.String> SplitExpression(System.String expression)
        {
            List<String> tokens = new List<String>();

            StringBuilder sb = new StringBuilder();
            Boolean inQuotes = false;
            if (!SiteTools.IsStringNullOrEmpty(expression))
            {
                Char c;
                Char[] exp = expression.ToCharArray();
                for (Int32 i = 0; i < exp.Length; ++i)
                {
                    String p = (c = exp[i]).ToString();
                    if (Punctuations.Contains(p)) // Expression element delimiters
                    {
                        if (inQuotes) // We're dealing with an actual string
                        {
                            sb.Append(c);
                        }
                        else
                        {
                            CompleteToken(sb, tokens);
                            tokens.Add(p);
                        }
                    }
                    else if (Operators.Contains(p))
                    {
                        if (inQuotes) // We're dealing with an actual string
                        {
                            sb.Append(c);
                        }
                        else
                        {
                            // The pending word is flushed first, so an operator always forms its
                            // own token. If the operator character and the next one form a listed
                            // pair, both are taken: "a<=1" gives "a" in quotes, then "<=", then
                            // "1".
                            CompleteToken(sb, tokens);
                            sb.Append(c);
                            if (i < exp.Length - 1 && Operators.Contains(p + exp[i + 1].ToString())) // Two-character operator
                            {
                                sb.Append(exp[++i]);
                            }
                            CompleteToken(sb, tokens);
                        }
                    }
                    else
                    {
                        switch (c)
                        {
                            // An opening quote does not flush the buffer, while a closing quote
                            // does, so the token keeps both quote marks. There is no escape
                            // character, and every quote toggles the quoted state.
                            case '\"': // String delimiter
                                sb.Append(c);
                                if (inQuotes) CompleteToken(sb, tokens);
                                inQuotes = !inQuotes;
                                break;
                            case ' ':
                            case '\t': // Whitespace
                                if (inQuotes) // We're dealing with an actual string
                                {
                                    sb.Append(c);
                                }
                                else
                                {
                                    CompleteToken(sb, tokens);
                                }
                                break;
                            default:
                                sb.Append(c);
                                break;
                        }
                    }
                }
                // Flushes whatever is still buffered when the text ends.
                CompleteToken(sb, tokens);
            }
            return tokens;
        }

        public static void CompleteToken(StringBuilder sb, List<String> tokens)
        {
            CompleteToken(sb, tokens, false);
        }

        /// <summary>
        /// Matched without regard to case and stored in upper case by CompleteToken.
        /// TranslateGetTokens also uses this list to reject a keyword as the value tested by IN.
        /// </summary>
        public static List<String> Keywords = new List<String>(new [] 
            { "IN", "NOT", "AND", "OR", 
              "BITAND", "BITOR", "BITXOR", 
              "TRUE", "FALSE", "YES", "NO" });

        public static List<String> Punctuations = new List<String>(new [] 
            { "(", ")", "," });

        /// <summary>
        /// The two-character entries are what allow SplitExpression to join a pair of characters
        /// into one token. "\\" is a single backslash.
        /// </summary>
        public static List<String> Operators = new List<String>(new[] 
            { "<<", ">>", "+", "-", "*", "/", "%", "&&", "\\", "|", "||", "&", "^", "!", "==", "!=", ">=", "<=", "=", "<", ">", "<>" });

        /// <summary>
        /// Matches "12", ".5" and "12.5".
        /// </summary>
        private static System.Text.RegularExpressions.Regex pmNumeric = new System.Text.RegularExpressions.Regex(@"^(?:[0-9]+)?(?:\.[0-9]+)?$", RegexOptions.Compiled);
        /// <summary>
        /// "1.2.3.4.5" has too many parts to match, so it would be quoted as a string.
        /// </summary>
        private static System.Text.RegularExpressions.Regex pmVersion = new System.Text.RegularExpressions.Regex(@"^([0-9]+)?(\.[0-9]+){0,3}$", RegexOptions.Compiled); // Value can be fragmented upto 4 places!! e.g. 1.0.0.0
        /// <summary>
        /// Only tokens that pass this test stay bare. Any other word, such as x, is wrapped in
        /// quotes by CompleteToken.
        /// </summary>
        public static Boolean IsValidUnQuoted(String s)
        {
            if (Keywords.Contains(s.ToUpper()) || Punctuations.Contains(s) || Operators.Contains(s) || pmNumeric.IsMatch(s) || pmVersion.IsMatch(s)) 
            {
                return true;
            }
            else return false;
        }
        
        /// <summary>
        /// Trims the buffered text, upper-cases any keyword, and quotes anything that is neither
        /// quoted nor valid unquoted. When upperCase is true the whole token is upper-cased before
        /// these checks. The buffer is always cleared, even when it was empty.
        /// </summary>
        public static void CompleteToken(StringBuilder sb, List<String> tokens, Boolean upperCase)
        {
            if (sb.Length > 0)
            {
                String s = (upperCase ? sb.ToString().ToUpper() : sb.ToString()).Trim();
                if (IsQuoted(s) || IsValidUnQuoted(s))
                {
                    if (Keywords.Contains(s.ToUpper()))
                    {
                        s = s.ToUpper();
                    }
                }
                else
                {
                    s = "\"" + s + "\"";
                }
                tokens.Add(s);
            }
            sb.Remove(0, sb.Length);
        }

        /// <summary>
        /// A lone " counts as quoted, because it both starts and ends with a quote.
        /// </summary>
        public static Boolean IsQuoted(System.String str)
        {
            return (str.StartsWith("\"") && str.EndsWith("\""));
        }

        public static Version ParseVersion(String versionStr)
        {
            Match m = pmVersion.Match(versionStr);
            Int32[] versions = new Int32[]{ 0,0,0,0 };
            if (m.Success)
            {
                for (Int32 i = -1, j = 1; j < m.Groups.Count; j++)
                {
                    foreach (Capture c in m.Groups[j].Captures)
                    {
                        versions[++i] = Int32.Parse(c.Value.Replace(".",""));
                    }
                }
            }
            return new Version(versions[0], versions[1], versions[2], versions[3]);
        }
    }
}
