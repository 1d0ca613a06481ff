/*
 * Keeps the user's chosen install roots for 32-bit and 64-bit applications and the workspace
 * folder, loads them from an XML file under the local application data folder, and writes them
 * back. The constructor reads the file and falls back to defaults built from environment variables
 * when no file can be read. The folder setters check each new value against the defaults, the
 * other root and the install folders of installed packages from
 * Program.AppConfig.MelvenixInstPkgs; on a conflict they show a message box and keep the old
 * value. SaveSettings compares the edited copy with the copy last read from disk, writes only when
 * needed, then reads the file again so the comparison copy matches what is stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using MainProg.Properties;

namespace MainProg
{
  /// <summary>
  /// Holds two copies of the settings: _appUserData is changed through the properties, and
  /// _appUserDataReadFromFile is the last copy read from disk (null when none could be read);
  /// comparing them decides whether SaveSettings writes.
  /// </summary>
  [Localizable(false)]
  public sealed class ApplicationSettingsConfig : IDisposable
  {
    /// <summary>
    /// Only drops the reference to the edited settings, and a second call returns at once because
    /// _disposed is set; the other members read _appUserData, so use them only before Dispose.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
    }

    private void Dispose(bool disposing)
    {
      if (_disposed)
      {
        return;
      }

      if (disposing)
      {
        _appUserData = null;
      }

      _disposed = true;
    }

    /// <summary>
    /// Writes the environment-derived defaults straight into the fields, so the conflict checks in
    /// the property setters are not run, and neither the file nor NewAppUserDataSavedInFile
    /// changes.
    /// </summary>
    internal void UseDefaultValues()
    {
      _appUserData.SelectedRootFolder32Bits = DefaultDestFolder32Bits;
      _appUserData.SelectedRootFolder64Bits = DefaultDestFolder64Bits;
      _appUserData.SelectedWorkspaceFolder = DefaultWorkspacesFolder;
    }

    /// <summary>
    /// True only when all three folders match their defaults; the workspace check compares strings
    /// exactly, while the two root checks ignore case.
    /// </summary>
    internal bool IsAllValuesDefault => SelectedWorkspacesFolderIsDefault 
       && IsSelectedRootFolder32BitsDefault() 
       && IsSelectedRootFolder64BitsDefault();

    /// <summary>
    ///   Used to temporarily save user settings
    /// </summary>
    private ApplicationSettingsUserData _appUserData = new ApplicationSettingsUserData();

    /// <summary>
    ///   Default constructor use default values for origin media location
    ///   and user folder
    /// </summary>
    public ApplicationSettingsConfig()
    {
      // UserAppConfigFile is null when the profile folder cannot be found, and the read then
      // returns null, which leads to the defaults branch.
      _appUserDataReadFromFile = ReadConfigrationFromXMLFile(UserAppConfigFile);
      // Null means a missing file, an unknown path, or a file that failed to deserialize (its
      // error was already shown in a message box).
      if (_appUserDataReadFromFile == null)
      {
        _appUserData = new ApplicationSettingsUserData();
        UseDefaultValues();
      }
      else
      {
        // A second read gives an instance separate from _appUserDataReadFromFile, so edits through
        // the properties leave the comparison copy unchanged until the next save.
        _appUserData = ReadConfigrationFromXMLFile(UserAppConfigFile);
      }
    }

    /// <summary>
    /// The workspace default is placed at the root of the drive that holds the Windows folder. For
    /// example, a Windows folder of C:\Windows gives C:\MELVENIX\Workspaces.
    /// </summary>
    private static string DefaultWorkspacesFolder => new DirectoryInfo(Environment.GetEnvironmentVariable("windir")).Root.FullName
      + WorkspacesDefaultFolder;

    /// <summary>
    /// The static object Equals compares strings exactly, so a stored folder differing from the
    /// default only in case, or a null stored folder, is not the default.
    /// </summary>
    internal bool SelectedWorkspacesFolderIsDefault => Equals(_appUserData.SelectedWorkspaceFolder, DefaultWorkspacesFolder);

    public string SelectedWorkspaceFolder
    {
      get
      {
        // A null or empty stored value reads back as the default, even though
        // SelectedWorkspacesFolderIsDefault is false for it.
        return !string.IsNullOrEmpty(_appUserData.SelectedWorkspaceFolder) ? _appUserData.SelectedWorkspaceFolder
          : DefaultWorkspacesFolder;
      }
      set
      {
        _appUserData.SelectedWorkspaceFolder = value;
      }

    }
    public string SelectedRootFolder32Bits
    {
      get
      {
        return _appUserData.SelectedRootFolder32Bits;
      }
      set
      {
        // On a 32-bit operating system no checks run and any value is stored.
        if (Program.Is64BitOperatingSystem)
        {
          // The value may not be the 64-bit default, compared without regard to case.
          if (DefaultDestFolder64Bits.Equals(value,StringComparison.InvariantCultureIgnoreCase))
          {
            MessageBox.Show("Error: You cannot use the default 64-bit folder for 32-bit applications",
              ApplicationConfigs.DialogProductText);
            return;
          }

          // The value may not equal the current 64-bit root either.
          if (string.Equals(_appUserData.SelectedRootFolder64Bits, value, StringComparison.InvariantCultureIgnoreCase))
          {
            MessageBox.Show("You cannot use the same folder for 32 and 64-bit applications",
              ApplicationConfigs.DialogProductText);
            return;
          }

          // Each package group is checked in turn, and the first group with a match shows its
          // message and returns, so the message names only that group's packages.
          foreach (InstallPackages instPkgs in Program.AppConfig.MelvenixInstPkgs)
          {
            List<string> existingPkgNames = new List<string>();
            foreach (InstallPackage instPkg in instPkgs.InstalledPackages)
            {
              // Only packages in 64-bit-only groups with a non-empty install folder equal to the
              // value count; for example, one match gives the singular "is already in use" text,
              // and two or more give the plural text.
              if (instPkg.UsedINSTALLDIR.Length>0 
                  && instPkgs.Product64BitsProp == InstallPackages.prod64bitsProp._64bitsOnly
                  && instPkg.UsedINSTALLDIR.Equals(value, StringComparison.InvariantCultureIgnoreCase))
              {
                existingPkgNames.Add("  " + instPkg.ProductNameInThisSetup);
              }
            }

            if (existingPkgNames.Count > 0)
            {
              MessageBox.Show(existingPkgNames.Count == 1 ? "Error: The selected folder for new 32-bit applications\n" +
                       "\t\"" + value + "\"\n\n" +
                       "is already in use by this installed 64-bit application:\n" + string.Join("\n", existingPkgNames.ToArray()) :
                       "Error: The selected folder for new 32-bit applications\n" +
                       "\t\"" + value + "\"\n\n" +
                       "are already in use by these installed 64-bit applications:\n" + string.Join("\n", existingPkgNames.ToArray()),
                ApplicationConfigs.DialogProductText);
              return;
            }
          }
        }

        // Reached only when every check passed or the system is 32-bit.
        _appUserData.SelectedRootFolder32Bits = value;
      }
    }

    public string SelectedRootFolder64Bits
    {
      get
      {
        return _appUserData.SelectedRootFolder64Bits;
      }
      set
      {
        // Same checks as the 32-bit setter, mirrored: the 32-bit default and the current 32-bit
        // root are refused.
        if (Program.Is64BitOperatingSystem)
        {
          if (DefaultDestFolder32Bits.Equals(value, StringComparison.InvariantCultureIgnoreCase))
          {
            MessageBox.Show("You cannot use the default 32-bit folder for 64-bit applications",
              ApplicationConfigs.DialogProductText);
            return;
          }

          if (string.Equals(_appUserData.SelectedRootFolder32Bits, value, StringComparison.InvariantCultureIgnoreCase))
          {
            MessageBox.Show("You cannot use the same folder for 32 and 64-bit applications",
              ApplicationConfigs.DialogProductText);
            return;
          }

          // Collects matches from all groups at once, taking packages from groups that are not
          // 64-bit-only, so one message lists every clashing package.
          var existingPkgNames = new List<string>();
          foreach (InstallPackage instPkg in Program.AppConfig.MelvenixInstPkgs.SelectMany(instPkgs => instPkgs.InstalledPackages.Where(
            instPkg => instPkg.UsedINSTALLDIR.Length > 0
            && instPkgs.Product64BitsProp != InstallPackages.prod64bitsProp._64bitsOnly
            && instPkg.UsedINSTALLDIR.Equals(value, StringComparison.InvariantCultureIgnoreCase))))
          {
            existingPkgNames.Add("  " + instPkg.ProductNameInThisSetup);
          }

          if (existingPkgNames.Count > 0)
          {
            MessageBox.Show(existingPkgNames.Count == 1 ? "Error: The selected folder for new 64-bit applications\n" +
                     "\t\"" + value + "\"\n\n" +
                     "is already in use by this installed 32-bit application:\n" + string.Join("\n", existingPkgNames.ToArray()) :
                     "Error: The selected folder for new 64-bit applications\n" +
                     "\t\"" + value + "\"\n\n" +
                     "are already in use by these installed 32-bit applications:\n" + string.Join("\n", existingPkgNames.ToArray()),
              ApplicationConfigs.DialogProductText);
            return;
          }
        }

        _appUserData.SelectedRootFolder64Bits = value;
      }
    }

    /// <summary>
    /// Reads through the property and compares without regard to case; the default ends in a
    /// backslash, so a chosen path without the trailing backslash is not treated as the default.
    /// </summary>
    internal bool IsSelectedRootFolder32BitsDefault()
    {
      return string.Equals(SelectedRootFolder32Bits, DefaultDestFolder32Bits, StringComparison.InvariantCultureIgnoreCase);
    }

    internal bool IsSelectedRootFolder64BitsDefault()
    {
      return string.Equals(SelectedRootFolder64Bits, DefaultDestFolder64Bits, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// On a 64-bit system the 32-bit default sits under ProgramFiles(x86); for example, if that
    /// variable holds C:\Program Files (x86), the result is C:\Program Files (x86)\MELVENIX\.
    /// </summary>
    private static string DefaultDestFolder32Bits => Program.Is64BitOperatingSystem
      ? Environment.GetEnvironmentVariable("ProgramFiles(x86)") + ProgFilesAppFolder
      : Environment.GetEnvironmentVariable("ProgramFiles") + ProgFilesAppFolder;

    /// <summary>
    /// Always taken from ProgramFiles, so on a 32-bit system both defaults are the same string.
    /// </summary>
    private static string DefaultDestFolder64Bits => 
      Environment.GetEnvironmentVariable("ProgramFiles") + ProgFilesAppFolder;

    private const string ProgFilesAppFolder = "\\MELVENIX\\";
    /// <summary>
    /// Has no leading backslash because it is appended to a drive root that already ends in one.
    /// </summary>
    private const string WorkspacesDefaultFolder = "MELVENIX\\Workspaces";
    private ApplicationSettingsUserData _appUserDataReadFromFile;
    /// <summary>
    /// Starts true and is changed only by SaveSettings, depending on whether the file read back
    /// after a save matches the edited settings.
    /// </summary>
    internal bool NewAppUserDataSavedInFile = true;

    /// <summary>
    /// Counts installed packages from groups that are not 64-bit-only whose non-empty install
    /// folder equals the current 32-bit root, ignoring case; the count is zero when nothing
    /// matches.
    /// </summary>
    internal int NoOfInstalledProductsUsingSelected32BitsFolder()
    {
      int sumOfProducts = 0;
      foreach (InstallPackages instPkgs in Program.AppConfig.MelvenixInstPkgs)
      {
        foreach (InstallPackage instPkg in instPkgs.InstalledPackages)
        {
          if(instPkg.UsedINSTALLDIR.Length>0 
            && instPkgs.Product64BitsProp != InstallPackages.prod64bitsProp._64bitsOnly
            && instPkg.UsedINSTALLDIR.Equals(SelectedRootFolder32Bits, StringComparison.InvariantCultureIgnoreCase))
          {
            sumOfProducts++;
          }
        }
      }
      return sumOfProducts;
    }

    /// <summary>
    /// Mirror of the 32-bit count: only 64-bit-only groups, compared with the current 64-bit root.
    /// </summary>
    internal int NoOfInstalledProductsUsingSelected64BitsFolder()
    {
      int sumOfProducts = 0;
      foreach (InstallPackages instPkgs in Program.AppConfig.MelvenixInstPkgs)
      {
        foreach (InstallPackage instPkg in instPkgs.InstalledPackages)
        {
          if (instPkg.UsedINSTALLDIR.Length > 0 
            && instPkgs.Product64BitsProp == InstallPackages.prod64bitsProp._64bitsOnly
            && instPkg.UsedINSTALLDIR.Equals(SelectedRootFolder64Bits, StringComparison.InvariantCultureIgnoreCase))
          {
            sumOfProducts++;
          }
        }
      }
      return sumOfProducts;
    }

    /// <summary>
    ///   Returns the file in which the user settings are stored,
    ///   or null if the local user profile folder cannot be determined
    /// </summary>
    private static FileInfo UserAppConfigFile => 
      UserAppConfigFilePathIsValid ?
      new FileInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + 
                                           System.Windows.Forms.Application.CompanyName + "\\" + System.Windows.Forms.Application.ProductName + "\\" + Program.UserConfigFileName)
      : null;

    /// <summary>
    /// Any exception while looking up the folder counts as an invalid path instead of propagating.
    /// </summary>
    private static bool UserAppConfigFilePathIsValid
    {
      get
      {
        try
        {
          return !string.IsNullOrEmpty(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
        }

        catch (Exception)
        {
          return false;
        }
      }
    }

    /// <summary>
    /// Shows its warning only when the profile folder is unknown; SaveSettings calls it after every
    /// attempt that gets past the early return.
    /// </summary>
    private static void UserAppConfigFileValidateDialog()
    {
      if(!UserAppConfigFilePathIsValid)
      {
        MessageBox.Show("Cannot save configuration in file!\n\nUnable to determine local user profile folder,\nthat is used in this configuration file path.");
      }
    }

    /// <summary>
    ///  Save the temporary user settings to file
    /// </summary>
    internal void SaveSettings()
    {
      // Skips the write when the last save reached the file and the in-memory data still equals
      // the file copy.
      if (NewAppUserDataSavedInFile
          && _appUserData.Equals(_appUserDataReadFromFile))
      {
        return;
      }

      // With no valid path, nothing is written and the comparison copy stays as it was.
      if (UserAppConfigFilePathIsValid)
      {
        NewAppUserDataSavedInFile = WriteUserConfigrationToXmlFile(_appUserData, UserAppConfigFile);
        // Reading the file back makes the comparison below reflect what is on disk; after a failed
        // write this gives the old file contents or null.
        _appUserDataReadFromFile = ReadConfigrationFromXMLFile(UserAppConfigFile);
      }

      UserAppConfigFileValidateDialog();

      // A difference here means the write failed or could not be attempted.
      if (!_appUserData.Equals(_appUserDataReadFromFile))
      {
        // Settings that are all defaults with no file on disk count as saved, because the
        // constructor rebuilds those same defaults when no file exists.
        if (Program.AppConfig.UserAppSettings.IsAllValuesDefault
           && Program.AppConfig.UserAppSettings.UserAppDataFileIsNull)
        {
          NewAppUserDataSavedInFile = true;
        }
        else
        {
          NewAppUserDataSavedInFile = false;
        }
      }
    }

    /// <returns>true if writing file succeeded</returns>
    [UsedImplicitly]
    private static bool WriteUserConfigrationToXmlFile(ApplicationSettingsUserData currentSettingsConfig,
    FileInfo saveFileName)
    {
      // A null file comes from an unknown profile folder; false is returned without a message
      // because SaveSettings shows its own dialog for that case.
      if (saveFileName == null)
      {
        return false;
      }
      XmlSerializer xmlSerializer = Program.CreateDefaultXmlSerializer(typeof(ApplicationSettingsUserData));

      XmlWriterSettings xmlWriterSettings = new XmlWriterSettings
      {
        NewLineOnAttributes = true,
        Indent = true,
        ConformanceLevel = ConformanceLevel.Auto,
        CloseOutput = true,
        CheckCharacters = true,
        Encoding = System.Text.Encoding.UTF8,
        NamespaceHandling = NamespaceHandling.OmitDuplicates
      };

      try
      {
        // Creating the folder also makes any missing parent folders, so the first save on a
        // machine can write the file.
        if (saveFileName.DirectoryName != null)
        {
          DirectoryInfo customConfigFolder = new DirectoryInfo(saveFileName.DirectoryName);
          if (!customConfigFolder.Exists)
          {
            customConfigFolder.Create();
          }
        }
        else
        {
          MessageBox.Show("Unable to determine name of the file used to save this custom configuration\n(" + saveFileName.FullName + ")",
                     ApplicationConfigs.DialogProductText);
          return false;
        }
      }

      catch (Exception exc)
      {
        MessageBox.Show(exc.Message, ApplicationConfigs.DialogProductText);
        return false;
      }

      try
      {
        // XmlWriter.Create replaces an existing file, and the using block closes it even when
        // serialization throws.
        using (XmlWriter xw = XmlWriter.Create(saveFileName.FullName, xmlWriterSettings))
        {
          xmlSerializer.Serialize(xw, currentSettingsConfig);
        }
        // True only after serialization finishes; any exception is shown in a message box and
        // gives false.
        return true;
      }
      catch (Exception exc)
      {
        MessageBox.Show(exc.Message, ApplicationConfigs.DialogProductText);
        return false;
      }
    }

    /// <summary>
    /// Returns null for a null or missing file, and also after a read or parse error, which is
    /// first shown in a message box.
    /// </summary>
    private static ApplicationSettingsUserData ReadConfigrationFromXMLFile(FileInfo xmlFileName)
    {
      if (xmlFileName == null || !xmlFileName.Exists)
      {
        return null;
      }
      XmlSerializer xmlSerializer = Program.CreateDefaultXmlSerializer(typeof(ApplicationSettingsUserData));

      ApplicationSettingsUserData readSettingsFromFile = null;
      try
      {
        XmlReaderSettings xmlReaderSettings = new XmlReaderSettings
        {
          ConformanceLevel = ConformanceLevel.Auto,
          CheckCharacters = true
        };

        using (XmlReader xmlReader = XmlReader.Create(xmlFileName.FullName, xmlReaderSettings))
        {
          readSettingsFromFile = (ApplicationSettingsUserData)xmlSerializer.Deserialize(xmlReader);
        }
      }
      catch (Exception exc)
      {
        MessageBox.Show(exc.Message, ApplicationConfigs.DialogProductText);
      }
      return readSettingsFromFile;
    }

    /// <summary>
    /// Builds multi-line display text with one heading and one indented path per folder; a folder
    /// equal to its default shows the computed default followed by "(default)".
    /// </summary>
    internal string CustomFoldersConfigurationString()
    {
      string customSettingsText;
      if (IsSelectedRootFolder32BitsDefault())
      {
        customSettingsText = " 32-bit applictions installation directory:\n    " +
          DefaultDestFolder32Bits + " (default)";
      }
      else
      {
        customSettingsText = " 32-bit applictions installation directory:\n    " + 
          SelectedRootFolder32Bits;
      }

      if (IsSelectedRootFolder64BitsDefault())
      {
        customSettingsText += "\n 64-bit applictions installation directory:\n    " +
          DefaultDestFolder64Bits + " (default)";
      }
      else
      {
        customSettingsText += "\n 64-bit applictions installation directory:\n    " + SelectedRootFolder64Bits;
      }


      if (SelectedWorkspacesFolderIsDefault)
      {
        customSettingsText += "\n Workspaces folder :\n    " + DefaultWorkspacesFolder +  " (default)";
      }
      else
      {
        // An empty stored workspace reads back as the default through the property, but without
        // the "(default)" label.
        customSettingsText += "\n Workspaces folder :\n    " + SelectedWorkspaceFolder;
      }

      return customSettingsText;
    }

    /// <summary>
    ///   Used to detect if a change to user config file is needed
    /// </summary>
    internal bool UserAppDataFileIsNull => _appUserDataReadFromFile == null;
    /// <summary>
    ///   Used to detect if a change to user config file is needed
    /// </summary>
    internal bool IsConfigEqualToFile => _appUserDataReadFromFile!=null && _appUserDataReadFromFile.Equals(_appUserData);

    private bool _disposed;
  }
}
