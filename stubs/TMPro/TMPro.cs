// Stand-in for the TextMeshPro package: text, dropdown and input-field components that keep their
// values and raise their events. Nothing is laid out or drawn; link hit tests spread the text's
// characters evenly over its rectangle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    [Flags] public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, UpperCase = 16 }
    public enum TextAlignmentOptions
    {
        TopLeft = 257, TopRight = 260, TopJustified = 264,
        Center = 514
    }

    public class TMP_FontAsset : ScriptableObject { }
    public static class TMP_Settings { public static TMP_FontAsset defaultFontAsset { get; set; } }

    public struct TMP_LinkInfo
    {
        public int linkTextfirstCharacterIndex, linkTextLength;
        internal string id;
        public string GetLinkID() => id;
    }
    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public int characterCount;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        string textValue = "";
        public virtual string text { get => textValue; set => textValue = value ?? ""; }
        public void SetText(string sourceText) => text = sourceText;
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36;
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
        public Material fontMaterial { get; set; } = new Material();
        /// <summary>Lines of the text at 1.2 × the font size each (nothing is laid out).</summary>
        public float preferredHeight => string.IsNullOrEmpty(text) ? 0 : text.Split('\n').Length * fontSize * 1.2f;
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public float lineSpacing { get; set; }
        public float wordWrappingRatios { get; set; } = 0.4f;
        public bool enableKerning { get; set; } = true;
        /// <summary>
        /// Rebuilt from the text on every read here, counting only characters outside tags and
        /// taking link tags as links; TextMeshPro fills textInfo when it generates the text's mesh.
        /// </summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                var links = new List<TMP_LinkInfo>();
                int visible = 0;
                foreach (Match m in Regex.Matches(text, "<[^>]*>|[^<]+"))
                {
                    var open = Regex.Match(m.Value, "^<link=\"?([^\">]*)\"?>$");
                    if (open.Success) links.Add(new TMP_LinkInfo { id = open.Groups[1].Value, linkTextfirstCharacterIndex = visible });
                    else if (m.Value == "</link>" && links.Count > 0) { var l = links[^1]; l.linkTextLength = visible - l.linkTextfirstCharacterIndex; links[^1] = l; }
                    else if (!m.Value.StartsWith("<")) visible += m.Value.Length;
                }
                return new TMP_TextInfo { linkInfo = links.ToArray(), characterCount = visible };
            }
        }
    }
    public class TextMeshProUGUI : TMP_Text { }
    /// <summary>A world-space text: drawn by a mesh renderer of its own.</summary>
    public class TextMeshPro : TMP_Text
    {
        public Renderer renderer => GetComponent<MeshRenderer>() ?? gameObject.AddComponent<MeshRenderer>();
    }

    public static class TMP_TextUtilities
    {
        /// <summary>Index of the link under the position, or -1: characters are spread evenly over the text's rectangle on one line.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            var rt = text.rectTransform;
            if (rt == null || !RectTransformUtility.RectangleContainsScreenPoint(rt, position, camera)) return -1;
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            var info = text.textInfo;
            if (info.characterCount == 0) return -1;
            float width = corners[2].x - corners[0].x;
            int ch = width <= 0 ? 0 : Mathf.FloorToInt((position.x - corners[0].x) / width * info.characterCount);
            for (int i = 0; i < info.linkInfo.Length; i++)
            {
                var l = info.linkInfo[i];
                if (ch >= l.linkTextfirstCharacterIndex && ch < l.linkTextfirstCharacterIndex + l.linkTextLength) return i;
            }
            return -1;
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable] public class OptionData { public string text; public OptionData() { } public OptionData(string text) { this.text = text; } }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public TMP_Text captionText { get; set; }
        int v;
        public int value { get => v; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);
        void Set(int nv, bool notify)
        {
            nv = options.Count == 0 ? 0 : Mathf.Clamp(nv, 0, options.Count - 1);
            if (nv == v) return;
            v = nv;
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(nv);
        }
        public void ClearOptions() { options.Clear(); v = 0; RefreshShownValue(); }
        public void AddOptions(List<string> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void RefreshShownValue() { if (captionText != null) captionText.text = options.Count > v ? options[v].text : ""; }
    }
    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class OnChangeEvent : UnityEngine.Events.UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEngine.Events.UnityEvent<string> { }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        /// <summary>
        /// Only stored here: typed text is neither checked nor masked by it, unlike TextMeshPro,
        /// where for example Password shows asterisks.
        /// </summary>
        public ContentType contentType { get; set; }
        /// <summary>
        /// Does nothing here; in TextMeshPro it updates the field's label text at once.
        /// </summary>
        public void ForceLabelUpdate() { }
        /// <summary>The user leaves the field (stand-in call).</summary>
        public void EndEdit() => onEndEdit.Invoke(textValue);
        public Graphic placeholder { get; set; }
        string textValue = "";
        public string text { get => textValue; set { string v = value ?? ""; if (v == textValue) return; textValue = v; onValueChanged.Invoke(v); } }
        public void SetTextWithoutNotify(string input) => textValue = input ?? "";
    }
}
