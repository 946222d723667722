// Stand-in for TextMesh Pro (TMPro): the text components with the members src/ sets. Nothing is drawn:
// TextMeshProUGUI is a UI graphic on a canvas (listed and hit like an Image), TextMeshPro a 3D text in the
// world that the host's screen listing prints with its position.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Where the text sits in its rectangle.</summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Center = 514
    }

    /// <summary>Styles of the text.</summary>
    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1
    }

    /// <summary>Base of TextMesh Pro's texts.</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        private string textValue = "";

        [SerializeField]
        private float fontSizeValue = 36f;

        [SerializeField]
        private TextAlignmentOptions alignmentValue = TextAlignmentOptions.TopLeft;

        [SerializeField]
        private FontStyles fontStyleValue = FontStyles.Normal;

        [SerializeField]
        private bool wordWrapping = true;

        [SerializeField]
        private bool richTextValue = true;

        /// <summary>The text shown (markup included as written).</summary>
        public virtual string text
        {
            get => textValue;
            set => textValue = value ?? "";
        }

        /// <summary>The font size in points.</summary>
        public float fontSize
        {
            get => fontSizeValue;
            set => fontSizeValue = value;
        }

        /// <summary>Where the text sits in its rectangle.</summary>
        public TextAlignmentOptions alignment
        {
            get => alignmentValue;
            set => alignmentValue = value;
        }

        /// <summary>Bold, italic and the other styles.</summary>
        public FontStyles fontStyle
        {
            get => fontStyleValue;
            set => fontStyleValue = value;
        }

        /// <summary>Whether long lines wrap.</summary>
        public bool enableWordWrapping
        {
            get => wordWrapping;
            set => wordWrapping = value;
        }

        /// <summary>Whether markup tags are read as markup.</summary>
        public bool richText
        {
            get => richTextValue;
            set => richTextValue = value;
        }

        /// <inheritdoc />
        public override string Describe() => $"Text \"{name}\" \"{OneLine(textValue)}\"{ColorText()} {FormatRect(screenRect)}";
    }

    /// <summary>A TextMesh Pro text on a UI canvas: a UI graphic.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>A TextMesh Pro text placed in the 3D world: not part of any canvas, not hit by the pointer.</summary>
    public class TextMeshPro : TMP_Text
    {
        internal override bool DrawsOnCanvas => false;

        /// <summary>Host: the 3D texts shown now (active, enabled, in the scene), in hierarchy order.</summary>
        public static new IReadOnlyList<TextMeshPro> AllVisible =>
            Engine.LiveObjects()
                .Where(g => g.transform.parent == null)
                .ToList()
                .SelectMany(Engine.Walk)
                .Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<TextMeshPro>())
                .Where(t => !t.destroyed && t.enabled)
                .ToList();

        /// <inheritdoc />
        public override string Describe()
        {
            var p = transform.position;
            return FormattableString.Invariant($"3D text \"{name}\" \"{OneLine(text)}\"") + ColorText() + FormattableString.Invariant($" at ({p.x:F2}, {p.y:F2}, {p.z:F2})");
        }
    }
}
