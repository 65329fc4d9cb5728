/*
 * Abstract base for page text boxes: exposes the TextMeshPro text, id and containers, and builds
 * reading highlights over parts of that text. Both CreateHighlight overloads tint the highlight
 * prefab with the set colour, create highlights under the highlight container, pad them and return
 * them as ReadingHighlight lists. The string overload first finds the character range.
 */
using System;
using CYDAVIK.TemplatesBookPlayer;
using CYDAVIK.TextMeshProExtensions;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public abstract class TextBox : PageFeature
    {
        [SerializeField]
        protected TextMeshProUGUI _text;

        [SerializeField]
        protected int _textBoxId;

        [SerializeField]
        protected Transform _highlightContainer;

        [SerializeField]
        protected Transform _stretchWordContainer;

        [SerializeField]
        protected Transform _vocabPopOverContainer;

        public int TextBoxId => _textBoxId;
        public Transform HighlightContainer => _highlightContainer;
        public TextMeshProUGUI Text => _text;

        [Header("For Dynamic Highlights")]
        [SerializeField] protected ReadingHighlight _highlightPrefab;
        [SerializeField] protected Color _highlightColor;
        

        /// <summary>
        /// Searches the text with rich-text tags removed and vertical tabs (0x0B) replaced by
        /// spaces, using ordinal comparison and taking the first match only, so a repeated phrase
        /// highlights its first occurrence.
        /// </summary>
        public List<ReadingHighlight> CreateHighlight(string text)
        {
            // find the start index of the string in the text
            var stringStart = Text.GetNonRichText().Replace(Convert.ToChar(0x0B).ToString(), " ").IndexOf(text, System.StringComparison.Ordinal);

            // A miss is logged and returns an empty list, not null.
            if(stringStart == -1)
            {
                Debug.LogError($"Failed to find \"{text}\" in textbox {name} with id {_textBoxId}");
                return new List<ReadingHighlight>();
            }

            // The end index is inclusive: "cat" found at 4 gives the range 4 to 6.
            var stringEnd = stringStart + text.Length - 1;

            _highlightPrefab.SetColor(_highlightColor);

            return Text
                .CreateHighlights(_highlightPrefab.GetComponent<RectTransform>(), _highlightContainer, stringStart, stringEnd)                
                .SetPadding(5, 5, true, false, 11, 11, .3f, .3f)
                .ToListType<ReadingHighlight>();
        }

        /// <summary>
        /// The indices are used as given, without checking them against the text.
        /// </summary>
        public List<ReadingHighlight> CreateHighlight(int startCharIndex, int endCharIndex)
        {
            _highlightPrefab.SetColor(_highlightColor);
            return Text
                .CreateHighlights(_highlightPrefab.GetComponent<RectTransform>(), _highlightContainer, startCharIndex, endCharIndex)
                .SetPadding(5, 5, true, false, 11, 11, .3f, .3f)
                .ToListType<ReadingHighlight>();
        }
        
        public void SetId(int id)
        {
            _textBoxId = id;
        }
    }
}
