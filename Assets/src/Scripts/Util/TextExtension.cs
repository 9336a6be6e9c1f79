/*
 * Wraps whichever text component sits on the same GameObject, a TextMeshProUGUI or a legacy UI
 * Text, behind one set of properties: text, color, font size, style, font and layout sizes. When
 * both are present, TextMeshProUGUI always wins. Getters return neutral values (0, empty string,
 * white, null) when neither component exists, and setters then do nothing. Component lookups are
 * cached lazily in two fields. Two private routines swap one component type for the other, copy
 * the settings through enum-mapping helpers, and load a default font from Resources whenever they
 * add a new component.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.Util
{
    [DisallowMultipleComponent]
    public class TextExtension : MonoBehaviour
    {
        /// <summary>
        /// Filled on first use by GetTextMeshProUGUI and GetText. Unity's overloaded == makes a
        /// destroyed component compare as null, so the next call looks it up again.
        /// </summary>
        private TextMeshProUGUI _textMeshProUGUI;
        private Text _text;

        /// <summary>
        /// Resources paths for the fonts given to a component added during conversion. If a load
        /// returns null, the new component keeps its built-in default font.
        /// </summary>
        private const string _tmpDefaultFontPath = "TwoacePc/font/SEGOEUI SDF";
        private const string _textDefaultFontPath = "TwoaceM/font/NanumeB";

        // 사이즈에 대하여
        public float flexibleWidth
        {
            // Layout value of the wrapped component. It is 0 when neither component exists, and
            // the same holds for the three size properties below.
            get
            {
                if (GetTextMeshProUGUI() != null) return GetTextMeshProUGUI().flexibleWidth;
                return GetText() != null ? GetText().flexibleWidth : 0f;
            }
        }

        public float flexibleHeight
        {
            get
            {
                if (GetTextMeshProUGUI() != null) return GetTextMeshProUGUI().flexibleHeight;
                return GetText() != null ? GetText().flexibleHeight : 0f;
            }
        }

        public float preferredWidth
        {
            get
            {
                if (GetTextMeshProUGUI() != null) return GetTextMeshProUGUI().preferredWidth;
                return GetText() != null ? GetText().preferredWidth : 0f;
            }
        }

        public float preferredHeight
        {
            get
            {
                if (GetTextMeshProUGUI() != null) return GetTextMeshProUGUI().preferredHeight;
                return GetText() != null ? GetText().preferredHeight : 0f;
            }
        }

        /// <summary>
        /// When both components exist, the setter writes only to the TextMeshProUGUI and leaves the
        /// Text's content unchanged.
        /// </summary>
        public string text
        {
            get
            {
                if (GetTextMeshProUGUI() != null) return GetTextMeshProUGUI().text;
                return GetText() != null ? GetText().text : string.Empty;
            }

            set
            {
                if (GetTextMeshProUGUI() != null) GetTextMeshProUGUI().text = value;
                else if (GetText() != null) GetText().text = value;
            }
        }

        public Color color
        {
            get
            {
                if (GetTextMeshProUGUI() != null) return GetTextMeshProUGUI().color;
                return GetText() != null ? GetText().color : Color.white;
            }

            set
            {
                if (GetTextMeshProUGUI() != null) GetTextMeshProUGUI().color = value;
                else if (GetText() != null) GetText().color = value;
            }
        }

        /// <summary>
        /// TextMeshProUGUI sizes are float but Text sizes are int, so the setter truncates for
        /// Text: 14.7 is stored as 14 and then read back as 14.
        /// </summary>
        public float fontSize
        {
            get
            {
                var tmp = GetTextMeshProUGUI();
                if (tmp != null) return tmp.fontSize;
                var txt = GetText();
                return txt != null ? txt.fontSize : 0;
            }
            set
            {
                var tmp = GetTextMeshProUGUI();
                if (tmp != null) tmp.fontSize = value;
                else
                {
                    var txt = GetText();
                    if (txt != null) txt.fontSize = (int)value;
                }
            }
        }

        /// <summary>
        /// The int is cast straight to or from each component's own style enum, not through the
        /// mapping helpers, so a caller must pass a value that means something to whichever
        /// component is present.
        /// </summary>
        public int fontStyle
        {
            get
            {
                var tmp = GetTextMeshProUGUI();
                if (tmp != null) return (int)tmp.fontStyle;
                var txt = GetText();
                return txt != null ? (int)txt.fontStyle : 0;
            }
            set
            {
                var tmp = GetTextMeshProUGUI();
                if (tmp != null) tmp.fontStyle = (FontStyles)value;
                else
                {
                    var txt = GetText();
                    if (txt != null) txt.fontStyle = (FontStyle)value;
                }
            }
        }

        /// <summary>
        /// The setter converts with "as", so an object of the wrong font type assigns null instead
        /// of throwing.
        /// </summary>
        public UnityEngine.Object font
        {
            get
            {
                var tmp = GetTextMeshProUGUI();
                if (tmp != null) return tmp.font;
                var txt = GetText();
                return txt != null ? txt.font : null;
            }
            set
            {
                var tmp = GetTextMeshProUGUI();
                if (tmp != null) tmp.font = value as TMP_FontAsset;
                else
                {
                    var txt = GetText();
                    if (txt != null) txt.font = value as Font;
                }
            }
        }

        /// <summary>
        /// GetComponent yields null when the component is absent, and the cache then stays empty,
        /// so every later call queries again.
        /// </summary>
        private TextMeshProUGUI GetTextMeshProUGUI()
        {
            if (_textMeshProUGUI == null) _textMeshProUGUI = GetComponent<TextMeshProUGUI>();
            return _textMeshProUGUI;
        }

        private Text GetText()
        {
            if (_text == null) _text = GetComponent<Text>();
            return _text;
        }

        /// <summary>
        /// Three cases. If a Text exists, it is replaced by a TextMeshProUGUI and its settings are
        /// copied. If neither component exists, a TextMeshProUGUI with placeholder text and the
        /// default font is added. If only a TextMeshProUGUI exists, nothing changes.
        /// </summary>
        private void TexttoTMP()
        {
            var tmp = GetTextMeshProUGUI();
            var txt = GetComponent<Text>();
            if (txt != null)
            {
                // The Text has to go before a TextMeshProUGUI can be added, because both are
                // Graphic components and Unity allows only one Graphic per GameObject.
                DestroyImmediate(txt, true);

                if (tmp == null)
                {
                    tmp = this.gameObject.AddComponent<TextMeshProUGUI>();

                    var font = Resources.Load(_tmpDefaultFontPath, typeof(TMP_FontAsset)) as TMP_FontAsset;
                    if (font != null) tmp.font = font;
                }
                // Settings are mapped one by one. Sizes widen from int to float, while alignment,
                // style and both overflow modes go through the helpers below.
                tmp.fontStyle                       = GetTMProFontSyles(txt.fontStyle);
                tmp.color                           = txt.color;
                tmp.enableAutoSizing                = txt.resizeTextForBestFit;
                tmp.fontSizeMin                     = txt.resizeTextMinSize;
                tmp.fontSizeMax                     = txt.resizeTextMaxSize;
                tmp.fontSize                        = txt.fontSize;
                tmp.text                            = txt.text;
                tmp.alignment                       = GetTMProAlignmentOption(txt.alignment);
                tmp.richText                        = txt.supportRichText;
                tmp.raycastTarget                   = txt.raycastTarget;
                tmp.enableWordWrapping              = GetTMProWrappping(txt.horizontalOverflow);
                tmp.OverflowMode                    = GetTMProOverflow(txt.verticalOverflow);
            }
            else if (tmp == null)
            {
                tmp = this.gameObject.AddComponent<TextMeshProUGUI>();
                tmp.text = "New Text";
                var font = Resources.Load(_tmpDefaultFontPath, typeof(TMP_FontAsset)) as TMP_FontAsset;
                if (font != null) tmp.font = font;
            }
        }

        /// <summary>
        /// Maps each of the nine TextAnchor positions to its TMP counterpart. The TopLeft fallback
        /// is reached only by values outside the nine named anchors.
        /// </summary>
        private TextAlignmentOptions GetTMProAlignmentOption(TextAnchor textAnchor)
        {
            switch (textAnchor)
            {
                case TextAnchor.UpperLeft:      return TextAlignmentOptions.TopLeft;
                case TextAnchor.UpperCenter:    return TextAlignmentOptions.Top;
                case TextAnchor.UpperRight:     return TextAlignmentOptions.TopRight;
                case TextAnchor.MiddleLeft:     return TextAlignmentOptions.Left;
                case TextAnchor.MiddleCenter:   return TextAlignmentOptions.Center;
                case TextAnchor.MiddleRight:    return TextAlignmentOptions.Right;
                case TextAnchor.LowerLeft:      return TextAlignmentOptions.BottomLeft;
                case TextAnchor.LowerCenter:    return TextAlignmentOptions.Bottom;
                case TextAnchor.LowerRight:     return TextAlignmentOptions.BottomRight;
            }

            return TextAlignmentOptions.TopLeft;
        }

        /// <summary>
        /// Text's single BoldAndItalic value becomes the two TMP flags combined.
        /// </summary>
        private FontStyles GetTMProFontSyles(FontStyle fontStyle)
        {
            switch (fontStyle)
            {
                case FontStyle.Normal:              return FontStyles.Normal;
                case FontStyle.Bold:                return FontStyles.Bold;
                case FontStyle.Italic:              return FontStyles.Italic;
                case FontStyle.BoldAndItalic:       return FontStyles.Bold | FontStyles.Italic;
            }

            return FontStyles.Normal;
        }

        /// <summary>
        /// Only Wrap turns word wrapping on, and any other mode turns it off.
        /// </summary>
        private bool GetTMProWrappping(HorizontalWrapMode wrapMode)
        {
            switch (wrapMode)
            {
                case HorizontalWrapMode.Overflow:   return false;
                case HorizontalWrapMode.Wrap:       return true;
            }

            return false;
        }

        /// <summary>
        /// Truncate keeps truncation, and every other mode falls back to Overflow.
        /// </summary>
        private TextOverflowModes GetTMProOverflow(VerticalWrapMode wrapMode)
        {
            switch (wrapMode)
            {
                case VerticalWrapMode.Truncate:     return TextOverflowModes.Truncate;
                case VerticalWrapMode.Overflow:     return TextOverflowModes.Overflow;
            }

            return TextOverflowModes.Overflow;
        }

        /// <summary>
        /// Mirror of TexttoTMP, with the same three cases and the default font taken from the
        /// second Resources path.
        /// </summary>
        private void TMPtoText()
        {
            var txt = GetText();
            var tmp = GetComponent<TextMeshProUGUI>();
            if (tmp != null)
            {
                DestroyImmediate(tmp, true);

                if (txt == null)
                {
                    txt = this.gameObject.AddComponent<Text>();

                    var font = Resources.Load(_textDefaultFontPath, typeof(Font)) as Font;
                    if (font != null) txt.font = font;
                }

                txt.fontStyle                   = GetTextFontSyles(tmp.fontStyle);
                txt.color                       = tmp.color;
                txt.resizeTextForBestFit        = tmp.enableAutoSizing;
                // TMP's float sizes are truncated to int. For example, fontSizeMin 10.9 becomes
                // 10, and fontSize 18.5 on the next lines becomes 18.
                txt.resizeTextMinSize           = (int)tmp.fontSizeMin;
                txt.resizeTextMaxSize           = (int)tmp.fontSizeMax;
                txt.fontSize                    = (int)tmp.fontSize;
                txt.text                        = tmp.text;
                txt.alignment                   = GetTextAnchor(tmp.alignment);
                txt.supportRichText             = tmp.richText;
                txt.raycastTarget               = tmp.raycastTarget;
                txt.horizontalOverflow          = GetTextWrappping(tmp.enableWordWrapping);
                txt.verticalOverflow            = GetTextOverflow(tmp.OverflowMode);
            }
            else if (txt == null)
            {
                txt = this.gameObject.AddComponent<Text>();
                txt.text = "New Text";
                var font = Resources.Load(_textDefaultFontPath, typeof(Font)) as Font;
                if (font != null) txt.font = font;
            }
        }

        /// <summary>
        /// TMP has more alignments than the nine matched here. Any other one, such as Justified,
        /// falls back to MiddleCenter, unlike the TopLeft fallback in the other direction.
        /// </summary>
        private TextAnchor GetTextAnchor(TextAlignmentOptions textAlignmentOption)
        {
            switch (textAlignmentOption)
            {
                case TextAlignmentOptions.TopLeft:      return TextAnchor.UpperLeft;
                case TextAlignmentOptions.Top:          return TextAnchor.UpperCenter;
                case TextAlignmentOptions.TopRight:     return TextAnchor.UpperRight;
                case TextAlignmentOptions.Left:         return TextAnchor.MiddleLeft;
                case TextAlignmentOptions.Center:       return TextAnchor.MiddleCenter;
                case TextAlignmentOptions.Right:        return TextAnchor.MiddleRight;
                case TextAlignmentOptions.BottomLeft:   return TextAnchor.LowerLeft;
                case TextAlignmentOptions.Bottom:       return TextAnchor.LowerCenter;
                case TextAlignmentOptions.BottomRight:  return TextAnchor.LowerRight;
            }

            return TextAnchor.MiddleCenter;
        }

        /// <summary>
        /// The switch matches exact values, so a combination with any extra flag (for example Bold
        /// plus Underline) is not matched and becomes Normal.
        /// </summary>
        private FontStyle GetTextFontSyles(FontStyles fontStyle)
        {
            switch (fontStyle)
            {
                case FontStyles.Normal:             return FontStyle.Normal;
                case FontStyles.Bold:               return FontStyle.Bold;
                case FontStyles.Italic:             return FontStyle.Italic;
                case FontStyles.Bold | FontStyles.Italic: return FontStyle.BoldAndItalic;
            }

            return FontStyle.Normal;
        }

        private HorizontalWrapMode GetTextWrappping(bool value)
        {
            // Enabled word wrapping becomes Wrap, and disabled becomes Overflow.
            return value ? HorizontalWrapMode.Wrap : HorizontalWrapMode.Overflow;
        }

        /// <summary>
        /// Only Truncate is kept. Other TMP modes, such as Ellipsis, become Overflow.
        /// </summary>
        private VerticalWrapMode GetTextOverflow(TextOverflowModes wrapMode)
        {
            switch (wrapMode)
            {
                case TextOverflowModes.Truncate:     return VerticalWrapMode.Truncate;
                case TextOverflowModes.Overflow:     return VerticalWrapMode.Overflow;
            }
            return VerticalWrapMode.Overflow;
        }
    }
}
