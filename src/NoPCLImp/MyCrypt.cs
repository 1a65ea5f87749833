using System;
using System.Text;

namespace NoPCLImp
{
  /// <summary>
  /// Reversible scrambling of the passwords that settings and packed urls store: the UTF-8 bytes
  /// are mixed with a running key, and the string forms are hex text (safe inside ini lines and
  /// packed urls).
  /// </summary>
  public static class MyCrypt
  {
    private static readonly byte[] g_Key = Encoding.ASCII.GetBytes("NoPCL.MyCrypt");

    private static byte[] Mix(byte[] data)
    {
      byte[] r = new byte[data.Length];
      for (int i = 0; i < data.Length; i++)
        r[i] = (byte)(data[i] ^ g_Key[i % g_Key.Length] ^ (byte)(i * 31));
      return r;
    }

    public static byte[] EncodeString2Bytes(string s)
    {
      return Mix(Encoding.UTF8.GetBytes(s ?? ""));
    }

    public static string DecodeStringFromBytes(byte[] buffer)
    {
      return buffer == null ? "" : Encoding.UTF8.GetString(Mix(buffer));
    }

    public static string EncodeString(string s)
    {
      return Convert.ToHexString(EncodeString2Bytes(s));
    }

    /// <summary>
    /// Text that is not such hex gives an empty string.
    /// </summary>
    public static string DecodeString(string s)
    {
      if (string.IsNullOrEmpty(s))
        return "";
      try
      {
        return DecodeStringFromBytes(Convert.FromHexString(s));
      }
      catch (FormatException)
      {
        return "";
      }
    }
  }
}
