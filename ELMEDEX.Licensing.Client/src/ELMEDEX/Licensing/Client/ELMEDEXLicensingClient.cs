/*
 * Exposes a COM-callable licensing client whose single entry point, ExecuteLicenseOperation, takes
 * an operation code and a pointer to caller-owned memory. It copies that memory into one of the
 * private structs, runs the matching private method against a remote licensing service and, for
 * some operations, copies the struct back so the caller sees the results. The instance keeps
 * session state between calls: TEST sets host and port, which GetLicensingService uses to build
 * the service URL, and OPEN sets the login flag that GETVERSION, GETLICENSE, ADDUSER and DELUSER
 * check first. The error from the most recent other operation is kept in lastError and read back
 * with GETLASTERROR.
 */
using System;
using System.Runtime.InteropServices;
using ELMEDEX.Licensing.Client.Properties;
using ELMEDEX.Licensing.Local.Server.Infrastructure;
using MiteNia;

namespace ELMEDEX.Licensing.Client
{
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[ComVisible(true)]
	[ComDefaultInterface(typeof(IWKELicensingClient))]
	[Guid("7ABF769B-8F01-4254-BA07-F3600EFF84C0")]
	public class ELMEDEXLicensingClient : IWKELicensingClient
	{
		/// <summary>
		/// Set only by Login; checked by every operation that needs an open session.
		/// </summary>
		private bool loggedIn;

		/// <summary>
		/// Cast to int and returned by GETLASTERROR; AddUser and DelUser also fill it from the
		/// server's own error number.
		/// </summary>
		private ResultCode lastError;

		private string clientName;

		/// <summary>
		/// Host and port come from the TEST struct and make up every service URL, so TEST must run
		/// before any other operation reaches the server.
		/// </summary>
		private string host;

		private int port;

		/// <summary>
		/// Protocol revision reported by the server during TEST; reset to -1 before each test.
		/// </summary>
		private int revision;

		/// <summary>
		/// These numbers are the values the caller passes as Ope, so changing them breaks existing
		/// callers.
		/// </summary>
		private enum Operation
		{
			OPEN = 1,
			GETVERSION = 2,
			GETLASTERROR = 3,
			GETLICENSE = 4,
			ADDUSER = 5,
			DELUSER = 6,
			TEST = 7,
			BUSY = 8
		}

		/// <summary>
		/// The caller receives these as plain integers in declaration order (L_OK is 0,
		/// LErrorFormato is 10), so reordering or inserting members changes the reported codes.
		/// </summary>
		private enum ResultCode
		{
			L_OK,
			L_LoginError,
			LServerNotFound,
			LOperationNotFound,
			LLicenseNotFoud,
			LPingError,
			LNoAddUser,
			LVersionError,
			LNoDelUser,
			LException,
			LErrorFormato
		}

		private struct ConnectionInfo
		{
			public int Port;

			public int Flags;
		}

		/// <summary>
		/// Each request struct is copied field by field from the caller's memory in declaration
		/// order, so its field order and types must match the caller's layout exactly.
		/// </summary>
		private struct LoginRequest
		{
			public string clientName;

			public string user;

			public string password;
		}

		private struct ServerEndpoint
		{
			public string Host;

			public int Port;

			public int Revision;
		}

		private struct VersionRequest
		{
			public string license;

			public string version;
		}

		private struct ResultResponse
		{
			public int ResultCode;
		}

		private struct LicenseRequest
		{
			public string license;

			public string server;

			public int port;
		}

		private struct UserRequest
		{
			public string license;
		}

		public ELMEDEXLicensingClient()
		{
		}

		/// <summary>
		/// Expects a reply of the form "server;port". For example, "srv1;7000" splits into two
		/// fields and gives "srv1" and 7000. Any other field count sets LErrorFormato, and a port
		/// that is not a number throws and sets LException.
		/// </summary>
		private bool GetLicenseServer(string sLicencia, out string sServidor, out int iPuerto)
		{
			if (!this.loggedIn)
			{
				this.lastError = ResultCode.L_LoginError;
				iPuerto = 0;
				sServidor = StringTable.ad(-836590880);
				return false;
			}
			this.LogC(string.Format(StringTable.ad(-836590869), this.clientName, sLicencia));
			bool result;
			try
			{
				string reply = this.GetLicensingService().GetValue(this.clientName, sLicencia);
				string[] fields = reply.Split(new char[]
				{
					';'
				});
				if (fields.GetLength(0) == 2)
				{
					sServidor = fields[0];
					iPuerto = Convert.ToInt32(fields[1]);
					this.LogC(string.Format(StringTable.ad(-836590939), sServidor.ToString(), iPuerto.ToString()));
					result = true;
				}
				else
				{
					this.LogC(StringTable.ad(-836590964) + reply);
					this.lastError = ResultCode.LErrorFormato;
					iPuerto = 0;
					sServidor = StringTable.ad(-836590880);
					result = false;
				}
			}
			catch (Exception sException)
			{
				this.LogError(StringTable.ad(-836590980), sException);
				this.lastError = ResultCode.LException;
				iPuerto = 0;
				sServidor = StringTable.ad(-836590880);
				result = false;
			}
			return result;
		}

