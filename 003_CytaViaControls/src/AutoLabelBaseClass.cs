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

            // The label fills the room the layout leaves left of the control.
            mLabelControl = new Label();
            mLabelControl.Text = mLabel;
            mLabelControl.TextAlign = ContentAlignment.MiddleRight;
            mLabelControl.Bounds = new Rectangle(0, control.Top, control.Left, control.Height);
            parent.Controls.Add(mLabelControl);
        }
    }
}
