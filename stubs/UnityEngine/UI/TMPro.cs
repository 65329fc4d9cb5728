// Stand-in for TextMesh Pro (TMPro): text components holding their text and style, with a plain fixed-advance layout for textInfo and textBounds.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum HorizontalAlignmentOptions
    {
        Left = 0x1,
        Right = 0x4,
        Justified = 0x8,
        Flush = 0x10,
    }

    public enum VerticalAlignmentOptions
    {
    }

    [System.Flags]
    public enum FontStyles
    {
        Normal = 0x0,
        Bold = 0x1,
    }

    public struct Extents
    {
        public Vector2 min;
        public Vector2 max;
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int lineNumber;
        public Vector3 topLeft;
        public Vector3 bottomLeft;
        public Vector3 topRight;
        public Vector3 bottomRight;
    }

    public struct TMP_LineInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public Extents lineExtents;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int linkCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[8];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[2];
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        // Each character advances half the font size and is one font size high; lines are 1.2 font sizes apart.
        private const float Advance = 0.5f;
        private const float LineHeight = 1.2f;
        private static readonly Regex _tags = new Regex("<[^<>]*>");

        [SerializeField] private string _text = "";
        [SerializeField] private float _fontSize = 36f;
        [SerializeField] private FontStyles _fontStyle;
        [SerializeField] private HorizontalAlignmentOptions _horizontalAlignment = HorizontalAlignmentOptions.Left;
        private TMP_TextInfo _textInfo;
        private Bounds _textBounds;

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; _textInfo = null; }
        }

        public void SetText(string sourceText, bool syncTextInputBox = true)
        {
            text = sourceText;
        }

        public float fontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; _textInfo = null; }
        }

        public FontStyles fontStyle
        {
            get { return _fontStyle; }
            set { _fontStyle = value; }
        }

        public HorizontalAlignmentOptions horizontalAlignment
        {
            get { return _horizontalAlignment; }
            set { _horizontalAlignment = value; _textInfo = null; }
        }

        public float alpha
        {
            get { return color.a; }
            set { var c = color; c.a = value; color = c; }
        }

        public TMP_TextInfo textInfo
        {
            get { if (_textInfo == null) ForceMeshUpdate(); return _textInfo; }
        }

        public Bounds textBounds
        {
            get { if (_textInfo == null) ForceMeshUpdate(); return _textBounds; }
        }

        // Lays the text out in the rectangle: tags stripped, lines broken at '\n' and at spaces when a word would pass the width.
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            var rect = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
            // Every angle-bracket span is stripped here; TextMesh Pro removes only tags it
            // recognises and shows the others as text, and it counts link tags into linkCount,
            // which stays 0 in this stub.
            var visible = _tags.Replace(_text, "");
            var advance = _fontSize * Advance;
            var lines = new List<(int first, int last)>();
            var start = 0;
            for (var i = 0; i <= visible.Length; i++)
            {
                if (i < visible.Length && visible[i] != '\n')
                {
                    // This stub wraps whenever the rectangle has width and never splits a word, so
                    // a word longer than the line runs past it; TextMesh Pro wraps only when word
                    // wrapping is on, and then it breaks such a word.
                    if (rect.width > 0f && (i - start + 1) * advance > rect.width && visible[i] != ' ')
                    {
                        var space = visible.LastIndexOf(' ', i - 1, i - start);
                        if (space > start)
                        {
                            lines.Add((start, space));
                            start = space + 1;
                        }
                    }
                    continue;
                }
                lines.Add((start, i));
                start = i + 1;
            }

            var info = new TMP_TextInfo
            {
                characterCount = visible.Length,
                characterInfo = new TMP_CharacterInfo[Mathf.Max(8, visible.Length)],
                lineInfo = new TMP_LineInfo[Mathf.Max(2, lines.Count)],
            };
            var min = new Vector2(float.MaxValue, float.MaxValue);
            var max = new Vector2(float.MinValue, float.MinValue);
            for (var line = 0; line < lines.Count; line++)
            {
                var (first, last) = lines[line];
                var count = last - first;
                var width = count * advance;
                // Only Right moves a line here; every other alignment, Justified and Flush
                // included, lays out as Left, unlike TextMesh Pro.
                var x = _horizontalAlignment == HorizontalAlignmentOptions.Right ? rect.xMax - width : rect.xMin;
                var top = rect.yMax - line * _fontSize * LineHeight;
                var bottom = top - _fontSize;
                for (var c = first; c <= last && c < visible.Length; c++)
                {
                    var left = x + (c - first) * advance;
                    info.characterInfo[c] = new TMP_CharacterInfo
                    {
                        character = visible[c],
                        lineNumber = line,
                        topLeft = new Vector3(left, top),
                        topRight = new Vector3(left + advance, top),
                        bottomLeft = new Vector3(left, bottom),
                        bottomRight = new Vector3(left + advance, bottom),
                    };
                }
                info.lineInfo[line] = new TMP_LineInfo
                {
                    firstCharacterIndex = first,
                    lastCharacterIndex = Mathf.Max(first, Mathf.Min(last, visible.Length) - 1),
                    lineExtents = new Extents { min = new Vector2(x, bottom), max = new Vector2(x + width, top) },
                };
                if (count > 0)
                {
                    min = Vector2.Min(min, new Vector2(x, bottom));
                    max = Vector2.Max(max, new Vector2(x + width, top));
                }
            }
            _textBounds = visible.Length == 0 || min.x > max.x ? new Bounds(Vector3.zero, Vector3.zero) : new Bounds((min + max) / 2f, max - min);
            _textInfo = info;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        [SerializeField] private string _text = "";

        public string text
        {
            get { return _text; }
            // This only stores the text; TextMesh Pro's input field also updates its text
            // component and raises onValueChanged.
            set { _text = value ?? ""; }
        }
    }
}

namespace UnityEngine.TextCore
{
    // The text core namespace that comes with TextMesh Pro; the app names it in a using-line and calls nothing in it.
    public struct FaceInfo
    {
    }
}