		private string GetVersion(string sLicencia)
		{
			if (!this.loggedIn)
			{
				this.lastError = ResultCode.L_LoginError;
				return string.Empty;
			}
			this.LogC(string.Format(StringTable.ad(-836591027), this.clientName, sLicencia));
			string result;
			try
			{
				string version = this.GetLicensingService().GetVersion(this.clientName, sLicencia);
				this.LogC(StringTable.ad(-836591044) + version);
				result = version;
			}
			catch (Exception sException)
			{
				this.LogError(StringTable.ad(-836591087), sException);
				this.lastError = ResultCode.LException;
				result = string.Empty;
			}
			return result;
		}

		/// <summary>
		/// The login flag is cleared first, so a failed attempt also ends any earlier session. The
		/// Server argument becomes the client name sent with every later request, and the
		/// credentials are passed through EncriptarString before they are sent.
		/// </summary>
		private bool Login(string Server, string Login, string Pass)
		{
			this.loggedIn = false;
			try
			{
				this.clientName = Server;
				this.LogC(StringTable.ad(-836591123));
				string eUser = MiteNia.ELMEDEXCommonLibrary.EncriptarString(Login);
				string ePass = MiteNia.ELMEDEXCommonLibrary.EncriptarString(Pass);
				this.loggedIn = this.GetLicensingService().Login(eUser, ePass);
				this.LogC(string.Format(StringTable.ad(-836591139), this.loggedIn.ToString()));
			}
			catch (Exception sException)
			{
				this.LogError(StringTable.ad(-836591186), sException);
			}
			if (!this.loggedIn)
			{
				this.lastError = ResultCode.L_LoginError;
			}
			return this.loggedIn;
		}

		private bool AddUser(string sLicencia)
		{
			if (!this.loggedIn)
			{
				return false;
			}
			bool result;
			try
			{
				// Identifies the user as the domain and user name joined by a separator and sends
				// the machine name with it, so DelUser must build the same values to remove the
				// same entry.
				string userName = Environment.UserDomainName + StringTable.ad(-836591231) + Environment.UserName;
				string machineName = Environment.MachineName;
				this.LogC(string.Format(StringTable.ad(-836591223), userName, machineName, sLicencia.ToString()));
				if (this.GetLicensingService().AddUser(this.clientName, sLicencia, userName, machineName))
				{
					result = true;
				}
				else
				{
					// The server's error number is cast straight to ResultCode, so both sides must
					// share the same numbering.
					this.lastError = (ResultCode)this.GetLicensingService().GetLastError();
					this.LogC(string.Format(StringTable.ad(-836591265), this.lastError.ToString()));
					result = false;
				}
			}
			catch (Exception sException)
			{
				this.LogError(StringTable.ad(-836591304), sException);
				this.lastError = ResultCode.LNoAddUser;
				result = false;
			}
			return result;
		}

