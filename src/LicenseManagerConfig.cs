/*
 * A setup wizard page that lists the License Manager status and the license servers set in the
 * registry, and can run the License Manager setup commands found on the medium. After those setup
 * commands finish, the form hands itself to Program so the status labels can be refreshed; this
 * form never sets those labels itself. The Back, Next and Cancel buttons store the form's location
 * in Program.CurrentDialogPosition before closing. Back and Next also set Program.NextDlg, and
 * Cancel leaves it unchanged.
 */
namespace MainProg;

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

/// <summary>
/// Shows the installed License Manager, whether it needs an update, and the license servers set for
/// MELVENIX applications; installs or upgrades the License Manager from this medium.
/// </summary>
[Localizable(false)]
public class LicenseManagerConfig : Form
{
  public LicenseManagerConfig()
  {
    InitializeComponent();
    Utils.ConfigureFonts(this);
  }

  /// <summary>
  /// The FlexNet license file setting: port@host entries separated by ';'.
  /// </summary>
  internal void GetMelvenixLicserversFromRegistry()
  {
    // Registry.GetValue returns null when the key is missing, which shows the "No license server"
    // text. A value such as "27000@a;;27000@b" becomes two indented lines, because the empty entry
    // between the semicolons is dropped.
    string licenseServers = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\FLEXlm License Manager", "MELVENIX_LICENSE_FILE", null) as string;
    labelLicenseServers.Text = string.IsNullOrEmpty(licenseServers)
      ? "No license server is set for MELVENIX applications"
      : "License servers for MELVENIX applications:\n  " + string.Join("\n  ", licenseServers.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
  }

  private void buttonRunMELVENIXLicenseManager_Click(object sender, EventArgs e)
  {
    InstallPackages licenseManagerPackage = Program.AppConfig.MelvenixInstPkgs.Find(o => o.SelectPackageIs(Program.SelectPackage.LicenseManager));
    if (licenseManagerPackage == null || licenseManagerPackage.InstnewPackage.Count == 0)
    {
      MessageBox.Show("The License Manager setup is not on this installation medium", ApplicationConfigs.DialogProductText);
      return;
    }
    // The commands run one after another, and each must exit before the next starts. Process.Start
    // can return null, hence the null-conditional wait.
    foreach (ProcessStartInfo processStartInfo in licenseManagerPackage.SetupCommands().ProcessStartInfo)
    {
      using (Process process = Process.Start(processStartInfo))
      {
        process?.WaitForExit();
      }
    }
    // Re-reads what is installed so the upgrade status reflects the setup that just ran.
    Program.AppConfig.CheckInstalledMelvenixApplications();
    Program.SetDNVSLicenseManagerUpgradeStatusInLicenseDialog(this);
  }

  private void buttonNext_Click(object sender, EventArgs e)
  {
    Program.CurrentDialogPosition = Location;
    Program.NextDlg = Program.NextDialog.DestinationFolder;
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
    label2 = new Label();
    label3 = new Label();
    labelInstalledVersionMELVENIXSlLicman = new Label();
    labelUpdateRequiredDNVSLicman = new Label();
    labelLicenseServers = new Label();
    buttonRunMELVENIXLicenseManager = new Button();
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
    label1.Text = "License configuration";
    label2.Location = new Point(13, 80);
    label2.Size = new Size(220, 20);
    label2.Text = "Installed License Manager:";
    labelInstalledVersionMELVENIXSlLicman.Location = new Point(240, 80);
    labelInstalledVersionMELVENIXSlLicman.Name = "labelInstalledVersionMELVENIXSlLicman";
    labelInstalledVersionMELVENIXSlLicman.Size = new Size(260, 20);
    label3.Location = new Point(13, 110);
    label3.Size = new Size(220, 20);
    label3.Text = "Update required:";
    labelUpdateRequiredDNVSLicman.Location = new Point(240, 110);
    labelUpdateRequiredDNVSLicman.Name = "labelUpdateRequiredDNVSLicman";
    labelUpdateRequiredDNVSLicman.Size = new Size(260, 20);
    buttonRunMELVENIXLicenseManager.Location = new Point(13, 145);
    buttonRunMELVENIXLicenseManager.Name = "buttonRunMELVENIXLicenseManager";
    buttonRunMELVENIXLicenseManager.Size = new Size(300, 28);
    buttonRunMELVENIXLicenseManager.TabIndex = 4;
    buttonRunMELVENIXLicenseManager.Text = "Install or upgrade the License Manager";
    buttonRunMELVENIXLicenseManager.Click += buttonRunMELVENIXLicenseManager_Click;
    labelLicenseServers.Location = new Point(13, 190);
    labelLicenseServers.Name = "labelLicenseServers";
    labelLicenseServers.Size = new Size(497, 140);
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
    Controls.Add(label2);
    Controls.Add(label3);
    Controls.Add(labelInstalledVersionMELVENIXSlLicman);
    Controls.Add(labelUpdateRequiredDNVSLicman);
    Controls.Add(buttonRunMELVENIXLicenseManager);
    Controls.Add(labelLicenseServers);
    Controls.Add(buttonBack);
    Controls.Add(buttonNext);
    Controls.Add(buttonCancel);
    FormBorderStyle = FormBorderStyle.FixedDialog;
    MaximizeBox = false;
    Name = "LicenseManagerConfig";
    ((ISupportInitialize)pictureBox1).EndInit();
    ResumeLayout(false);
  }

  private PictureBox pictureBox1;
  private Label label1;
  private Label label2;
  private Label label3;
  private Button buttonBack;
  private Button buttonCancel;
  internal Label labelInstalledVersionMELVENIXSlLicman;
  internal Label labelUpdateRequiredDNVSLicman;
  internal Label labelLicenseServers;
  internal Button buttonRunMELVENIXLicenseManager;
  internal Button buttonNext;
}
