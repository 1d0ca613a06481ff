/*
 * Holds the three folder paths a user picked and compares two such records field by field,
 * ignoring case under the invariant culture.
 */
using System;
using System.ComponentModel;

namespace MainProg
{
    [Serializable, Localizable(false)]
    #region "ApplicationSettingsUserDataBase"
    public class ApplicationSettingsUserData : IEquatable<ApplicationSettingsUserData>
    {
        public string SelectedWorkspaceFolder;
        public string SelectedRootFolder32Bits;
        public string SelectedRootFolder64Bits;

        #region "Comparable method"
        /// <summary>
        /// Compare with another ApplicationSettingsUserData object
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(ApplicationSettingsUserData other)
        {
            // A null argument is never equal, so the member reads below cannot throw.
            if (other == null)
                return false;

            // All three paths must match: "C:\Data" equals "c:\data", two null fields match each
            // other, and a null field never matches text.
            return (
                string.Equals(SelectedWorkspaceFolder, other.SelectedWorkspaceFolder, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(SelectedRootFolder32Bits, other.SelectedRootFolder32Bits, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(SelectedRootFolder64Bits, other.SelectedRootFolder64Bits, StringComparison.InvariantCultureIgnoreCase));
        }

        #endregion
    }
    #endregion
}
