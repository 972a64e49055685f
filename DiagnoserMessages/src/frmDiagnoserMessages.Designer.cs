namespace DiagnoserMessages
{
    partial class frmDiagnoserMessages
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlBackground = new DiagnoserMessages.GradientPanel();
            this.picMessageType = new System.Windows.Forms.PictureBox();
            this.lblMessage = new System.Windows.Forms.Label();
            this.tmrShow = new System.Windows.Forms.Timer(this.components);
            this.pnlBackground.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picMessageType)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlBackground
            // 
            this.pnlBackground.Angle = 90F;
            this.pnlBackground.BottomColor = System.Drawing.Color.FromArgb(0, 84, 147);
            this.pnlBackground.Controls.Add(this.picMessageType);
            this.pnlBackground.Controls.Add(this.lblMessage);
            this.pnlBackground.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBackground.Location = new System.Drawing.Point(0, 0);
            this.pnlBackground.Name = "pnlBackground";
            this.pnlBackground.Size = new System.Drawing.Size(360, 100);
            this.pnlBackground.TabIndex = 0;
            this.pnlBackground.TopColor = System.Drawing.Color.FromArgb(0, 150, 214);
            // 
            // picMessageType
            // 
            this.picMessageType.BackColor = System.Drawing.Color.Transparent;
            this.picMessageType.Location = new System.Drawing.Point(16, 26);
            this.picMessageType.Name = "picMessageType";
            this.picMessageType.Size = new System.Drawing.Size(48, 48);
            this.picMessageType.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picMessageType.TabIndex = 0;
            this.picMessageType.TabStop = false;
            // 
            // lblMessage
            // 
            this.lblMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.lblMessage.ForeColor = System.Drawing.Color.White;
            this.lblMessage.Location = new System.Drawing.Point(76, 10);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(272, 80);
            this.lblMessage.TabIndex = 1;
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tmrShow
            // 
            this.tmrShow.Tick += new System.EventHandler(this.tmrShow_Tick);
            // 
            // frmDiagnoserMessages
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 100);
            this.Controls.Add(this.pnlBackground);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmDiagnoserMessages";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "DiagnoserMessages";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.frmDiagnoserMessages_Load);
            this.pnlBackground.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picMessageType)).EndInit();
            this.ResumeLayout(false);
        }

        private DiagnoserMessages.GradientPanel pnlBackground;
        private System.Windows.Forms.PictureBox picMessageType;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Timer tmrShow;
    }
}
