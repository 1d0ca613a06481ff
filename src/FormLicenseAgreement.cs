/*
 * Shows the license text. Next leads to the license configuration on a first installation, or to
 * the maintenance choice when any configured product is already installed.
 */
namespace MainProg;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The license agreement; Next is enabled only while the agreement is accepted.
/// </summary>
[Localizable(false)]
public class FormLicenseAgreement : Form
{
  public FormLicenseAgreement()
  {
    InitializeComponent();
    Utils.ConfigureFonts(this);
  }

  private void checkBoxAgreeToLicense_CheckedChanged(object sender, EventArgs e)
  {
    // Next starts disabled and clearing the box disables it again, so the wizard cannot go on
    // without acceptance.
    buttonNext.Enabled = checkBoxAgreeToLicense.Checked;
  }

  private void buttonNext_Click(object sender, EventArgs e)
  {
    Program.CurrentDialogPosition = Location;
    Program.NextDlg = Program.AppConfig.ShowLicenseConfigAndDestFolders
      ? Program.NextDialog.LicenseConfiguration
      : Program.NextDialog.MaintenanceSelection;
    Close();
  }

  private void buttonCancel_Click(object sender, EventArgs e)
  {
    Program.CurrentDialogPosition = Location;
    Close();
  }

  private void InitializeComponent()
  {
    pictureBox1 = new PictureBox();
    label1 = new Label();
    licenseAgreementText = new RichTextBox();
    checkBoxAgreeToLicense = new CheckBox();
    buttonBack = new Button();
    buttonNext = new Button();
    buttonCancel = new Button();
    ((ISupportInitialize)pictureBox1).BeginInit();
    SuspendLayout();
    pictureBox1.Image = Properties.Resources.IsDialogBannerOBBEBEX;
    pictureBox1.Location = new Point(0, 0);
    pictureBox1.Size = new Size(526, 57);
    pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
    pictureBox1.TabStop = false;
    label1.BackColor = SystemColors.Window;
    label1.Location = new Point(13, 20);
    label1.Size = new Size(400, 20);
    label1.Text = "Please read the following license agreement carefully.";
    licenseAgreementText.Location = new Point(13, 65);
    licenseAgreementText.Name = "licenseAgreementText";
    licenseAgreementText.ReadOnly = true;
    licenseAgreementText.Size = new Size(497, 240);
    licenseAgreementText.TabIndex = 4;
    checkBoxAgreeToLicense.Location = new Point(13, 315);
    checkBoxAgreeToLicense.Name = "checkBoxAgreeToLicense";
    checkBoxAgreeToLicense.Size = new Size(400, 24);
    checkBoxAgreeToLicense.TabIndex = 0;
    checkBoxAgreeToLicense.Text = "I accept the terms in the license agreement";
    checkBoxAgreeToLicense.CheckedChanged += checkBoxAgreeToLicense_CheckedChanged;
    buttonBack.Location = new Point(248, 350);
    buttonBack.Name = "buttonBack";
    buttonBack.Size = new Size(75, 28);
    buttonBack.TabIndex = 3;
    buttonBack.Text = "< Back";
    buttonNext.Enabled = false;
    buttonNext.Location = new Point(329, 350);
    buttonNext.Name = "buttonNext";
    buttonNext.Size = new Size(97, 28);
    buttonNext.TabIndex = 1;
    buttonNext.Text = "Next >";
    buttonNext.Click += buttonNext_Click;
    buttonCancel.Location = new Point(432, 350);
    buttonCancel.Name = "buttonCancel";
    buttonCancel.Size = new Size(75, 28);
    buttonCancel.TabIndex = 2;
    buttonCancel.Text = "Cancel";
    buttonCancel.Click += buttonCancel_Click;
    ClientSize = new Size(523, 383);
    Controls.Add(label1);
    Controls.Add(pictureBox1);
    Controls.Add(licenseAgreementText);
    Controls.Add(checkBoxAgreeToLicense);
    Controls.Add(buttonBack);
    Controls.Add(buttonNext);
    Controls.Add(buttonCancel);
    FormBorderStyle = FormBorderStyle.FixedDialog;
    MaximizeBox = false;
    Name = "FormLicenseAgreement";
    ((ISupportInitialize)pictureBox1).EndInit();
    ResumeLayout(false);
  }

  private PictureBox pictureBox1;
  private Label label1;
  private Button buttonCancel;
  internal RichTextBox licenseAgreementText;
  internal CheckBox checkBoxAgreeToLicense;
  internal Button buttonBack;
  internal Button buttonNext;
}
