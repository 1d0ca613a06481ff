namespace MainProg {
    // 0 Selected 
    // 1 In order
    // 2 Not in order
    // 3 warn
    // 4 Rotate1
    // 5 Rotate2
    // 6 Rotate3
    // 7 Rotate4
    // 8 Rotate5
    // 9 Rotate6
    // 10 Rotate7
    // 11 Rotate8

    partial class FormReadyToInstall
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormReadyToInstall));
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonStartAction = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.labelReadyToInstallTheSelectedApplications = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.textBoxStatusInstall = new System.Windows.Forms.TextBox();
            this.backgroundWorkerReadyToInstall = new System.ComponentModel.BackgroundWorker();
            this.bufferedTreeViewProductsToInstallStatus = new MainProg.BufferedTreeView();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonBack
            // 
            this.buttonBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBack.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonBack.Location = new System.Drawing.Point(225, 310);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new System.Drawing.Size(75, 28);
            this.buttonBack.TabIndex = 3;
            this.buttonBack.Text = "< Back";
            this.buttonBack.UseVisualStyleBackColor = true;
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonCancel.Location = new System.Drawing.Point(409, 310);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 28);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonStartAction
            // 
            this.buttonStartAction.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStartAction.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonStartAction.Location = new System.Drawing.Point(306, 310);
            this.buttonStartAction.Name = "buttonStartAction";
            this.buttonStartAction.Size = new System.Drawing.Size(97, 28);
            this.buttonStartAction.TabIndex = 1;
            this.buttonStartAction.Text = "Start";
            this.buttonStartAction.UseVisualStyleBackColor = true;
            this.buttonStartAction.Click += new System.EventHandler(this.buttonStartAction_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::MainProg.Properties.Resources.IsDialogBannerOBBEBEX;            
            this.pictureBox1.InitialImage = null;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(499, 59);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            // 
            // labelReadyToInstallTheSelectedApplications
            // 
            this.labelReadyToInstallTheSelectedApplications.BackColor = System.Drawing.SystemColors.Window;
            this.labelReadyToInstallTheSelectedApplications.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelReadyToInstallTheSelectedApplications.Location = new System.Drawing.Point(15, 13);
            this.labelReadyToInstallTheSelectedApplications.Name = "labelReadyToInstallTheSelectedApplications";
            this.labelReadyToInstallTheSelectedApplications.Size = new System.Drawing.Size(390, 25);
            this.labelReadyToInstallTheSelectedApplications.TabIndex = 5;
            this.labelReadyToInstallTheSelectedApplications.Text = "Ready to install the selected applications";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Selected.ico");
            this.imageList1.Images.SetKeyName(1, "In order.ico");
            this.imageList1.Images.SetKeyName(2, "Not in order.ico");
            this.imageList1.Images.SetKeyName(3, "warn.ico");
            this.imageList1.Images.SetKeyName(4, "Rotate1.ico");
            this.imageList1.Images.SetKeyName(5, "Rotate2.ico");
            this.imageList1.Images.SetKeyName(6, "Rotate3.ico");
            this.imageList1.Images.SetKeyName(7, "Rotate4.ico");
            this.imageList1.Images.SetKeyName(8, "Rotate5.ico");
            this.imageList1.Images.SetKeyName(9, "Rotate6.ico");
            this.imageList1.Images.SetKeyName(10, "Rotate7.ico");
            this.imageList1.Images.SetKeyName(11, "Rotate8.ico");
            this.imageList1.Images.SetKeyName(12, "");
            this.imageList1.Images.SetKeyName(13, "");
            // 
            // textBoxStatusInstall
            // 
            this.textBoxStatusInstall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxStatusInstall.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxStatusInstall.BorderStyle = System.Windows.Forms.BorderStyle.None;            
            this.textBoxStatusInstall.Location = new System.Drawing.Point(9, 262);
            this.textBoxStatusInstall.Multiline = true;
            this.textBoxStatusInstall.Name = "textBoxStatusInstall";
            this.textBoxStatusInstall.Size = new System.Drawing.Size(475, 42);
            this.textBoxStatusInstall.TabIndex = 13;
            // 
            // backgroundWorkerReadyToInstall
            // 
            this.backgroundWorkerReadyToInstall.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerReadyToInstall_DoWork);
            this.backgroundWorkerReadyToInstall.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerReadyToInstall_RunWorkerCompleted);
            // 
            // bufferedTreeViewProductsToInstallStatus
            // 
            this.bufferedTreeViewProductsToInstallStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));            
            this.bufferedTreeViewProductsToInstallStatus.BackColor = System.Drawing.SystemColors.Control;
            this.bufferedTreeViewProductsToInstallStatus.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.bufferedTreeViewProductsToInstallStatus.Location = new System.Drawing.Point(27, 78);
            this.bufferedTreeViewProductsToInstallStatus.Name = "bufferedTreeViewProductsToInstallStatus";
            this.bufferedTreeViewProductsToInstallStatus.ShowLines = false;
            this.bufferedTreeViewProductsToInstallStatus.Size = new System.Drawing.Size(439, 178);
            this.bufferedTreeViewProductsToInstallStatus.StateImageList = this.imageList1;
            this.bufferedTreeViewProductsToInstallStatus.TabIndex = 14;
            this.bufferedTreeViewProductsToInstallStatus.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.bufferedTreeViewProductsToInstallStatus_AfterCheck);
            // 
            // FormReadyToInstall
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(499, 343);
            this.Controls.Add(this.bufferedTreeViewProductsToInstallStatus);
            this.Controls.Add(this.textBoxStatusInstall);
            this.Controls.Add(this.labelReadyToInstallTheSelectedApplications);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonStartAction);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(515, 995);
            this.MinimumSize = new System.Drawing.Size(515, 375);
            this.Name = "FormReadyToInstall";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "MELVENIX - Software Installer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormReadyToInstall_FormClosing);
            this.Load += new System.EventHandler(this.FormReadyToInstall_Load);
            this.Shown += new System.EventHandler(this.FormReadyToInstall_Shown);
            this.Enter += new System.EventHandler(this.FormReadyToInstall_Enter);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Button buttonBack;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label labelReadyToInstallTheSelectedApplications;
        private System.Windows.Forms.ImageList imageList1;
        public System.Windows.Forms.TextBox textBoxStatusInstall;
        private BufferedTreeView bufferedTreeViewProductsToInstallStatus;
        private System.ComponentModel.BackgroundWorker backgroundWorkerReadyToInstall;
        internal System.Windows.Forms.Button buttonStartAction;
    }
}
