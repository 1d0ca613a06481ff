/*
 * Recognises certain fixed setup files by their content. A file whose length equals a listed size
 * is hashed with MD5, and it counts as recognised when the digest equals the stored one.
 * OverrideProductName is the entry point, and the size check comes first, so only files of a
 * listed length are read and hashed.
 */
using MainProg.Properties;

namespace MainProg
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using System.Linq;

    internal class RedistributableFiles {

        internal bool OverrideProductName(FileInfo setupFile) {
            // Only the first entry whose size equals the file length is considered; a file of any
            // other length returns false without being opened.
            RedistributableFile redist = _redists.Find(o => o.FileSize.Equals(setupFile.Length));
            return redist != null && redist.overrideProductName(setupFile);
        }

        #region nested helper class
        internal class RedistributableFile {
            internal long FileSize { get; set; }
            internal string FileProductName { get; set; }
            internal byte[] fileHash { get; set; }

            internal bool OverrProductName(FileInfo fileInfo) {
                long x = fileInfo.Length;
                return false;
            }
            internal bool overrideProductName(FileInfo setupFile) {
                // The whole file is read to compute the hash; exceptions from opening or reading
                // it are not caught here and reach the caller.
                using (MD5 md5 = MD5.Create()) {
                    using (FileStream stream = File.OpenRead(setupFile.FullName)) {
                        byte[] hash = md5.ComputeHash(stream);
                        if (hash.SequenceEqual(fileHash))
                            return true;
                    }
                }
                return false;
            }
        }
        #endregion
        /// <summary>
        /// Each entry pairs an exact byte length with the MD5 digest of that file and a display
        /// name.
        /// </summary>
        private readonly List<RedistributableFile> _redists = new List<RedistributableFile>() {
            new RedistributableFile() {FileSize=2707352, fileHash=new byte[] {206, 41, 34, 248, 63, 180, 177, 112, 175, 252, 224, 234, 68, 139, 16, 123}, FileProductName="Microsoft Visual C++ 2005 Redistributable"},
            new RedistributableFile() {FileSize=3175832, fileHash=new byte[] {86, 234, 244, 225, 35, 124, 151, 79, 105, 132, 237, 201, 57, 114, 193, 35}, FileProductName="Microsoft Visual C++ 2005 Redistributable (x64)" },
            new RedistributableFile() {FileSize=19556328, fileHash=new byte[] {137, 198, 139, 48, 212, 2, 157, 102, 81, 116, 197, 214, 71, 17, 92, 174}, FileProductName="Microsoft .NET Framework 4 KB2468871-v2 (x86)" },
            new RedistributableFile() {FileSize=28640160, fileHash=new byte[] {28, 154, 166, 218, 243, 220, 191, 253, 27, 7, 199, 3, 130, 34, 58, 25}, FileProductName="Microsoft .NET Framework 4 KB2468871-v2 (x64)" },
            new RedistributableFile() {FileSize=70374520, fileHash=new byte[] {115, 172, 163, 71, 204, 50, 117, 70, 35, 54, 200, 77, 214, 205, 254, 201}, FileProductName="Microsoft .NET Framework 4.03_KB2600211" }
        };
    }
}
