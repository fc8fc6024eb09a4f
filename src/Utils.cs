/*
 * Two standalone helpers: a check on whether a file can be opened exclusively, and a conversion of
 * a packed integer colour to an HTML colour string.
 */
using System.Drawing;
using System.IO;

namespace WM_SportQuantum
{
    internal class Utils
    {
        public static bool IsFileLocked(string filePath)
        {
            // Opening with FileShare.None fails with an IOException while another handle is open;
            // a missing file also raises an IOException subtype and reports true.
            try
            {
                using (var stream = File.Open(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    stream.Close();
                }
            }
            catch (IOException)
            {
                return true;
            }
            return false;
        }

        public static string VB6ColorToHTMLColor(int vb6Color)
        {
            if (vb6Color < 0)
                return ColorTranslator.ToHtml(Color.Black);

            // Red sits in the low byte and blue in the third; the top byte is ignored. Example:
            // 255 gives red 255, green 0, blue 0, which is "#FF0000".
            int r = vb6Color & 0xFF;
            int g = (vb6Color >> 8) & 0xFF;
            int b = (vb6Color >> 16) & 0xFF;

            return ColorTranslator.ToHtml(Color.FromArgb(r, g, b));
        }
    }
}
