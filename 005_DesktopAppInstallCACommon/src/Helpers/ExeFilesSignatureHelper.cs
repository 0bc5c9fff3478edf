using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using DesktopApp.Install.CA.Common.Extensions;
using DesktopApp.Install.CA.Common.Resources;

namespace DesktopApp.Install.CA.Common.Helpers
{
    public class ExeFilesSignatureHelper
    {

        /// <summary>
        /// Every file is checked; failures are gathered into one message per file, so the result is
        /// false if any file fails and true for an empty list.
        /// </summary>
        public static bool SignatureOfExesInDirectoryCheck(IList<string> files, out string err)
        {
            err = string.Empty;
            var errorSentences = new StringBuilder();
            foreach (var file in files)
            {
                // IsSigned appends to the builder it receives and returns that same instance.
                errorSentences = IsSigned(file, errorSentences);
            }
            err = errorSentences.TrimEndOfLine();
            return string.IsNullOrEmpty(err);
        }

        private static StringBuilder IsSigned(string file, StringBuilder errorSentences)
        {
            try
            {
                // A null path becomes an empty string, so it fails inside the try and is reported
                // like any unsigned file.
                var fileCertificate = new X509Certificate2(X509Certificate.CreateFromSignedFile(file ?? ""));
                // The chain is built with online revocation checks across the entire chain and a
                // one-minute retrieval timeout, so this check can block on the network.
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
                bool rcb = checkChain.Build(fileCertificate);
                // A file passes only if the chain builds and the certificate serial matches the
                // expected value exactly, as an ordinal string comparison.
                if (!(fileCertificate.SerialNumber != null && rcb && fileCertificate.SerialNumber.Equals("0E66A364D0F58CC57EF9A2CA191B6630")))
                {
                    errorSentences.AppendLine(InstallationCheckResources.CertificateError +" "+ file + " - " +
                                              InstallationCheckResources.ExpectedCertificateSerialNumber + " 0E66A364D0F58CC57EF9A2CA191B6630, " +
                                              InstallationCheckResources.FileCertificateSerialNumber+" "+
                                              fileCertificate.SerialNumber);
                }
                return errorSentences;
            }
            catch (Exception)
            {
                // Any exception, including a missing file or a file with no signature, is reported
                // as having no certificate serial number.
                errorSentences.AppendLine(InstallationCheckResources.CertificateError + " " + file + " - " +
                                          InstallationCheckResources.ExpectedCertificateSerialNumber + " 0E66A364D0F58CC57EF9A2CA191B6630, " +
                                          InstallationCheckResources.FileCertificateSerialNumberNotFound);
                return errorSentences;
            }
        }
    }
}
