/*
 * Integrity checks used by the license check: verifying a signature block embedded in a file,
 * finding a COM type library's file through the registry, finding the running executable, and a
 * challenge-response test of the license control. GetSignature scans a file for a fixed 32-byte
 * marker, takes the 32 bytes after it as a stored length and stamp, blanks them, and folds the
 * file's 8-byte words into a checksum. CheckPredatorInternalSignature accepts a file when the
 * block is found and the checksum equals the stamp. The OCX and EXE variants only work out which
 * file to pass to it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AxLicenseControlLib;
using LicenseControlLib;

internal static class InternalVerificationTool
{
    // Constants
    public const int BUFFSIZE = 32768;  // 32K
    public const int I64SIZE = 8;  // sizeof(UInt64) = 8.
    public const int SIGNGUIDSIZE = 32;
    public const int SIGNDATASIZE = 32;
    /// <summary>
    /// The full block is a 32-byte marker followed by 32 data bytes, which are read as four 64-bit
    /// words.
    /// </summary>
    public const int SIGNATURESIZE = SIGNGUIDSIZE + SIGNDATASIZE;  // 64 bytes
    public const int PEMAXSIZE = 1024;

    /// <summary>
    /// Returns the file offset of the marker's first byte, or -1 if the full 64-byte block was not
    /// matched. chk, filelength and signedlength are always written, but stamp only when it is
    /// non-null. A null stamp makes the checksum cover the whole file instead of the length stored
    /// in the block.
    /// </summary>
    public static unsafe long GetSignature(ulong* chk, ulong* stamp, int* filelength, int* signedlength, string fname, byte[] signature)
    {
        long ret = -1;

        int Pos = 0;
        *chk = 0;
        *filelength = 0;
        *signedlength = 1000000000;
        int i = 0;

        using (FileStream file = File.OpenRead(fname))
        {
            if (stamp == null)
            {
                *signedlength = (int)file.Length;
            }

            byte[] Buffer = new byte[BUFFSIZE];
            int fnlen = fname.Length;
            // Scanning starts past a fixed header. It skips 1024 bytes when the third character
            // from the end of the name is e or E (as in name.exe), otherwise 512. Those bytes
            // count toward filelength but are never searched or checksummed.
            int TempPos = (fname[fnlen - 3] == 'e' || fname[fnlen - 3] == 'E') ? PEMAXSIZE : 512;
            *filelength = TempPos;

            _ = file.Seek(TempPos, SeekOrigin.Begin);

            int amount = file.Read(Buffer, 0, BUFFSIZE);

            ulong[] differ = new ulong[SIGNATURESIZE / I64SIZE];

            while (amount > 0)
            {
                *filelength = *filelength + amount;

                // Compares buffer bytes with the marker. i survives between reads, and any
                // mismatch resets it to 0.
                for (int j = 0; i < SIGNGUIDSIZE && j < BUFFSIZE && TempPos + j < *signedlength; j++)
                {
                    if (Buffer[j] == signature[i])
                    {
                        if (i == 0)
                        {
                            Pos = TempPos + j;
                        }

                        i++;
                    }
                    else
                    {
                        i = 0;
                    }
                }

                // After all 32 marker bytes match, the following bytes, up to 64 in total, are
                // copied into differ and zeroed in the buffer, so the stored data does not feed
                // the checksum.
                if (i >= SIGNGUIDSIZE && i < SIGNATURESIZE)
                {
                    fixed (ulong* differ_ptr = differ)
                    {
                        for (int j = Pos - TempPos + i; i < SIGNATURESIZE && j < BUFFSIZE && TempPos + j < *signedlength; j++, i++)
                        {
                            ((byte*)differ_ptr)[i - SIGNGUIDSIZE] = Buffer[j];
                            Buffer[j] = 0;
                        }
                    }
                }

                if (i == SIGNATURESIZE && stamp != null)
                {
                    *signedlength = (int)((differ[1] ^ differ[0]) & (ulong)UInt32.MaxValue);
                    *stamp = differ[3] ^ differ[0];
                }

                fixed (byte* Buffer_ptr = Buffer)
                {
                    long* Buffer2 = (long*)Buffer_ptr;
                    // Each 8-byte word x below signedlength, with index j inside this buffer, is
                    // mixed as (x >> 8) * (5 + j % 213) + (x & 0xffffffffffffff) and XORed into
                    // chk. Example: x = 0x100 at j = 0 gives 1 * 5 + 0x100 = 0x105.
                    for (int j = 0; j * I64SIZE < amount && TempPos + j * I64SIZE < *signedlength; j++)
                    {
                        ulong x = (ulong)Buffer2[j];
                        ulong y = (x >> 8) * (5 + (ulong)(j % 213)) + (x & 0xffffffffffffff);
                        *chk = *chk ^ y;
                    }
                }

                TempPos += amount;
                amount = file.Read(Buffer, 0, BUFFSIZE);
            }
        }

        // i reaches 64 only when the whole block was read, so a missing or cut-off block returns
        // -1.
        ret = (i == SIGNATURESIZE) ? Pos : -1;
        return ret;
    }

    public static unsafe bool CheckPredatorInternalSignature(string fname)
    {
        if (fname.Length > 0)
        {
            ulong chk = 0;
            ulong stamp = 0;
            int filelength = 0;
            int signedlength = 0;

            // An empty name returns false. File errors from GetSignature are not caught here but
            // in the OCX and EXE callers, which then return false.
            if (GetSignature(&chk, &stamp, &filelength, &signedlength, fname, predatoir_signature_string) >= 0 && chk == stamp)
            {
                return true;
            }
        }

        return false;
    }

    public static bool CheckPredatorInternalSignatureOCX(string guid)
    {
        bool Result = false;

        if (guid.Length > 0)
        {
            // Reads the default value of the type library's 1.0 win32 registration, which holds
            // the library's file path. It tries the native view first, then WOW6432Node if that
            // did not yield a passing file.
            string KeyPath = "TypeLib\\" + guid + "\\1.0\\0\\win32";

            // Any registry or file error leaves Result false.
            try
            {
                Result = false;
                Microsoft.Win32.RegistryKey Key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(KeyPath);

                if (Key != null)
                {
                    Object FName = Key.GetValue("");

                    if (FName != null)
                    {
                        Result = CheckPredatorInternalSignature(FName.ToString());
                    }

                    Key.Close();
                }

                if (!Result)
                {
                    string KeyPath2 = "WOW6432Node\\TypeLib\\" + guid + "\\1.0\\0\\win32";
                    Microsoft.Win32.RegistryKey Key2 = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(KeyPath2);

                    if (Key2 != null)
                    {
                        Object FName2 = Key2.GetValue("");

                        if (FName2 != null)
                        {
                            Result = CheckPredatorInternalSignature(FName2.ToString());
                        }

                        Key2.Close();
                    }
                }
            }
            catch
            {
            }
        }

        return Result;
    }

    public static bool CheckPredatorInternalSignatureEXE()
    {
        bool Result = false;

        try
        {
            string FileName = Assembly.GetExecutingAssembly().CodeBase;
            string prefix = @"file:///";

            if (FileName.Substring(0, prefix.Length) == prefix)
            {
                FileName = FileName.Substring(8, FileName.Length - prefix.Length);
            }

            Result = CheckPredatorInternalSignature(FileName);
        }
        catch
        {
        }

        return Result;
    }


    /// <summary>
    /// Sends a random roll through Reserved with selector 1 or 2. The reply's masked bits must
    /// equal a value computed from the roll and the reply's own low bits. Any other param1 returns
    /// false.
    /// </summary>
    public static bool CheckLIcenseControl(AxLicenseActiveXControl ctrl, int param1)
    {
        bool Result = false;

        switch (param1)
        {
            case 1:
                {
                    // The generator is seeded from the tick count, so two calls within the same
                    // tick get the same roll.
                    int roll = new Random(Environment.TickCount).Next(1, 9999);
                    int res1 = ctrl.Reserved(1, roll);
                    int temp1 = ((res1 & 0x000003FF) * 33 + 1714) << 10;
                    int temp2 = ((((roll & 0x000FFFFF) * 859) + 1277065) ^ 0x33512AC3) & 0x0FFFFC00;
                    Result = ((res1 & 0x0FFFFC00) == (temp2 ^ temp1));
                    break;
                }

            case 2:
                {
                    int roll = new Random(Environment.TickCount).Next(1, 29999);
                    int res = ctrl.Reserved(2, roll);
                    int temp1 = ((((res & 0x00000FFF) * 2613) & 0x3FFFF) << 12) + 0x35AF3000;
                    int temp2 = ((((roll & 0x00000FFF) * 472411) & 0x7FFFFFFF) + 0x1737C89 ^ 0x33512AC3) & 0x7FFFF000;
                    Result = ((res & 0x7FFFF000) == (temp2 ^ temp1));
                    break;
                }
        }

        return Result;
    }

    /// <summary>
    /// Returns the folder holding the executing assembly, where the interop DLLs are looked up.
    /// </summary>
    public static string GetExePath()
    {
        string path = Assembly.GetExecutingAssembly().Location;
        return Path.GetDirectoryName(path);
    }

    /// <summary>
    /// GetSignature reads only the first 32 bytes of this array, as the marker; the other 32 block
    /// bytes come from the file being checked.
    /// </summary>
    public static byte[] predatoir_signature_string = new byte[]
    {
        0x23, 0x54, 0x97, 0x68, 0xF9, 0xBD, 0x4F, 0x71,
        0x93, 0x4A, 0x9C, 0x39, 0xE0, 0x9F, 0x94, 0x32,
        0xD6, 0x8B, 0x87, 0x1F, 0xEF, 0xD2, 0x4F, 0xC7,
        0x99, 0x12, 0x85, 0x80, 0x30, 0xBF, 0x83, 0xD3,
        0xDB, 0x07, 0xB6, 0x36, 0x4E, 0xD5, 0x4B, 0x06,
        0xDB, 0x63, 0xB6, 0x36, 0xBE, 0x25, 0xBB, 0x06,
        0x07, 0xDB, 0x01, 0x51, 0x4E, 0x25, 0xBB, 0xF6,
        0x58, 0x48, 0x2A, 0xF9, 0x49, 0xD8, 0x2A, 0x77
    };
}
