using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DevID
  {
  /// <summary>
  /// This class provides an ID for the device
  /// </summary>
  public class devid
   {
   private static int FILE_DEVICE_HAL=0x00000101;
   private static int FILE_ANY_ACCESS=0x00000000;
   private static int METHOD_BUFFERED=0x00000000;
   private static int IOCTL_HAL_GET_DEVICEID = (FILE_DEVICE_HAL << 16) | (FILE_ANY_ACCESS << 14) | ( 21 << 2) |  METHOD_BUFFERED;


   [DllImport("coredll.dll")]
   private static extern bool KernelIoControl(
    int IoControlCode,
    IntPtr InputBuffer,
    int InputBufferSize,
    byte[] OutputBuffer,
    int OutputBufferSize,
    ref int BytesReturned
    );

    public devid()
    {
    }
    /// <summary>
    /// Returns a random ten-digit number as device ID
    /// </summary>
    public static string GetDeviceID()
    {
      // A new clock-seeded Random on each call can repeat the value for calls made close together.
      Random Rand = new System.Random();
      int iLow = 1000000000;
      int iHigh = 2000000000;
      // The upper bound of Next is exclusive, so results lie in 1000000000..1999999999 and always
      // have ten digits.
      return Rand.Next(iLow,iHigh).ToString();
        }
    }
}
