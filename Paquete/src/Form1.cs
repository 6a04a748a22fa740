/*
 * Works out which application lives in a chosen folder and then refreshes that folder's start-up,
 * library and registration files from folders beside this program. A folder picked with the browse
 * button, or typed and left, passes ValidarDirectorio and then IdentificarAplicacion, which reads
 * STASTART.CFG and shows a display name in txtAplicacion. The update button runs the same two
 * checks again, asks for confirmation, then calls ActualizarAplicacion. That method uses the
 * display name to choose which files to copy and logs each step to listBox1 through AñadirLista
 * and ActualizarUltimoLista. Any exception ends in a warning box from the calling handler.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;

namespace Paquete
{
    public partial class Form1 : Form
    {
        #region <Declaraciones>
        /// <summary>
        /// These display names fill txtAplicacion and are the keys for ObtenerSTASTARTEXE and
        /// ObtenerSTASTARTCFG, which compare them with ==, so any edit must keep all three places
        /// in step.
        /// </summary>
        private const string app_a3agenda = "A3AGENDA";
        private const string app_a3asesor = "A3ASESOR";
        private const string app_a3con = "A3CON";
        /// <summary>
        /// Unlike the others this name is never read from a file; IdentificarAplicacion derives it
        /// from the A3CON code plus a flag on the config's second line.
        /// </summary>
        private const string app_a3con_asesor = "A3CON Asesor";
        private const string app_a3eco = "A3ECO";
        private const string app_a3ges = "A3GES";
        private const string app_a3her = "A3HER";
        private const string app_a3nom = "A3NOM";
        private const string app_a3lopd = "A3LOPD";
        private const string app_a3ren = "A3REN";
        private const string app_a3soc = "A3SOC";
        private const string app_a3costes = "CONTROL DE COSTES";
        private const string app_a3pre = "A3PRE";
        private const string app_a3man = "A3MAN";
        #endregion
        public Form1()
        {
            InitializeComponent();
            // Replaces the designer's fixed title with the assembly's product name, which is also
            // the caption of every message box.
            this.Text = Application.ProductName;
            txtDirectorio.Focus();
        }

        private void btExplorar_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();

            // Seeds the dialog with whatever is typed, so browsing starts from the current folder.
            dialog.SelectedPath = txtDirectorio.Text;
            dialog.ShowNewFolderButton = false;
            dialog.Description = "Directorio de la aplicación:";

            DialogResult result = dialog.ShowDialog();

            if (result == DialogResult.OK)
            {
                txtDirectorio.Text = dialog.SelectedPath;

                try
                {
                    ValidarDirectorio();
                    if (txtDirectorio.Text.Trim().Equals(string.Empty))
                    {
                        txtAplicacion.Text = string.Empty;
                    }
                    else
                    {
                        txtAplicacion.Text = IdentificarAplicacion(txtDirectorio.Text);
                    }
                }
                catch (Exception ex)
                {
                    txtAplicacion.Text = string.Empty;
                    MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            dialog.Dispose();
        }

        /// <summary>
        /// An empty box skips validation and leaves txtAplicacion as it was; any other text is
        /// trimmed, validated and identified.
        /// </summary>
        private void txtDirectorio_Leave(object sender, EventArgs e)
        {
            try
            {
                txtDirectorio.Text = txtDirectorio.Text.Trim();
                if (txtDirectorio.Text.Length > 0)
                {
                    ValidarDirectorio();
                    if (txtDirectorio.Text.Trim().Equals(string.Empty))
                    {
                        txtAplicacion.Text = string.Empty;
                    }
                    else
                    {
                        txtAplicacion.Text = IdentificarAplicacion(txtDirectorio.Text);
                    }
                }
            }
            catch (Exception ex)
            {
                txtAplicacion.Text = string.Empty;
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void btSalir_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Validates and identifies again before asking, so the update always acts on the folder
        /// currently in the box, and txtAplicacion holds the name ActualizarAplicacion reads.
        /// </summary>
        private void btActualizar_Click(object sender, EventArgs e)
        {
            try
            {
                ValidarDirectorio();
                txtAplicacion.Text = IdentificarAplicacion(txtDirectorio.Text);

                DialogResult result = MessageBox.Show("Se van a actualizar los ficheros de esa aplicación.\n\n¿Está seguro?", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result.Equals(DialogResult.Yes))
                {
                    // The log is cleared only after confirmation, so a cancelled run keeps the
                    // previous log.
                    listBox1.Items.Clear();
                    ActualizarAplicacion();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Throws with a user-facing message instead of returning a flag; callers show ex.Message
        /// in a warning.
        /// </summary>
        private void ValidarDirectorio()
        {
            if (!Directory.Exists(txtDirectorio.Text))
            {
                throw new Exception("El directorio indicado no existe.");
            }

            // Strips one trailing backslash so appended paths don't double it, e.g. "C:\APP\"
            // becomes "C:\APP" and the config path becomes "C:\APP\STASTART.CFG". This rewrites
            // the text box itself, which later steps read.
            if (txtDirectorio.Text.EndsWith(@"\"))
            {
                txtDirectorio.Text = txtDirectorio.Text.Substring(0, txtDirectorio.Text.Length - 1);
            }

            string pathCfg = txtDirectorio.Text + @"\STASTART.CFG";
            if (!File.Exists(pathCfg))
            {
                throw new Exception("Ese directorio no contiene una aplicación de A3.");
            }
        }

        /// <summary>
        /// Identification prefers the product code on the fifth line of STASTART.CFG and falls back
        /// to the executable name on the first line; an unrecognised value throws "Aplicación
        /// desconocida.".
        /// </summary>
        private string IdentificarAplicacion(string pathAplicacion)
        {
            string aplicacion = "";
            string pathFichero = "";

            pathFichero = pathAplicacion + @"\STASTART.CFG";

            try
            {
                string[] fichero = File.ReadAllLines(pathFichero);
                if (fichero.Length == 0)
                {
                    throw new Exception("El fichero " + pathFichero + " no tiene un formato válido.");
                }

                // The product code is read from the fifth line only when there are at least five
                // lines. A code not listed below is an unknown application.
                if (fichero.Length > 4)
                {
                    aplicacion = fichero[4];

                    // Three codes map to a different display name (A3AGE, A3ASE, A3TAR); every
                    // other listed code maps to the constant with the same text.
                    if (aplicacion == "A3AGE") { return app_a3agenda; }
                    else if (aplicacion == "A3ASE") { return app_a3asesor; }
                    else if (aplicacion == app_a3con)
                    {
                        // A second line containing an upper-case 'S' marks the A3CON variant, e.g.
                        // a second line "NS" gives "A3CON Asesor".
                        if (fichero[1].IndexOf('S') >= 0)
                        {
                            return app_a3con_asesor;
                        }
                        else
                        {
                            return app_a3con;
                        }
                    }
                    else if (aplicacion == app_a3eco) { return app_a3eco; }
                    else if (aplicacion == app_a3ges) { return app_a3ges; }
                    else if (aplicacion == app_a3her) { return app_a3her; }
                    else if (aplicacion == app_a3nom) { return app_a3nom; }
                    else if (aplicacion == app_a3lopd) { return app_a3lopd; }
                    else if (aplicacion == app_a3ren) { return app_a3ren; }
                    else if (aplicacion == app_a3soc) { return app_a3soc; }
                    else if (aplicacion == "A3TAR") { return app_a3costes; }
                    else if (aplicacion == app_a3pre) { return app_a3pre; }
                    else if (aplicacion == app_a3man) { return app_a3man; }
                    else if (aplicacion != "") { throw new Exception("Aplicación desconocida."); }
                }

                // Reached when the file has fewer than five lines or its fifth line is empty.
                if (aplicacion == "")
                {
                    // Upper-casing makes the match case-insensitive, e.g. "menu05.exe" becomes
                    // "MENU05.EXE" and matches the MENU0 prefix, giving A3REN. No executable name
                    // here leads to A3MAN, which can only come from the fifth line.
                    string ejecutable = fichero[0].ToUpper(); // ToUpper -> Forzar let. mayusculas

                    if (ejecutable == @"MENU-AGE.EXE") { return app_a3agenda; }
                    else if (ejecutable == "A3AMENU.EXE") { return app_a3asesor; }
                    else if (ejecutable == @"MENU-CON.EXE")
                    {
                        if (fichero[1].IndexOf('S') >= 0)
                        {
                            return app_a3con_asesor;
                        }
                        else
                        {
                            return app_a3con;
                        }
                    }
                    else if (ejecutable == @"MENU-ECO.EXE") { return app_a3eco; }
                    else if (ejecutable == @"MENU-GES.EXE") { return app_a3ges; }
                    else if (ejecutable == "MENUISD.EXE") { return app_a3her; }
                    else if (ejecutable == "NOMMENU2.EXE") { return app_a3nom; }
                    else if (ejecutable == @"PDMENU.EXE") { return app_a3lopd; }
                    else if (ejecutable.StartsWith(@"MENU20")) { return app_a3soc; }
                    else if (ejecutable.StartsWith(@"MENU0")) { return app_a3ren; }
                    else if (ejecutable.StartsWith(@"MENU1")) { return app_a3ren; }
                    else if (ejecutable == @"MENU-TAR.EXE") { return app_a3costes; }
                    else if (ejecutable == @"PREIND.EXE") { return app_a3pre; }
                }
                
                if (aplicacion == "")
                    throw new Exception("Aplicación desconocida.");
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return aplicacion;
        }

        private void ActualizarAplicacion()
        {
            try
            {
                string fichero = "";
                string fichero_origen = "";
                string fichero_destino = "";
                // Reads the name from the text box rather than identifying again, so it depends on
                // btActualizar_Click having just set it.
                string aplicacion = txtAplicacion.Text;
                string directorio = txtDirectorio.Text;
                string mensaje = "";
                // Source files are taken from the STASTART, Bitmaps and Archivos folders under the
                // directory of the running program.
                string directorio_instalacion = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

                AñadirLista("Iniciando la actualización de " + aplicacion + " en " + directorio + " ...");

                #region <Ficheros STASTART>

                mensaje = "- Actualizando los ficheros de inicio de la aplicación...";
                AñadirLista(mensaje);

                // El ejecutable STASTART.EXE

                fichero_origen = directorio_instalacion + @"\STASTART\STASTART.EXE";
                // The same STASTART.EXE source is copied under a per-application executable name
                // chosen by ObtenerSTASTARTEXE.
                fichero_destino = directorio + @"\" + ObtenerSTASTARTEXE(aplicacion);
                // A missing source file is skipped without a log entry, here and for the config
                // and bitmap copies.
                if (File.Exists(fichero_origen))
                {
                    File.Copy(fichero_origen, fichero_destino, true);
                }

                // El fichero de configuración STASTART.CFG

                fichero_origen = directorio_instalacion + @"\STASTART\" + ObtenerSTASTARTCFG(aplicacion);
                // For "A3CON Asesor" ObtenerSTASTARTCFG returns an empty string, so the source
                // path names the STASTART folder itself, File.Exists is false and the existing
                // config stays in place.
                fichero_destino = directorio + @"\STASTART.CFG";
                if (File.Exists(fichero_origen))
                {
                    File.Copy(fichero_origen, fichero_destino, true);
                }

                // El BITMAP para el menú

                fichero = ObtenerBitmap(directorio);
                fichero_origen = directorio_instalacion + @"\Bitmaps\" + fichero;
                fichero_destino = directorio + @"\" + fichero;
                if (File.Exists(fichero_origen))
                {
                    File.Copy(fichero_origen, fichero_destino, true);
                }

                mensaje += " Completado.";
                ActualizarUltimoLista(mensaje);

                #endregion

                #region <Ficheros NET de sistema>

                mensaje = "- Actualizando librerías...";
                AñadirLista(mensaje);

                // Every top-level file in Archivos overwrites its namesake in the application
                // folder; GetFiles throws if the folder is missing, which aborts the run.
                string[] ficheros = Directory.GetFiles(directorio_instalacion + @"\Archivos");

                foreach (string archivo in ficheros)
                {
                    FileInfo fichInfo = new FileInfo(archivo);
                    fichero = fichInfo.Name;

                    fichero_destino = directorio + @"\" + fichero;

                    File.Copy(archivo, fichero_destino, true);
                }

                // Files in Archivos\CD go to a CD subfolder of the application, which must already
                // exist or File.Copy throws.
                ficheros = Directory.GetFiles(directorio_instalacion + @"\Archivos\CD");

                foreach (string archivo in ficheros)
                {
                    FileInfo fichInfo = new FileInfo(archivo);
                    fichero = fichInfo.Name;

                    fichero_destino = directorio + @"\CD\" + fichero;

                    File.Copy(archivo, fichero_destino, true);
                }

                mensaje += " Completado.";
                ActualizarUltimoLista(mensaje);

                #endregion

                #region <Archivos CLicensing>

                mensaje = "- Registrando componentes...";
                AñadirLista(mensaje);

                fichero = "ELMEDEX.Licensing.Client.dll";

                // The DLL is looked for in the application folder, where the library loop above
                // may just have placed it; if it is absent, the registration step is skipped and
                // its log line keeps no result.
                fichero_origen = directorio + @"\" + fichero;

                if (File.Exists(fichero_origen))
                {
                    string pathA3Shared = ObtenerA3Shared();
                    fichero_destino = pathA3Shared + @"\" + fichero;
                    File.Copy(fichero_origen, fichero_destino, true);

                    #region <Regasm>

                    Process regasm = new Process();
                    bool iniciado = false;

                    // REGASM.EXE is run from the application folder, with the copy in the shared
                    // folder as its argument; /codebase records that file's location at
                    // registration.
                    regasm.StartInfo.FileName = directorio + @"\REGASM.EXE";
                    regasm.StartInfo.UseShellExecute = true; // true elevado, false normal
                    regasm.StartInfo.WorkingDirectory = directorio;
                    regasm.StartInfo.Arguments = "\"" + fichero_destino + "\" /codebase /nologo /silent";
                    regasm.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    try
                    {
                        // The "runas" verb needs UseShellExecute to be true and asks for
                        // elevation; declining raises an exception, which is logged here instead
                        // of aborting the update.
                        regasm.StartInfo.Verb = "runas";
                        iniciado = regasm.Start();
                        // "Completado" is written once the process starts, before it has finished.
                        mensaje += " Completado.";
                        ActualizarUltimoLista(mensaje);
                    }
                    catch (Exception ex)
                    {
                        mensaje += " ERROR: No pudo completarse.";
                        ActualizarUltimoLista(mensaje);
                        AñadirLista(ex.Message);
                    }

                    // Waits for the registration, when it started, to finish before the closing lines
                    // are added. The UI thread is blocked meanwhile.
                    if (iniciado && !regasm.HasExited)
                    {
                        regasm.WaitForExit();
                    }

                    #endregion

                    // Close releases the process handle before Dispose.
                    regasm.Close();
                    regasm.Dispose();
                }

                AñadirLista("");
                AñadirLista("Fin del proceso de actualización.");
                AñadirLista("");

                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private string ObtenerSTASTARTEXE(string aplicacion)
        {
            if (aplicacion == app_a3agenda) { return "AGEMENU.EXE"; }
            else if (aplicacion == app_a3asesor) { return "ASEMENU.EXE"; }
            else if (aplicacion == app_a3con || aplicacion == app_a3con_asesor) { return "COWMENU.EXE"; }
            else if (aplicacion == app_a3eco) { return "ECOMENU.EXE"; }
            else if (aplicacion == app_a3ges) { return "GESMENU.EXE"; }
            else if (aplicacion == app_a3her) { return "HERMENU.EXE"; }
            else if (aplicacion == app_a3nom) { return "NOMMENU.EXE"; }
            else if (aplicacion == app_a3lopd) { return "LOPDMENU.EXE"; }
            else if (aplicacion == app_a3ren) { return "RENMENU.EXE"; }
            else if (aplicacion == app_a3soc) { return "SOCMENU.EXE"; }
            else if (aplicacion == app_a3costes) { return "GESTAREA.EXE"; }
            else if (aplicacion == app_a3pre) { return "PREMENU.EXE"; }
            else if (aplicacion == app_a3man) { return "MANMENU.EXE"; }
            else
            { return ""; }
        }

        private string ObtenerSTASTARTCFG(string aplicacion)
        {
            if (aplicacion == app_a3agenda) { return "STASTART.AGE"; }
            else if (aplicacion == app_a3asesor) { return "STASTART.ASE"; }
            else if (aplicacion == app_a3con) { return "STASTART.CON"; }
            else if (aplicacion == app_a3eco) { return "STASTART.ECO"; }
            else if (aplicacion == app_a3ges) { return "STASTART.GES"; }
            else if (aplicacion == app_a3her) { return "STASTART.HER"; }
            else if (aplicacion == app_a3nom) { return "STASTART.NOM"; }
            else if (aplicacion == app_a3lopd) { return "STASTART.LOPD"; }
            else if (aplicacion == app_a3ren) { return "STASTART.REN"; }
            else if (aplicacion == app_a3soc) { return "STASTART.SOC"; }
            else if (aplicacion == app_a3costes) { return "STASTART.COS"; }
            else if (aplicacion == app_a3pre) { return "STASTART.PRE"; }
            else if (aplicacion == app_a3man) { return "STASTART.MAN"; }
            else
            { return ""; }
        }

        /// <summary>
        /// Returns the third line of STASTART.CFG as a file name; a file with fewer than three
        /// lines or an unreadable file is reported through the wrapped exception.
        /// </summary>
        private string ObtenerBitmap(string pathAplicacion)
        {
            string pathFichero = pathAplicacion + @"\STASTART.CFG";

            string linea = "";
            string[] fichero = new string[] { };
            try
            {
                fichero = File.ReadAllLines(pathFichero);
                linea = fichero[2];
            }
            catch (Exception ex)
            {
                throw new Exception("No se pudo leer el fichero " + pathFichero + "\n\n" + ex.Message);
            }

            return linea;
        }

        private void AñadirLista(string texto)
        {
            // Selecting the new row keeps the latest log line in view.
            int iRow = listBox1.Items.Add(texto);
            listBox1.SetSelected(iRow, true);
            // DoEvents lets the list repaint while the copies run on the UI thread.
            Application.DoEvents();
        }

        private void ActualizarUltimoLista(string texto)
        {
            // Overwrites the last row to append a result to the step's message; this needs a
            // non-empty list, which the preceding AñadirLista call ensures.
            listBox1.Items[listBox1.Items.Count - 1] = texto;
            Application.DoEvents();
        }

        private string ObtenerA3Shared()
        {
            // The system folder's parent plus A3Shared, e.g. "C:\Windows\System32\..\A3Shared";
            // FileInfo.FullName normalises it to "C:\Windows\A3Shared". The folder's existence is
            // not checked here.
            string pathA3Shared = Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\..\A3Shared";

            FileInfo fichero = new FileInfo(pathA3Shared);
            string a3shared = fichero.FullName;

            return a3shared;
        }
    }
}
