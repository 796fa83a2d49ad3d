using System.Runtime.CompilerServices;

namespace GNFGIAGAMEAADOFBCMAEFDLCKOGMFCKAJMEN
{
	/// <summary>
	/// One character of a command line, linked to the characters before and after it. White space
	/// outside double quotes separates parameters, and the quotes themselves are not part of a
	/// parameter.
	/// </summary>
	internal class KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ
	{
		private const char Quote = '"';

		private readonly char separator;

		private KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ previous;

		/// <summary>
		/// True between an opening quote and its closing quote.
		/// </summary>
		private bool quoted;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ(char value, char separator, KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ previous)
		{
			Value = value;
			this.separator = separator;
			KENOFLACMIMNNNIDFFIEIOIHLLIKNAPOHPBJ(previous);
		}

		public char Value { get; }

		public KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ Following { get; private set; }

		/// <summary>
		/// Links the previous character. A character is quoted when the previous one is quoted and
		/// is no quote, or is an opening quote itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void KENOFLACMIMNNNIDFFIEIOIHLLIKNAPOHPBJ(KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ previous)
		{
			this.previous = previous;
			quoted = previous != null && (previous.quoted != previous.DIDNPHNMHGJJBLOKAFJEIOIKJMBEKPDGOHLC());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void NABMCCAKOBGNOFDOAPJFKFIBIAIBPIDEGPBF(KIIGPADPFHMHOIIFGPFKKNMLAJGHCCEAHFKJ following)
		{
			Following = following;
		}

		/// <summary>
		/// A double quote opens or closes a quoted part and is dropped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool DIDNPHNMHGJJBLOKAFJEIOIKJMBEKPDGOHLC()
		{
			return Value == Quote;
		}

		/// <summary>
		/// White space outside quotes separates parameters and is dropped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GFPDGPIPLKLEJHANBONPOAFKNNNHIJFIPNNF()
		{
			return char.IsWhiteSpace(Value) && !quoted;
		}

		/// <summary>
		/// The separating white space closes the parameter before it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool HBKJFHFELGHCPGEOPLECOEGPDNAJLFPHPMKG()
		{
			return GFPDGPIPLKLEJHANBONPOAFKNNNHIJFIPNNF();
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
