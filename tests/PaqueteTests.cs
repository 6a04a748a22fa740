/*
 * Drives Paquete's Form1 in two ways. One builds the form in the test and calls its private
 * handlers and checks through reflection. The other runs Paquete.exe in a separate AppDomain whose
 * Application.Idle handler fills the form, runs the update and clicks Salir. Refusals are read
 * from the exceptions that the checks throw, and results from files written into a temporary
 * application folder and from the form's list box. The update facts add files to the test's base
 * directory, which is also Paquete's folder, and one moves REGASM.EXE away for a while, so
 * parallel running is turned off for the whole assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Paquete;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class PaqueteTests
    {
        // Calls a private step of Form1: the code behind its events and message boxes.
        static object Llamar(Form form, string metodo, params object[] args)
        {
            try
            {
                return form.GetType().GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps whatever the method throws; rethrowing the inner exception lets
                // Assert.ThrowsAny and the callers see the method's own exception and message.
                throw e.InnerException;
            }
        }

        // An application folder whose STASTART.CFG holds these lines (none: no STASTART.CFG).
        static string Carpeta(params string[] cfg)
        {
            // A GUID in N format makes each folder new, so no fact finds a STASTART.CFG written by
            // another.
            string directorio = Path.Combine(Path.GetTempPath(), "Paquete-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directorio);
            if (cfg.Length > 0)
            {
                File.WriteAllLines(Path.Combine(directorio, "STASTART.CFG"), cfg);
            }
            return directorio;
        }

        // Types the folder and leaves the box, then gives what the product box shows.
        static string Identificar(string directorio)
        {
            using (Form1 form = new Form1())
            {
                // The trailing backslash is expected to be stripped by the Leave handler, as the
                // next assertion checks.
                form.Controls["txtDirectorio"].Text = directorio + @"\";
                // The form itself is passed as the sender, as the event would pass it.
                Llamar(form, "txtDirectorio_Leave", form, EventArgs.Empty);
                Assert.Equal(directorio, form.Controls["txtDirectorio"].Text);
                return form.Controls["txtAplicacion"].Text;
            }
        }

        // What the box's Leave checks, up to the message box that it shows on a refusal.
        static string Rechazo(string directorio)
        {
            using (Form1 form = new Form1())
            {
                form.Controls["txtDirectorio"].Text = directorio;
                // ValidarDirectorio runs first, so a missing folder is refused before any
                // configuration is read; each refusal is expected as an exception whose Message is
                // the box's text.
                return Assert.ThrowsAny<Exception>(() =>
                {
                    Llamar(form, "ValidarDirectorio");
                    Llamar(form, "IdentificarAplicacion", directorio);
                }).Message;
            }
        }

        [Fact]
        public void P1_FolderNamesTheProduct()
        {
            // Here the fifth line names the product directly.
            Assert.Equal("A3NOM", Identificar(Carpeta("NOMMENU2.EXE", "N", "NOM.BMP", "", "A3NOM")));
            // The menu name is matched regardless of case, and with an empty fifth line the name
            // is still expected to be A3NOM.
            Assert.Equal("A3NOM", Identificar(Carpeta("nommenu2.exe", "N", "NOM.BMP", "", "")));
            // MENU-CON.EXE with NS on the second line is expected to be named A3CON Asesor.
            Assert.Equal("A3CON Asesor", Identificar(Carpeta("MENU-CON.EXE", "NS")));
        }

        [Fact]
        public void P1_RefusesWhatIsNoApplication()
        {
            string directorio = Carpeta();
            Assert.Equal("Ese directorio no contiene una aplicación de A3.", Rechazo(directorio));
            Assert.Equal("El directorio indicado no existe.", Rechazo(Path.Combine(directorio, "no")));
            File.WriteAllText(Path.Combine(directorio, "STASTART.CFG"), "");
            // An empty STASTART.CFG has no menu line; only the end of the message is checked, so
            // whatever comes before it is left open.
            Assert.EndsWith("STASTART.CFG no tiene un formato válido.", Rechazo(directorio));
            Assert.Equal("Aplicación desconocida.", Rechazo(Carpeta("OTRO.EXE", "N")));
        }

        // Runs Paquete.exe as Program.Main does, in a domain of its own so that its folder is the
        // program's own. Once the window is idle, it updates the folder named "directorio", if any,
        // as "Actualizar aplicación" answered Yes does, and then clicks "Salir".
        static AppDomain Ejecutar(string directorio)
        {
            string paquete = AppDomain.CurrentDomain.BaseDirectory;
            // ApplicationBase is the test's base directory, where Paquete.exe sits, so the program
            // finds its own files there.
            AppDomain dominio = AppDomain.CreateDomain("Paquete", null, new AppDomainSetup { ApplicationBase = paquete });
            // SetData carries the folder across the domain boundary, and EnVentana reads it back
            // inside.
            dominio.SetData("directorio", directorio);
            // The subscription has to be made inside the new domain, whose Application class is
            // separate from this domain's.
            dominio.DoCallBack(() => Application.Idle += EnVentana);
            // ExecuteAssembly runs Program.Main on this thread and returns only after the message
            // loop ends, that is, after EnVentana has clicked Salir.
            dominio.ExecuteAssembly(Path.Combine(paquete, "Paquete.exe"));
            // An error caught inside the window comes back as text, so the fact fails here with
            // the full exception in its message.
            Assert.Null(dominio.GetData("error"));
            return dominio;
        }

        static void EnVentana(object sender, EventArgs e)
        {
            // Idle fires each time the message queue empties; unsubscribing first makes this
            // handler run once.
            Application.Idle -= EnVentana;
            Form form = Application.OpenForms[0];
            string directorio = (string)AppDomain.CurrentDomain.GetData("directorio");
            try
            {
                if (directorio != null)
                {
                    form.Controls["txtDirectorio"].Text = directorio;
                    Llamar(form, "ValidarDirectorio");
                    form.Controls["txtAplicacion"].Text = (string)Llamar(form, "IdentificarAplicacion", directorio);
                    Llamar(form, "ActualizarAplicacion");
                    // The list box items are copied into a string array, which crosses back to the
                    // test's domain as data.
                    AppDomain.CurrentDomain.SetData("lista", ((ListBox)form.Controls["listBox1"]).Items.Cast<string>().ToArray());
                }
            }
            catch (Exception ex)
            {
                // The failure is kept as text rather than thrown out of the Idle handler, so Salir
                // is still clicked and ExecuteAssembly returns.
                AppDomain.CurrentDomain.SetData("error", ex.ToString());
            }
            ((Button)form.Controls["btSalir"]).PerformClick();
        }

        [Fact]
        public void P2_UpdatesTheFolderAndRegistersTheClient()
        {
            // The program's own folder: an application's start files and bitmap, and a CD file.
            string paquete = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(paquete, "STASTART"));
            Directory.CreateDirectory(Path.Combine(paquete, "Bitmaps"));
            Directory.CreateDirectory(Path.Combine(paquete, "Archivos", "CD"));
            File.WriteAllText(Path.Combine(paquete, "STASTART", "STASTART.EXE"), "menu");
            // The start file holds the menu, the variant line, the bitmap, an empty line and the
            // product, separated by newline characters.
            File.WriteAllText(Path.Combine(paquete, "STASTART", "STASTART.NOM"), "NOMMENU2.EXE\nN\nNOMINA.BMP\n\nA3NOM\n");
            File.WriteAllText(Path.Combine(paquete, "Bitmaps", "NOMINA.BMP"), "bitmap");
            File.WriteAllText(Path.Combine(paquete, "Archivos", "CD", "CD.TXT"), "cd");
            string directorio = Carpeta("NOMMENU2.EXE", "N");
            Directory.CreateDirectory(Path.Combine(directorio, "CD"));
            // ObtenerA3Shared: the system folder is empty under Mono, so A3Shared is at the root.
            string a3shared = Path.Combine("/A3Shared", "ELMEDEX.Licensing.Client.dll");
            // Deleting it first means that finding it afterwards shows that this run put it there.
            File.Delete(a3shared);

            string[] lista = (string[])Ejecutar(directorio).GetData("lista");

            // The folder's NOMMENU2.EXE configuration is expected to receive the start program as
            // NOMMENU.EXE.
            Assert.Equal("menu", File.ReadAllText(Path.Combine(directorio, "NOMMENU.EXE")));
            // STASTART.CFG is rewritten from STASTART.NOM, whose lines it is expected to begin
            // with.
            Assert.StartsWith("NOMMENU2.EXE\nN\nNOMINA.BMP", File.ReadAllText(Path.Combine(directorio, "STASTART.CFG")));
            Assert.Equal("bitmap", File.ReadAllText(Path.Combine(directorio, "NOMINA.BMP")));
            Assert.True(File.Exists(Path.Combine(directorio, "REGASM.EXE")));
            Assert.True(File.Exists(Path.Combine(directorio, "ELMEDEX.Licensing.Client.dll")));
            Assert.Equal("cd", File.ReadAllText(Path.Combine(directorio, "CD", "CD.TXT")));
            Assert.True(File.Exists(a3shared));
            // Counting from the end keeps these checks independent of how many lines the update
            // wrote earlier.
            Assert.Equal("- Registrando componentes... Completado.", lista[lista.Length - 4]);
            Assert.Equal("Fin del proceso de actualización.", lista[lista.Length - 2]);
        }

        [Fact]
        public void P2_AsesorVariantAndARegistrationThatCannotStart()
        {
            string paquete = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(paquete, "STASTART"));
            Directory.CreateDirectory(Path.Combine(paquete, "Archivos", "CD"));
            File.WriteAllText(Path.Combine(paquete, "STASTART", "STASTART.EXE"), "menu");
            // The package without its REGASM.EXE: starting the registration fails.
            string regasm = Path.Combine(paquete, "Archivos", "REGASM.EXE");
            string aparte = Path.Combine(paquete, "REGASM.EXE.aparte");
            // The finally block puts the file back, so later facts find the package whole even
            // when this one fails.
            File.Move(regasm, aparte);
            string[] lista;
            try
            {
                // MENU-CON.EXE with NS is the Asesor variant from P1, and here the start program
                // is expected to arrive as COWMENU.EXE.
                string directorio = Carpeta("MENU-CON.EXE", "NS", "CON.BMP");
                Directory.CreateDirectory(Path.Combine(directorio, "CD"));
                lista = (string[])Ejecutar(directorio).GetData("lista");
                Assert.Equal("menu", File.ReadAllText(Path.Combine(directorio, "COWMENU.EXE")));
            }
            finally
            {
                File.Move(aparte, regasm);
            }
            // The failed registration sits fifth from last, one line further from the end than the
            // success line in the other fact.
            Assert.Equal("- Registrando componentes... ERROR: No pudo completarse.", lista[lista.Length - 5]);
            Assert.Equal("Fin del proceso de actualización.", lista[lista.Length - 2]);
        }

        /// <summary>
        /// With no folder given, EnVentana only clicks Salir; Ejecutar returning at all shows that
        /// the program ended, and the domain is then unloaded.
        /// </summary>
        [Fact]
        public void P3_SalirEndsTheProgram()
        {
            // ExecuteAssembly returns only once Program.Main's message loop has ended.
            AppDomain.Unload(Ejecutar(null));
        }
    }
}
