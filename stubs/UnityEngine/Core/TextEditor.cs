// Stand-in for the engine's TextEditor: selecting and copying text to the player's clipboard, kept in memory.
namespace UnityEngine
{
    public class TextEditor
    {
        static string clipboard = "";
        int selectionLength;

        public string text { get; set; } = "";

        public static string Clipboard
        {
            get { return clipboard; }
        }

        public void SelectAll()
        {
            selectionLength = text.Length;
        }

        public void Copy()
        {
            if (selectionLength > 0)
                clipboard = text.Substring(0, selectionLength);
        }
    }
}
