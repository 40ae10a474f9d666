namespace Eco.Welbeto.Helpers
{
    public partial class IO
    {
        private static class Display
        {
            /// <summary>
            /// Warns in the console that the folder holds config files of another, older type.
            /// </summary>
            public static void OldConfigLocWarning(string allowedExtension, string path)
            {
                // The path and the extension go in as format arguments, so each is localized on
                // its own before being put into the sentence.
                Errors.ErrorConsole(Textual.LocalizeFormat("{0} holds files that are not {1}: config files of an older version.", path, allowedExtension),
                    Textual.LocalizeStr("Move them out of this folder."));
            }
        }
    }
}
