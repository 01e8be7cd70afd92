namespace HelperApp
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxPath = new System.Windows.Forms.TextBox();
            this.buttonCheckCsv = new System.Windows.Forms.Button();
            this.buttonFixHeader = new System.Windows.Forms.Button();
            this.buttonConvert = new System.Windows.Forms.Button();
            this.textBoxResults = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBoxPath
            // 
            this.textBoxPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxPath.Location = new System.Drawing.Point(12, 12);
            this.textBoxPath.Name = "textBoxPath";
            this.textBoxPath.Size = new System.Drawing.Size(560, 20);
            this.textBoxPath.TabIndex = 0;
            // 
            // buttonCheckCsv
            // 
            this.buttonCheckCsv.Location = new System.Drawing.Point(12, 38);
            this.buttonCheckCsv.Name = "buttonCheckCsv";
            this.buttonCheckCsv.Size = new System.Drawing.Size(120, 23);
            this.buttonCheckCsv.TabIndex = 1;
            this.buttonCheckCsv.Text = "Check CSV";
            this.buttonCheckCsv.UseVisualStyleBackColor = true;
            this.buttonCheckCsv.Click += new System.EventHandler(this.buttonCheckCsv_Click);
            // 
            // buttonFixHeader
            // 
            this.buttonFixHeader.Location = new System.Drawing.Point(138, 38);
            this.buttonFixHeader.Name = "buttonFixHeader";
            this.buttonFixHeader.Size = new System.Drawing.Size(120, 23);
            this.buttonFixHeader.TabIndex = 2;
            this.buttonFixHeader.Text = "Fix Header";
            this.buttonFixHeader.UseVisualStyleBackColor = true;
            this.buttonFixHeader.Click += new System.EventHandler(this.buttonFixHeader_Click);
            // 
            // buttonConvert
            // 
            this.buttonConvert.Location = new System.Drawing.Point(264, 38);
            this.buttonConvert.Name = "buttonConvert";
            this.buttonConvert.Size = new System.Drawing.Size(120, 23);
            this.buttonConvert.TabIndex = 3;
            this.buttonConvert.Text = "Convert Settings";
            this.buttonConvert.UseVisualStyleBackColor = true;
            this.buttonConvert.Click += new System.EventHandler(this.buttonConvert_Click);
            // 
            // textBoxResults
            // 
            this.textBoxResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxResults.Location = new System.Drawing.Point(12, 67);
            this.textBoxResults.Multiline = true;
            this.textBoxResults.Name = "textBoxResults";
            this.textBoxResults.ReadOnly = true;
            this.textBoxResults.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxResults.Size = new System.Drawing.Size(560, 282);
            this.textBoxResults.TabIndex = 4;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 361);
            this.Controls.Add(this.textBoxResults);
            this.Controls.Add(this.buttonConvert);
            this.Controls.Add(this.buttonFixHeader);
            this.Controls.Add(this.buttonCheckCsv);
            this.Controls.Add(this.textBoxPath);
            this.Name = "Form1";
            this.Text = "HelperApp";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBoxPath;
        private System.Windows.Forms.Button buttonCheckCsv;
        private System.Windows.Forms.Button buttonFixHeader;
        private System.Windows.Forms.Button buttonConvert;
        private System.Windows.Forms.TextBox textBoxResults;
    }
}
