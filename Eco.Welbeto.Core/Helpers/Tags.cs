namespace Eco.Welbeto.Helpers
{
    /// <summary>
    /// Colour and markup tags for chat and info panels: the names the Player Manager uses for <see cref="Textual.Formatters"/>.
    /// </summary>
    public static class Tags
    {
        /// <summary>
        /// These are aliases of the Formatters constants, so changing a value there changes it
        /// here. Each Start tag needs its matching End.
        /// </summary>
        public const string End = Textual.Formatters.colOff;
        public const string White = Textual.Formatters.colWh;
        public const string YellowStart = Textual.Formatters.colYel;
        public const string RedStart = Textual.Formatters.colRed;
        public const string BlueStart = Textual.Formatters.colBlu;
        public const string StartItalic = Textual.Formatters.formIt;
        public const string EndItalic = Textual.Formatters.formItOff;
        public const string UStart = Textual.Formatters.formUn;
        public const string UEnd = Textual.Formatters.FormUnEnd;
        /// <summary>
        /// This has no Formatters counterpart. It is closed by the generic size end tag.
        /// </summary>
        public const string Size30Start = "<size=30>";
        public const string Size30End = Textual.Formatters.sizeOff;
    }
}
