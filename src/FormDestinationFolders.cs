/*
 * Shows the current destination folders from the shared user settings. On Next it writes the
 * edited values back, saves them and hands the next step to the wizard loop through
 * Program.NextDlg. Back and Cancel only record the dialog position, and Cancel leaves NextDlg
 * unchanged.
 */
namespace MainProg;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// The folders for new 64-bit and 32-bit applications and the workspaces folder. The settings
/// refuse a folder that clashes; the dialog then stays open.
/// </summary>
[Localizable(false)]
public class FormDestinationFolders : Form
{
  public FormDestinationFolders()
  {
    InitializeComponent();
    Utils.ConfigureFonts(this);
    ApplicationSettingsConfig settings = Program.AppConfig.UserAppSettings;
    textBoxFolder64Bits.Text = settings.SelectedRootFolder64Bits;
    textBoxFolder32Bits.Text = settings.SelectedRootFolder32Bits;
    textBoxWorkspaceFolder.Text = settings.SelectedWorkspaceFolder;
  }

  private void buttonNext_Click(object sender, EventArgs e)
  {
    ApplicationSettingsConfig settings = Program.AppConfig.UserAppSettings;
    settings.SelectedRootFolder64Bits = textBoxFolder64Bits.Text;
    settings.SelectedRootFolder32Bits = textBoxFolder32Bits.Text;
    settings.SelectedWorkspaceFolder = textBoxWorkspaceFolder.Text;
    // A setter that rejects a folder keeps its old value, so the property no longer equals the
    // text box; then nothing is saved and the dialog stays open. Only the two application folders
    // are checked this way.
    if (settings.SelectedRootFolder64Bits != textBoxFolder64Bits.Text || settings.SelectedRootFolder32Bits != textBoxFolder32Bits.Text)
    {
      return;
    }
    settings.SaveSettings();
    Program.CurrentDialogPosition = Location;
    Program.NextDlg = Program.NextDialog.ApplicationSelection;
    Close();
  }

  private void buttonBack_Click(object sender, EventArgs e)
  {
    Program.CurrentDialogPosition = Location;
    Program.NextDlg = Program.NextDialog.LicenseConfiguration;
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
    label4 = new Label();
    textBoxFolder64Bits = new TextBox();
    textBoxFolder32Bits = new TextBox();
    textBoxWorkspaceFolder = new TextBox();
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
    label1.Text = "Destination folders";
    label2.Location = new Point(13, 75);
    label2.Size = new Size(497, 20);
    label2.Text = "Folder for new 64-bit applications:";
    textBoxFolder64Bits.Location = new Point(13, 98);
    textBoxFolder64Bits.Name = "textBoxFolder64Bits";
    textBoxFolder64Bits.Size = new Size(497, 22);
    textBoxFolder64Bits.TabIndex = 4;
    label3.Location = new Point(13, 135);
    label3.Size = new Size(497, 20);
    label3.Text = "Folder for new 32-bit applications:";
    textBoxFolder32Bits.Location = new Point(13, 158);
    textBoxFolder32Bits.Name = "textBoxFolder32Bits";
    textBoxFolder32Bits.Size = new Size(497, 22);
    textBoxFolder32Bits.TabIndex = 5;
    label4.Location = new Point(13, 195);
    label4.Size = new Size(497, 20);
    label4.Text = "Workspaces folder:";
    textBoxWorkspaceFolder.Location = new Point(13, 218);
    textBoxWorkspaceFolder.Name = "textBoxWorkspaceFolder";
    textBoxWorkspaceFolder.Size = new Size(497, 22);
    textBoxWorkspaceFolder.TabIndex = 6;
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
    Controls.Add(textBoxFolder64Bits);
    Controls.Add(label3);
    Controls.Add(textBoxFolder32Bits);
    Controls.Add(label4);
    Controls.Add(textBoxWorkspaceFolder);
    Controls.Add(buttonBack);
    Controls.Add(buttonNext);
    Controls.Add(buttonCancel);
    FormBorderStyle = FormBorderStyle.FixedDialog;
    MaximizeBox = false;
    Name = "FormDestinationFolders";
    ((ISupportInitialize)pictureBox1).EndInit();
    ResumeLayout(false);
  }

  private PictureBox pictureBox1;
  private Label label1;
  private Label label2;
  private Label label3;
  private Label label4;
  private Button buttonBack;
  private Button buttonCancel;
  internal TextBox textBoxFolder64Bits;
  internal TextBox textBoxFolder32Bits;
  internal TextBox textBoxWorkspaceFolder;
  internal Button buttonNext;
}
