/*
 * Declares licensing server operations, hidden from COM, mostly keyed by customer and application
 * identifiers. They cover renewing, adding, removing and counting user sessions per machine, and
 * reading versions and values. They also list products, customers and connected users as DataSets
 * or lists, update server and customer data, and read or write files by path as bytes or text.
 * GetLastError exposes an integer error code.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Management;
using System.Runtime.InteropServices;
using MiteNia;


namespace ELMEDEX.Licensing.Local.Server.Infrastructure {
	[ComVisible(false)]
	public interface IWKELicensing
	{
		bool PingRenew(string Customer, String IdApp, String UserName, String MachinName);
		string GetVersion( string Customer, string IdApp);
		string GetValue(string Customer, string IdApp);
		bool Login(string user, string pass);
		bool AddUser(string Customer, String IdApp, String UserName, string MachinName);
		bool DelUser(string Customer, String IdApp, String UserName, string MachinName);
		DataSet GetUserOnApp(string Customer, string IdApp);
		int GetNumUserOnApp(string Customer, string IdApp);
		DataSet GetListaProducts(string Customer);
		DataSet GetUserOnSvr(string Customer);
		int GetLastError();
		System.Collections.ArrayList GetCustomers(string IdApp);
		string GetServerData();
		string GetCICByCustomer(string Customer);
		bool UpdateServerData(string data);
		bool UpdateCustomerData(string data, string Customer);
		string Test();
		/// <summary>
		/// The file operations come in byte and string forms, and the Append flag chooses between
		/// extending and replacing the target.
		/// </summary>
		bool SetFile(byte[] data, string path, bool Append);
		bool SetFile(string data, string path, bool Append);
		byte[] GetFile(string path);
		string GetFileS(string path);
		string GetServerName();
		
	}

	}
