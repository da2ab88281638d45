namespace ConnectionChecker
{
    partial class PageInput
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblProxyExample = new System.Windows.Forms.Label();
            this.lblT2MAccountExample = new System.Windows.Forms.Label();
            this.txtProxyPassword = new System.Windows.Forms.TextBox();
            this.lblProxyPassword = new System.Windows.Forms.Label();
            this.txtT2MPassword = new System.Windows.Forms.TextBox();
            this.txtProxyUser = new System.Windows.Forms.TextBox();
            this.lblT2MPassword = new System.Windows.Forms.Label();
            this.lblProxyUser = new System.Windows.Forms.Label();
            this.txtT2MUsername = new System.Windows.Forms.TextBox();
            this.txtProxyServer = new System.Windows.Forms.TextBox();
            this.lblT2MUsername = new System.Windows.Forms.Label();
            this.lblProxyServer = new System.Windows.Forms.Label();
            this.txtT2MAccount = new System.Windows.Forms.TextBox();
            this.lblT2MAccount = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.cbProxy = new System.Windows.Forms.CheckBox();
            this.cbT2MAccount = new System.Windows.Forms.CheckBox();
            this.lblProxyNote = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblProxyExample
            // 
            this.lblProxyExample.AutoSize = true;
            this.lblProxyExample.Location = new System.Drawing.Point(320, 245);
            this.lblProxyExample.Name = "lblProxyExample";
            this.lblProxyExample.Size = new System.Drawing.Size(148, 13);
            this.lblProxyExample.TabIndex = 6;
            this.lblProxyExample.Text = "e.g.: proxy.example.com:8080";
            // 
            // lblT2MAccountExample
            // 
            this.lblT2MAccountExample.AutoSize = true;
            this.lblT2MAccountExample.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblT2MAccountExample.Location = new System.Drawing.Point(320, 90);
            this.lblT2MAccountExample.Name = "lblT2MAccountExample";
            this.lblT2MAccountExample.Size = new System.Drawing.Size(101, 13);
            this.lblT2MAccountExample.TabIndex = 17;
            this.lblT2MAccountExample.Text = "(Name or reference)";
            // 
            // txtProxyPassword
            // 
            this.txtProxyPassword.Location = new System.Drawing.Point(133, 300);
            this.txtProxyPassword.Name = "txtProxyPassword";
            this.txtProxyPassword.Size = new System.Drawing.Size(177, 20);
            this.txtProxyPassword.TabIndex = 10;
            this.txtProxyPassword.UseSystemPasswordChar = true;
            this.txtProxyPassword.TextChanged += new System.EventHandler(this.txtProxyTextBox_TextChanged);
            // 
            // lblProxyPassword
            // 
            this.lblProxyPassword.AutoSize = true;
            this.lblProxyPassword.Location = new System.Drawing.Point(51, 303);
            this.lblProxyPassword.Name = "lblProxyPassword";
            this.lblProxyPassword.Size = new System.Drawing.Size(56, 13);
            this.lblProxyPassword.TabIndex = 9;
            this.lblProxyPassword.Text = "Pass&word:";
            // 
            // txtT2MPassword
            // 
            this.txtT2MPassword.Location = new System.Drawing.Point(133, 145);
            this.txtT2MPassword.Name = "txtT2MPassword";
            this.txtT2MPassword.Size = new System.Drawing.Size(177, 20);
            this.txtT2MPassword.TabIndex = 21;
            this.txtT2MPassword.UseSystemPasswordChar = true;
            this.txtT2MPassword.TextChanged += new System.EventHandler(this.txtT2MAccountTextBox_TextChanged);
            // 
            // txtProxyUser
            // 
            this.txtProxyUser.Location = new System.Drawing.Point(133, 271);
            this.txtProxyUser.Name = "txtProxyUser";
            this.txtProxyUser.Size = new System.Drawing.Size(177, 20);
            this.txtProxyUser.TabIndex = 8;
            this.txtProxyUser.TextChanged += new System.EventHandler(this.txtProxyTextBox_TextChanged);
            // 
            // lblT2MPassword
            // 
            this.lblT2MPassword.AutoSize = true;
            this.lblT2MPassword.Location = new System.Drawing.Point(51, 148);
            this.lblT2MPassword.Name = "lblT2MPassword";
            this.lblT2MPassword.Size = new System.Drawing.Size(56, 13);
            this.lblT2MPassword.TabIndex = 20;
            this.lblT2MPassword.Text = "&Password:";
            // 
            // lblProxyUser
            // 
            this.lblProxyUser.AutoSize = true;
            this.lblProxyUser.Location = new System.Drawing.Point(51, 274);
            this.lblProxyUser.Name = "lblProxyUser";
            this.lblProxyUser.Size = new System.Drawing.Size(58, 13);
            this.lblProxyUser.TabIndex = 7;
            this.lblProxyUser.Text = "User&name:";
            // 
            // txtT2MUsername
            // 
            this.txtT2MUsername.Location = new System.Drawing.Point(133, 117);
            this.txtT2MUsername.Name = "txtT2MUsername";
            this.txtT2MUsername.Size = new System.Drawing.Size(177, 20);
            this.txtT2MUsername.TabIndex = 19;
            this.txtT2MUsername.TextChanged += new System.EventHandler(this.txtT2MAccountTextBox_TextChanged);
            // 
            // txtProxyServer
            // 
            this.txtProxyServer.Location = new System.Drawing.Point(133, 242);
            this.txtProxyServer.Name = "txtProxyServer";
            this.txtProxyServer.Size = new System.Drawing.Size(177, 20);
            this.txtProxyServer.TabIndex = 5;
            this.txtProxyServer.TextChanged += new System.EventHandler(this.txtProxyTextBox_TextChanged);
            // 
            // lblT2MUsername
            // 
            this.lblT2MUsername.AutoSize = true;
            this.lblT2MUsername.Location = new System.Drawing.Point(51, 118);
            this.lblT2MUsername.Name = "lblT2MUsername";
            this.lblT2MUsername.Size = new System.Drawing.Size(58, 13);
            this.lblT2MUsername.TabIndex = 18;
            this.lblT2MUsername.Text = "&Username:";
            // 
            // lblProxyServer
            // 
            this.lblProxyServer.AutoSize = true;
            this.lblProxyServer.Location = new System.Drawing.Point(51, 245);
            this.lblProxyServer.Name = "lblProxyServer";
            this.lblProxyServer.Size = new System.Drawing.Size(70, 13);
            this.lblProxyServer.TabIndex = 4;
            this.lblProxyServer.Text = "Proxy &Server:";
            // 
            // txtT2MAccount
            // 
            this.txtT2MAccount.Location = new System.Drawing.Point(133, 87);
            this.txtT2MAccount.Name = "txtT2MAccount";
            this.txtT2MAccount.Size = new System.Drawing.Size(177, 20);
            this.txtT2MAccount.TabIndex = 16;
            this.txtT2MAccount.TextChanged += new System.EventHandler(this.txtT2MAccountTextBox_TextChanged);
            // 
            // lblT2MAccount
            // 
            this.lblT2MAccount.AutoSize = true;
            this.lblT2MAccount.Location = new System.Drawing.Point(51, 90);
            this.lblT2MAccount.Name = "lblT2MAccount";
            this.lblT2MAccount.Size = new System.Drawing.Size(50, 13);
            this.lblT2MAccount.TabIndex = 15;
            this.lblT2MAccount.Text = "&Account:";
            // 
            // panel3
            // 
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Location = new System.Drawing.Point(35, 25);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(28, 1);
            this.panel3.TabIndex = 0;
            this.panel3.Visible = false;
            // 
            // panel4
            // 
            this.panel4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel4.Location = new System.Drawing.Point(205, 26);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(302, 1);
            this.panel4.TabIndex = 2;
            this.panel4.Visible = false;
            // 
            // cbProxy
            // 
            this.cbProxy.AutoSize = true;
            this.cbProxy.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbProxy.Location = new System.Drawing.Point(35, 197);
            this.cbProxy.Name = "cbProxy";
            this.cbProxy.Size = new System.Drawing.Size(387, 20);
            this.cbProxy.TabIndex = 3;
            this.cbProxy.Text = "Do you connect the Internet through a Proxy Server ?";
            this.cbProxy.UseVisualStyleBackColor = true;
            this.cbProxy.CheckedChanged += new System.EventHandler(this.cbProxy_CheckedChanged);
            // 
            // cbT2MAccount
            // 
            this.cbT2MAccount.AutoSize = true;
            this.cbT2MAccount.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbT2MAccount.Location = new System.Drawing.Point(35, 25);
            this.cbT2MAccount.Name = "cbT2MAccount";
            this.cbT2MAccount.Size = new System.Drawing.Size(297, 20);
            this.cbT2MAccount.TabIndex = 14;
            this.cbT2MAccount.Text = "I already own a MisaLio login (Optional)";
            this.cbT2MAccount.UseVisualStyleBackColor = true;
            this.cbT2MAccount.CheckedChanged += new System.EventHandler(this.cbT2MAccount_CheckedChanged);
            // 
            // lblProxyNote
            // 
            this.lblProxyNote.AutoSize = true;
            this.lblProxyNote.Location = new System.Drawing.Point(51, 220);
            this.lblProxyNote.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblProxyNote.Name = "lblProxyNote";
            this.lblProxyNote.Size = new System.Drawing.Size(295, 13);
            this.lblProxyNote.TabIndex = 22;
            this.lblProxyNote.Text = "This is advanced information. Leave empty if you don\'t know.";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(51, 48);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(471, 36);
            this.label1.TabIndex = 23;
            this.label1.Text = "By providing your MisaLio account credentials, the misaLio Connection Checker will be able\r\nto test specifically the connectivity to your server .";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // PageInput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblProxyNote);
            this.Controls.Add(this.cbT2MAccount);
            this.Controls.Add(this.cbProxy);
            this.Controls.Add(this.lblProxyExample);
            this.Controls.Add(this.lblT2MAccountExample);
            this.Controls.Add(this.txtProxyPassword);
            this.Controls.Add(this.lblProxyPassword);
            this.Controls.Add(this.txtT2MPassword);
            this.Controls.Add(this.txtProxyUser);
            this.Controls.Add(this.lblT2MPassword);
            this.Controls.Add(this.lblProxyUser);
            this.Controls.Add(this.txtT2MUsername);
            this.Controls.Add(this.txtProxyServer);
            this.Controls.Add(this.lblT2MUsername);
            this.Controls.Add(this.lblProxyServer);
            this.Controls.Add(this.txtT2MAccount);
            this.Controls.Add(this.lblT2MAccount);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel4);
            this.Name = "PageInput";
            this.Size = new System.Drawing.Size(538, 418);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblProxyExample;
        private System.Windows.Forms.Label lblT2MAccountExample;
        private System.Windows.Forms.TextBox txtProxyPassword;
        private System.Windows.Forms.Label lblProxyPassword;
        private System.Windows.Forms.TextBox txtT2MPassword;
        private System.Windows.Forms.TextBox txtProxyUser;
        private System.Windows.Forms.Label lblT2MPassword;
        private System.Windows.Forms.Label lblProxyUser;
        private System.Windows.Forms.TextBox txtT2MUsername;
        private System.Windows.Forms.TextBox txtProxyServer;
        private System.Windows.Forms.Label lblT2MUsername;
        private System.Windows.Forms.Label lblProxyServer;
        private System.Windows.Forms.TextBox txtT2MAccount;
        private System.Windows.Forms.Label lblT2MAccount;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.CheckBox cbProxy;
        private System.Windows.Forms.CheckBox cbT2MAccount;
        private System.Windows.Forms.Label lblProxyNote;
        private System.Windows.Forms.Label label1;
    }
}
