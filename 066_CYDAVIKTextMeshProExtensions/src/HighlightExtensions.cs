using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;

namespace CYDAVIK.TextMeshProExtensions
{
    /// <summary>
    /// Extension methods for creating highlights based on either substrings of text, or character start/end indices.
    /// </summary>
    /// <seealso cref="TextMeshPro"/>
    /// <seealso cref="TextMeshProUGUI"/>
    public static class HighlightExtensions
    {
        private const float DefaultPaddingX = 15f;
        private const float DefaultPaddingY = 15f;
        private const float DefaultOverlapX = 11f;
        private const float DefaultOverlapY = 11f;
        private const float DefaultPercentOfGapFilledByFirstHighlightX = .3f;
        private const float DefaultPercentOfGapFilledByFirstHighlightY = .3f;

        /// <summary>
        /// Gets the TMP_Text with all rich text tags removed
        /// </summary>
        /// <returns></returns>
        public static string GetNonRichText(this TMP_Text textMesh)
        {
            // <br> is turned into a newline first so it keeps its place as a character instead of
            // being dropped as a tag.
            string text = textMesh.text.Replace("<br>", "\n");
            StringBuilder sb = new StringBuilder(text.Length);
            bool richText = false;

            // Everything from '<' to the next '>' is dropped, so a literal '<' with no closing '>'
            // also removes the rest of the text.
            foreach (var chr in text)
            {
                if (richText)
                {
                    if (chr == '>')
                    {
                        richText = false;
                    }
                }
                else
                {
                    if (chr == '<')
                    {
                        richText = true;
                    }
                    else
                    {
                        sb.Append(chr);
                    }
                }
            }
            return sb.ToString();
        }

