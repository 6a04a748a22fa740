// The applications' part, which they play through COM on Windows: create the licensing client, call
// GETVERSION (2) on an unmanaged block laid out as its request, then GETLASTERROR (3) on a block that
// receives the code, and print both results.
using System;
using System.Runtime.InteropServices;
using ELMEDEX.Licensing.Client;

static class Program
{
    static void Main()
    {
        IWKELicensingClient client = new ELMEDEXLicensingClient();
        IntPtr block = Marshal.AllocHGlobal(2 * IntPtr.Size);
        Marshal.WriteIntPtr(block, IntPtr.Zero);
        Marshal.WriteIntPtr(block, IntPtr.Size, IntPtr.Zero);
        Console.WriteLine("GETVERSION " + client.ExecuteLicenseOperation(2, block));
        client.ExecuteLicenseOperation(3, block);
        Console.WriteLine("GETLASTERROR " + Marshal.ReadInt32(block));
        Marshal.FreeHGlobal(block);
    }
}
