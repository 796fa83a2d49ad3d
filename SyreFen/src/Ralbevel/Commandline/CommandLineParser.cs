/*
 * Splits a trimmed command-line string into indexed parameters. GetTokens wraps each character in
 * a Token linked to its previous and following tokens. GetParameters skips quote and whitespace
 * tokens and closes a Parameter, numbered from zero, whenever a token reports that it ends one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Ralbevel.Commandline
{
	internal partial class CommandLineParser
	{
		private readonly char separator;

		private readonly string text;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CommandLineParser(string text, char separator = '=')
		{
			VerifyRuntime();
			VerifyRuntime(this);
			this.separator = separator;
			this.text = text.Trim();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<Token> GetTokens()
		{
			CharEnumerator characters = text.GetEnumerator();
			if (!characters.MoveNext())
			{
				yield break;
			}
			Token previous = null;
			char value = characters.Current;
			while (characters.MoveNext())
			{
				// The next character is read ahead so each token can link to its successor before
				// being yielded; value then carries that character into the next round.
				Token following = new Token(characters.Current, separator, null);
				Token token = new Token(value, separator, null);
				token.SetPrevious(previous);
				token.SetFollowing(following);
				yield return token;
				previous = token;
				value = following.Value;
			}
			// The final character has no successor, so its following link is null.
			Token last = new Token(value, separator, null);
			last.SetPrevious(previous);
			last.SetFollowing(null);
			yield return last;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<Parameter> GetParameters()
		{
			List<Token> current = new List<Token>();
			int index = 0;
			foreach (Token token in GetTokens())
			{
				if (!token.IsQuote() && !token.IsWhiteSpace())
				{
					current.Add(token);
				}
				// Checking Any keeps consecutive ending tokens from yielding empty parameters.
				if (token.EndsParameter() && current.Any())
				{
					yield return new Parameter(current, index);
					current = new List<Token>();
					index = checked(index + 1);
				}
			}
			// Trailing tokens with no ending token still form a last parameter.
			if (current.Any())
			{
				yield return new Parameter(current, index);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void VerifyRuntime()
		{
			JGHHLPOEPGKIEHFGGBENOCLKFFPKDCCLNLGO.DGKPAOFAHGPANBKCELJHMGDBPFIKHLIACGPJ.BGFDDGBFGNPHPAOAOOAPAABMPBCPOONJFMAP();
		}
	}
}
