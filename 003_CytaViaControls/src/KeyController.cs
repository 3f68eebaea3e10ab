/*
 * Holds a static check of whether a key event came from the space bar.
 */
using System.Windows.Forms;

namespace CytaVia.Controls
{
    public class KeyController
    {
        public static bool IsSpace(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space)
                return true;
            else
                return false;
        }
    }
}
