// Stand-in for the localization plug-in (I2.Loc): Get looks a term up in the game's terms file,
// Resources/Terms.txt, a line a term: "term=text".
using System;
using System.IO;
using System.Linq;

namespace I2.Loc
{
	public static class ScriptLocalization
	{
		static readonly Lazy<ILookup<string, string>> terms = new Lazy<ILookup<string, string>> (() =>
			File.ReadAllLines (Path.Combine (AppContext.BaseDirectory, "Resources", "Terms.txt"))
				.Select (_line => _line.Split ('=', 2)).ToLookup (_pair => _pair [0], _pair => _pair [1]));

		public static string Get (string _term)
		{
			return terms.Value [_term].FirstOrDefault ();
		}
	}
}
