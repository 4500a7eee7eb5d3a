/*
 * Computes the SHA-256 of a file's contents and returns it as a 64-character lowercase hex string.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class HashHelper
{
    public static string ComputeHash(string filePath)
    {
        using (SHA256 sha256 = SHA256.Create())
        {
            using (FileStream stream = File.OpenRead(filePath))
            {
                byte[] hash = sha256.ComputeHash(stream);
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // "x2" gives two lowercase digits per byte and keeps leading zeros, so bytes
                    // 0x0A, 0xFF become "0aff", which compares exactly against lowercase hex.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
