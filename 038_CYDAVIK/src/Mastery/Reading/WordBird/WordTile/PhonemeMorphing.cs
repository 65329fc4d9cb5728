/*
 * Rewrites a phoneme into its spoken spelling: x becomes ks, q becomes ku, qu becomes kw, a
 * doubled letter collapses to one, and anything else passes through unchanged.
 */
namespace CYDAVIK.Mastery.Reading.WordBird.WordTile
{
	internal static class PhonemeMorphing
	{
		public static string MorphPhoneme(string phoneme)
		{
			// Matching is exact and case-sensitive, so "XX" or "Bb" fall through unchanged.
			switch (phoneme)
			{
				case "x":
				// The doubled forms of x and q map to their sound, not to a single letter.
				case "xx":
					return "ks";

				case "q":
					return "ku";

				case "qu":
				case "qq":
					return "kw";

				case "aa":
					return "a";

				case "bb":
					return "b";

				case "cc":
					return "c";

				case "dd":
					return "d";

				case "ee":
					return "e";

				case "ff":
					return "f";

				case "gg":
					return "g";

				case "hh":
					return "h";

				case "ii":
					return "i";

				case "jj":
					return "j";

				case "kk":
					return "k";

				case "ll":
					return "l";

				case "mm":
					return "m";

				case "nn":
					return "n";

				case "oo":
					return "o";

				case "pp":
					return "p";

				case "rr":
					return "r";

				case "ss":
					return "s";

				case "tt":
					return "t";

				case "uu":
					return "u";

				case "vv":
					return "v";

				case "ww":
					return "w";

				case "yy":
					return "y";

				case "zz":
					return "z";

			}

			// Unmatched input such as "sh" or "b" is returned as given; a null phoneme matches no
			// case and returns null.
			return phoneme;
		}
	}
}
