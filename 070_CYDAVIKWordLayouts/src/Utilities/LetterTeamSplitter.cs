/*
 * Splits a word into LetterTeam chunks in one of two ways. The first is greedy longest-match
 * against caller-supplied vowel and consonant team lists. The second parses a comma-separated
 * override string in which markers pick each chunk's type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CYDAVIK.WordLayouts.Utilities
{
    public static class LetterTeamSplitter
    {
        /// <summary>
        /// At each position it tries lengths from the longest listed team down to 1. Vowel teams
        /// are checked first, then consonant teams, then runs made only of special characters. A
        /// character that matches nothing at any length adds no team and is passed over. If both
        /// lists are empty, no lengths are tried and the result is empty.
        /// </summary>
        public static List<LetterTeam> SplitWord(string word, List<string> vowelTeams, List<string> consonantTeams)
        {
            var letterTeams = new List<LetterTeam>();

            int vowelCount = 0; // Track the number of vowels added
            int maxUniqueLength = Mathf.Max(GetLongestLetterTeamLength(vowelTeams), GetLongestLetterTeamLength(consonantTeams));

            for (int i = 0; i < word.Length; i++)
            {
                for (int length = maxUniqueLength; length > 0; length--)
                {
                    // Near the end of the word the length is clamped. With max 2 at the last
                    // index, only length 1 is tried.
                    length = Mathf.Min(word.Length - i, length); // Ensure we don't go out of bounds

                    var substring = word.Substring(i, length);
                    if (vowelTeams.Contains(substring))
                    {
                        // Only the first two vowel teams get drop zones. Example: vowels [a, ai],
                        // consonants [r, n], word "rain". "ra" fails and "r" is a consonant seen
                        // before any vowel, so it gets no zone. "ai" is a vowel and gets a zone,
                        // raising the count to 1. "n" is a consonant after exactly one vowel team,
                        // so it gets a zone.
                        letterTeams.Add(new LetterTeam(substring, SyllableType.Vowel, shouldHaveDropZone: vowelCount < 2));
                        // Skips the matched characters; the loop's own increment moves past the
                        // last one.
                        i += length - 1;
                        vowelCount++;
                        break;
                    }

                    if (consonantTeams.Contains(substring))
                    {
                        letterTeams.Add(new LetterTeam(substring, SyllableType.Consonant, vowelCount == 1));
                        i += length - 1;
                        break;
                    }

                    if (IsExclusivelySpecial(substring))
                    {
                        letterTeams.Add(new LetterTeam(substring, SyllableType.Special, shouldHaveDropZone: false));
                        i += length - 1;
                        break;
                    }
                }
            }

            return letterTeams;
        }


        /// <summary>
        /// Each comma-separated segment containing "(" becomes a consonant with a drop zone.
        /// Otherwise one containing "&lt;" becomes a vowel with a drop zone, one made only of
        /// special characters becomes Special, and anything else becomes None. Letters are stored
        /// after RemoveSpecialCharacters. For example, "(r),&lt;ai&gt;,n" yields r (consonant,
        /// zone), ai (vowel, zone) and n (None, no zone).
        /// </summary>
        public static List<LetterTeam> SplitWordOverride(string word)
        {
            var letterTeams = new List<LetterTeam>();
            string[] syllables = word.Split(',');

            foreach (var syllable in syllables)
            {
                SyllableType type = SyllableType.None;
                bool shouldHaveDropZone = false;

                // "(" is checked before "<", so a segment holding both counts as a consonant.
                if (syllable.Contains("("))
                {
                    type = SyllableType.Consonant;
                    shouldHaveDropZone = true;
                }
                else if (syllable.Contains("<"))
                {
                    type = SyllableType.Vowel;
                    shouldHaveDropZone = true;
                }
                else if (IsExclusivelySpecial(syllable))
                {
                    type = SyllableType.Special;
                }

                // A Special segment usually ends up with empty Letters here, since only letters,
                // underscore and apostrophe survive.
                letterTeams.Add(new LetterTeam(syllable.RemoveSpecialCharacters(), type, shouldHaveDropZone));
            }

            return letterTeams;
        }

        private static int GetLongestLetterTeamLength(List<string> letterTeams)
        {
            var length = 0;
            foreach (var letterTeam in letterTeams)
            {
                if (letterTeam.Length > length)
                {
                    length = letterTeam.Length;
                }
            }
            return length;
        }

        /// <summary>
        /// Uses All, which is true for an empty string; '&lt;' and '&gt;' are not in the list.
        /// </summary>
        private static bool IsExclusivelySpecial(string substring)
        {
            char[] specialChars = {',', '.', '/', '+', '-', '_', '!', '@', '#', '$', '%', '^', '&', '*', '(', ')', '=', '[', ']', '{', '}','?'};
            return substring.All(c => specialChars.Contains(c));
        }
    }
}