		private bool DelUser(string sLicencia)
		{
			if (!this.loggedIn)
			{
				return false;
			}
			bool result;
			try
			{
				string userName = Environment.UserDomainName + StringTable.ad(-836591231) + Environment.UserName;
				string machineName = Environment.MachineName;
				this.LogC(string.Format(StringTable.ad(-836591334), userName, machineName, sLicencia.ToString()));
				if (this.GetLicensingService().DelUser(this.clientName, sLicencia, userName, machineName))
				{
					result = true;
				}
				else
				{
					this.lastError = (ResultCode)this.GetLicensingService().GetLastError();
					this.LogC(string.Format(StringTable.ad(-836591456), this.lastError.ToString()));
					result = false;
				}
			}
			catch (Exception sException)
			{
				this.LogError(StringTable.ad(-836591460), sException);
				this.lastError = ResultCode.LNoDelUser;
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Sends a test request and expects a reply whose first field matches a marker and whose
		/// second field is the revision number. A reply with only one field throws on fields[1],
		/// which is caught, and any failure sets LServerNotFound.
		/// </summary>
		private bool TestServer()
		{
			bool result = false;
			this.revision = -1;
			try
			{
				this.LogC(StringTable.ad(-836591518));
				string reply = this.GetLicensingService().Test();
				string[] fields = reply.Split(new char[]
				{
					';'
				});
				if (fields[0] == StringTable.ad(-836591545))
				{
					this.revision = Convert.ToInt32(fields[1]);
					result = true;
					this.LogC(StringTable.ad(-836591536));
				}
				else
				{
					this.LogC(StringTable.ad(-836591584));
					// A negative test also clears host and port, so later service calls do not
					// reuse an endpoint that failed.
					this.host = string.Empty;
					this.port = -1;
				}
			}
			catch (Exception sException)
			{
				this.LogError(StringTable.ad(-836591599), sException);
			}
			if (!result)
			{
				this.lastError = ResultCode.LServerNotFound;
			}
			return result;
		}

		public bool ExecuteLicenseOperation(int Ope, IntPtr Struct)
		{
			// Every call but GETLASTERROR starts from L_OK, so lastError reflects only what happened
			// during the last other call, and GETLASTERROR reports it.
			if (Ope != (int)Operation.GETLASTERROR)
			{
				this.lastError = ResultCode.L_OK;
			}
			Operation operation = (Operation)Ope;
			switch (operation)
			{
			case Operation.OPEN:
			{
				// Marshal.StructureToPtr is called with fDeleteOld false, so it does not free what
				// the caller's struct held before being overwritten.
				LoginRequest loginRequest = (LoginRequest)Marshal.PtrToStructure(Struct, typeof(LoginRequest));
				return this.Login(loginRequest.clientName, loginRequest.user, loginRequest.password);
			}
			case Operation.GETVERSION:
			{
				VersionRequest versionRequest = (VersionRequest)Marshal.PtrToStructure(Struct, typeof(VersionRequest));
				versionRequest.version = this.GetVersion(versionRequest.license);
				// GetVersion returns an empty string on any failure, so this check replaces the
				// more specific error it set with LVersionError.
				if (versionRequest.version.Length == 0)
				{
					this.lastError = ResultCode.LVersionError;
					return false;
				}
				Marshal.StructureToPtr(versionRequest, Struct, false);
				return true;
			}
			case Operation.GETLICENSE:
			{
				LicenseRequest licenseRequest = (LicenseRequest)Marshal.PtrToStructure(Struct, typeof(LicenseRequest));
				// The struct is written back even when the lookup fails, and then holds port 0 and
				// the fallback server string.
				this.GetLicenseServer(licenseRequest.license, out licenseRequest.server, out licenseRequest.port);
				Marshal.StructureToPtr(licenseRequest, Struct, false);
				// Leaving the switch with break reaches the final return true, so GETLICENSE and
				// GETLASTERROR report success to the caller; a failed lookup shows up only through
				// GETLASTERROR.
				break;
			}
			case Operation.GETLASTERROR:
			{
				ResultResponse resultResponse = (ResultResponse)Marshal.PtrToStructure(Struct, typeof(ResultResponse));
				resultResponse.ResultCode = (int)this.lastError;
				Marshal.StructureToPtr(resultResponse, Struct, false);
				break;
			}
			case Operation.ADDUSER:
			// BUSY runs the same path as ADDUSER.
			case Operation.BUSY:
			{
				UserRequest userRequest = (UserRequest)Marshal.PtrToStructure(Struct, typeof(UserRequest));
				return this.AddUser(userRequest.license);
			}
			case Operation.DELUSER:
			{
				UserRequest userRequest = (UserRequest)Marshal.PtrToStructure(Struct, typeof(UserRequest));
				return this.DelUser(userRequest.license);
			}
			case Operation.TEST:
			{
				ServerEndpoint endpoint = (ServerEndpoint)Marshal.PtrToStructure(Struct, typeof(ServerEndpoint));
				this.host = endpoint.Host;
				this.port = endpoint.Port;
				bool result = this.TestServer();
				if (result)
				{
					// The revision field is written only when the test passes; otherwise the
					// caller's value is copied back unchanged.
					endpoint.Revision = this.revision;
				}
				Marshal.StructureToPtr(endpoint, Struct, false);
				return result;
			}
			default:
				this.lastError = ResultCode.LOperationNotFound;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds a remoting URL from fixed parts plus the host, or the local machine name for
		/// either of two special host values, and the port. A new proxy is made on each call, and
		/// remoting proxies do not connect until a method is called, so network errors appear in
		/// the callers' try blocks.
		/// </summary>
		private IWKELicensing GetLicensingService()
		{
			string url = StringTable.ad(-836587549);
			if (this.host == StringTable.ad(-836587530) || this.host == StringTable.ad(-836590835))
			{
				url += Environment.MachineName;
			}
			else
			{
				url += this.host;
			}
			url = url + StringTable.ad(-836590261) + this.port.ToString();
			url += StringTable.ad(-836587522);
			return (IWKELicensing)Activator.GetObject(typeof(IWKELicensing), url);
		}

		public void LogC(string entry)
		{
			// Trace entries are written only when logging is enabled and a log file name is set.
			if (Settings.Default.Log && Settings.Default.FicLog.Length > 0)
			{
				MiteNia.ELMEDEXCommonLibrary.Log(StringTable.ad(-836587569), Settings.Default.FicLog, entry);
			}
		}

		/// <summary>
		/// Error entries are written regardless of the Log setting, with the exception message and
		/// stack trace added when an exception is given.
		/// </summary>
		private void LogError(string entry, Exception e)
		{
			string mensaje = entry;
			if (e != null)
			{
				mensaje = string.Concat(new string[]
				{
					entry,
					StringTable.ad(-836589988),
					e.Message,
					StringTable.ad(-836590044),
					e.StackTrace
				});
			}
			MiteNia.ELMEDEXCommonLibrary.Log(StringTable.ad(-836587554), Settings.Default.FicLogEx, mensaje);
		}
	}
}
