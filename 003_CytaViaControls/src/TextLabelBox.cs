using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace CytaVia.Controls
{
    /// <summary>
    /// the text box show label string in the textbox before input the data.
    /// </summary>
    public class TextLabelBox : TextBox
    {
        private AutoLabelBaseClass mAutoLabel;
        private IContainer components = null;        
        
        public TextLabelBox()
        {            
            // Must run before anything uses the components container that Dispose releases.
            InitializeComponent();

            mAutoLabel = new AutoLabelBaseClass();
        }

        /// <summary>
        /// The label is placed here rather than in the constructor because Parent is only known
        /// once the control is laid out in its container.
        /// </summary>
        protected override void InitLayout()
        {
            base.InitLayout();

            // label.
            mAutoLabel.InitLayout(this.Parent, this);
        }        
         
        /// <summary>
        /// the string show in the textbox     
        /// </summary>
        public string TextLabel
        {
            get { return mAutoLabel.Label; }
            set { mAutoLabel.Label = value; }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Selects up to the first 50 characters so typing on entry replaces existing text;
            // longer text stays partly unselected.
            this.Select(0, 50);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
