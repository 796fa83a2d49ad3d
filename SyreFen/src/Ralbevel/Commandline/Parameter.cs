using System.Collections.Generic;
using System.Text;

namespace Ralbevel.Commandline
{
	/// <summary>
	/// One parameter of a command line. "name=value" splits at the first separator outside quotes;
	/// a parameter without one has a value and no name.
	/// </summary>
	internal class Parameter
	{
		public Parameter(IList<Token> tokens, int index)
		{
			Index = index;
			StringBuilder text = new StringBuilder();
			foreach (Token token in tokens)
			{
				if (Name == null && token.IsSeparator())
				{
					Name = text.ToString();
					text.Clear();
				}
				else
				{
					text.Append(token.Value);
				}
			}
			Value = text.ToString();
		}

		/// <summary>
		/// The position on the command line, counted from 0.
		/// </summary>
		public int Index { get; }

		public string Name { get; }

		public string Value { get; }
	}
}
