/*
 * A form that hosts the license ActiveX control so the license check can run on a message loop.
 * The constructor creates the control, hands it to a PredatorLicense checker and subscribes to its
 * result. The Load event then runs the check, and the result handler either closes the form or
 * shows the error and calls Application.Exit.
 */
using System;
using System.Windows.Forms;
using AxLicenseControlLib;

namespace ElreZa
{
    public class InvisibleForm : Form
    {
        private AxLicenseActiveXControl axLicenseControl;
        public PredatorLicense licenseChecker;
        private string error;
        private System.ComponentModel.IContainer components;

        public InvisibleForm()
        {
            InitializeComponent();
            // The control must exist before PredatorLicense is built, because the checker keeps
            // the reference it receives and uses it for every call.
            InitializeAxLicenseActiveXControl();
            this.Visible = false;
            this.Load += new EventHandler(this.InvisibleForm_Load);

            // Instantiate the licenseChecker with the axLicenseControl reference
            licenseChecker = new PredatorLicense(ref axLicenseControl);

            // Subscribe to the LicenseChecked event
            licenseChecker.LicenseChecked += LicenseChecker_LicenseChecked;
        }

        private void InitializeAxLicenseActiveXControl()
        {
            axLicenseControl = new AxLicenseActiveXControl();
            // CreateControl forces the control to be created now instead of waiting for the form
            // to be shown.
            axLicenseControl.CreateControl();
            this.Controls.Add(axLicenseControl);
        }

        private void InvisibleForm_Load(object sender, EventArgs e)
        {
            // Call CheckLicense when the InvisibleForm loads
            licenseChecker.CheckLicense(ref error);
        }

        private void LicenseChecker_LicenseChecked(object sender, LicenseEventArgs e)
        {
            if (e.IsLicensed)
            {
                // License is valid, close the form
                this.Invoke(new Action(() => {
                    this.Close();
                }));
            }
            else
            {
                // Handle invalid license: show a MessageBox and exit the application
                MessageBox.Show("License check failed: " + e.Error);
                // Application.Exit asks the message loops on all threads to end, not only the one
                // running this form.
                Application.Exit();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "Form1";
        }
    }
}
