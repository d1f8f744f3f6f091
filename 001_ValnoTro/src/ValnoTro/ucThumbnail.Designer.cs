namespace ValnoTro
{
    partial class ucThumbnail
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.Pic_Image = new DevExpress.XtraEditors.PictureEdit();
            this.Chk_Acquire = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.Pic_Image.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Chk_Acquire.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // Pic_Image
            // 
            this.Pic_Image.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Pic_Image.Location = new System.Drawing.Point(0, 20);
            this.Pic_Image.Name = "Pic_Image";
            this.Pic_Image.Properties.AllowFocused = false;
            this.Pic_Image.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.Pic_Image.Properties.NullText = " ";
            this.Pic_Image.Properties.ReadOnly = true;
            this.Pic_Image.Properties.ShowMenu = false;
            this.Pic_Image.Properties.ShowZoomSubMenu = DevExpress.Utils.DefaultBoolean.False;
            this.Pic_Image.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
            this.Pic_Image.Size = new System.Drawing.Size(80, 80);
            this.Pic_Image.TabIndex = 0;
            // 
            // Chk_Acquire
            // 
            this.Chk_Acquire.Dock = System.Windows.Forms.DockStyle.Top;
            this.Chk_Acquire.EditValue = true;
            this.Chk_Acquire.Location = new System.Drawing.Point(0, 0);
            this.Chk_Acquire.Name = "Chk_Acquire";
            this.Chk_Acquire.Properties.AllowFocused = false;
            this.Chk_Acquire.Properties.AutoHeight = false;
            this.Chk_Acquire.Properties.Caption = "";
            this.Chk_Acquire.Size = new System.Drawing.Size(80, 20);
            this.Chk_Acquire.TabIndex = 1;
            this.Chk_Acquire.CheckedChanged += new System.EventHandler(this.Chk_Acquire_CheckedChanged);
            // 
            // ucThumbnail
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.Pic_Image);
            this.Controls.Add(this.Chk_Acquire);
            this.Name = "ucThumbnail";
            this.Size = new System.Drawing.Size(80, 100);
            this.Load += new System.EventHandler(this.ucThumbnail_Load);
            ((System.ComponentModel.ISupportInitialize)(this.Pic_Image.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Chk_Acquire.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.PictureEdit Pic_Image;
        private DevExpress.XtraEditors.CheckEdit Chk_Acquire;
    }
}
