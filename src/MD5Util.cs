/*
 * Reads the whole file into memory, hashes it with MD5 and returns the 16-byte digest as 32
 * lower-case hex characters, two per byte.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// MD5 of a file, as lower-case hex.
/// </summary>
public static class MD5Util
{
    public static string GetMD5HashFromFile(string path)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(File.ReadAllBytes(path));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
