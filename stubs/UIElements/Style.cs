// Stand-in for UnityEngine.UIElements inline styles (Unity UI Toolkit): IStyle and the StyleEnum/StyleColor values.
using System;

namespace UnityEngine.UIElements
{
    /// <summary>
    /// Unity's StyleKeyword also has Auto, None and Initial; only Undefined and Null exist here.
    /// </summary>
    public enum StyleKeyword
    {
        Undefined,
        Null
    }

    public enum DisplayStyle
    {
        Flex,
        None
    }

    public enum Visibility
    {
        Visible,
        Hidden
    }

    /// <summary>
    /// Unity's IStyle has many more properties; this one carries only display, visibility and
    /// color.
    /// </summary>
    public interface IStyle
    {
        StyleEnum<DisplayStyle> display { get; set; }
        StyleEnum<Visibility> visibility { get; set; }
        StyleColor color { get; set; }
    }

    internal class InlineStyle : IStyle
    {
        public StyleEnum<DisplayStyle> display { get; set; } = StyleKeyword.Null;
        public StyleEnum<Visibility> visibility { get; set; } = StyleKeyword.Null;
        public StyleColor color { get; set; } = StyleKeyword.Null;
    }

    public struct StyleEnum<T> where T : struct, IConvertible
    {
        public T value;
        public StyleKeyword keyword;

        public StyleEnum(T v)
        {
            value = v;
            keyword = StyleKeyword.Undefined;
        }

        public StyleEnum(StyleKeyword keyword)
        {
            value = default;
            this.keyword = keyword;
        }

        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
        public static implicit operator StyleEnum<T>(StyleKeyword keyword) => new StyleEnum<T>(keyword);

        public static bool operator ==(StyleEnum<T> lhs, StyleEnum<T> rhs)
        {
            return lhs.keyword == rhs.keyword && lhs.value.Equals(rhs.value);
        }

        public static bool operator !=(StyleEnum<T> lhs, StyleEnum<T> rhs) => !(lhs == rhs);
    }

    public struct StyleColor
    {
        public Color value;
        public StyleKeyword keyword;

        public StyleColor(Color v)
        {
            value = v;
            keyword = StyleKeyword.Undefined;
        }

        public StyleColor(StyleKeyword keyword)
        {
            value = default;
            this.keyword = keyword;
        }

        public static implicit operator StyleColor(Color v) => new StyleColor(v);
        public static implicit operator StyleColor(StyleKeyword keyword) => new StyleColor(keyword);
    }
}
