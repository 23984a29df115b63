namespace TelveBex.CustomControls
{
    using System;
    using System.Windows.Forms;
    using System.Globalization;
    using TelveBex.Utility;


    /// <summary>
    /// A replacement for the NumericUpDown control to use instead of NumericUpDown 
    /// control for handling the Maximum and Minimum Value issue.
    /// </summary>
    public class CustNumericUpDown : NumericUpDown
    {
        public CustNumericUpDown() : base() { }

        /// <summary>
        /// Overridding this method to check for the Length of Altered text to be in
        /// acceptance with Maximum and Minimum values of NumericUpDown control.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        protected override void OnTextBoxTextChanged(object source, EventArgs e)
        {
            // Text is left as typed here; it is parsed and clamped to Minimum and Maximum
            // when the edit is validated, after focus leaves or Value is read.
            try
            {
                NumberFormatInfo numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;
                string decimalSeparator = numberFormatInfo.NumberDecimalSeparator;
                int offset = Text.IndexOf(decimalSeparator);

                // Holds ChangingText while Text is rewritten here, so the assignment to Text is
                // flagged as a programmatic change.
                this.ChangingText = true;
                bool isNumeric = false;

                if (offset != -1)
                {
                    // Counts the digits after the separator. For example, "12.345" with
                    // DecimalPlaces 2 has offset 2 and 3 digits after it, so it is cut to "12.34".
                    if ((Text.Length - offset - 1) > this.DecimalPlaces)
                    {
                        this.Text = Text.Substring(0, offset + this.DecimalPlaces + 1);
                    }
                    else
                    {
                        isNumeric = true;
                    }
                }
                else
                {
                    isNumeric = true;
                    // Without a separator the whole text counts as the integer part, so the length
                    // comparison below uses the full text length.
                    offset = Text.Length;
                }

                if (isNumeric)
                {
                    // Compares character counts, not values. If the integer part has more
                    // characters than Maximum.ToString(), or fewer than Minimum.ToString(), the
                    // text is redrawn from Value.
                    if (this.Maximum.ToString().Length < offset)
                    {
                        this.UpdateEditText();
                    }
                    else if (this.Minimum.ToString().Length > offset)
                    {
                        this.UpdateEditText();
                    }
                }
            }
            catch (Exception excep)
            {
                VelteviaException error = new VelteviaException(excep);
                error.TraceError();
            }
            finally
            {
                // Runs even when an exception is traced, so UserEdit is always set after this
                // handler and the typed text is validated later.
                this.UserEdit = true;
            }
        }
    }
}
