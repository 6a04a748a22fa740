/*
 * Gathers static helpers for the licensing client: a machine fingerprint built from WMI and
 * registry data, RSA decryption of Base64 blocks, DES string encoding, and file, folder,
 * reflection, logging and ping utilities. GetIDM joins six parts, each produced by CalculaMD5 or,
 * when its source fails, a "3vw"-prefixed fallback. Registry reads go through RegistryWOW6432,
 * which calls Advapi32 directly so the 64-bit or the 32-bit view can be chosen. Most helpers catch
 * every exception and report failure through a false, null, empty or unchanged return; Process
 * rethrows instead.
 */
using System;
using System.Collections;

using System.IO;
using System.Data;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using System.Net.NetworkInformation;



using System.Security.Cryptography;

namespace MiteNia
{

///
/// Descripción breve de ELMEDEXCommonLibrary.
///
[ComVisible(false)]

	public class ELMEDEXCommonLibrary
	{
		public ELMEDEXCommonLibrary()
		{
		}


		public static DataSet Xml2DS(string FicXml)
		{
			// Retries up to 100 times with a 200 ms pause, so a locked or half-written file gets
			// about 20 seconds before null is returned.
			int intento=100;
			while(intento>0)
			{
				// A fresh DataSet per attempt keeps rows from a failed partial read out of the
				// next try.
				DataSet DSResult=new DataSet();
				try
				{
					DSResult.ReadXml(FicXml,XmlReadMode.Auto);
					return DSResult;
				}
				catch(Exception e) 
				{
					intento=intento-1;
					System.Threading.Thread.Sleep(200);
				}
	
			}

		
			return null;
		}




		  /// <summary>
		  /// Same 100 × 200 ms retry as Xml2DS; false means every write attempt threw.
		  /// </summary>
		  public static bool DS2Xml(string FicXml,System.Data.DataSet DS)
		{
			int intento=100;
			while(intento>0)
			{
				try
				{
					DS.WriteXml(FicXml);
					return true;
				}
				catch(Exception e) 
				{
					intento=intento-1;
					System.Threading.Thread.Sleep(200);
				}
	
			}
			return false;
		}

		  /// <summary>
		  /// Lee un valor de HKLM, primero en la vista de 64 bits y si no en la de 32 bits
		  /// </summary>
		  public static string LeeRegistroHKLM(string Subkey, string Value)
		  {
			  // An empty or missing 64-bit value falls through to the 32-bit view, whose result is
			  // returned as is, null if that key cannot be opened.
			  string valor = RegistryWOW6432.GetRegKey64(RegHive.HKEY_LOCAL_MACHINE, Subkey, Value);
			  if (!string.IsNullOrEmpty(valor))
				  return valor;
			  return RegistryWOW6432.GetRegKey32(RegHive.HKEY_LOCAL_MACHINE, Subkey, Value);
		  }

