/*
 * Exercises the licensing client through its COM interface, and the common library's static
 * helpers, from xUnit facts. The client facts build unmanaged request blocks with Bloque. They
 * read the stored error code with GETLASTERROR (3) after each call, so they depend on the client
 * keeping that code between calls. The library facts each work in a fresh temporary folder and
 * cover DataSet XML files, DES and RSA strings, logging, file and folder operations, running a
 * document, reflection by assembly name and pinging.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using ELMEDEX.Licensing.Client;
using MiteNia;
using Xunit;

namespace Tests
{
    public class ELMEDEXLicensingClientTests
    {
        // An unmanaged block, zeroed, as large as the largest request that these calls read.
        internal static IntPtr Bloque()
        {
            // Three pointer-sized slots make 24 bytes in a 64-bit process and 12 in a 32-bit one;
            // zeroing them makes every pointer field of a request read as null rather than as
            // leftover memory.
            IntPtr bloque = Marshal.AllocHGlobal(3 * IntPtr.Size);
            for (int i = 0; i < 3; i++)
            {
                Marshal.WriteIntPtr(bloque, i * IntPtr.Size, IntPtr.Zero);
            }
            return bloque;
        }

        // GETLASTERROR (3), through the COM interface as the applications call it.
        static int UltimoError(IWKELicensingClient cliente)
        {
            IntPtr bloque = Bloque();
            // GETLASTERROR itself is expected to succeed at any time, even before opening, and it
            // writes the code as an Int32 at the start of the block.
            Assert.True(cliente.ExecuteLicenseOperation(3, bloque));
            int codigo = Marshal.ReadInt32(bloque);
            Marshal.FreeHGlobal(bloque);
            return codigo;
        }

        [Fact]
        public void L3_BeforeOpenEachOperationRefuses()
        {
            IWKELicensingClient cliente = new ELMEDEXLicensingClient();
            // GETVERSION (2) on a client that was never opened is expected to fail and leave code
            // 7.
            Assert.False(cliente.ExecuteLicenseOperation(2, Bloque()));
            Assert.Equal(7, UltimoError(cliente));
            // Operations 5, 8 and 6 also fail before opening, but the stored code is expected to
            // read 0 after each of them.
            foreach (int operacion in new[] { 5, 8, 6 })
            {
                Assert.False(cliente.ExecuteLicenseOperation(operacion, Bloque()));
                Assert.Equal(0, UltimoError(cliente));
            }
        }

        [Fact]
        public void L4_GetLastErrorKeepsThePreviousCode()
        {
            IWKELicensingClient cliente = new ELMEDEXLicensingClient();
            // An operation number that the client does not handle (99) fails and is expected to
            // set code 3.
            Assert.False(cliente.ExecuteLicenseOperation(99, Bloque()));
            Assert.Equal(3, UltimoError(cliente));
            // A second read gives the same code, so reading it neither resets it nor replaces it
            // with the read's own success.
            Assert.Equal(3, UltimoError(cliente));
        }
    }

    public class ELMEDEXCommonLibraryTests
    {
        static string Carpeta()
        {
            // A GUID in N format is 32 hex digits with no dashes, so each call gets a new folder
            // and facts never see each other's files.
            string carpeta = Path.Combine(Path.GetTempPath(), "MiteNia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(carpeta);
            return carpeta;
        }

        [Fact]
        public void C1_DataSetToXmlAndBack()
        {
            DataSet ds = new DataSet("Configuracion");
            DataTable tabla = ds.Tables.Add("Log");
            tabla.Columns.Add("FicLog");
            tabla.Rows.Add("cliente.log");
            string fichero = Path.Combine(Carpeta(), "ds.xml");
            Assert.True(ELMEDEXCommonLibrary.DS2Xml(fichero, ds));
            Assert.Equal("cliente.log", ELMEDEXCommonLibrary.Xml2DS(fichero).Tables["Log"].Rows[0]["FicLog"]);
        }

        [Fact]
        public void C2_DesStringsAreReadBehindOneLeadingCharacter()
        {
            // The encrypted text differs from the input, and DesEncriptarString reads it only
            // behind one leading character, here '#'.
            string cifrado = ELMEDEXCommonLibrary.EncriptarString("usuario");
            Assert.NotEqual("usuario", cifrado);
            Assert.Equal("usuario", ELMEDEXCommonLibrary.DesEncriptarString("#" + cifrado));
            // Without the leading character the rest is no Base64 block: the text comes back as it is.
            Assert.Equal(cifrado, ELMEDEXCommonLibrary.DesEncriptarString(cifrado));
        }

        [Fact]
        public void C3_RsaBlocksAreDecrypted()
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
            {
                // With fOAEP true the block is OAEP-padded; a 1024-bit key gives 128 bytes of
                // ciphertext, which Base64 turns into 172 characters.
                byte[] cifrado = rsa.Encrypt(Encoding.UTF32.GetBytes("licencia"), true);
                // The bytes are reversed before encoding, so Decrypt is expected to take each
                // block in that reversed order.
                Array.Reverse(cifrado);
                string bloque = Convert.ToBase64String(cifrado);
                // Two copies of the block side by side are expected to decrypt to the UTF-32 text
                // twice, one block after the other.
                Assert.Equal("licencialicencia", ELMEDEXCommonLibrary.Decrypt(bloque + bloque, 1024, rsa.ToXmlString(true)));
                // With only the public key in the XML, decryption cannot succeed, and Decrypt is
                // expected to give null rather than throw.
                Assert.Null(ELMEDEXCommonLibrary.Decrypt(bloque, 1024, rsa.ToXmlString(false)));
            }
        }

        [Fact]
        public void C6_LogAppendsALine()
        {
            string fichero = Path.Combine(Carpeta(), "c6.log");
            ELMEDEXCommonLibrary.Log("Prueba", fichero, "primera");
            ELMEDEXCommonLibrary.Log("Prueba", fichero, "segunda");
            string[] lineas = File.ReadAllLines(fichero);
            Assert.Equal(2, lineas.Length);
            // The second call appends rather than overwrites; here the name Prueba is followed by
            // four spaces before the dash and the message.
            Assert.EndsWith("-Prueba    -segunda", lineas[1]);
        }

        [Fact]
        public void C7_FoldersAndFiles()
        {
            string carpeta = Carpeta();
            string a = Path.Combine(carpeta, "a");
            string b = Path.Combine(carpeta, "b");
            Assert.True(ELMEDEXCommonLibrary.CreaCarpeta(a));
            Assert.True(ELMEDEXCommonLibrary.CreaCarpeta(b));
            Assert.True(ELMEDEXCommonLibrary.WriteFile("uno", Path.Combine(a, "1.txt"), false));
            // With the last argument true the text is appended, giving uno+dos; the byte overload
            // does the same, giving 1, 2, 3.
            Assert.True(ELMEDEXCommonLibrary.WriteFile("+dos", Path.Combine(a, "1.txt"), true));
            Assert.True(ELMEDEXCommonLibrary.WriteFile(new byte[] { 1, 2 }, Path.Combine(a, "2.bin"), false));
            Assert.True(ELMEDEXCommonLibrary.WriteFile(new byte[] { 3 }, Path.Combine(a, "2.bin"), true));
            Assert.Equal("uno+dos", ELMEDEXCommonLibrary.ReadFileS(Path.Combine(a, "1.txt")));
            Assert.Equal(new byte[] { 1, 2, 3 }, ELMEDEXCommonLibrary.ReadFile(Path.Combine(a, "2.bin")));
            // Copying leaves 1.txt in a, while moving takes 2.bin out of it, as the listings below
            // check.
            Assert.True(ELMEDEXCommonLibrary.CopiarFicheros(Path.Combine(a, "*.txt"), b));
            Assert.True(ELMEDEXCommonLibrary.MoverFicheros(Path.Combine(a, "*.bin"), b));
            // RenombrarFichero takes only the new file name, and the file stays in b as 3.txt.
            Assert.True(ELMEDEXCommonLibrary.RenombrarFichero(Path.Combine(b, "1.txt"), "3.txt"));
            Assert.Equal(new[] { "1.txt" }, Directory.GetFiles(a).Select(Path.GetFileName));
            Assert.Equal(new[] { "2.bin", "3.txt" }, Directory.GetFiles(b).Select(Path.GetFileName).OrderBy(n => n));
            // Delefiles takes a folder and a pattern, while EliminarFicheros takes one path with
            // the pattern in it; the first removes 3.txt from b, the second empties a.
            ELMEDEXCommonLibrary.Delefiles(b, "*.txt");
            Assert.True(ELMEDEXCommonLibrary.EliminarFicheros(Path.Combine(a, "*")));
            Assert.Equal(new[] { "2.bin" }, Directory.GetFiles(b).Select(Path.GetFileName));
            Assert.Empty(Directory.GetFiles(a));
            // Reading a file that no longer exists is expected to give an empty string or an empty
            // array, not an exception.
            Assert.Equal(string.Empty, ELMEDEXCommonLibrary.ReadFileS(Path.Combine(a, "1.txt")));
            Assert.Empty(ELMEDEXCommonLibrary.ReadFile(Path.Combine(a, "1.txt")));
            // The folder still holds a and b, with 2.bin in b, so EliminaCarpeta is expected to
            // delete a folder that is not empty.
            Assert.True(ELMEDEXCommonLibrary.EliminaCarpeta(carpeta));
            Assert.False(Directory.Exists(carpeta));
        }

        [Fact]
        public void C8_AbrirDocumentoRunsWhatTheSystemRunsForIt()
        {
            string carpeta = Carpeta();
            string script = Path.Combine(carpeta, "abrir.sh");
            string marca = Path.Combine(carpeta, "abierto");
            // The script writes a marker file when it runs, and chmod makes it executable for the
            // shell.
            File.WriteAllText(script, "#!/bin/sh\necho abierto > '" + marca + "'\n");
            Process.Start("chmod", "+x " + script).WaitForExit();
            Assert.True(ELMEDEXCommonLibrary.AbrirDocumento(script));
            Assert.True(File.Exists(marca));
            Assert.False(ELMEDEXCommonLibrary.AbrirDocumento(Path.Combine(carpeta, "ninguno")));
        }

        [Fact]
        public void C9_ClassFromTheAssemblyByName()
        {
            // The assembly is named without its folder, so it is found in the current one.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            IntPtr bloque = ELMEDEXLicensingClientTests.Bloque();
            // Process creates the class from its short name and calls the method with these
            // arguments; on a fresh, unopened client GETVERSION gives false, as in L3.
            Assert.Equal(false, ELMEDEXCommonLibrary.Process("ELMEDEX.Licensing.Client", "ELMEDEXLicensingClient", "ExecuteLicenseOperation", new object[] { 2, bloque }));
            // GetObjectFromAssembly takes the class's full name and returns the Type at index 0
            // and the instance at index 1, which InvokeMet takes in turn.
            object[] creado = ELMEDEXCommonLibrary.GetObjectFromAssembly("ELMEDEX.Licensing.Client", "ELMEDEX.Licensing.Client.ELMEDEXLicensingClient");
            Assert.Equal(false, ELMEDEXCommonLibrary.InvokeMet(creado[1], (Type)creado[0], "ExecuteLicenseOperation", new object[] { 99, bloque }));
            // The same instance keeps its state between calls, so GETLASTERROR writes into the
            // block the code 3 left by operation 99.
            Assert.Equal(true, ELMEDEXCommonLibrary.InvokeMet(creado[1], (Type)creado[0], "ExecuteLicenseOperation", new object[] { 3, bloque }));
            Assert.Equal(3, Marshal.ReadInt32(bloque));
            Assert.Null(ELMEDEXCommonLibrary.GetObjectFromAssembly("ELMEDEX.Licensing.Client", "ELMEDEX.Licensing.Client.Ninguna"));
        }

        [Fact]
        public void C10_PingServer()
        {
            Assert.True(ELMEDEXCommonLibrary.PingServer("localhost"));
            // The .invalid top-level domain is reserved and never resolves, so this ping is
            // expected to fail.
            Assert.False(ELMEDEXCommonLibrary.PingServer("host.invalid"));
        }
    }
}
