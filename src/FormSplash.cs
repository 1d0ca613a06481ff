/*
 * Shows a borderless splash image and, once it is on screen, loads the configuration, the media
 * packages and the installed applications on a worker thread. The form closes itself when the work
 * completes, whether it succeeded or not.
 */
namespace MainProg;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Shown while the configuration, the packages on the medium and the installed applications are
/// read, off the UI thread; it closes when that is done.
/// </summary>
[Localizable(false)]
public class FormSplash : Form
{
  private IContainer components;

  public FormSplash()
  {
    InitializeComponent();
  }

  private void FormSplash_Shown(object sender, EventArgs e)
  {
    // Started from Shown rather than from the constructor, so the image is painted before the work
    // begins.
    backgroundWorkerSplash.RunWorkerAsync();
  }

  /// <summary>
  /// A failed load sets ErrorsFound, which ends the wizard.
  /// </summary>
  private void backgroundWorkerSplash_DoWork(object sender, DoWorkEventArgs e)
  {
    try
    {
      // The media scan and the installed check run only after a successful package build.
      if (Program.AppConfig.InitMelvenixInstallerPackages(false))
      {
        Program.GetAllProductPackagesProductCodesFromMedia();
        Program.AppConfig.CheckInstalledMelvenixApplications();
      }
    }
    catch (Exception ex)
    {
      Program.writeToOutput.LogError(ex.Message + "\n");
      Program.AppConfig.ErrorsFound = true;
    }
  }

  private void backgroundWorkerSplash_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
  {
    Close();
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      components?.Dispose();
    }
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    components = new Container();
    pictureBoxSplash = new PictureBox();
    backgroundWorkerSplash = new BackgroundWorker();
    ((ISupportInitialize)pictureBoxSplash).BeginInit();
    SuspendLayout();
    pictureBoxSplash.Dock = DockStyle.Fill;
    pictureBoxSplash.Image = Properties.Resources.Splash_screen_MELVENIX_GL_Software;
    pictureBoxSplash.Name = "pictureBoxSplash";
    pictureBoxSplash.SizeMode = PictureBoxSizeMode.StretchImage;
    pictureBoxSplash.TabStop = false;
    backgroundWorkerSplash.DoWork += backgroundWorkerSplash_DoWork;
    backgroundWorkerSplash.RunWorkerCompleted += backgroundWorkerSplash_RunWorkerCompleted;
    ClientSize = new Size(500, 300);
    Controls.Add(pictureBoxSplash);
    FormBorderStyle = FormBorderStyle.None;
    Name = "FormSplash";
    ShowInTaskbar = false;
    Shown += FormSplash_Shown;
    ((ISupportInitialize)pictureBoxSplash).EndInit();
    ResumeLayout(false);
  }

  private PictureBox pictureBoxSplash;
  private BackgroundWorker backgroundWorkerSplash;
}
