/*
 * Evaluates a script expression by recursive descent over the tokens that
 * ExpressionTranslator.SplitExpression makes, translating the text first unless told not to.
 * ParseLevel walks the Levels table from the loosest operator to the tightest, and below the last
 * level ParseUnary reads literals, parentheses and unary operators. Operators take their meaning
 * from the runtime types of their operands: Apply dispatches them, and Arithmetic and Compare pick
 * integer, Double, Version, string or Boolean handling. A Parser holds a read position that every
 * parse step advances, so each evaluation needs a new one. Errors are InvalidExpressionException
 * carrying the expression.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DesktopSystemsManagement.SoftwareDistribution.BeldavikScript
{
	/// <summary>
	/// Evaluates a script expression in ExpressionTranslator's token form and returns its value as a
	/// Boolean, Int32, Int64, Double, String or Version.
	/// 
	/// Operators, from the lowest precedence: ||, &&, NOT, | (BITOR), ^, &, == !=, &lt; &lt;= &gt; &gt;=,
	/// &lt;&lt; &gt;&gt;, + -, * / \ %, then the unary ! - +. "/" always divides as Double, "\" is
	/// integer division. & ^ | are logical on Booleans and bitwise on integers. "+" joins strings when
	/// either side is one. Strings compare without case; a Version compares with a number or a
	/// dotted string as a Version.
	/// </summary>
	public static class ExpressionEvaluator
	{
		private static readonly Regex pmVersion = new Regex( @"^[0-9]+(\.[0-9]+){1,3}$", RegexOptions.Compiled );

		/// <summary>
		/// Binary operators by precedence, lowest first; null marks the level of the NOT keyword.
		/// </summary>
		private static readonly string[][] Levels = new string[][]
		{
			new[] { "||" },
			new[] { "&&" },
			null,
			new[] { "|" },
			new[] { "^" },
			new[] { "&" },
			new[] { "==", "!=" },
			new[] { "<", "<=", ">", ">=" },
			new[] { "<<", ">>" },
			new[] { "+", "-" },
			new[] { "*", "/", "\\", "%" },
		};

		public static object Evaluate( string expression )
		{
			return Evaluate( expression, true );
		}

		/// <param name="translate">True to run ExpressionTranslator.Translate first; false when the
		/// expression is already in its token form.</param>
		/// <exception cref="InvalidExpressionException">The expression can't be evaluated.</exception>
		public static object Evaluate( string expression, bool translate )
		{
			if ( translate ) expression = ExpressionTranslator.Translate( expression );
			// A new Parser for each call, because its read position is state that can't be shared.
			return new Parser( expression ).Run();
		}

		private class Parser
		{
			private readonly string _expression;
			private readonly List<string> _tokens;
			private int _pos;

			public Parser( string expression )
			{
				_expression = expression;
				_tokens = ExpressionTranslator.SplitExpression( expression );
			}

			public object Run()
			{
				if ( _tokens.Count == 0 ) throw Error( "Empty expression!" );
				object value = ParseLevel( 0 );
				// Tokens left after a complete expression are an error: "1 2" parses 1 and then
				// stops at "2".
				if ( _pos < _tokens.Count ) throw Error( "Unexpected \"" + _tokens[ _pos ] + "\" in the expression!" );
				return value;
			}

			private string Peek
			{
				// Null at the end lets the operator loops stop without throwing.
				get { return _pos < _tokens.Count ? _tokens[ _pos ] : null; }
			}

			private string Next()
			{
				// Running out of tokens where an operand is needed throws here, e.g. "1 +".
				if ( _pos >= _tokens.Count ) throw Error( "Unexpected end of the expression!" );
				return _tokens[ _pos++ ];
			}

			private InvalidExpressionException Error( string message )
			{
				return new InvalidExpressionException( message, _expression );
			}

			private object ParseLevel( int level )
			{
				if ( level == Levels.Length ) return ParseUnary();

				if ( Levels[ level ] == null )
				{
					// NOT recurses at its own level, so "NOT NOT x" works, and its operand is
					// parsed one level tighter, so "NOT a == b" negates the whole comparison.
					if ( Peek == "NOT" )
					{
						Next();
						return Not( ParseLevel( level ) );
					}
					return ParseLevel( level + 1 );
				}

				object left = ParseLevel( level + 1 );
				// Loops rather than recursing on the right, so operators of one level group to the
				// left: "10 - 3 - 2" is (10 - 3) - 2 = 5.
				while ( Peek != null && Array.IndexOf( Levels[ level ], Peek ) >= 0 )
				{
					string op = Next();
					left = Apply( op, left, ParseLevel( level + 1 ) );
				}
				return left;
			}

			private object ParseUnary()
			{
				string t = Next();
				switch ( t )
				{
					case "!": return Not( ParseUnary() );
					// Unary minus is 0 - x, so "-5" stays Int32 -5, and a string operand throws.
					case "-": return Arithmetic( "-", 0, ParseUnary() );
					case "+": return Arithmetic( "+", 0, ParseUnary() );
					case "(":
						object value = ParseLevel( 0 );
						if ( Next() != ")" ) throw Error( "Missing closing parenthesis!" );
						return value;
				}

				// Drops the first and last characters, the quotes; a token shorter than two
				// characters gives "".
				if ( ExpressionTranslator.IsQuoted( t ) ) return t.Length < 2 ? "" : t.Substring( 1, t.Length - 2 );
				if ( t == "TRUE" ) return true;
				if ( t == "FALSE" ) return false;

				int i;
				long l;
				double d;
				// NumberStyles.None accepts digits only, because signs come through the unary
				// operators. Values too big for Int32, such as 3000000000, fall through to Int64.
				if ( Int32.TryParse( t, NumberStyles.None, CultureInfo.InvariantCulture, out i ) ) return i;
				if ( Int64.TryParse( t, NumberStyles.None, CultureInfo.InvariantCulture, out l ) ) return l;
				// Only a token with two or more dots can become a Version: "1.2.3" is a Version,
				// while "1.5" goes on to be Double 1.5.
				if ( t.Split( '.' ).Length > 2 && pmVersion.IsMatch( t ) ) return ExpressionTranslator.ParseVersion( t );
				if ( Double.TryParse( t, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d ) ) return d;

				throw Error( "Unexpected \"" + t + "\" in the expression!" );
			}

			private object Not( object v )
			{
				if ( v is bool ) return !(bool)v;
				// On integers NOT is the bitwise complement: NOT 5 gives -6.
				if ( v is int ) return ~(int)v;
				if ( v is long ) return ~(long)v;
				throw Error( "NOT needs a Boolean or an integer, not " + Describe( v ) + "!" );
			}

			private object Apply( string op, object a, object b )
			{
				switch ( op )
				{
					// C#'s || and && skip the right operand's Boolean check once the left side
					// decides: "TRUE || 5" gives true, while "FALSE || 5" throws.
					case "||": return ToBool( a ) || ToBool( b );
					case "&&": return ToBool( a ) && ToBool( b );
					case "==": return Compare( a, b ) == 0;
					case "!=": return Compare( a, b ) != 0;
					case "<": return Compare( a, b ) < 0;
					case "<=": return Compare( a, b ) <= 0;
					case ">": return Compare( a, b ) > 0;
					case ">=": return Compare( a, b ) >= 0;
					case "+":
						// A string on either side joins the texts in invariant culture: "v" + 1
						// gives "v1".
						if ( a is string || b is string ) return ToText( a ) + ToText( b );
						return Arithmetic( op, a, b );
					case "|":
					case "&":
					case "^":
						if ( a is bool && b is bool )
						{
							bool x = (bool)a, y = (bool)b;
							// Both Boolean operands are already evaluated, so the result depends
							// only on the operator.
							return op == "&" ? x & y : op == "^" ? x ^ y : x | y;
						}
						return Arithmetic( op, a, b );
					default:
						return Arithmetic( op, a, b );
				}
			}

			private object Arithmetic( string op, object a, object b )
			{
				// Integers are computed as Int64. "/" is left out so that it always divides as
				// Double: 7 / 2 gives 3.5.
				if ( IsInteger( a ) && IsInteger( b ) && op != "/" )
				{
					long x = Convert.ToInt64( a ), y = Convert.ToInt64( b ), r;
					switch ( op )
					{
						case "+": r = x + y; break;
						case "-": r = x - y; break;
						case "*": r = x * y; break;
						case "\\": r = x / (long)Divisor( y ); break;
						case "%": r = x % (long)Divisor( y ); break;
						case "<<": r = x << (int)y; break;
						case ">>": r = x >> (int)y; break;
						case "&": r = x & y; break;
						case "^": r = x ^ y; break;
						default: r = x | y; break;
					}
					// The result is Int32 only when both operands are Int32, e.g. 7 \ 2 gives
					// Int32 3; any Int64 operand gives Int64.
					if ( a is int && b is int ) return (int)r;
					return r;
				}

				// Bitwise and shift operators have no Double case, so a Double operand reaches the
				// error below.
				if ( IsNumber( a ) && IsNumber( b ) )
				{
					double x = Convert.ToDouble( a ), y = Convert.ToDouble( b );
					switch ( op )
					{
						case "+": return x + y;
						case "-": return x - y;
						case "*": return x * y;
						case "/": return x / Divisor( y );
						case "%": return x % Divisor( y );
						// Integer division of Doubles rounds both sides with Convert.ToInt64
						// first: 7.5 \ 2 becomes 8 \ 2 = 4, and a divisor such as 0.4 rounds to 0
						// and throws.
						case "\\": return Convert.ToInt64( x ) / (long)Divisor( Convert.ToInt64( y ) );
					}
				}

				throw Error( string.Format( "Operator \"{0}\" can't be applied to {1} and {2}!", op, Describe( a ), Describe( b ) ) );
			}

			private double Divisor( double y )
			{
				// Division by zero throws for Doubles too, instead of giving Infinity or NaN.
				if ( y == 0 ) throw Error( "Division by zero!" );
				return y;
			}

			private int Compare( object a, object b )
			{
				// Int32 and Int64 compare as Int64, so 5 == 5 holds whatever the width.
				if ( IsInteger( a ) && IsInteger( b ) ) return Convert.ToInt64( a ).CompareTo( Convert.ToInt64( b ) );
				if ( IsNumber( a ) && IsNumber( b ) ) return Convert.ToDouble( a ).CompareTo( Convert.ToDouble( b ) );
				// Compared part by part with Version.CompareTo rather than as text; at least one
				// side must already be a Version.
				if ( ( a is Version || b is Version ) && IsVersionLike( a ) && IsVersionLike( b ) )
					return ToVersion( a ).CompareTo( ToVersion( b ) );
				// The text fallback also covers a number against a string: 10 compared with "9"
				// compares "10" with "9" and is less.
				if ( a is string || b is string ) return string.Compare( ToText( a ), ToText( b ), EngineParameters.NoCaseComparison );
				// Booleans order false before true.
				if ( a is bool && b is bool ) return ( (bool)a ).CompareTo( (bool)b );
				throw Error( string.Format( "{0} and {1} can't be compared!", Describe( a ), Describe( b ) ) );
			}

			private bool ToBool( object v )
			{
				if ( v is bool ) return (bool)v;
				throw Error( Describe( v ) + " is not a Boolean!" );
			}

			private static bool IsInteger( object v )
			{
				return v is int || v is long;
			}

			private static bool IsNumber( object v )
			{
				return v is int || v is long || v is double;
			}

			private static bool IsVersionLike( object v )
			{
				return v is Version || IsNumber( v ) || ( v is string && pmVersion.IsMatch( (string)v ) );
			}

			private static Version ToVersion( object v )
			{
				return v as Version ?? ExpressionTranslator.ParseVersion( ToText( v ) );
			}

			private static string ToText( object v )
			{
				return Convert.ToString( v, CultureInfo.InvariantCulture );
			}

			private static string Describe( object v )
			{
				// Error text shows type and value, e.g. "Int32 5".
				return v.GetType().Name + " " + ToText( v );
			}
		}
	}
}
