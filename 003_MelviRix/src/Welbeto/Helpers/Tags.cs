namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Colour and markup tags for chat and info panels.
    /// </summary>
    public static class Tags
    {
        public const string End = "</color>";
        public const string White = "<color=white>";
        public const string YellowStart = "<color=yellow>";
        public const string RedStart = "<color=red>";
        public const string BlueStart = "<color=blue>";
        public const string StartItalic = "<i>";
        public const string EndItalic = "</i>";
        public const string UStart = "<u>";
        public const string UEnd = "</u>";
        public const string Size30Start = "<size=30>";
        public const string Size30End = "</size>";
    }
}
