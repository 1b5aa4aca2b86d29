namespace Sellaro.Documents
{
    /// <summary>
    /// The values of TextElement.FontStyle.
    /// </summary>
    public static class FontStyleType
    {
        public const byte Regular = 0;
        public const byte Bold = 1;
        public const byte Italic = 2;
        public const byte BoldItalic = 3;
    }
}
