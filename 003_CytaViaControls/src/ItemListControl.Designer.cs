namespace CytaVia.Controls
{
    partial class ItemListControl
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary> 
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.mainLayout = new System.Windows.Forms.TableLayoutPanel();
            this.mTopPanel = new System.Windows.Forms.Panel();
            this.mSelectedTextBox = new CytaVia.Controls.NumericTextBox();
            this.mPymTextBox = new CytaVia.Controls.TextLabelBox();
            this.mMainPanel = new System.Windows.Forms.Panel();
            this.mainLayout.SuspendLayout();
            this.mTopPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mSelectedTextBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mainLayout
            // 
            this.mainLayout.ColumnCount = 1;
            this.mainLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainLayout.Controls.Add(this.mTopPanel, 0, 0);
            this.mainLayout.Controls.Add(this.mMainPanel, 0, 1);
            this.mainLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainLayout.Location = new System.Drawing.Point(0, 0);
            this.mainLayout.Name = "mainLayout";
            this.mainLayout.RowCount = 2;
            this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.mainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainLayout.Size = new System.Drawing.Size(358, 287);
            this.mainLayout.TabIndex = 0;
            this.mainLayout.Enter += new System.EventHandler(this.mainLayout_Enter);
            // 
            // mTopPanel
            // 
            this.mTopPanel.Controls.Add(this.mSelectedTextBox);
            this.mTopPanel.Controls.Add(this.mPymTextBox);
            this.mTopPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mTopPanel.Location = new System.Drawing.Point(3, 3);
            this.mTopPanel.Name = "mTopPanel";
            this.mTopPanel.Size = new System.Drawing.Size(352, 28);
            this.mTopPanel.TabIndex = 0;
            // 
            // mSelectedTextBox
            // 
            this.mSelectedTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mSelectedTextBox.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.mSelectedTextBox.Location = new System.Drawing.Point(184, 4);
            this.mSelectedTextBox.Name = "mSelectedTextBox";
            this.mSelectedTextBox.Size = new System.Drawing.Size(49, 21);
            this.mSelectedTextBox.TabIndex = 1;
            this.mSelectedTextBox.TextLabel = null;
            this.mSelectedTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mSelectedTextBox_KeyDown);
            // 
            // mPymTextBox
            // 
            this.mPymTextBox.Location = new System.Drawing.Point(64, 4);
            this.mPymTextBox.Name = "mPymTextBox";
            this.mPymTextBox.Size = new System.Drawing.Size(114, 21);
            this.mPymTextBox.TabIndex = 0;
            this.mPymTextBox.TextLabel = "拼音码";
            this.mPymTextBox.TextChanged += new System.EventHandler(this.mPymTextBox_TextChanged);
            this.mPymTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mPymTextBox_KeyDown);
            // 
            // mMainPanel
            // 
            this.mMainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mMainPanel.Location = new System.Drawing.Point(3, 37);
            this.mMainPanel.Name = "mMainPanel";
            this.mMainPanel.Size = new System.Drawing.Size(352, 247);
            this.mMainPanel.TabIndex = 1;
            // 
            // ItemListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainLayout);
            this.Name = "ItemListControl";
            this.Size = new System.Drawing.Size(358, 287);
            this.mainLayout.ResumeLayout(false);
            this.mTopPanel.ResumeLayout(false);
            this.mTopPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mSelectedTextBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel mainLayout;
        private System.Windows.Forms.Panel mTopPanel;
        private TextLabelBox mPymTextBox;
        private NumericTextBox mSelectedTextBox;
        private System.Windows.Forms.Panel mMainPanel;

    }
}
