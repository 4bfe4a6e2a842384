/*
 * Writes the configuration to a file, either as the bytes from SaveToBytes or as a report from
 * BuildReport, with its six path-valued properties stored relative to the target file. Footer,
 * ContentKey, Name2, Description, Caption and Prefix are each snapshotted, rewritten by
 * GetRelativePath when non-empty, and put back after the write, so the object keeps its own
 * values. Prefix alone first goes through NormalizeValue, and that normalized value is the one
 * that remains afterwards.
 */
using System.ComponentModel;
using System.Web;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;

namespace Licensing2
{
    sealed partial class ArithmeticSupport
    {
        internal sealed partial class ConfigContext
        {
            /// <summary>
            /// When asBytes is true the byte form is written; otherwise the report built by
            /// BuildReport is saved to the same path.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void WriteToFile(string filePath, bool asBytes)
            {
                string savedFooter;
                string savedContentKey;
                string savedName2;
                string savedDescription;
                string savedCaption;
                string savedPrefix;
                byte[] data;
                System.IO.FileStream stream;

                savedFooter = (string)Footer;
                savedContentKey = (string)ContentKey;
                savedName2 = (string)Name2;
                savedDescription = (string)Description;
                savedCaption = (string)Caption;
                // Prefix is normalized before its snapshot is taken, so the restore at the end
                // keeps the normalized Prefix rather than the earlier value.
                Prefix = NormalizeValue(Prefix);
                savedPrefix = (string)Prefix;
                // Empty values are skipped, so an unset path stays empty instead of being passed
                // to GetRelativePath.
                if (((string)Footer).Length > 0)
                {
                    Footer = GetRelativePath(filePath, (string)Footer);
                }
                if (((string)ContentKey).Length > 0)
                {
                    ContentKey = GetRelativePath(filePath, (string)ContentKey);
                }
                if (((string)Name2).Length > 0)
                {
                    Name2 = GetRelativePath(filePath, (string)Name2);
                }
                if (((string)Description).Length > 0)
                {
                    Description = GetRelativePath(filePath, (string)Description);
                }
                if (((string)Prefix).Length > 0)
                {
                    Prefix = GetRelativePath(filePath, (string)Prefix);
                }
                if (((string)Caption).Length > 0)
                {
                    Caption = GetRelativePath(filePath, (string)Caption);
                }
                if (asBytes)
                {
                    data = SaveToBytes();
                    // FileMode.Create replaces any existing file at filePath, so no bytes from an
                    // older, longer file are left behind.
                    stream = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                    stream.Write(data, 0, data.Length);
                    stream.Close();
                }
                else
                {
                    SaveReport(BuildReport(false, false), filePath);
                }
                // Restoring the snapshots means the relative paths appear only in the written
                // file, never in the properties once the method returns.
                Footer = savedFooter;
                ContentKey = savedContentKey;
                Caption = savedCaption;
                Prefix = savedPrefix;
                Name2 = savedName2;
                Description = savedDescription;
            }
        }
    }
}
