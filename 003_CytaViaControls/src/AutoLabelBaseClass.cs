using System;
using System.Drawing;
using System.Windows.Forms;

namespace CytaVia.Controls
{
    /// <summary>
    /// Puts a label with the given text in the parent, just left of the control it describes.
    /// </summary>
    public class AutoLabelBaseClass
    {
        private string mLabel;
        private Label mLabelControl;
        private Control mControl;

        /// <summary>
        /// A text set once the control has a parent shows at once.
        /// </summary>
        public string Label
        {
            get { return mLabel; }
            set
            {
                mLabel = value;
                if (mControl != null)
                    InitLayout(mControl.Parent, mControl);
            }
        }

        public void InitLayout(Control parent, Control control)
        {
            mControl = control;
            if (mLabelControl != null)
            {
                mLabelControl.Dispose();
                mLabelControl = null;
            }
            if (parent == null || string.IsNullOrEmpty(mLabel))
                return;

            mLabelControl = new Label();
            mLabelControl.AutoSize = true;
            mLabelControl.Text = mLabel;
            parent.Controls.Add(mLabelControl);
            mLabelControl.Location = new Point(Math.Max(0, control.Left - mLabelControl.PreferredWidth), control.Top + 3);
        }
    }
}
