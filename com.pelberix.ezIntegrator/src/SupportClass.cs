using System;
using System.Collections;
using ArrayList = System.Collections.ArrayList;
namespace com.pelberix.ezIntegrator
{
	/// <summary> Intrernal Source code - do not use.
	/// Utility class supporting the conversion of Java code to c-sharp.
	/// </summary>
	public class SupportClass
	{
		/// <summary>Returns the specified literal unchanged.</summary>
		/// <param name="literal">The value to return.</param>
		/// <returns>The same value.</returns>
		/// This method is to support Identity(long_literal) methods
		public static long Identity(long literal)
		{
			return literal;
		}

		/// <summary>Returns the specified literal unchanged.</summary>
		/// <param name="literal">The value to return.</param>
		/// <returns>The same value.</returns>
		/// This method is to support Identity(ulong_literal) methods
		public static System.UInt64 Identity(System.UInt64 literal)
		{
			return literal;
		}

		/// <summary>Returns the specified literal unchanged.</summary>
		/// <param name="literal">The value to return.</param>
		/// <returns>The same value.</returns>
		/// This method is to support Identity(float_literal) methods
		public static float Identity(float literal)
		{
			return literal;
		}

		/// <summary>Returns the specified literal unchanged.</summary>
		/// <param name="literal">The value to return.</param>
		/// <returns>The same value.</returns>
		/// This method is to support Identity(double_literal) methods
		public static double Identity(double literal)
		{
			return literal;
		}

		/// <summary> Intrernal Source code - do not use.
		/// Support class used to handle StringTokenizer calls
		/// </summary>
		public class Tokenizer : IEnumerator
		{
			
			private long currentPos;
			private bool includeDelims = false;
			private System.Char[] chars;
			
			private System.String delimiters = " \t\n\r\f";
			/// <summary>
			/// Tokens are split on whitespace unless other delimiters are given.
			/// </summary>
			public Tokenizer(System.String source)
			{
				this.chars = source.ToCharArray();
			}
			public Tokenizer(System.String source, System.String delimiters) : this(source)
			{
				this.delimiters = delimiters;
			}
			public Tokenizer(System.String source, System.String delimiters, bool includeDelims) : this(source, delimiters)
			{
				this.includeDelims = includeDelims;
			}
			
			public bool NextToken(ref string token)
			{
				return NextToken(ref token, delimiters);
			}
			
			/// <summary>
			/// The delimiters passed here replace the stored ones for all later calls.
			/// </summary>
			public bool NextToken(ref string token, string delimiters)
			{
				bool retVal = true;
				this.delimiters = delimiters;
				
				if (currentPos >= chars.Length)
					return false;
				else
				if (System.Array.IndexOf(delimiters.ToCharArray(), chars[currentPos]) != - 1 && includeDelims)
					token = (chars[currentPos++]).ToString();
				else
					retVal = nextToken(ref token, delimiters.ToCharArray());
				
				return retVal;
			}
			
			/// <summary>
			/// Characters are appended to token, so the caller must pass an empty string to get
			/// only the next token.
			/// </summary>
			private bool nextToken(ref string token, System.Char[] delimiters)
			{
				long oldPos = currentPos;
				
				// Skips leading delimiters; if only delimiters remain, the position is restored
				// and false is returned.
				while (System.Array.IndexOf(delimiters, chars[currentPos]) != - 1)
				{
					if (++currentPos == chars.Length)
					{
						currentPos = oldPos;
						return false;
					}
				}
				// Collects characters up to the next delimiter or the end of the input.
				while (System.Array.IndexOf(delimiters, chars[currentPos]) == - 1)
				{
					token = token + chars[currentPos].ToString();
					
					if (++currentPos == chars.Length)
						break;
				}
				return true;
			}
			
			public bool HasMoreTokens()
			{
				// Looks ahead by reading a token, then restores the position, so no token is
				// consumed.
				long oldPos = currentPos;
				System.Boolean tempBool = false;
				try
				{
					System.String tempString = "";
					tempBool = NextToken(ref tempString);
				}
				catch (System.ArgumentOutOfRangeException e)
				{
					tempBool = false;
					System.Console.Out.WriteLine(e.ToString());
				}
				finally
				{
					currentPos = oldPos;
				}
				return tempBool;
			}
			
			/// <property>  Count
			/// Number of remaining tokens
			/// </property>
			public virtual int Count
			{
				get
				{
					// Counts by reading all remaining tokens, then restores the position.
					long oldPos = currentPos;
					int count = 0;
					
					try
					{
						System.String temp = "";
						while (NextToken(ref temp))
							count++;
					}
					catch (System.ArgumentOutOfRangeException e)
					{
						System.Console.Out.WriteLine(e.ToString());
					}
					
					currentPos = oldPos;
					return count;
				}
				
			}
			/// <property>  Current
			/// System.Collections.IEnumerator support property
			/// </property>
			public virtual System.Object Current
			{
				get
				{
					// Each read of Current consumes a token, while MoveNext does not advance.
					System.String nextElement = "";
					NextToken(ref nextElement);
					return nextElement;
				}
			}
			
			/// <summary> Intrernal Source code - do not use.
			/// 
			/// </summary>
			/// <returns> true if more tokens remain
			/// </returns>
			public bool MoveNext()
			{
				return HasMoreTokens();
			}
			
			/// <summary> Intrernal Source code - do not use.
			/// 
			/// </summary>
			public void  Reset()
			{
				// NOOP
			}
		}
	}
}
