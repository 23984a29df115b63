// ***************************************************************
//     Class acts a key press event checker and
//     verifier.
// ***************************************************************

using System;
using System.Windows.Forms;

namespace TelveBex.Utility
{
    public class KeyPressed
    {
        public KeyPressed() { }

        /// <summary>
        /// Verifies that the letters entered in the text box are legally
        /// valid numbers for page dimensions.
        /// </summary>
        /// <param name="sender">called number</param>
        /// <param name="e">event call</param>
        public void CheckInput_KeyPress(object sender, KeyPressEventArgs e)
        {
            char key = e.KeyChar;

            if ((key >= '0' && key <= '9') ||
                (key == '.') ||
                (key == Convert.ToChar(8)))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }
    }
}
