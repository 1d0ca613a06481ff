/*
 * Lets the user choose between installing or upgrading and uninstalling. It restores the previous
 * choice from Program.MaintDialogSelection and, on Next, stores the new choice before routing to
 * the matching dialog.
 */
namespace MainProg;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Chooses between installing or upgrading applications and uninstalling installed ones.
/// </summary>
[Localizable(false)]
public class FormMaintenance : Form
{
  public FormMaintenance()
  {
    InitializeComponent();
    Utils.ConfigureFonts(this);
    // Exactly one button ends up checked: uninstall only when it was the stored choice, install in
    // every other case, including the first visit.
    radioButtonUninstall.Checked = Program.MaintDialogSelection == Program.MaintenanceDialogSelection.UninstallApplications;
    radioButtonInstall.Checked = !radioButtonUninstall.Checked;
  }

  private void buttonNext_Click(object sender, EventArgs e)
  {
    Program.CurrentDialogPosition = Location;
    // The choice is stored as well as the next dialog, so a later visit to this form shows it
    // again.
    if (radioButtonUninstall.Checked)
    {
      Program.MaintDialogSelection = Program.MaintenanceDialogSelection.UninstallApplications;
      Program.NextDlg = Program.NextDialog.UninstallApplications;
    }
    else
    {
      Program.MaintDialogSelection = Program.MaintenanceDialogSelection.InstallOrUpgradeApplications;
      Program.NextDlg = Program.NextDialog.ApplicationSelection;
    }
    Close();
  }

  private void buttonBack_Click(object sender, EventArgs e)
  {
    Program.CurrentDialogPosition = Location;
    Program.NextDlg = Program.NextDialog.LicenseAgreement;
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
    radioButtonInstall = new RadioButton();
    radioButtonUninstall = new RadioButton();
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
    label1.Text = "MELVENIX applications are installed on this computer.";
    radioButtonInstall.Location = new Point(40, 100);
    radioButtonInstall.Name = "radioButtonInstall";
    radioButtonInstall.Size = new Size(400, 24);
    radioButtonInstall.TabIndex = 4;
    radioButtonInstall.Text = "Install or upgrade applications";
    radioButtonUninstall.Location = new Point(40, 140);
    radioButtonUninstall.Name = "radioButtonUninstall";
    radioButtonUninstall.Size = new Size(400, 24);
    radioButtonUninstall.TabIndex = 5;
    radioButtonUninstall.Text = "Select applications to uninstall";
    buttonBack.Location = new Point(248, 350);
    buttonBack.Name = "buttonBack";
    buttonBack.Size = new Size(75, 28);
    buttonBack.TabIndex = 3;
    buttonBack.Text = "< Back";
    buttonBack.Click += buttonBack_Click;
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
    Controls.Add(radioButtonInstall);
    Controls.Add(radioButtonUninstall);
    Controls.Add(buttonBack);
    Controls.Add(buttonNext);
    Controls.Add(buttonCancel);
    FormBorderStyle = FormBorderStyle.FixedDialog;
    MaximizeBox = false;
    Name = "FormMaintenance";
    ((ISupportInitialize)pictureBox1).EndInit();
    ResumeLayout(false);
  }

  private PictureBox pictureBox1;
  private Label label1;
  private Button buttonBack;
  private Button buttonCancel;
  internal RadioButton radioButtonInstall;
  internal RadioButton radioButtonUninstall;
  internal Button buttonNext;
}
