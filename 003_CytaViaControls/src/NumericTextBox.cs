using System;
using System.Windows.Forms;

namespace CytaVia.Controls
{
    /// <summary>
    /// A number box with a label beside it in its parent, as TextLabelBox has.
    /// </summary>
    public class NumericTextBox : NumericUpDown
    {
        private AutoLabelBaseClass mAutoLabel = new AutoLabelBaseClass();

        public NumericTextBox()
        {
            // A row number must never be cut off by the range.
            Maximum = int.MaxValue;
        }

        protected override void InitLayout()
        {
            base.InitLayout();
            mAutoLabel.InitLayout(this.Parent, this);
        }

        public string TextLabel
        {
            get { return mAutoLabel.Label; }
            set { mAutoLabel.Label = value; }
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            this.Select(0, Text.Length);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Mono may leave typed text unparsed, so Value is read from it before Enter's handlers run.
            if (e.KeyCode == Keys.Return)
                ValidateEditText();
            base.OnKeyDown(e);
        }
    }
}
