/*
 * Declares the COM-visible licensing client contract: one entry point that takes an integer
 * operation code and an unmanaged pointer to a structure, and reports success as a bool.
 */
using System;


using System.Management;
using System.Data.SqlClient;
using System.Management.Instrumentation;
using Microsoft.Win32;
using System.Net.NetworkInformation;



using System.Security.Cryptography;
using System.Runtime.InteropServices;
using ELMEDEX.Licensing.Local.Server.Infrastructure;

namespace ELMEDEX.Licensing.Client
{
    [ComVisible(true), Guid("97FFA161-50E7-4167-A1D0-DC7A26703118")]
	public interface IWKELicensingClient {
		bool ExecuteLicenseOperation(int Ope, IntPtr Struct);
	}

}
