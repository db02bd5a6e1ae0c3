/*
 * Runs an interactive loop that tokenizes each typed expression, prints its tokens colored by
 * kind, then evaluates them and shows the result and its runtime type until an empty line is
 * entered.
 */
using System;
using DesktopSystemsManagement.SoftwareDistribution.BeldavikScript;

namespace BELDAVIKScriptTesterApp
{
    class Program
    {
        static void Main(string[] args)
        {
            // Script Expression tokenizer and Evaluator test script
            while (true)
            {
                Console.Write("? ");
                var line = Console.ReadLine();
                // A null from end of input also ends the loop.
                if (string.IsNullOrEmpty(line))
                    break;

                var tokens = ExpressionTranslator.TranslateGetTokens(line);
                
                Console.WriteLine();
                foreach (var token in tokens)
                {
                    var color = ConsoleColor.Yellow;
                    // Tokens found in either the operator or punctuation set print green, and all
                    // others stay yellow.
                    if (ExpressionTranslator.Operators.Contains(token) || ExpressionTranslator.Punctuations.Contains(token))
                    {
                        color = ConsoleColor.Green;
                    }

                    Console.ForegroundColor = color;
                    Console.Write(token);
                    Console.Write(" ");
                }

                // Resets the color so the result lines don't keep the last token's color.
                Console.ForegroundColor = ConsoleColor.White;
                
                Console.WriteLine();
                // Evaluates the tokens rejoined with single spaces rather than the raw input line.
                var result = ExpressionEvaluator.Evaluate(string.Join(" ", tokens), false);
                Console.WriteLine();
                Console.WriteLine("Result: {0}", result);
                Console.WriteLine("Result Type: {0}", result.GetType().Name);
                Console.WriteLine();
            }
        }
    }
}
