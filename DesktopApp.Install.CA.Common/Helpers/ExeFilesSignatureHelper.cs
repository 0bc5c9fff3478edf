/*
 * Accepts a list of files only when each has a signature that Windows verifies, a certificate
 * chain that builds with online revocation checks, and a certificate serial equal to one expected
 * constant. SignatureOfExesInDirectoryCheck passes one StringBuilder through IsSigned for each
 * file, and each failing file appends one line to it. The caller gets true only when no line was
 * written, and the trimmed lines become the error text. A file whose signature cannot be read,
 * such as an unsigned or missing one, is caught and reported on its own, so checking goes on with
 * the next file.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using DesktopApp.Install.CA.Common.Constants;
using DesktopApp.Install.CA.Common.Extensions;
using DesktopApp.Install.CA.Common.Resources;

namespace DesktopApp.Install.CA.Common.Helpers
{
    public class ExeFilesSignatureHelper
    {

        /// <summary>
        /// An empty list writes nothing, so it passes with an empty error.
        /// </summary>
        public static bool SignatureOfExesInDirectoryCheck(IList<string> files, out string err)
        {
            err = string.Empty;
            var errorSentences = new StringBuilder();
            foreach (var file in files)
            {
                // IsSigned appends to the same builder and returns it, so the lines collect in
                // list order.
                errorSentences = IsSigned(file, errorSentences);
            }
            err = errorSentences.TrimEndOfLine();
            return string.IsNullOrEmpty(err);
        }

        private static StringBuilder IsSigned(string file, StringBuilder errorSentences)
        {
            try
            {
                var fileCertificate = new X509Certificate2(X509Certificate.CreateFromSignedFile(file ?? ""));
                // Revocation is looked up online for every certificate in the chain, with up to
                // one minute for each download. Because no verification flag is relaxed, an
                // unknown revocation status, for example when the machine is offline, makes the
                // build fail.
                var checkChain = new X509Chain
                {
                    ChainPolicy =
                    {
                        RevocationFlag = X509RevocationFlag.EntireChain,
                        RevocationMode = X509RevocationMode.Online,
                        UrlRetrievalTimeout = new TimeSpan(0, 1, 0),
                        VerificationFlags = X509VerificationFlags.NoFlag
                    }
                };
                bool chainIsValid = checkChain.Build(fileCertificate);
                // A file passes only if the chain builds, the file still matches its signature and
                // the certificate serial matches the expected value exactly, as an ordinal string
                // comparison.
                if (!(fileCertificate.SerialNumber != null && chainIsValid && FileMatchesSignature(file) && fileCertificate.SerialNumber.Equals(InstalationCheckConstants.CertificateSerialNumber)))
                {
                    // The line names the file, the expected serial and the serial actually found.
                    errorSentences.AppendLine(InstallationCheckResources.CertificateError +" "+ file + " - " +
                                              InstallationCheckResources.ExpectedCertificateSerialNumber + " " + InstalationCheckConstants.CertificateSerialNumber + ", " +
                                              InstallationCheckResources.FileCertificateSerialNumber+" "+
                                              fileCertificate.SerialNumber);
                }
                return errorSentences;
            }
            catch (Exception)
            {
                // No certificate was read here, so the line reports the serial as not found.
                errorSentences.AppendLine(InstallationCheckResources.CertificateError + " " + file + " - " +
                                          InstallationCheckResources.ExpectedCertificateSerialNumber + " " + InstalationCheckConstants.CertificateSerialNumber + ", " +
                                          InstallationCheckResources.FileCertificateSerialNumberNotFound);
                return errorSentences;
            }
        }

        /// <summary>
        /// Windows verifies the file's Authenticode signature, so a file changed after signing fails.
        /// </summary>
        private static bool FileMatchesSignature(string file)
        {
            // Each StructSize is the marshaled size, which WinVerifyTrust uses to read the
            // structure.
            var fileInfo = new WinTrustFileInfo { StructSize = Marshal.SizeOf(typeof(WinTrustFileInfo)), FilePath = file };
            // The file info lives in unmanaged memory because WinTrustData refers to it by
            // pointer; the finally block frees it even if the call throws.
            var fileInfoPointer = Marshal.AllocHGlobal(fileInfo.StructSize);
            try
            {
                Marshal.StructureToPtr(fileInfo, fileInfoPointer, false);
                var trustData = new WinTrustData
                {
                    StructSize = Marshal.SizeOf(typeof(WinTrustData)),
                    UIChoice = 2, // WTD_UI_NONE
                    UnionChoice = 1, // WTD_CHOICE_FILE
                    FileInfo = fileInfoPointer
                };
                // WINTRUST_ACTION_GENERIC_VERIFY_V2; 0 means the signature is valid.
                return WinVerifyTrust(IntPtr.Zero, new Guid("00AAC56B-CD44-11D0-8CC2-00C04FC295EE"), ref trustData) == 0;
            }
            finally
            {
                // DestroyStructure frees the unmanaged copy of FilePath that StructureToPtr made;
                // it must run before FreeHGlobal, which releases only the buffer.
                Marshal.DestroyStructure(fileInfoPointer, typeof(WinTrustFileInfo));
                Marshal.FreeHGlobal(fileInfoPointer);
            }
        }

        [DllImport("wintrust.dll", ExactSpelling = true)]
        private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid actionId, ref WinTrustData trustData);

        /// <summary>
        /// Unicode marshaling passes FilePath as a wide-character string pointer, the form the
        /// verify call reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public int StructSize;
            public string FilePath;
            public IntPtr File;
            public IntPtr KnownSubject;
        }

        /// <summary>
        /// Sequential layout keeps the fields in declared order, which must match the native
        /// structure that WinVerifyTrust reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public int StructSize;
            public IntPtr PolicyCallbackData;
            public IntPtr SIPClientData;
            public int UIChoice;
            public int RevocationChecks;
            public int UnionChoice;
            public IntPtr FileInfo;
            public int StateAction;
            public IntPtr StateData;
            public IntPtr URLReference;
            public int ProvFlags;
            public int UIContext;
            public IntPtr SignatureSettings;
        }
    }
}
