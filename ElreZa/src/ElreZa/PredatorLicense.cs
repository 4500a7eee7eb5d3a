/*
 * Checks for a license in stages through the license ActiveX control and reports the outcome both
 * as a return value and through the LicenseChecked event. CheckLicense first verifies the
 * executable, the registered control library, two challenge replies from the control and the
 * hashes of the two interop DLLs. It then asks the control to allocate a license, falling back to
 * a second product id if the first is refused. Both the normal path and the exception path raise
 * LicenseChecked before returning.
 */
using System;
using AxLicenseControlLib;
using LicenseControlLib;

namespace ElreZa
{
    public class PredatorLicense
    {
        private AxLicenseActiveXControl _axLicenseControl;
        public event EventHandler<LicenseEventArgs> LicenseChecked;
        public PredatorLicense(ref AxLicenseActiveXControl axLicenseControl)
        {
            _axLicenseControl = axLicenseControl;
        }

        /// <summary>
        /// Returns true only when an allocation succeeds. strError is cleared first and, on
        /// failure, ends up holding the same text that is passed in the event.
        /// </summary>
        public bool CheckLicense(ref string strError)
        {
            strError = "";
            Console.WriteLine("Checking License...");

            // errorCode starts as the failure code, so each early check throws a message made of
            // the failure name and a stage number from 1 to 6, which tells which check failed.
            PSLICENSE_ERRORCODE errorCode = PSLICENSE_ERRORCODE.PSLICENSE_ERRORCODE_FAILED;
            LICENSESIMOPERATION opCode = LICENSESIMOPERATION.LICENSEOPERATION_CHECKSIGNATURE;
            PREDATOR_PRODUCT productID = PREDATOR_PRODUCT.PREDATORPRODUCT_MDC;

            try
            {
                // Every check throws into the catch below, so the first failing stage stops the
                // sequence and the later stages never run.
                if (!InternalVerificationTool.CheckPredatorInternalSignatureEXE())
                    throw new Exception(errorCode.ToString() + " - 1");
                if (!InternalVerificationTool.CheckPredatorInternalSignatureOCX("{D884BBEF-1A43-486C-B23B-FE7E9E2CB86B}"))
                    throw new Exception(errorCode.ToString() + " - 2");
                if (!InternalVerificationTool.CheckLIcenseControl(_axLicenseControl, 1))
                    throw new Exception(errorCode.ToString() + " - 3");
                if (!InternalVerificationTool.CheckLIcenseControl(_axLicenseControl, 2))
                    throw new Exception(errorCode.ToString() + " - 4");

                // Compares the SHA-256 hex of each DLL in the executable's folder with a fixed
                // lowercase string. A missing file makes File.OpenRead throw, which lands in the
                // catch with its own message.
                if (HashHelper.ComputeHash(InternalVerificationTool.GetExePath() + @"\AxLicenseControlLib.dll") != "e448cccce1626ebdbb5a9838f2dd6b2001b53896c1d324761471fe8eb89df4d4")
                    throw new Exception(errorCode.ToString() + " - 5");
                if (HashHelper.ComputeHash(InternalVerificationTool.GetExePath() + @"\LicenseControlLib.dll") != "797edeff7148eb63601924ebb6e2d638e031339e4a84fdd75c711fafdfc128ad")
                    throw new Exception(errorCode.ToString() + " - 6");

                opCode = LICENSESIMOPERATION.LICENSEOPERATION_ALLOC;
                int resNum = 12;
                // If the first allocation fails, its error text is kept and the allocation is
                // retried with PREDATORPRODUCT_NONE.
                errorCode = _axLicenseControl.Op(opCode, productID, resNum, 0);
                if (errorCode != PSLICENSE_ERRORCODE.PSLICENSE_ERRORCODE_SUCCESS)
                {
                    strError = "PDM License Error: " + _axLicenseControl.GetErrorString(errorCode, opCode, productID);
                    productID = PREDATOR_PRODUCT.PREDATORPRODUCT_NONE;
                    errorCode = _axLicenseControl.Op(opCode, productID, resNum, 0);
                    if (errorCode != PSLICENSE_ERRORCODE.PSLICENSE_ERRORCODE_SUCCESS)
                    {
                        strError += ", MDC License Error: " + _axLicenseControl.GetErrorString(errorCode, opCode, productID);
                        // When both attempts fail, strError holds both messages plus stage 7, and
                        // the catch prefixes it with "License error: ".
                        throw new Exception(strError + " - 7");
                    }
                    else
                    {
                        Console.WriteLine("MDC License is valid");
                    }
                }
                else
                {
                    Console.WriteLine("PDM License is valid");
                }
                // Only a successful attempt reaches this line, so isLicensed is true here.
                // strError still carries the first attempt's message when the fallback was needed.
                bool isLicensed = errorCode == PSLICENSE_ERRORCODE.PSLICENSE_ERRORCODE_SUCCESS;
                LicenseChecked?.Invoke(this, new LicenseEventArgs(isLicensed, strError));
                return isLicensed;
            }
            catch (Exception e)
            {
                strError = "License error: " + e.Message;
                LicenseChecked?.Invoke(this, new LicenseEventArgs(false, strError));
                return false;
            }
        }
    }

    /// <summary>
    /// Payload for LicenseChecked. Error can be non-empty even when IsLicensed is true, namely when
    /// the fallback product succeeded.
    /// </summary>
    public class LicenseEventArgs : EventArgs
    {
        public bool IsLicensed { get; }
        public string Error { get; }

        public LicenseEventArgs(bool isLicensed, string error)
        {
            IsLicensed = isLicensed;
            Error = error;
        }
    }
}