		  [ComVisible(false)]
		  public static class RegHive
		  {
			  /// <summary>
			  /// Windows predefined hive handle values, passed straight to RegOpenKeyEx as the root
			  /// key.
			  /// </summary>
			  public static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);
			  public static UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001u);
		  }
		  [ComVisible(false)]
		  public enum RegSAM
		  {
			  QueryValue = 0x00000001,
			  SetValue = 0x00000002,
			  CreateSubKey = 0x00000004,
			  EnumerateSubKeys = 0x00000008,
			  Notify = 0x00000010,
			  CreateLink = 0x00000020,
			  WOW64_32Key = 0x00000200,
			  WOW64_64Key = 0x00000100,
			  WOW64_Res = 0x00000300,
			  Read = 0x00020019,
			  Write = 0x00020006,
			  Execute = 0x00020019,
			  AllAccess = 0x000f003f
		  }
		  [ComVisible(false)]
		  public static class RegistryWOW6432
		  {
			  [DllImport("Advapi32.dll")]
			  static extern uint RegOpenKeyEx(UIntPtr hKey, string lpSubKey, uint ulOptions, int samDesired, out int phkResult);

			  [DllImport("Advapi32.dll")]
			  static extern uint RegCloseKey(int hKey);
			  [DllImport("advapi32.dll")]
			  public static extern int RegQueryValueEx(int hKey, string lpValueName, int lpReserved, ref uint lpType, StringBuilder lpData, ref uint lpcbData);

	
			  public static string GetRegKey64(UIntPtr inHive, String inKeyName, String inPropertyName)
			  {

				  return GetRegKey64(inHive, inKeyName, RegSAM.WOW64_64Key, inPropertyName);
			  }
			  public static string GetRegKey32(UIntPtr inHive, String inKeyName, String inPropertyName)
			  {

				  // Despite the call name, passing WOW64_32Key makes the worker read the 32-bit
				  // view.
				  return GetRegKey64(inHive, inKeyName, RegSAM.WOW64_32Key, inPropertyName);
			  }

			  public static string GetRegKey64(UIntPtr inHive, String inKeyName, RegSAM in32or64key, String inPropertyName)
			  {
				  int hkResult = 0;
				  try
				  {
					  // Any nonzero status means the key did not open, so null is returned before
					  // any value is read.
					  uint lRegResult = RegOpenKeyEx(inHive, inKeyName, 0, (int)RegSAM.QueryValue | (int)in32or64key, out hkResult);

					  if (lRegResult != 0)
					  {
						  return null;
					  }

					  uint lpType = 0;
					  // The buffer holds 1024 characters. The status of RegQueryValueEx is not
					  // checked, so a missing value leaves the buffer empty and an empty string is
					  // returned.
					  uint lpcbData = 1024;
					  StringBuilder dataBuf = new StringBuilder(1024);
					  RegQueryValueEx(hkResult, inPropertyName, 0, ref lpType, dataBuf, ref lpcbData);
					  string retval = dataBuf.ToString();

					  return retval;
				  }
				  finally
				  {
					  // Closes the handle on every exit path once one was obtained.
					  if (hkResult != 0) RegCloseKey(hkResult);
				  }
			  }
		  }


		




		  private static string GetHardDiskID(string driveLetter)
		  {

			  try
			  {
				  string ret = string.Empty;

				  // With no letter given, the system directory's drive is used, e.g. "C" from
				  // "C:\Windows\system32".
				  if (driveLetter == string.Empty || driveLetter == null)
					  driveLetter = System.Environment.SystemDirectory.Substring(0, 1);


				  // Builds a WMI object path such as win32_logicaldisk.deviceid="C:".
				  ManagementObject disk = new ManagementObject(@"win32_logicaldisk.deviceid=""" + driveLetter + ":" + @"""");
				  disk.Get();
				  ret = disk["VolumeSerialNumber"].ToString();

				  return CalculaMD5(ret);
			  }catch
			  {
				  // Any failure returns "3vw" plus the four-character hash of a constant, a
				  // seven-character part marked by its prefix.
				  return "3vw" + CalculaMD5("234232mlkj");
			  }

		  }


		  /// <summary>
		  /// Devuelve un hash de la dirección MAC de la primera interfaz de red activa
		  /// </summary>
		  private static string GetMacAdress()
		  {
			  string mac = string.Empty;

			  try
			  {

				  ManagementClass fraccesoDatos = new ManagementClass("Win32_NetworkAdapterConfiguration");

				  ManagementObjectCollection todasConfiguracionesRed = fraccesoDatos.GetInstances();
				  // bucle recorriendo la lista obtenida en la consulta anterior
				  foreach (ManagementObject objeto in todasConfiguracionesRed)
				  {
					  // Only the first IP-enabled adapter's address is kept; every instance is
					  // still disposed.
					  if (mac == string.Empty &&   (bool)objeto["ipEnabled"] == true)
						 mac = objeto["MacAddress"].ToString();
					  objeto.Dispose();
				  }
				  // Colons are stripped before hashing, so "00:11:22:33:44:55" is hashed as
				  // "001122334455"; with no enabled adapter the empty string is hashed.
				  mac = mac.Replace(":", string.Empty);
				  return CalculaMD5(mac);
			  }catch
			  {
				  return "3vw" + CalculaMD5("234wert232mlkj");
			  }

		  }

		 


			  /// <summary>
			  /// Devuelve el nombre de la máquina
			  /// </summary>
			  private static string GetMachineName()
			  {
				  try
				  {
					  string ret = string.Empty;
					  // Creo el objeto de gestión
					  ManagementClass fraccesoDatos = new ManagementClass("Win32_ComputerSystem");
					  // Creo el objeto de recogida de datos
					  ManagementObjectCollection todasConfiguracionesRed = fraccesoDatos.GetInstances();
					  // Bucle recorrido de datos

					  foreach (ManagementObject objeto in todasConfiguracionesRed)
					  {
						  // obtengo el valor de la propiedad Name
						  if (ret == string.Empty)
							  ret = objeto.Properties["Name"].Value.ToString();

					  }
					  return CalculaMD5(ret);
				  }catch
				  {
					  return "3vw" + CalculaMD5("234234sd232mlkj");
				  }
				  }




			  /// <summary>
			  /// Devuelve el valor de la llave del SO que obtiene al instalarlo, por tanto es único en el mundo.
			  /// </summary>
			  private static string GetMachineKey()
			  {
				  try
				  {
					  string Value = string.Empty;
					  // If neither registry view opens the key, Value is null, Encoding.GetBytes
					  // throws in CalculaMD5, and the catch returns the fallback part.
					  Value=LeeRegistroHKLM(@"SOFTWARE\Microsoft\Cryptography", "MachineGuid");
					  return CalculaMD5(Value);
				  }
				  catch
				  {
					  return "3vw" + CalculaMD5("12342222222234232lkj");
				  }

				  }


		  /// <summary>
		  /// Reduces the MD5 digest to four lowercase hex characters: the 16 bytes are read as
		  /// eight big-endian 16-bit pairs, which are summed, so the total stays at or below 8 ×
		  /// 65535 = 524280 and cannot overflow.
		  /// </summary>
		  static string CalculaMD5(string Entrada)
		  {
			  MD5 md5 = MD5.Create();
			  byte[] hash = md5.ComputeHash(System.Text.Encoding.Default.GetBytes(Entrada));

			  int result = 0;
			  for (int i = 0; i < hash.Length; i++)
				  result += Convert.ToInt32(hash[i++]) * 256 + Convert.ToInt32(hash[i]);

			  // Keeps the last four characters, e.g. a sum of 0x1A2B3 gives "#01a2b3" and then
			  // "a2b3"; small sums pull the "#0" prefix into the result.
			  string s = "#0" + result.ToString("x");
			  s = s.Substring(s.Length - 4, 4);

			  return s;
		  }


		  /// <summary>
		  /// Devuelve un hash de un identificador del equipo obtenido por WMI; con Modo 0 se invierte antes
		  /// </summary>
		  private static string GetMachineIdentifier(int Modo)
		  {
			  string ret;
			  try
			  {
				  string identificador = string.Empty;
				  // Scope, query and property name come from StringTable; the query is formatted
				  // with the machine name.
				  string ambito = StringTable.ad(-836590551);
				  string consulta = string.Format(StringTable.ad(-836590588), System.Environment.MachineName);
				  using (ManagementObjectSearcher buscador = new ManagementObjectSearcher(ambito, consulta))
				  {
					  foreach (ManagementBaseObject objeto in buscador.Get())
					  {
						  string valor = objeto[StringTable.ad(-836590597)].ToString();
						  // Only the first result is used and the text before its last '-' is
						  // kept; a value with no '-' makes Substring throw, which lands in the
						  // fallback.
						  int posicion = valor.LastIndexOf('-');
						  identificador = valor.Substring(0, posicion);
						  break;
					  }
					  // An empty result set gives a default identifier from StringTable.
					  if (identificador.Length == 0)
						  identificador = StringTable.ad(-836590643);
				  }
				  // Mode 0 reverses the characters, e.g. "abc" becomes "cba", so GetIDM's two
				  // calls yield different parts from the same identifier.
				  if (Modo == 0)
				  {
					  StringBuilder invertido = new StringBuilder();
					  foreach (char caracter in identificador)
						  invertido.Insert(0, caracter);
					  identificador = invertido.ToString();
				  }
				  ret = CalculaMD5(identificador);
			  }
			  catch (Exception)
			  {
				  ret = "3vw" + CalculaMD5(StringTable.ad(-836590672));
			  }
			  return ret;
		  }


		  /// <summary>
		  /// Devuelve el String que identifica al dispositivo/PC
		  /// El sistema obtiene la MacAddress de la red, la llave del SO, el número de serie del disco, el nombre de la máquina y un identificador del equipo obtenido por WMI, y devuelve un hash de cada dato.
		  /// </summary>
		  /// <returns>String</returns>
		   public static string GetIDM()
		  {
			  // Builds "#" followed by six parts, each uppercased; with every source working the
			  // result is 30 characters (six × "#" plus four hex), and each failed source adds
			  // three more for "3VW".
			  return "#"+GetMachineIdentifier(0).ToUpper() + "#"+GetMachineName().ToUpper() + "#"+GetMacAdress().ToUpper() + "#"+GetHardDiskID(string.Empty).ToUpper() + "#"+GetMachineKey().ToUpper() + "#"+GetMachineIdentifier(1).ToUpper();
		  }

		  /// <summary>
		  /// Descifra con RSA un texto en bloques Base64
		  /// </summary>
		  public static string Decrypt(string input, int KeySize,string Key)
		  {
			  var ret = new ArrayList();

			  try
			  {
				  var provider = new RSACryptoServiceProvider(KeySize);

				  provider.FromXmlString(Key);

				  // Computes the Base64 length of one RSA block of KeySize/8 bytes, e.g. 1024 bits
				  // gives 128 bytes, 128 % 3 = 2, so 42 × 4 + 4 = 172 characters.
				  int blockSize = (((KeySize)/8)%3 != 0) ? (((KeySize)/8 )/ 3 * 4) + 4 : ((KeySize)/8/ 3 * 4);
				  // Integer division drops trailing characters that do not fill a whole block.
				  int blocks = input.Length/blockSize;

				  for (int i = 0; i < blocks; i++)
				  {
					  byte[] val = Convert.FromBase64String(input.Substring(blockSize*i, blockSize));
					  // Each block's bytes are reversed before OAEP decryption, so the input must
					  // carry the ciphertext in reverse byte order.
					  Array.Reverse(val);
					  ret.AddRange(provider.Decrypt(val, true));
				  }

				  // Decrypted blocks are concatenated and decoded as UTF-32, four bytes per
				  // character.
				  return (System.Text.Encoding.UTF32.GetString(ret.ToArray(Type.GetType("System.Byte")) as byte []));

			  }
			  catch (Exception err)
			  {
				  // A bad key XML, bad Base64 or failed padding check all yield null.
				  return null;
			  }

		  }





		  ///
		  /// Función para codificar el texto pasado por parámetros
		  ///
		  public static string EncriptarString(string TextoAEncriptar)
		{
			System.Security.Cryptography.DESCryptoServiceProvider proveedorCrypto = new System.Security.Cryptography.DESCryptoServiceProvider();

			string resultado=string.Empty;
			try
			{
				// DES needs an 8-byte key, which this ASCII string supplies; ECB mode uses no IV,
				// and the output is the Base64 of the padded ciphertext.
				proveedorCrypto.Key = System.Text.Encoding.ASCII.GetBytes("CHANGEME");
				proveedorCrypto.Mode=System.Security.Cryptography.CipherMode.ECB;

				//codifica la cadena pasada como parámetro
				System.Security.Cryptography.ICryptoTransform transformador = proveedorCrypto.CreateEncryptor();

				byte[] entrada = System.Text.Encoding.ASCII.GetBytes(TextoAEncriptar);
			
			
				resultado=Convert.ToBase64String(transformador.TransformFinalBlock(entrada, 0, entrada.Length));
				transformador.Dispose();

		


			}
			catch
			{
				// On failure the input comes back unchanged, indistinguishable from encoded text
				// by the return alone.
				resultado=TextoAEncriptar;
			}

	
			return resultado;
		
		}



		  ///
		  /// Desencriptar una cadena
		  ///
		  public static string  DesEncriptarString(string TextoEncriptado)
		{

			string Resultado=string.Empty;
			System.Security.Cryptography.DESCryptoServiceProvider proveedorCryptoA = new System.Security.Cryptography.DESCryptoServiceProvider();
			try
			{

				proveedorCryptoA.Key = System.Text.Encoding.ASCII.GetBytes("CHANGEME");
				proveedorCryptoA.Mode=System.Security.Cryptography.CipherMode.ECB;

				System.Security.Cryptography.ICryptoTransform transformador = proveedorCryptoA.CreateDecryptor();
				// The first character is skipped before Base64 decoding, so the input must carry
				// one extra leading character ahead of what EncriptarString returns.
				byte[] entrada = Convert.FromBase64String(TextoEncriptado.Substring(1));

				Resultado=System.Text.Encoding.ASCII.GetString(transformador.TransformFinalBlock(entrada,0,entrada.Length));
				transformador.Dispose();

				}
			catch
			{
				// On failure the input is returned unchanged.
				Resultado=TextoEncriptado;
			}

			return Resultado;
		}



		  /// <summary>
		  ///  Log en fichero/consola para ayudarnos en las pruebas.
		  /// </summary>
		  public static void Log(String Titulo, String FicLog, String entry)
		  {
			  // An empty file path writes nothing, not even to the console; Length is read outside
			  // the try.
			  if (FicLog.Length > 0)
			  {

				  try
				  {
					  DateTime now = DateTime.Now;


					  // Fields are not zero-padded; the line carries day, month, year, time with
					  // milliseconds, title and entry.
					  String newmsg = String.Format("{0}-{1}-{2}-{3}:{4}:{5}:{6}-{7}    -{8}", new Object[]
			{
                now.Day,now.Month,now.Year, now.Hour, now.Minute, now.Second, now.Millisecond, Titulo, entry
			});

					  Console.WriteLine(newmsg);

					  // Each call appends one CRLF-terminated line; any I/O failure is silently
					  // ignored.
					  File.AppendAllText(FicLog, newmsg + "\r\n");

				  }
				  catch
				  {
				  }
			  }

		  }


		  /// <summary>
		  /// Crea carpeta
		  /// </summary>
		  public static bool  CreaCarpeta(string Carpeta)
		{
			try
			{
				// An existing folder counts as success.
				if(!Directory.Exists(Carpeta))Directory.CreateDirectory(Carpeta);
				return true;
			}
			catch{}
			return false;
		}




		  /// <summary>
		  /// Elimina carpeta
		  /// </summary>
		  public static bool  EliminaCarpeta(string Carpeta)
		{
			try
			{
				// Deletes recursively; a missing folder counts as success.
				if(Directory.Exists(Carpeta))Directory.Delete(Carpeta,true);
				return true;
			}
			catch{}
			return false;
		}






		  public static bool CopiarFicheros(string Origen,string Destino)
		{
            try
            {
                // The file-name part of Origen may be a wildcard, e.g. "C:\in\*.xml" copies every
                // matching file into Destino, overwriting; no matches still returns true.
                string DirOri=Path.GetDirectoryName(Origen);
                string PatronOri=Path.GetFileName(Origen);

                string[] ficOri=Directory.GetFiles(DirOri,PatronOri);
                foreach(string ficheOri in ficOri)
                {
                    string nombre=Path.Combine(Destino,Path.GetFileName(ficheOri));
                    File.Copy(ficheOri,nombre,true);
                }

                return true;
            }
            catch
            {
            }
            return false;
        }



		  public static void Delefiles(string folderpath, string patron)
		  {
			  EliminarFicheros(Path.Combine(folderpath, patron));
		  }

		  /// <summary>
		  /// Elimina patrón de ficheros
		  /// </summary>
		  public static bool EliminarFicheros(string Ficheros)
		{
			try
			{
				string DirOri=Path.GetDirectoryName(Ficheros);
				string PatronOri=Path.GetFileName(Ficheros);

				// A failure stops the loop, leaving files already deleted gone while false is
				// returned.
				string[] ficOri=Directory.GetFiles(DirOri,PatronOri);
				foreach(string ficheOri in ficOri)
				{
					File.Delete(ficheOri);
				}
				return true;
			}
			catch{}
			return false;
		}



		  /// <summary>
		  /// Mueve un fichero
		  /// </summary>
		  public static bool MoverFicheros(string Origen,string Destino)
		{
			try
			{
				string DirOri=Path.GetDirectoryName(Origen);
				string PatronOri=Path.GetFileName(Origen);

				string[] ficOri=Directory.GetFiles(DirOri,PatronOri);
				string nombre;
				foreach(string ficheOri in ficOri)
				{
					nombre=Path.Combine(Destino,Path.GetFileName(ficheOri));
					// The target is deleted first because File.Move does not overwrite.
					if (File.Exists(nombre))File.Delete(nombre);
					File.Move(ficheOri,nombre);
				}
				return true;
			}
			catch{}
			return false;
		}




		  /// <summary>
		  /// Renombra un fichero
		  /// </summary>
		  public static bool RenombrarFichero(string Origen,string Destino)
		{
			try
			{
				string DirOri=Path.GetDirectoryName(Origen);
				// Destino is only a file name, placed in Origen's folder.
				string nombre=Path.Combine(DirOri,Destino);
				if (File.Exists(nombre))File.Delete(nombre);
				File.Move(Origen,nombre);
				return true;			
			}
			catch{}
			return false;
		}



		  /// <summary>
		  /// Lanza la aplicación asociada al documento
		  /// </summary>
		  public static bool AbrirDocumento(string Documento)
		{
			try
			{
				System.Diagnostics.Process P = new System.Diagnostics.Process();
				P.StartInfo.FileName=Documento;
				P.StartInfo.UseShellExecute=true;
				// Blocks until the launched process exits; when Start returns false no wait
				// happens.
				if (P.Start()) P.WaitForExit();
				P.Dispose();
				return true;
			}
			catch{}
			return false;

		}




		  public static bool  WriteFile(string Data, string FilePath, bool Append)
		{
			bool Resultado=false;
			try
			{
				if(Append)
					System.IO.File.AppendAllText(FilePath,Data);
				else
					System.IO.File.WriteAllText(FilePath,Data);

				Resultado=true;
			}
			catch
			{
			}
			return Resultado;

		}






		  public static bool  WriteFile(byte[] Data, string FilePath, bool Append)
		{
			bool Resultado=false;
			try
			{
				// Appends only to an existing file; otherwise the file is created or replaced.
				if(Append && System.IO.File.Exists(FilePath))
				{
					using(System.IO.FileStream fs = System.IO.File.OpenWrite(FilePath))
					{
						// OpenWrite positions at the start, so the seek keeps existing bytes from
						// being overwritten.
						fs.Seek(0, System.IO.SeekOrigin.End);

						for(int i=0;i<Data.Length;i++)
							fs.WriteByte(Data[i]);
						fs.Close();
					}

				}
				else
					System.IO.File.WriteAllBytes(FilePath,Data);

				Resultado=true;
			}
			catch
			{
			}
			return Resultado;

		}

		  public static string ReadFileS(string FilePath)
		{
			try
			{
				// A missing or unreadable file yields an empty string.
				if(System.IO.File.Exists(FilePath))
					return System.IO.File.ReadAllText(FilePath);

			}
			catch
			{
			}
			return string.Empty;

		}


		  public static byte[] ReadFile(string FilePath)
		{
			try
			{
				if(System.IO.File.Exists(FilePath))
					return System.IO.File.ReadAllBytes(FilePath);
			}
			catch
			{
			}
			// A missing or unreadable file yields an empty array.
			return new byte[0];
		}



		  /// <summary>
		  /// Reflection dinámico para lanzar objetos dinámicamente
		  /// </summary>
		  public static object Process(string AssemblyName, string className, string methodName, object[] parameterForTheMethod)
		{

			object ret = null;
			System.Reflection.MethodInfo meth = null;
			System.Reflection.ConstructorInfo constructor = null;
			object oResult = null;
			Type type = null;
			Type[] parameterTypes = null;
			int it = 0;
			try
			{
				// The assembly is loaded from AssemblyName + ".dll" and the class is looked up as
				// AssemblyName.className.
				type = System.Reflection.Assembly.LoadFrom(AssemblyName + ".dll").GetType(AssemblyName + "." + className);
				// Parameter types are taken from the arguments' runtime types; a null argument
				// leaves its slot null.
				parameterTypes = new Type[parameterForTheMethod.GetUpperBound(0) + 1];


				foreach (Object paramType in parameterForTheMethod)
				{
					if (paramType != null)
						parameterTypes[it] = paramType.GetType();
					it += 1;
				}

				meth = type.GetMethod(methodName, parameterTypes);
				constructor = type.GetConstructor(System.Type.EmptyTypes);
				// Needs a public parameterless constructor; every call creates a new instance.
				oResult = constructor.Invoke(null);
				ret = meth.Invoke(oResult, parameterForTheMethod);
			}
			catch(Exception ee)
			{
				// Rethrows, so callers see reflection and invocation failures.
				throw(ee);
			}
			finally
			{
				meth = null;
				constructor = null;
				oResult = null;
				type = null;
				parameterTypes = null;

			}
			return ret;
		}


		  /// <summary>
		  /// Liga dinámicamente con un assembly y lanza un objeto
		  /// </summary>
		  public static object[] GetObjectFromAssembly(string Assembly, string className)
		{
			object ret;
			String AssemblyName;
			System.Reflection.Assembly assembly;
			Type type;
			System.Reflection.ConstructorInfo constructor;



			try
			{
				ret =null;
				AssemblyName=Assembly+".dll";

				assembly = System.Reflection.Assembly.LoadFrom(AssemblyName);
				// Here className must be the full type name, unlike Process; the result pairs the
				// Type with the new instance for InvokeMet.
				type = assembly.GetType(className);


				constructor = type.GetConstructor(Type.EmptyTypes);
		
				ret = constructor.Invoke(null);
			
				return new object[]{type,ret};
				
			}
			catch (Exception e)
			{
			}
			return null;
		}


		  /// <summary>
		  /// Metodo de reflection para invocar un método de un objeto creado dinámicamente
		  /// </summary>
		  public static object InvokeMet(object o, Type type, string methodName, object[] parameterForTheMethod)
		{
			Type[] parameterTypes;
			int it=0;
			object ret = null;
			System.Reflection.MethodInfo  meth=null;

			try
			{
		

				// Matches the method by the arguments' runtime types, as Process does.
				parameterTypes = new Type[parameterForTheMethod.GetUpperBound(0) + 1];


				foreach (Object paramType in parameterForTheMethod)
				{
					if(paramType!=null)
						parameterTypes[it]=paramType.GetType();
					it+=1;
				}



				meth = type.GetMethod(methodName, parameterTypes);
				// A failure returns null, the same value a method returning null gives.
				ret = meth.Invoke(o, parameterForTheMethod);
				return ret;
			}
			catch
			{
			}
			return null;
		}



		  /// <summary>
		  /// Ping a un servidor
		  /// </summary>
		  public static  bool PingServer(string server)
		{
			System.Net.NetworkInformation.Ping objPingSender = new System.Net.NetworkInformation.Ping ();
			System.Net.NetworkInformation.PingOptions objPinOpt = new System.Net.NetworkInformation.PingOptions ();
			// Sends a one-byte, unfragmented echo with a 1000 ms timeout; an exception from Send,
			// such as an unresolvable host, counts as unreachable.
			objPinOpt.DontFragment = true;
			string objDataString = "a";
			byte[] objDataBuffer = System.Text.Encoding.ASCII.GetBytes(objDataString);
			//Wait 1000 milliseconds for a reply.
			int objTimeout = 1000;
			//Send the request to the target machine and fill the result in PingReply object.
			System.Net.NetworkInformation.PingReply objPinReply;
			try
			{
				 objPinReply = objPingSender.Send (server, objTimeout, objDataBuffer, objPinOpt);
			}
			catch
			{
				return false;
			}

			if (objPinReply.Status == System.Net.NetworkInformation.IPStatus.Success)
			{
				return true;
			}
		

			return false;

		}


  }


}
