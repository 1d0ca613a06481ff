/*
 * Holds a package description, made of its name, creation date, installer version and ordered list
 * of included products, and moves it to and from XML with XmlSerializer. One constructor starts
 * with no contents, for a later read; the other creates contents that AddIncludedProduct fills
 * before a write. Reading validates the file against an XSD schema taken from resources,
 * collecting validation messages in static fields, and treats a package with no products as
 * failure. A static switch set through SetReleaseStatus makes every product report Release,
 * whatever status bits it stores.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Windows.Forms;
using MainProg.Properties;

namespace MainProg
{
  /// <summary>
  /// packageContets is the only instance data, and IsEmpty, CreationDate and AddIncludedProduct all
  /// work through it, so they depend on which constructor or read set it.
  /// </summary>
  [Localizable(false)]

    public class CreatedPackageConfiguration
    {
    /// <summary>
    /// Products store these values as their name text through ToString, and GetSesamDorVversion
    /// turns the text back; noneDorV is the result for text that does not parse.
    /// </summary>
    public enum SesamDorVversion
    {
      D_version,
      V_version,
      noneDorV
    };

    /// <summary>
    /// Products keep a combination of these bits in an int; for example, Release with LatestVersion
    /// is 0x1 | 0x4 = 5.
    /// </summary>
    [Flags]
    [Serializable]
    public enum PkgStatusValue
    {
      Release = 0x1,
      InAcceptance = 0x2,
      LatestVersion = 0x4,
      NoMatchForSearchCriteria = 0x8
    };

    /// <summary>
    /// Parse the string 
    /// </summary>
    /// <param name="statusString"> string to be parsed.</param>
    public static SesamDorVversion GetSesamDorVversion(string statusString)
    {
      try
      {
        SesamDorVversion newDorVversion;
        // TryParse returns false on bad input and does not throw; unparsed text gives noneDorV. The
        // catch only covers an ArgumentException.
        if (!Enum.TryParse(statusString, out newDorVversion))
          return SesamDorVversion.noneDorV;
        // Enum.TryParse is case-sensitive here and also accepts numeric text, so "1" gives
        // V_version, and a number with no named member still parses.
        return newDorVversion;
      }
      catch (ArgumentException e)
      {
        MessageBox.Show(e.Message);
        // The message is shown before the exception is rethrown as a plain Exception carrying the
        // same text.
        throw new Exception(e.Message);
      }
    }

    /// <summary>
    /// Static, so it applies to every product of every instance at once.
    /// </summary>
    private static bool OverrideStatus = false;

    [UsedImplicitly]
    public bool SetReleaseStatus
    {
      set => OverrideStatus = value;
    }

    //----------------------------------------------------------
    // the actual configuration data 
    public PackageContents packageContets = new PackageContents();

    private readonly LogEventHandler logEventHandler;
    /// <summary>
    /// Leaves the contents null so that IsEmpty is true until a read succeeds; the log handler is
    /// used only when deserialization fails.
    /// </summary>
    public CreatedPackageConfiguration(LogEventHandler logEventHandler)
    {
      packageContets = null;
      this.logEventHandler = logEventHandler;
    }
    public bool IsEmpty => packageContets == null;
    /// <summary>
    /// This constructor leaves logEventHandler null, so a failed read on such an instance logs
    /// nothing.
    /// </summary>
    public CreatedPackageConfiguration(string packageName, string packageCreationDate)
    {
      packageContets = new PackageContents
      {
        packageName = packageName,
        packageCreationDate = packageCreationDate
      };
    }

    [UsedImplicitly]
    public void AddIncludedProduct(string productName,
                                    string productCreationDate, 
                                    string productNameAndVersion, 
                                    string productVersion,
                                    int packageStatus,
                                    SesamDorVversion dorVversion,
                                    string upgradeCode,
                                    string packageCode)
    {

      // Needs non-null contents, which only the constructor taking a name provides; the enum is
      // stored as its name text.
      includedProduct newProduct = new includedProduct()
      {
        productName = productName,
        productCreationDate = productCreationDate,
        productNameAndVersion = productNameAndVersion,
        productVersion = productVersion,
        packageStatus = packageStatus,
        dorVversion = dorVversion.ToString(),
        upgradeCode = upgradeCode,
        packageCode = packageCode
      };
      // No duplicate check is made; list order is kept and matters, because PackageContents
      // equality compares products in sequence.
      packageContets.includedApplication.Add(newProduct);
    }

    /// <summary>
    /// Returns default(DateTime) when the stored date text is missing or not a valid year, month
    /// and day.
    /// </summary>
    public DateTime CreationDate => packageContets.CreationDate;

    /// <summary>
    /// Its public fields are what XmlSerializer writes and reads for each product.
    /// </summary>
    [Serializable]
    [EnvironmentPermission(SecurityAction.InheritanceDemand, Unrestricted = true)]
    public class includedProduct : IEquatable<includedProduct>
    {
      public string productName;
      public string productCreationDate;
      public string productNameAndVersion;
      public string productVersion;
      public string dorVversion;
      public string upgradeCode;
      public string packageCode;

      /// <summary>
      ///   The status of this package
      ///   If multiple flags are set, they are added (!) together.
      ///   Value is used in serialization.
      /// </summary>          
      public int packageStatus;
      
      /// <summary>
      ///   The status of this package
      /// </summary>          
      internal PkgStatusValue PackageStatus
      {
        get
        {
          // With the override on, every product reads as Release only, regardless of the stored
          // int.
          if (OverrideStatus)
          {
            return PkgStatusValue.Release;
          }
          // The int is cast without checking, so unnamed bits are kept as they are.
          return (PkgStatusValue)packageStatus;
        }
        // Writing still stores the int while the override is on, but reads keep returning Release.
        set => packageStatus = (int)value;
      }

      /// <summary>
      ///   The status of this package
      /// </summary>
      [UsedImplicitly]
      public bool HasFlag(PkgStatusValue checkValue)
      {
        // Goes through PackageStatus, so the override changes the answer too.
        return PackageStatus.HasFlag(checkValue);
      }

      /// <summary>
      /// Lists the changes from this product to the other as "Field: old =&gt; new" parts separated
      /// by commas; for example, a status of 1 against 5 gives "Status: 1 =&gt; 5". productVersion
      /// is not compared, and this product's text fields must be non-null.
      /// </summary>
      [UsedImplicitly]
      public string Diff(includedProduct other)
      {
        string diffStr = "";
        if (!productName.Equals(other.productName))
        {
          diffStr += ", ProductName: " + productName + " => " + other.productName;
        }
        if (!productCreationDate.Equals(other.productCreationDate))
        {
          diffStr += ", CreationDate: " + productCreationDate + " => " + other.productCreationDate;
        }
        if (!productNameAndVersion.Equals(other.productNameAndVersion))
        {
          diffStr += ", ProductName: " + productNameAndVersion + " => " + other.productNameAndVersion;
        }
        if (packageStatus != other.packageStatus)
        {
          diffStr += ", Status: " + packageStatus + " => " + other.packageStatus;
        }
        if (!dorVversion.Equals(other.dorVversion))
        {
          diffStr += ", D or V: " + dorVversion + " => " + other.dorVversion;
        }
        if (!upgradeCode.Equals(other.upgradeCode,StringComparison.InvariantCultureIgnoreCase))
        {
          diffStr += ", UpgradeCode: " + upgradeCode + " => " + other.upgradeCode;
        }
        if (!packageCode.Equals(other.packageCode, StringComparison.InvariantCultureIgnoreCase))
        {
          diffStr += ", packageCode: " + packageCode + " => " + other.packageCode;
        }

        // Only the leading separator is trimmed, so a result with no differences is empty.
        return diffStr.TrimStart(new[] { ',', ' ' });
      }

      /// <summary>
      /// Returns false when any text field of this product is null or empty, so such a product is
      /// not even equal to itself; names, dates and versions compare exactly, while the two codes
      /// ignore case and must be non-empty on both sides.
      /// </summary>
      public bool Equals(includedProduct other)
      {
        if (other == null)
        {
          return false;
        }

        if (string.IsNullOrEmpty(productName))
        {
          return false;
        }

        if (!productName.Equals(other.productName))
        {
          return false;
        }

        if (string.IsNullOrEmpty(productCreationDate))
        {
          return false;
        }

        if (!productCreationDate.Equals(other.productCreationDate))
        {
          return false;
        }

        if (string.IsNullOrEmpty(productNameAndVersion))
        {
          return false;
        }

        if (!productNameAndVersion.Equals(other.productNameAndVersion))
        {
          return false;
        }

        if (string.IsNullOrEmpty(productVersion))
        {
          return false;
        }

        if (!productVersion.Equals(other.productVersion))
        {
          return false;
        }

        // Compares the raw ints, so the release override has no effect on equality.
        if (packageStatus!= other.packageStatus)
        {
          return false;
        }

        if (string.IsNullOrEmpty(dorVversion))
        {
          return false;
        }

        if (!dorVversion.Equals(other.dorVversion))
        {
          return false;
        }

        if (string.IsNullOrEmpty(upgradeCode) || string.IsNullOrEmpty(other.upgradeCode))
        {
          return false;
        }
        if (!upgradeCode.Equals(other.upgradeCode, StringComparison.InvariantCultureIgnoreCase))
        {
          return false;
        }

        if (string.IsNullOrEmpty(packageCode) || string.IsNullOrEmpty(other.packageCode))
        {
          return false;
        }
        if (!packageCode.Equals(other.packageCode, StringComparison.InvariantCultureIgnoreCase))
        {
          return false;
        }

        return true;
      }

      /// <summary>
      /// Joins the names of the set flags; for example, a status of 5 becomes ", release, latest
      /// version", which is trimmed and capitalised to "Release, latest version". No known bits
      /// give an empty string.
      /// </summary>
      public string PackageStatusToString()
      {
        string statusInHR = "";
        if (PackageStatus.HasFlag(PkgStatusValue.Release))
        {
          statusInHR += ", release";
        }

        if (PackageStatus.HasFlag(PkgStatusValue.InAcceptance))
        {
          statusInHR += ", in acceptance";
        }

        if (PackageStatus.HasFlag(PkgStatusValue.LatestVersion))
        {
          statusInHR += ", latest version";
        }

        if (PackageStatus.HasFlag(PkgStatusValue.NoMatchForSearchCriteria))
        {
          statusInHR += ", no match for search criteria";
        }

        if(statusInHR.Length == 0)
        {
          return "";
        }

        string trimmedStatus = statusInHR.TrimStart(new[] { ',', ' ' });
        // Only the first character is upper-cased; the rest keeps its lower case.
        return trimmedStatus[0].ToString(CultureInfo.InvariantCulture).ToUpper() + trimmedStatus.Substring(1, trimmedStatus.Length - 1);
      }
    }

    /// <summary>
    /// This is the root object written to and read from the package XML.
    /// </summary>
    [Serializable]
    [EnvironmentPermission(SecurityAction.InheritanceDemand, Unrestricted = true)]
    public class PackageContents : IEquatable<PackageContents>
    {
      public string packageName;
      public string packageCreationDate;
      [UsedImplicitly]
      public string softwareInstallerVersion;

      public readonly List<includedProduct> includedApplication = new List<includedProduct>();

      /// <summary>
      /// True for a null list or one with no products.
      /// </summary>
      public bool IsEmpty
      {
        get
        {
          if (includedApplication == null || includedApplication.Count == 0)
          {
            return true;
          }

          return false;
        }
      }

      public DateTime CreationDate
      {
        get
        {
          if (packageCreationDate == null)
          {
            return default(DateTime);
          }
          // The text must be exactly eight characters: four for the year, two for the month, two
          // for the day.
          if (packageCreationDate.Length != 8)
          {
            return default(DateTime);
          }

          try
          {
            // Non-digit text throws a FormatException, and an impossible month or day throws
            // ArgumentOutOfRangeException; both are caught below.
            return new DateTime(Convert.ToInt32(packageCreationDate.Substring(0, 4)),
              Convert.ToInt32(packageCreationDate.Substring(4, 2)),
              Convert.ToInt32(packageCreationDate.Substring(6, 2)));
          }
          catch (Exception e)
          {
            // The error is written to the program output instead of being shown to the user.
            Program.writeToOutput.WriteLine(e.Message + "\n(Not a valid packagecreationdate:" + packageCreationDate + ")");
            return default(DateTime);
          }
        }
      }

      /// <summary>
      /// Like the product comparison, name, date and installer version must be non-empty on this
      /// side, and texts compare exactly.
      /// </summary>
      public bool Equals(PackageContents other)
      {
        if (other == null)
        {
          return false;
        }

        if (string.IsNullOrEmpty(packageName))
        {
          return false;
        }

        if (!packageName.Equals(other.packageName))
        {
          return false;
        }

        if (string.IsNullOrEmpty(packageCreationDate))
        {
          return false;
        }

        if (!packageCreationDate.Equals(other.packageCreationDate))
        {
          return false;
        }

        if (string.IsNullOrEmpty(softwareInstallerVersion))
        {
          return false;
        }

        if (!softwareInstallerVersion.Equals(other.softwareInstallerVersion))
        {
          return false;
        }

        // SequenceEqual uses the default comparer, which calls the IEquatable Equals of
        // includedProduct, so both lists need the same products in the same order.
        if (!includedApplication.SequenceEqual(other.includedApplication))
        {
          return false;
        }

          return true;
      }
    }

    //----------------------------------------------------------
    // I/O methods
    //----------------------------------------------------------
    // writes all fields to a single XML file overwriting the
    // original file.
    [UsedImplicitly]
    public bool WritePackageConfigrationToXmlFile(string saveFileName)
    {
      // Overwrites the file if it exists and does not create its folder; any error is shown in a
      // message box and gives false.
      XmlSerializer xmlSerializer = Program.CreateDefaultXmlSerializer(typeof(PackageContents));

      XmlWriterSettings xmlWriterSettings = new XmlWriterSettings()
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

        using (XmlWriter xw = XmlWriter.Create(saveFileName, xmlWriterSettings))
        {
          xmlSerializer.Serialize(xw, packageContets);
        }
        return true;
      }
      catch (Exception exc)
      {
        MessageBox.Show(exc.Message);
        return false;
      }
    }

    /// <summary>
    /// Both values come from static fields that every read resets, so they describe only the most
    /// recent read in the process.
    /// </summary>
    public int ErrorsCount => _errorsCount;

    public string ErrorMessages => _errorMessage;

    /// <summary>
    /// The error count and messages are static; each read starts them again, so they hold the
    /// errors of the latest read.
    /// </summary>
    private static void ValidationCallBack(object sender, System.Xml.Schema.ValidationEventArgs args)
    {
      // Schema-reading problems and document validation messages, warnings included, all go into
      // the same text and count.
      _errorMessage = _errorMessage + args.Message + "\r\n";
      _errorsCount++;
    }
    private static int _errorsCount;
    private static string _errorMessage = "";

    [UsedImplicitly]
    public bool ReadPackageConfigrationFromXmlFile(string xmlFileName)
    {
      // Resetting before any check means a missing file also leaves the count at zero.
      _errorsCount = 0;
      _errorMessage = "";
      // Replaced before the file check, so a missing file returns false but leaves empty, non-null
      // contents behind.
      packageContets = new PackageContents();
      XmlSerializer xmlSerializer = Program.CreateDefaultXmlSerializer(typeof(PackageContents));
      // The handler does nothing, so XML nodes the class does not map are dropped silently.
      xmlSerializer.UnknownNode += Serializer_UnknownNode;

      // A missing file skips everything below and returns false.
      if (File.Exists(xmlFileName))
      {
        XmlReaderSettings xmlReaderSettings = new XmlReaderSettings
        {
          ConformanceLevel = ConformanceLevel.Auto,
          CheckCharacters = true,
          ValidationType = ValidationType.Schema,
          ValidationFlags = XmlSchemaValidationFlags.ProcessInlineSchema |
                            XmlSchemaValidationFlags.ReportValidationWarnings |
                            XmlSchemaValidationFlags.ProcessIdentityConstraints |
                            XmlSchemaValidationFlags.AllowXmlAttributes

        };
        // With a handler attached, validation problems are reported to it instead of being thrown,
        // so an invalid document can still deserialize; callers see them only through ErrorsCount
        // and ErrorMessages.
        xmlReaderSettings.ValidationEventHandler += ValidationCallBack;

        // The schema text from resources is encoded as UTF-8 bytes so XmlSchema.Read can parse it
        // from a stream.
        using (MemoryStream xsdMemoryStream =
          new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Properties.Resources.PackageContents)))
        {
          XmlSchema schema = XmlSchema.Read(xsdMemoryStream, ValidationCallBack);
          xmlReaderSettings.Schemas.Add(schema);
          // Compiling the schema set adds the schema before the reader is created.
          xmlReaderSettings.Schemas.Compile();

          using (XmlReader xmlReader = XmlReader.Create(xmlFileName, xmlReaderSettings))
          {
            try
            {
              packageContets = (PackageContents)xmlSerializer.Deserialize(xmlReader);
            }
            catch (Exception exc)
            {
              // An instance built without a logEventHandler only returns false.
              logEventHandler?.LogError("Failed to read file:\n" + 
                                       xmlFileName + "\n\n" + 
                                       exc.Message);
              // Returns false when deserialization throws.
              return false;
            }

            // A package with no products counts as failure, and the contents are cleared so
            // IsEmpty reports true.
            if (packageContets != null && packageContets.IsEmpty)
            {
              packageContets = null;
              return false;
            }
            // True means deserialization succeeded and the package has products; validation may
            // still have recorded errors.
            return true;
          }
        }
      }
      return false;
    }

    private static void Serializer_UnknownNode(object sender, XmlNodeEventArgs e)
    {
    }
  }
}
