/*
 * A wizard page that collects optional proxy settings and MisaLio login details, then copies them
 * into the shared WizardContext. InitPage fills the proxy boxes from the context, and Validate
 * trims the input, writes it back and raises warnings through Helpers.ValidationWarning. Each
 * checkbox stays in step with its three text boxes. Typing in a box ticks the checkbox, unticking
 * it empties the boxes, and either change refreshes which labels are enabled.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace ConnectionChecker
{
    public partial class PageInput : UserControl, IWizardPage
    {

        public PageInput()
        {
            InitializeComponent();
        }

        #region IWizardPage Members

        /// <summary>
        /// These page indices are fixed, so the wizard always moves to page 3 next, whatever was
        /// entered.
        /// </summary>
        public int GetNextPage()
        {
            return 3;
        }

        /// <summary>
        /// Going back always returns to page 1.
        /// </summary>
        public int GetPreviousPage()
        {
            return 1;
        }

        public string GetNextButtonText()
        {
            return "Start the test >";
        }
        /// <summary>
        /// Only the proxy fields are loaded here. Setting a non-empty server fires
        /// txtProxyTextBox_TextChanged, which ticks cbProxy before the label update runs. The
        /// MisaLio boxes keep whatever they already hold.
        /// </summary>
        public void InitPage(IWizard wizard, WizardContext context)
        {
            this.txtProxyServer.Text = context.ProxyServer;
            this.txtProxyUser.Text = context.ProxyUser;
            this.txtProxyPassword.Text = context.ProxyPassword;
            this.UpdateProxySubFieldsVisibility();
            this.UpdateT2MAccountSubFieldsVisibility();
            this.cbProxy.Select();
        }

        /// <summary>
        /// The proxy password is trimmed, but the MisaLio password is stored as typed. A password
        /// of "  " therefore counts as given.
        /// </summary>
        public void Validate(WizardContext context)
        {
            context.ProxyServer = this.txtProxyServer.Text.Trim();
            context.ProxyUser = this.txtProxyUser.Text.Trim();
            context.ProxyPassword = this.txtProxyPassword.Text.Trim();
            // A server with no user passes this check, and so does a user with no password. Only a
            // user without a server, or a password without a user, is flagged.
            if (context.ProxyUser != string.Empty && context.ProxyServer == string.Empty) { Helpers.ValidationWarning("Please specify the Proxy hostname", this.txtProxyServer); }
            if (context.ProxyPassword != string.Empty && context.ProxyUser == string.Empty) { Helpers.ValidationWarning("Please specify the Proxy username", this.txtProxyUser); }

            context.T2MAccount = this.txtT2MAccount.Text.Trim();
            context.T2MUser = this.txtT2MUsername.Text.Trim();
            context.T2MPassword = this.txtT2MPassword.Text;
            // The three MisaLio fields are all-or-none. For example, account "acme" with an empty
            // username and password fails this test and warns for the username and the password.
            if ((context.T2MAccount == string.Empty) != (context.T2MUser == string.Empty) || (context.T2MUser == string.Empty) != (context.T2MPassword == string.Empty)) {
                if (context.T2MAccount == string.Empty) { Helpers.ValidationWarning("Please specify your MisaLio account name (or leave all MisaLio fields empty)", this.txtT2MAccount); }
                if (context.T2MUser == string.Empty) { Helpers.ValidationWarning("Please specify your MisaLio username (or leave all MisaLio fields empty)", this.txtT2MUsername); }
                if (context.T2MPassword == string.Empty) { Helpers.ValidationWarning("Please specify your MisaLio password (or leave all MisaLio fields empty)", this.txtT2MPassword); }
            }
        }

        public void Cancel(WizardContext context)
        {
        }

        #endregion

        #region Advanced setup checkboxes and input fields

        void cbProxy_CheckedChanged(object sender, EventArgs e)
        {
            // Emptying each box fires its TextChanged handler. The empty sender text there stops
            // the checkbox from being ticked again.
            if (!this.cbProxy.Checked) {
                this.txtProxyServer.Text = this.txtProxyUser.Text = this.txtProxyPassword.Text = string.Empty;
            }
            else
            {
                this.txtProxyServer.Select();
            }
            this.UpdateProxySubFieldsVisibility();
        }

        void UpdateProxySubFieldsVisibility()
        {
            // Only the labels are enabled or disabled here. The text boxes stay editable, which is
            // why typing into them can tick the checkbox.
            this.lblProxyServer.Enabled = this.lblProxyExample.Enabled = this.lblProxyUser.Enabled = this.lblProxyPassword.Enabled = this.cbProxy.Checked;
        }

        /// <summary>
        /// All three proxy text boxes share this handler.
        /// </summary>
        private void txtProxyTextBox_TextChanged(object sender, EventArgs e)
        {
            // This only ever checks the box and never unchecks it. A box being cleared does not
            // check it, so unticking can clear all three. The password is not trimmed here, so a
            // single space is enough to check it.
            if (((TextBox)sender).Text != string.Empty && (this.txtProxyServer.Text.Trim() != string.Empty || this.txtProxyUser.Text.Trim() != string.Empty || this.txtProxyPassword.Text != string.Empty)) {
                this.cbProxy.Checked = true;
            }
            this.UpdateProxySubFieldsVisibility();
        }

        void cbT2MAccount_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.cbT2MAccount.Checked) {
                // Clearing these boxes fires txtT2MAccountTextBox_TextChanged three times, but
                // none of those calls ticks the box again.
                this.txtT2MAccount.Text = this.txtT2MUsername.Text = this.txtT2MPassword.Text = string.Empty;
            }
            else
            {
                this.txtT2MAccount.Select();
            }
            this.UpdateT2MAccountSubFieldsVisibility();
        }

        void UpdateT2MAccountSubFieldsVisibility()
        {
            this.lblT2MAccount.Enabled = this.lblT2MAccountExample.Enabled = this.lblT2MUsername.Enabled = this.lblT2MPassword.Enabled = this.cbT2MAccount.Checked;
        }

        private void txtT2MAccountTextBox_TextChanged(object sender, EventArgs e)
        {
            // This follows the same rule as the proxy fields, applied to the MisaLio checkbox.
            if (((TextBox)sender).Text != string.Empty && (this.txtT2MAccount.Text.Trim() != string.Empty || this.txtT2MUsername.Text.Trim() != string.Empty || this.txtT2MPassword.Text != string.Empty)) {
                this.cbT2MAccount.Checked = true;
            }
            this.UpdateT2MAccountSubFieldsVisibility();
        }
        #endregion


        /// <summary>
        /// Wired to clicks on the explanatory label under the MisaLio checkbox. It has no body, so
        /// a click changes nothing.
        /// </summary>
        private void label1_Click(object sender, EventArgs e)
        {

        }
    }
}
