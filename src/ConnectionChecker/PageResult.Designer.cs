namespace ConnectionChecker {
	partial class PageResult {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageResult));
			System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Node0");
			System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Node1");
			this.lblLocalConnection = new System.Windows.Forms.Label();
			this.treeImages = new System.Windows.Forms.ImageList(this.components);
			this.pictureLocalConnectionType = new System.Windows.Forms.PictureBox();
			this.pictureLocalConnection = new System.Windows.Forms.PictureBox();
			this.lblActiveNic = new System.Windows.Forms.Label();
			this.lblLocalConnectionInfo = new System.Windows.Forms.Label();
			this.lblMisaLioConnectivity = new System.Windows.Forms.Label();
			this.pictureMisaLioConnectivity = new System.Windows.Forms.PictureBox();
			this.treeMisaLio = new System.Windows.Forms.TreeView();
			this.lblConclusion = new System.Windows.Forms.Label();
			this.linkLogFile = new System.Windows.Forms.LinkLabel();
			this.lblLogfile = new System.Windows.Forms.Label();
			this.linkToSupportWebsite = new System.Windows.Forms.LinkLabel();
			this.linkLatestVersion = new System.Windows.Forms.LinkLabel();
			((System.ComponentModel.ISupportInitialize)(this.pictureLocalConnectionType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureLocalConnection)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureMisaLioConnectivity)).BeginInit();
			this.SuspendLayout();
			// 
			// lblLocalConnection
			// 
			this.lblLocalConnection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.lblLocalConnection.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblLocalConnection.Location = new System.Drawing.Point(86, 21);
			this.lblLocalConnection.Name = "lblLocalConnection";
			this.lblLocalConnection.Size = new System.Drawing.Size(463, 48);
			this.lblLocalConnection.TabIndex = 3;
			this.lblLocalConnection.Text = "Local Connection";
			this.lblLocalConnection.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// treeImages
			// 
			this.treeImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeImages.ImageStream")));
			this.treeImages.TransparentColor = System.Drawing.Color.Transparent;
			this.treeImages.Images.SetKeyName(0, "RightArrow16.png");
			this.treeImages.Images.SetKeyName(1, "green16.png");
			this.treeImages.Images.SetKeyName(2, "fail16.png");
			this.treeImages.Images.SetKeyName(3, "wifi16.png");
			this.treeImages.Images.SetKeyName(4, "ethernet16.png");
			this.treeImages.Images.SetKeyName(5, "warning16.png");
			// 
			// pictureLocalConnectionType
			// 
			this.pictureLocalConnectionType.Image = global::ConnectionChecker.Properties.Resources.ethernet16;
			this.pictureLocalConnectionType.Location = new System.Drawing.Point(74, 71);
			this.pictureLocalConnectionType.Margin = new System.Windows.Forms.Padding(2);
			this.pictureLocalConnectionType.Name = "pictureLocalConnectionType";
			this.pictureLocalConnectionType.Size = new System.Drawing.Size(16, 16);
			this.pictureLocalConnectionType.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureLocalConnectionType.TabIndex = 4;
			this.pictureLocalConnectionType.TabStop = false;
			// 
			// pictureLocalConnection
			// 
			this.pictureLocalConnection.Image = global::ConnectionChecker.Properties.Resources.green32;
			this.pictureLocalConnection.InitialImage = null;
			this.pictureLocalConnection.Location = new System.Drawing.Point(37, 28);
			this.pictureLocalConnection.Name = "pictureLocalConnection";
			this.pictureLocalConnection.Size = new System.Drawing.Size(40, 40);
			this.pictureLocalConnection.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureLocalConnection.TabIndex = 2;
			this.pictureLocalConnection.TabStop = false;
			// 
			// lblActiveNic
			// 
			this.lblActiveNic.AutoSize = true;
			this.lblActiveNic.Location = new System.Drawing.Point(89, 71);
			this.lblActiveNic.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.lblActiveNic.Name = "lblActiveNic";
			this.lblActiveNic.Size = new System.Drawing.Size(145, 13);
			this.lblActiveNic.TabIndex = 5;
			this.lblActiveNic.Text = "Active Network Interface: {0}";
			// 
			// lblLocalConnectionInfo
			// 
			this.lblLocalConnectionInfo.AutoSize = true;
			this.lblLocalConnectionInfo.Location = new System.Drawing.Point(89, 92);
			this.lblLocalConnectionInfo.Name = "lblLocalConnectionInfo";
			this.lblLocalConnectionInfo.Size = new System.Drawing.Size(293, 13);
			this.lblLocalConnectionInfo.TabIndex = 6;
			this.lblLocalConnectionInfo.Text = "Please check your cable or WiFi connection to the network. ";
			// 
			// lblMisaLioConnectivity
			// 
			this.lblMisaLioConnectivity.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.lblMisaLioConnectivity.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblMisaLioConnectivity.Location = new System.Drawing.Point(83, 192);
			this.lblMisaLioConnectivity.Name = "lblMisaLioConnectivity";
			this.lblMisaLioConnectivity.Size = new System.Drawing.Size(463, 48);
			this.lblMisaLioConnectivity.TabIndex = 8;
			this.lblMisaLioConnectivity.Text = "MisaLio Connectivity";
			this.lblMisaLioConnectivity.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pictureMisaLioConnectivity
			// 
			this.pictureMisaLioConnectivity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.pictureMisaLioConnectivity.Image = global::ConnectionChecker.Properties.Resources.green32;
			this.pictureMisaLioConnectivity.InitialImage = null;
			this.pictureMisaLioConnectivity.Location = new System.Drawing.Point(34, 200);
			this.pictureMisaLioConnectivity.Name = "pictureMisaLioConnectivity";
			this.pictureMisaLioConnectivity.Size = new System.Drawing.Size(40, 40);
			this.pictureMisaLioConnectivity.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureMisaLioConnectivity.TabIndex = 7;
			this.pictureMisaLioConnectivity.TabStop = false;
			// 
			// treeMisaLio
			// 
			this.treeMisaLio.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.treeMisaLio.BackColor = System.Drawing.SystemColors.Control;
			this.treeMisaLio.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeMisaLio.HideSelection = false;
			this.treeMisaLio.ImageIndex = 0;
			this.treeMisaLio.ImageList = this.treeImages;
			this.treeMisaLio.Location = new System.Drawing.Point(58, 246);
			this.treeMisaLio.Name = "treeMisaLio";
			treeNode1.Name = "Node0";
			treeNode1.Text = "Node0";
			treeNode2.Name = "Node1";
			treeNode2.Text = "Node1";
			this.treeMisaLio.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2});
			this.treeMisaLio.SelectedImageIndex = 0;
			this.treeMisaLio.ShowLines = false;
			this.treeMisaLio.Size = new System.Drawing.Size(471, 146);
			this.treeMisaLio.TabIndex = 9;
			// 
			// lblConclusion
			// 
			this.lblConclusion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.lblConclusion.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblConclusion.Location = new System.Drawing.Point(66, 360);
			this.lblConclusion.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.lblConclusion.Name = "lblConclusion";
			this.lblConclusion.Size = new System.Drawing.Size(468, 53);
			this.lblConclusion.TabIndex = 10;
			this.lblConclusion.Text = "The conclusion of the test comes here.";
			// 
			// linkLogFile
			// 
			this.linkLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.linkLogFile.AutoSize = true;
			this.linkLogFile.Location = new System.Drawing.Point(69, 450);
			this.linkLogFile.Name = "linkLogFile";
			this.linkLogFile.Size = new System.Drawing.Size(124, 13);
			this.linkLogFile.TabIndex = 12;
			this.linkLogFile.TabStop = true;
			this.linkLogFile.Text = "log file name comes here";
			this.linkLogFile.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLogFile_LinkClicked);
			// 
			// lblLogfile
			// 
			this.lblLogfile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblLogfile.AutoSize = true;
			this.lblLogfile.Location = new System.Drawing.Point(66, 435);
			this.lblLogfile.Name = "lblLogfile";
			this.lblLogfile.Size = new System.Drawing.Size(284, 13);
			this.lblLogfile.TabIndex = 11;
			this.lblLogfile.Text = "A log file containing all details of this test was created here:";
			// 
			// linkToSupportWebsite
			// 
			this.linkToSupportWebsite.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.linkToSupportWebsite.AutoSize = true;
			this.linkToSupportWebsite.Location = new System.Drawing.Point(290, 409);
			this.linkToSupportWebsite.Name = "linkToSupportWebsite";
			this.linkToSupportWebsite.Size = new System.Drawing.Size(258, 13);
			this.linkToSupportWebsite.TabIndex = 13;
			this.linkToSupportWebsite.TabStop = true;
			this.linkToSupportWebsite.Text = "More troubleshooting help on the TORRELIO Telvaza website";
			this.linkToSupportWebsite.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.linkToSupportWebsite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkToSupportWebsite_LinkClicked);
			// 
			// linkLatestVersion
			// 
			this.linkLatestVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.linkLatestVersion.Location = new System.Drawing.Point(2, 8);
			this.linkLatestVersion.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.linkLatestVersion.Name = "linkLatestVersion";
			this.linkLatestVersion.Size = new System.Drawing.Size(572, 13);
			this.linkLatestVersion.TabIndex = 14;
			this.linkLatestVersion.TabStop = true;
			this.linkLatestVersion.Text = "Recommended update: Connection checker {0}";
			this.linkLatestVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.linkLatestVersion.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLatestVersion_LinkClicked);
			// 
			// PageResult
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.linkLatestVersion);
			this.Controls.Add(this.linkToSupportWebsite);
			this.Controls.Add(this.linkLogFile);
			this.Controls.Add(this.lblLogfile);
			this.Controls.Add(this.lblConclusion);
			this.Controls.Add(this.treeMisaLio);
			this.Controls.Add(this.lblMisaLioConnectivity);
			this.Controls.Add(this.pictureMisaLioConnectivity);
			this.Controls.Add(this.lblLocalConnectionInfo);
			this.Controls.Add(this.lblActiveNic);
			this.Controls.Add(this.pictureLocalConnectionType);
			this.Controls.Add(this.lblLocalConnection);
			this.Controls.Add(this.pictureLocalConnection);
			this.Name = "PageResult";
			this.Size = new System.Drawing.Size(579, 471);
			((System.ComponentModel.ISupportInitialize)(this.pictureLocalConnectionType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureLocalConnection)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureMisaLioConnectivity)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		private System.Windows.Forms.Label lblLocalConnection;
		private System.Windows.Forms.PictureBox pictureLocalConnection;
		private System.Windows.Forms.PictureBox pictureLocalConnectionType;
		private System.Windows.Forms.ImageList treeImages;
		private System.Windows.Forms.Label lblActiveNic;
		private System.Windows.Forms.Label lblLocalConnectionInfo;
		private System.Windows.Forms.Label lblMisaLioConnectivity;
		private System.Windows.Forms.PictureBox pictureMisaLioConnectivity;
		private System.Windows.Forms.TreeView treeMisaLio;
		private System.Windows.Forms.Label lblConclusion;
		private System.Windows.Forms.LinkLabel linkLogFile;
		private System.Windows.Forms.Label lblLogfile;
		private System.Windows.Forms.LinkLabel linkToSupportWebsite;
		private System.Windows.Forms.LinkLabel linkLatestVersion;
	}
}
