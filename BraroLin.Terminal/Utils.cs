/*
 * Small helpers for the barcode layer: decoding zero-terminated native byte buffers into strings,
 * reading the device OEM text, and validating EAN/UPC check digits.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BraroLin.Barcode {
  internal static class Util {
    /// <summary>
    /// Stops at the first zero byte at or after start, or at the array end, then caps at maxLen.
    /// Example: {65,66,0,67}, start 0, maxLen 10 gives a length of 2 and returns "AB".
    /// </summary>
    internal static string GetStringFromBytes( byte[] buffer, int start, int maxLen ) {
      int endPos = Array.IndexOf( buffer, (byte)0, start );
      if( endPos < 0 )
        endPos = buffer.Length;
      endPos -= start;
      if( endPos > maxLen )
        endPos = maxLen;
      return Encoding.Default.GetString( buffer, start, endPos );
    }

    internal static string GetStringFromBytes( byte[] buffer, int maxLen ) {
      return GetStringFromBytes( buffer, 0, maxLen );
    }

    internal static string GetStringFromBytes( byte[] buffer ) {
      return GetStringFromBytes( buffer, buffer.Length );
    }

    internal static string TrimZero( string text ) {
      int nPos = text.IndexOf( '\0' );
      if( nPos >= 0 )
        return text.Substring(0, nPos);
      return text;
    }

    [DllImport( "coredll.dll", SetLastError = true )]
    private static extern bool SystemParametersInfo( int uiAction, int uiParam, StringBuilder sbParam, bool fWinIni );

    private class Consts {
      internal static readonly int SPI_GETOEMINFO = 258;
      internal static readonly int NLED_SETTINGS_INFO_ID = 2;
    }

    internal static string GetOemInfo() {
      // The builder's capacity is passed as the buffer size. The call's result is not checked.
      StringBuilder sb = new StringBuilder( 2048 );
      SystemParametersInfo( Consts.SPI_GETOEMINFO, sb.Capacity, sb, false );
      return sb.ToString();
    }

    /// <summary>
    /// Weights digits 1,3,1,… starting from the rightmost digit, so the check digit counts once.
    /// Example: "96385074" gives 4+21+0+15+8+9+6+27 = 90, which is a multiple of 10, so it is
    /// valid. Any non-digit character returns false.
    /// </summary>
    internal static bool CheckEAN(string barcode) {
      if (string.IsNullOrEmpty(barcode))
        return false;
      switch (barcode.Length) {
      case 8:
      case 12:
      case 13:
      case 14:
        break;
      default:
        return false;
      }
      int sum = 0;
      int coeff = 1;
      for (int i = barcode.Length - 1; i >= 0; i--) {
        char c = barcode[i];
        if (c < '0' || c > '9')
          return false;
        sum += (c - '0') * coeff;
        coeff = coeff == 1 ? 3 : 1;
      }
      return sum % 10 == 0;
    }
  }
}