        private static bool CheckForCharacterIndexErrors(TMP_Text textMesh, int startCharacterIndex, int endCharacterIndex)
        {
            // Check for errors
            if (startCharacterIndex < 0)
            {
                Debug.LogError("characterStartIndex must be >= 0");
                return true;
            }

            if (startCharacterIndex > endCharacterIndex)
            {
                Debug.LogError("characterStartIndex must be less than or equal to characterEndIndex");
                return true;
            }

            // End is compared against the stripped text length, so it must be a valid index of
            // the last character or earlier.
            if(endCharacterIndex >= textMesh.GetNonRichText().Length)
            {
                Debug.LogError("characterEndIndex must be less than TextMesh.GetNonRichText().Length");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Places a RectTransform such that it covers based on start and end char indices.
        /// </summary>
        /// <param name="rectTransform">The RectTransform to move</param>
        /// <param name="startCharacterIndex">The RectTransform will start at this annotation</param>
        /// <param name="endCharacterIndex">The RectTransform will end at this annotation</param>
        public static bool PlaceRectTransformAtText(this TMP_Text textMesh, RectTransform rectTransform, int startCharacterIndex, int endCharacterIndex, float paddingX = 0f, float paddingY = 0f)
        {
            if (CheckForCharacterIndexErrors(textMesh, startCharacterIndex, endCharacterIndex))
                return false;
            // Character and line info are read right after this, so the mesh must be rebuilt first
            // or stale positions would be used.
            textMesh.ForceMeshUpdate(true, true);

            // Parent, pivot and anchors are saved because PositionRectTransform overwrites them,
            // and they are restored afterwards.
            Transform originalParent = rectTransform.parent;
            Vector2 originalPivot = rectTransform.pivot;
            Vector2 anchorMin = rectTransform.anchorMin;
            Vector2 anchorMax = rectTransform.anchorMax;
            rectTransform.SetParent(textMesh.transform);

            PositionRectTransform(textMesh, rectTransform, startCharacterIndex, endCharacterIndex, true);

            rectTransform.sizeDelta += new Vector2(paddingX, paddingY);
            // Pivot is top-left here, so x shifts left and y shifts up by half the padding,
            // centring the growth on the text.
            rectTransform.anchoredPosition += new Vector2(-paddingX, paddingY) * .5f;

            // World position is captured before reparenting and reapplied after anchors are
            // restored, so the box stays over the text.
            Vector3 pos = rectTransform.position;
            rectTransform.SetParent(originalParent, true);
            rectTransform.anchorMin = anchorMin;
            rectTransform.anchorMax = anchorMax;
            rectTransform.position = pos;
            // Pivot is restored last while the visual rect stays where it is.
            rectTransform.SetPivot(originalPivot);
            return true;
        }

        /// <summary>
        /// Places a RectTransform such that it covers based on searchText substring.
        /// </summary>
        /// <param name="rectTransform">The RectTransform to move</param>
        /// <param name="searchText">The RectTransform will be positioned to be over the first instance of this string</param>
        public static bool PlaceRectTransformAtText(this TMP_Text textMesh, RectTransform rectTransform, string searchText, float paddingX = 0f, float paddingY = 0f)
        {
            if (string.IsNullOrEmpty(searchText))
                return false;

            // Get original startPosition
            var nonRichTextString = textMesh.GetNonRichText();
            // Ordinal match on stripped text; only the first occurrence is used.
            int searchStringStartIndex = nonRichTextString.IndexOf(searchText, System.StringComparison.Ordinal);

            if (searchStringStartIndex > -1)
            {
                // Calculate end position
                int searchStringEndIndex = searchStringStartIndex + (searchText.Length - 1);

                return PlaceRectTransformAtText(textMesh, rectTransform, searchStringStartIndex, searchStringEndIndex, paddingX, paddingY);
            }
            return false;
        }

        /// <summary>
        /// Makes it so that we can just modify a rect transform's pivot, while keeping the (position, sizeDelta, and anchors) roughly the same.
        /// </summary>
        /// <param name="rectTransform"></param>
        /// <param name="pivot"></param>
        private static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
        {
            // Shifting the pivot moves the rect, so localPosition is moved back by pivot change
            // times size; pivot (0,1) to (0.5,0.5) on 100x40 moves by (50,-20).
            Vector2 originalSize = rectTransform.rect.size;
            Vector2 deltaPivot = rectTransform.pivot - pivot;
            Vector3 deltaPosition = new Vector3(deltaPivot.x * originalSize.x, deltaPivot.y * originalSize.y);
            rectTransform.pivot = pivot;
            rectTransform.localPosition -= deltaPosition;
        }

        /// <summary>
        /// Returns a list of highlights where each element is a dynamically generated rectTransform that covers the same area as the original text.
        /// </summary>
        /// <returns></returns>
        private static List<Highlight> GenerateDynamicHighlights(this TMP_Text textMesh, RectTransform highlightPrefab, int charStart, int charEnd)
        {
            // Get the char indices for where the string starts and ends
            int lineIndexStart = textMesh.textInfo.characterInfo[charStart].lineNumber;
            int lineIndexEnd = textMesh.textInfo.characterInfo[charEnd].lineNumber;

            List<Highlight> highlights = new List<Highlight>();


            // Cycle through each line in line indices start to end
            for (int currLine = lineIndexStart; currLine <= lineIndexEnd; ++currLine)
            {
                TMP_LineInfo lineInfo = textMesh.textInfo.lineInfo[currLine];

                // Creates a RectTransform for each line in the query over the area of the text that the query covers
                int lineCharBegin = Mathf.Max(charStart, lineInfo.firstCharacterIndex);
                int lineCharEnd = Mathf.Min(charEnd, lineInfo.lastCharacterIndex);

                string subText = string.Empty;
                for (int charIndex = lineCharBegin; charIndex <= lineCharEnd; charIndex++)
                {
                    subText += textMesh.textInfo.characterInfo[charIndex].character.ToString();
                }
                // Lines whose part of the range is only whitespace get no highlight.
                if (subText.Trim().Length > 0)
                {
                    Highlight sub = textMesh.CreateSubHighlight(highlightPrefab, lineCharBegin, lineCharEnd);
                    highlights.Add(sub);
                }
            }
            return highlights;
        }

        /// <summary>
        /// creates a single rect transform
        /// </summary>
        /// <returns></returns>
        private static Highlight CreateSubHighlight(this TMP_Text textMesh, RectTransform highlightPrefab, int charStart, int charEnd)
        {
            // Gets the string that highlight covers
            string subText = textMesh.GetNonRichText().Substring(charStart, (charEnd + 1) - charStart);
            int lineNumber = textMesh.textInfo.characterInfo[charStart].lineNumber;

            // Instantiate a prefab that is under the canvas, get the rect transform, and then covert it into a highlight
            RectTransform rt = UnityEngine.Object.Instantiate(highlightPrefab.gameObject, textMesh.transform).GetComponent<RectTransform>();
            Highlight current = new Highlight(rt, lineNumber, subText);

            // Position the instantiated prefab
            textMesh.PositionRectTransform(current.RectTransform, charStart, charEnd);
            return current;
        }

        /// <summary>
        /// Positions a RectTransform relative to the TextMesh, in coordinates of the TextMesh, and based on character starting and character ending coordinates
        /// </summary>
        /// <param name="textMesh">The TextMesh (the TextMesh needs to have ForceMeshUpdate() run on it prior to calling this function.)</param>
        /// <param name="rectTransform">The RectTransform that we want to position above the TextMesh</param>
        /// <param name="charStart">Character index start</param>
        /// <param name="charEnd">Character index end</param>
        private static void PositionRectTransform(this TMP_Text textMesh, RectTransform rectTransform, int charStart, int charEnd, bool isPartOfTextBlock = true)
        {
            // From the starting and ending indices, get the text mesh character / line info
            int lineIndex = textMesh.textInfo.characterInfo[charStart].lineNumber;
            TMP_LineInfo lineInfo = textMesh.textInfo.lineInfo[lineIndex];
            TMP_CharacterInfo charInfoStart = textMesh.textInfo.characterInfo[charStart];
            TMP_CharacterInfo charInfoEnd = textMesh.textInfo.characterInfo[charEnd];
            // Checked before trailing spaces are trimmed, so a line ending in spaces still counts
            // as ending at the line end.
            bool lastCharOnLine = charEnd == lineInfo.lastCharacterIndex;

            if (textMesh.horizontalAlignment == HorizontalAlignmentOptions.Flush)
            {
                // With Flush alignment trailing spaces are excluded from the right edge, keeping
                // at least one character.
                while (charEnd > charStart && charInfoEnd.character == ' ')
                {
                    --charEnd;
                    charInfoEnd = textMesh.textInfo.characterInfo[charEnd];
                }
            }

            // Calculate size and position                                            
            Vector2 min = new Vector2(charInfoStart.topLeft.x, lineInfo.lineExtents.min.y);
            Vector2 max = new Vector2(charInfoEnd.bottomRight.x, lineInfo.lineExtents.max.y);
            Vector2 size = max - min;

            // Possition and scale the rect transform to cover the range
            rectTransform.pivot = new Vector2(0f, 1f);
            rectTransform.anchorMin = new Vector2(0f, 1f);
            rectTransform.anchorMax = new Vector2(0f, 1f);
            var newPosition = new Vector2(min.x, max.y);
            rectTransform.localPosition = newPosition;

            if (textMesh.horizontalAlignment == HorizontalAlignmentOptions.Left || textMesh.horizontalAlignment == HorizontalAlignmentOptions.Justified || textMesh.horizontalAlignment == HorizontalAlignmentOptions.Flush)
            {
                // On left-aligned lines the first box is stretched back to x = 0, the text rect's
                // anchor edge, so margins are covered.
                if (charStart == lineInfo.firstCharacterIndex && isPartOfTextBlock)
                {
                    size += new Vector2(rectTransform.anchoredPosition.x, 0);
                    rectTransform.anchoredPosition -= new Vector2(rectTransform.anchoredPosition.x, 0);
                }
            }

            rectTransform.sizeDelta = size;
            rectTransform.localScale = Vector3.one;

            if (textMesh.horizontalAlignment == HorizontalAlignmentOptions.Right || textMesh.horizontalAlignment == HorizontalAlignmentOptions.Justified || textMesh.horizontalAlignment == HorizontalAlignmentOptions.Flush)
            {
                if (lastCharOnLine && isPartOfTextBlock)
                {
                    // Both right edges are taken to the text's local space to measure how far the
                    // box falls short of the text rect's right edge.
                    var right = textMesh.transform.TransformPoint(textMesh.rectTransform.rect.max);
                    var rightRect = rectTransform.transform.TransformPoint(rectTransform.rect.max);

                    var aRightPoint = textMesh.transform.InverseTransformPoint(right);
                    var aRightPointText = textMesh.transform.InverseTransformPoint(rightRect);
                    var diff = aRightPoint.x - aRightPointText.x;
                    // The gap is closed for right alignment, for the condition against linkCount,
                    // or when under 10 units.
                    if (textMesh.horizontalAlignment == HorizontalAlignmentOptions.Right || lineIndex < (textMesh.textInfo.linkCount - 1) || diff < 10f)
                    {
                        rectTransform.sizeDelta += new Vector2(diff, 0f);
                    }
                }
            }
        }

        /// <summary>
        /// Creates highlights that cover the whole text
        /// </summary>
        /// <returns>List of generated highlights</returns>
        public static List<Highlight> CreateHighlights(this TMP_Text textMesh, RectTransform highlightPrefab, Transform parentContainer)
        {
            // End is passed as the last index of the stripped text.
            return textMesh.CreateHighlights(highlightPrefab, parentContainer, 0, GetNonRichText(textMesh).Length - 1);

        }

        /// <summary>
        /// Creates highlights that cover the range defined by character start and character end
        /// </summary>
        /// <param name="startCharacterIndex">Character start index</param>
        /// <param name="endCharacterIndex">Character end index</param>
        /// <returns>List of generated highlights</returns>
        public static List<Highlight> CreateHighlights(this TMP_Text textMesh, RectTransform highlightPrefab, Transform parentContainer, int startCharacterIndex, int endCharacterIndex)
        {
            if (CheckForCharacterIndexErrors(textMesh, startCharacterIndex, endCharacterIndex))
                return new List<Highlight>();

            // Have text mesh info be updated
            textMesh.ForceMeshUpdate(true, true);

            var generatedRangeHighlights = GenerateDynamicHighlights(textMesh, highlightPrefab, startCharacterIndex, endCharacterIndex);
            // I recommend leaving the parent set (so the highlight is visibile, and doing the formatting within rect transforms to improve performance)
            foreach (var highlight in generatedRangeHighlights)
            {
                // Highlights are created under the text mesh for positioning and only then moved
                // to the container.
                highlight.RectTransform.SetParent(parentContainer);
            }
            return generatedRangeHighlights;
        }

        /// <summary>
        /// Searches the text for the first instance of searchText and creates highlights that cover it
        /// </summary>
        /// <param name="searchText">searchText</param>
        /// <returns>A list where each element is a dynamically generated RectTransform that covers the same area as the original text</returns>
        public static List<Highlight> CreateHighlights(this TMP_Text textMesh, RectTransform highlightPrefab, Transform parentContainer, string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
                return new List<Highlight>();

            // Get original startPosition
            var nonRichTextString = textMesh.GetNonRichText();
            int searchStringStartIndex = nonRichTextString.IndexOf(searchText, System.StringComparison.Ordinal);

            // Calculate end position
            int searchStringEndIndex = searchStringStartIndex + (searchText.Length - 1);


            // IndexOf returns -1 when not found; end was computed before this check and is unused
            // then.
            if (searchStringStartIndex == -1)
                return new List<Highlight>();

            if (CheckForCharacterIndexErrors(textMesh, searchStringStartIndex, searchStringEndIndex))
                return new List<Highlight>();

            return textMesh.CreateHighlights(highlightPrefab, parentContainer, searchStringStartIndex, searchStringEndIndex);
        }

        /// <summary>
        /// Gaps are filled before padding is added, so padding grows the already joined shape.
        /// Returns the same list.
        /// </summary>
        public static List<Highlight> SetPadding(this List<Highlight> highlights, float paddingX = DefaultPaddingX, float paddingY = DefaultPaddingY, bool fillXGaps = true, bool fillYGaps = true
                                               , float overlapX = DefaultOverlapX, float overlapY = DefaultOverlapY
                                               , float percentOfGapFilledByFirstHighlightX = DefaultPercentOfGapFilledByFirstHighlightX, float percentOfGapFilledByFirstHighlightY = DefaultPercentOfGapFilledByFirstHighlightY)
        {
            Vector2 padding = new Vector2(paddingX, paddingY);
            Vector2 overlap = new Vector2(overlapX, overlapY);
            Vector2 percentOfGapCoveredByFirstHighlight = new Vector2(percentOfGapFilledByFirstHighlightX, percentOfGapFilledByFirstHighlightY);
            highlights.FillGaps(padding, fillXGaps, fillYGaps, overlap, percentOfGapCoveredByFirstHighlight);
            highlights.AddPadding(padding, fillXGaps, fillYGaps);
            return highlights;
        }

        /// <summary>
        /// Given a padding (vector2), and whether or not to fill in the x Gaps or the Y gaps, this function will fill in the gaps between highlightsList and expand the highlights perform this operation
        /// </summary>
        private static void FillGaps(this List<Highlight> highlightsList, Vector2 padding, bool fillXGaps, bool fillYGaps, Vector2 overlap, Vector2 percentOfGapCoveredByFirstHighlight)
        {
            // Tracks where the current line's highlights start in the list, so vertical growth
            // applies to the whole line.
            int previousHighlightStart = 0;
            for (int i = 0; i < highlightsList.Count - 1; i++)
            {
                Highlight currentHighlight = highlightsList[i];
                Highlight nextHighlight = highlightsList[i + 1];

                // Only neighbours on the same line are joined horizontally; the list is assumed
                // ordered by line.
                if (fillXGaps && currentHighlight.LineIndex == nextHighlight.LineIndex)
                {
                    float currentX = currentHighlight.RectTransform.anchoredPosition.x + currentHighlight.RectTransform.sizeDelta.x;
                    // Gap includes overlap so joined boxes overlap slightly. Example: current ends
                    // at 100, next starts at 110, overlap 11 gives gap 21.
                    float gap = (nextHighlight.RectTransform.anchoredPosition.x - currentX) + overlap.x;

                    if (gap > 0)
                    {
                        // The first box takes at most padding or its share of the gap; the next
                        // box takes the rest by growing left. With gap 21, 0.3 and padding 15: 6.3
                        // and 14.7.
                        float expandCurrentBy = Mathf.Min(padding.x, gap * percentOfGapCoveredByFirstHighlight.x);
                        float expandNextBy = Mathf.Max((gap - expandCurrentBy), 0);

                        currentHighlight.RectTransform.sizeDelta += new Vector2(expandCurrentBy, 0f);
                        nextHighlight.RectTransform.sizeDelta += new Vector2(expandNextBy, 0f);
                        nextHighlight.RectTransform.anchoredPosition += new Vector2(-expandNextBy, 0f);
                    }
                }
                else if (fillYGaps && currentHighlight.LineIndex + 1 == nextHighlight.LineIndex)
                {
                    float nextHighlightYPosition = nextHighlight.RectTransform.anchoredPosition.y;
                    // y grows upward, so the current line's bottom is its top minus its height.
                    float currentHighlightYPos = (currentHighlight.RectTransform.anchoredPosition.y - currentHighlight.RectTransform.sizeDelta.y);
                    float gap = currentHighlightYPos - nextHighlightYPosition + overlap.y;
                    if (gap > 0)
                    {
                        float expandCurrentBy = Mathf.Min(padding.y, gap * percentOfGapCoveredByFirstHighlight.y);
                        float expandNextBy = Mathf.Max((gap - expandCurrentBy), 0);

                        // Every box on the current line grows downward by the same amount so the
                        // line's bottom edge stays even.
                        for (int j = previousHighlightStart; j <= i; ++j)
                        {
                            highlightsList[j].RectTransform.sizeDelta += new Vector2(0f, expandCurrentBy);
                        }

                        for (int j = i + 1; j < highlightsList.Count; ++j)
                        {
                            // Only boxes on the next line move up; the loop stops at the first
                            // later line.
                            if (nextHighlight.LineIndex < highlightsList[j].LineIndex)
                                break;
                            highlightsList[j].RectTransform.sizeDelta += new Vector2(0f, expandNextBy);
                            highlightsList[j].RectTransform.anchoredPosition += new Vector2(0f, expandNextBy);
                        }
                    }
                    previousHighlightStart = i + 1;
                }
                if (currentHighlight.LineIndex != nextHighlight.LineIndex)
                {
                    previousHighlightStart = i + 1;
                }
            }
        }

        private static void AddPadding(this List<Highlight> highlightsList, Vector2 padding, bool fillXGaps, bool fillYGaps)
        {
            // Empty list is left unchanged.
            if (highlightsList.Count == 0)
            {
                return;
            }

            bool firstHighlightOnLine = true;
            Highlight previousHighlight = default;
            int minLineIndex = highlightsList[0].LineIndex;
            int maxLineIndex = minLineIndex;

            for (int i = 0; i < highlightsList.Count; i++)
            {
                if (highlightsList[i].LineIndex < minLineIndex)
                {
                    minLineIndex = highlightsList[i].LineIndex;
                }
                if (highlightsList[i].LineIndex > maxLineIndex)
                {
                    maxLineIndex = highlightsList[i].LineIndex;
                }
            }

            for (int i = 0; i < highlightsList.Count; i++)
            {
                Highlight currentHighlight = highlightsList[i];
                Highlight nextHighlight = default;

                if (i + 1 < highlightsList.Count)
                {
                    nextHighlight = highlightsList[i + 1];
                }

                if (fillYGaps)
                {
                    // The top line gets padding above; a line after a skipped line also gets it,
                    // since no gap filling joined it from above.
                    if (currentHighlight.LineIndex == minLineIndex)
                    {
                        currentHighlight.RectTransform.sizeDelta += new Vector2(0f, padding.y);
                        currentHighlight.RectTransform.anchoredPosition += new Vector2(0f, padding.y);
                    }
                    else if (previousHighlight.RectTransform != null && previousHighlight.LineIndex < currentHighlight.LineIndex - 1)
                    {
                        foreach (Highlight h in highlightsList)
                        {
                            if (h.LineIndex == currentHighlight.LineIndex)
                            {
                                h.RectTransform.sizeDelta += new Vector2(0f, padding.y);
                                h.RectTransform.anchoredPosition += new Vector2(0f, padding.y);
                            }
                        }
                    }

                    // The bottom line gets padding below, as does a line followed by a skipped
                    // line.
                    if (currentHighlight.LineIndex == maxLineIndex)
                    {
                        currentHighlight.RectTransform.sizeDelta += new Vector2(0f, padding.y);
                    }
                    else if (currentHighlight.LineIndex + 1 < nextHighlight.LineIndex)
                    {
                        foreach (Highlight h in highlightsList)
                        {
                            if (h.LineIndex == currentHighlight.LineIndex)
                            {
                                h.RectTransform.sizeDelta += new Vector2(0f, padding.y);
                            }
                        }
                    }
                }
                else
                {
                    currentHighlight.RectTransform.sizeDelta += new Vector2(0f, padding.y);
                    currentHighlight.RectTransform.anchoredPosition += new Vector2(0f, padding.y / 2f);
                }

                if (fillXGaps)
                {
                    // With x joining, only the outer ends of each line are padded: the first box
                    // to the left, the last to the right.
                    if (firstHighlightOnLine)
                    {
                        currentHighlight.RectTransform.sizeDelta += new Vector2(padding.x, 0f);
                        currentHighlight.RectTransform.anchoredPosition += new Vector2(-padding.x, 0f);
                        firstHighlightOnLine = false;
                    }
                    if (nextHighlight.RectTransform == null || currentHighlight.LineIndex < nextHighlight.LineIndex)
                    {
                        currentHighlight.RectTransform.sizeDelta += new Vector2(padding.x, 0f);
                        firstHighlightOnLine = true;
                    }
                }
                else
                {
                    currentHighlight.RectTransform.sizeDelta += new Vector2(padding.x, 0f);
                    // The x shift uses half of padding.y, not padding.x.
                    currentHighlight.RectTransform.anchoredPosition += new Vector2(-(padding.y / 2f), 0f);
                }

                previousHighlight = currentHighlight;
            }
        }
    }
}
