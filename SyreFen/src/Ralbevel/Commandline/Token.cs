using System.Runtime.CompilerServices;

namespace Ralbevel.Commandline
{
	/// <summary>
	/// One character of a command line, linked to the characters before and after it. White space
	/// outside double quotes separates parameters, and the quotes themselves are not part of a
	/// parameter.
	/// </summary>
	internal class Token
	{
		private const char Quote = '"';

		private readonly char separator;

		private Token previous;

		/// <summary>
		/// True between an opening quote and its closing quote.
		/// </summary>
		private bool quoted;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Token(char value, char separator, Token previous)
		{
			Value = value;
			this.separator = separator;
			SetPrevious(previous);
		}

		public char Value { get; }

		public Token Following { get; private set; }

		/// <summary>
		/// Links the previous character. A character is quoted when the previous one is quoted and
		/// is no quote, or is an opening quote itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetPrevious(Token previous)
		{
			this.previous = previous;
			quoted = previous != null && (previous.quoted != previous.IsQuote());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetFollowing(Token following)
		{
			Following = following;
		}

		/// <summary>
		/// A double quote opens or closes a quoted part and is dropped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsQuote()
		{
			return Value == Quote;
		}

		/// <summary>
		/// White space outside quotes separates parameters and is dropped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsWhiteSpace()
		{
			return char.IsWhiteSpace(Value) && !quoted;
		}

		/// <summary>
		/// The separating white space closes the parameter before it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool EndsParameter()
		{
			return IsWhiteSpace();
		}

		/// <summary>
		/// The separator between a parameter's name and its value, when it stands outside quotes.
		/// </summary>
		public bool IsSeparator()
		{
			return Value == separator && !quoted;
		}
	}
}
