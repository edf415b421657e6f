/*
 * Handles a fatal exception by building a report, showing it to the user and sending it out.
 * ExControl.GenericExceptionHandler fills a static ItemExHandled with app, machine, exception and
 * stack-trace details, tries to save a PNG covering all screens, passes the item to
 * ctrlExNotification.ShowDialog, and then kills the process. When the control loads, it shows the
 * user-facing texts and reports the item. It first posts the item as JSON to a web handler,
 * followed by a screenshot upload. It falls back to email only when that post returns false or
 * throws. The static itemEx is state that the formatting, screenshot and mail helpers read or
 * write, so it must exist before any of them runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AlveRen.WPF
{
    /// <summary>
    /// Logica de interacción para ctrlExNotification.xaml
    /// </summary>
    public partial class ctrlExNotification : UserControl
    {
        /// <summary>
        /// Set by ShowDialog. UserControl_Loaded reads it without a null check, so it must be
        /// assigned before Loaded fires.
        /// </summary>
        public ItemExHandled ItemEx { get; set; }

        public ctrlExNotification()
        {
            InitializeComponent();
            // The result icon stays hidden and the accept button stays disabled until
            // UserControl_Loaded has finished trying both reporting routes, so accept can't be
            // pressed while a report is still being sent.
            iconReporte.Visibility = Visibility.Collapsed;
            btnAceptar.IsEnabled = false;
        }

        /// <summary>
        /// Wraps the item in a new control and shows it through Wind.Show with
        /// Data.PantallaPrincipal as the parent argument. It returns whatever Wind.Show returns.
        /// </summary>
        public static object ShowDialog(ItemExHandled ex)
        {
            ctrlExNotification control = new ctrlExNotification();
            // Assigned before Wind.Show so the item is already in place when Loaded reads it.
            control.ItemEx = ex;

            return Wind.Show(control, "Error interno no controlado", Data.PantallaPrincipal, 500, 550, false, false, false);
        }

        private void btnAceptar_Click(object sender, RoutedEventArgs e)
        {
            // Hands "OK" and this control to Wind.Close. The button is only enabled after
            // reporting in UserControl_Loaded has ended.
            Wind.Close("OK", this);
        }

        /// <summary>
        /// Copies the three texts and then awaits the reports. Each await resumes on the WPF
        /// dispatcher context, so the label and icon updates that follow run on the UI thread.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            lbQuePaso.Text = ItemEx.QuePaso;
            lbQuePuedeHacer.Text = ItemEx.QueHacer;
            txbExBody.Text = ItemEx.UserText;

            bool resReport = false;
            // Any exception from the web-service path is swallowed here and leaves resReport
            // false, which moves control to the email fallback. One example is a response that
            // contains OK but has no colon.
            try
            {
                resReport = await ReportarErrorWebService();
            }
            catch
            {
            }
            if (resReport)
            {
                lbReporte.Text = "Reportado correctamente al WebService.";
            }
            else
            {
                // Email is tried only when the web service did not succeed. SendMail returns false
                // when Send fails, and exceptions raised before its send also end up here as
                // false.
                bool resEmail = false;
                try
                {
                    resEmail = await ReportarErrorEmail();
                }
                catch
                {

                }
                if (resEmail)
                {
                    lbReporte.Text = "Reportado correctamente al Email.";
                }
                else
                {
                    // Only the failure case changes the icon's kind and color. Both success
                    // messages keep the icon's existing look.
                    iconReporte.Kind = MaterialDesignThemes.Wpf.PackIconKind.Close;
                    iconReporte.Foreground = System.Windows.Media.Brushes.Red;
                    lbReporte.Text = "No se pudo reportar el error.";
                }
            }
            // These three steps run on every outcome and end the busy state.
            iconReporte.Visibility = Visibility.Visible;
            progresReporte.Visibility = Visibility.Collapsed;
            btnAceptar.IsEnabled = true;
        }

        /// <summary>
        /// Serializes the whole ItemExHandled to JSON, posts it through Set, and treats any
        /// response containing OK as success. The screenshot upload that follows is best effort: if
        /// it fails, the result is still true.
        /// </summary>
        private async Task<bool> ReportarErrorWebService()
        {
            #region webservice:
            string data = Newtonsoft.Json.JsonConvert.SerializeObject(ItemEx);
            string url = "http://webservice.example/Ex/ReportEx.ashx";
            // Set blocks on HttpWebRequest, so it runs inside Task.Run to keep the UI thread free.
            // A WebException comes back as a string starting with ERROR: instead of being thrown.
            string res = await Task.Run(() => Set(url, data));

            if (res.Contains("OK"))
            {
                //Prepare for Imagen://
                res = res.Replace("\"", "");
                // Example: a JSON string body "OK:57" loses its quotes, becomes OK:57, and
                // splitting on ':' gives 57 as the id. A body with no colon throws here, and the
                // exception reaches the caller's catch.
                string idSqlError = res.Split(':')[1];

                // Uploads only when TakeScreenshotPrivate saved a file, because CapturaRuta is set
                // only after a successful save.
                if (ItemEx.CapturaOk)
                {
                    using (WebClient client = new WebClient())
                    {
                        try
                        {
                            // The id from the response is sent in a request header named data
                            // alongside the file POST.
                            client.Headers.Add("data", idSqlError);
                            await Task.Run(() => client.UploadFile(new Uri("http://files.example/SetErrorPicture.ashx"), "POST", ItemEx.CapturaRuta));
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                return true;
            }
            return false;
            #endregion
        }

        /// <summary>
        /// Runs the blocking SMTP send on a worker thread and returns SendMail's true or false.
        /// </summary>
        private async Task<bool> ReportarErrorEmail()
        {
            return await Task.Run(() => ExControl.SendMail());
        }

        /// <summary>
        /// Posts data as a JSON body to uri and returns the raw response text. Only a WebException
        /// is turned into an "ERROR:" plus message string; other exceptions propagate to the
        /// caller.
        /// </summary>
        public static string Set(string uri, string data)
        {
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(uri);

            // Compressed responses are decoded on the fly, so ReadToEnd yields text instead of
            // gzip or deflate bytes.
            request.AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate;
            request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; Win64; x64; rv:47.0) Gecko/20100101 Firefox/47.0";
            request.Method = "POST";
            request.ContentType = "application/json";

            try
            {
                // The body must be fully written and the request stream closed before GetResponse
                // sends the request and waits for the reply.
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(request.GetRequestStream()))
                {
                    writer.Write(data);
                    writer.Flush();
                    writer.Close();
                }

                using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse())
                {
                    using (System.IO.Stream content = response.GetResponseStream())
                    {
                        using (System.IO.StreamReader reader = new System.IO.StreamReader(content))
                        {
                            // StreamReader decodes as UTF-8 by default unless the stream starts
                            // with a byte-order mark.
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (System.Net.WebException e)
            {
                // This also covers non-success HTTP statuses, which HttpWebRequest reports as a
                // WebException.
                return "ERROR:" + e.Message;
            }
        }

        private void BtnTest_Click(object sender, RoutedEventArgs e)
        {
            // Hides the first window in Wind.Ventanas by making it fully transparent.
            Wind.Ventanas[0].Opacity = 0;
        }
    }

    /// <summary>
    /// Static collector of crash data. It holds one ItemExHandled at a time in itemEx, so a second
    /// call to GenericExceptionHandler replaces the first report's data.
    /// </summary>
    public class ExControl
    {
        #region Campos y propiedades

        private const string _strLogName = "ExLog.txt";
        /// <summary>
        /// Base name of the screenshot file. GetApplicationPath supplies the prefix and
        /// TakeScreenshotPrivate adds .png.
        /// </summary>
        private const string _strScreenshotName = "ExPic";

        /// <summary>
        /// Read and written by every method that builds the report. It is null until
        /// GenericExceptionHandler creates it, so the formatting helpers must not run before that.
        /// </summary>
        public static ItemExHandled itemEx { get; set; }

        /// <summary>
        /// Lazily filled cache for ParentAssembly; once set, it is never recomputed.
        /// </summary>
        private static Assembly _objParentAssembly = null;
        #endregion

        #region Metodos

        /// <summary>
        /// Steps run in a fixed order: fill the report, try a screenshot, show the dialog, then end
        /// the process. The describing and capturing steps are guarded, so a failure in either
        /// still leads to the dialog; ExceptionToUI itself is not guarded.
        /// </summary>
        public static void GenericExceptionHandler(Exception objException, string nombreApp, string versionApp, string userApp)
        {
            itemEx = new ItemExHandled();
            itemEx.AppNombre = nombreApp;
            itemEx.AppVersion = versionApp;

            try
            {
                // ExceptionToString also sets ExFuente, ExMensaje, ExLugar, ExStackTraceText and
                // the machine fields as side effects.
                itemEx.ExText = ExceptionToString(objException);
                itemEx.ExTipo = objException.GetType().FullName;
            }
            catch (Exception exReadingEx)
            {
                // If building the text fails, ExText holds that error's message instead, so ExText
                // always has a value.
                itemEx.ExText = "Error '" + exReadingEx.Message + "' while generating exception string";
                itemEx.ExTipo = "";
            }

            try
            {
                // ExceptionToScreenshot already catches its own errors and records CapturaOk; this
                // outer catch is a second guard.
                ExceptionToScreenshot();
            }
            catch (Exception)
            {
            }

            ExceptionToUI();

            // Kill ends the current process as soon as ExceptionToUI returns.
            Process.GetCurrentProcess().Kill();
            Environment.Exit(0);
        }

        /// <summary>
        /// CapturaOk records whether the PNG was written. The upload, the email attachment and the
        /// user text all branch on it.
        /// </summary>
        private static void ExceptionToScreenshot()
        {
            try
            {               
                // Example: with base directory C:\App\ and friendly name App.exe, the file becomes
                // C:\App\App.exe.ExPic.png.
                TakeScreenshotPrivate(GetApplicationPath() + _strScreenshotName);
                itemEx.CapturaOk = true;
            }
            catch (Exception exSSext)
            {
                Debug.WriteLine(exSSext.Message);
                itemEx.CapturaOk = false;
            }
        }
        
        private static void ExceptionToUI()
        {
            // Fills the three texts that UserControl_Loaded copies into the dialog. UserText is
            // built last because FormatExceptionForUser reads CapturaOk, CapturaRuta and ExText,
            // which are set earlier.
            itemEx.QuePaso = "La aplicación " + itemEx.AppNombre + " desencadeno un error y no se pudo recuperar.";
            itemEx.QueHacer = "Reinicia " + itemEx.AppNombre + " y intenta repetir tu ultima accion." + "\r\n" + "El equipo de desarrollo fue notificado automaticamente sobre este problema, si necesitas asistencia inmediata sobre este error, puedes contactar via Whatsapp al numero 300 5550100.";
            itemEx.UserText = FormatExceptionForUser();

            ctrlExNotification.ShowDialog(itemEx);
        }

        /// <summary>
        /// Returns a path prefix ending in a dot, to which a base name is appended.
        /// </summary>
        private static string GetApplicationPath()
        {
            if (ParentAssembly().CodeBase.StartsWith("http://"))
                return "c:\\" + Regex.Replace(ParentAssembly().CodeBase, @"[\/\\\:\*\?\""\<\>\|]", "_") + ".";
            else
                return AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.FriendlyName + ".";
        }

        /// <summary>
        /// Saves the combined screen image as a PNG at the given name plus .png. It records the
        /// path in itemEx only after the save succeeds, so CapturaRuta stays unset if encoding or
        /// writing throws.
        /// </summary>
        private static void TakeScreenshotPrivate(string strFilename)
        {
            strFilename += ".png";

            BitmapSource source = CopyScreen();

            // FileMode.Create overwrites any earlier screenshot at the same path.
            using (FileStream stream = new FileStream(strFilename, FileMode.Create))
            {
                BitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(source));
                encoder.Save(stream);
            }

            itemEx.CapturaRuta = strFilename;
        }

        /// <summary>
        /// Captures the rectangle spanning all monitors. Example: a 1920x1080 screen at (0,0) and a
        /// 1280x1024 screen at (-1280,0) give left -1280, top 0, right 1920 and bottom 1080. That
        /// produces a 3200x1080 bitmap copied from (-1280,0).
        /// </summary>
        private static BitmapSource CopyScreen()
        {
            int left = System.Windows.Forms.Screen.AllScreens.Min(screen => screen.Bounds.X);
            int top = System.Windows.Forms.Screen.AllScreens.Min(screen => screen.Bounds.Y);
            int right = System.Windows.Forms.Screen.AllScreens.Max(screen => screen.Bounds.X + screen.Bounds.Width);
            int bottom = System.Windows.Forms.Screen.AllScreens.Max(screen => screen.Bounds.Y + screen.Bounds.Height);
            int width = right - left;
            int height = bottom - top;

            using (var screenBmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                using (var bmpGraphics = Graphics.FromImage(screenBmp))
                {
                    bmpGraphics.CopyFromScreen(left, top, 0, 0, new System.Drawing.Size(width, height));
                    // Converts the GDI+ bitmap into a WPF BitmapSource while screenBmp is still
                    // alive inside the using blocks.
                    return Imaging.CreateBitmapSourceFromHBitmap(screenBmp.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

                }
            }
        }

        /// <summary>
        /// Builds a plain-text mail with UserText as the body, attaching the screenshot when one
        /// was saved, and sends it synchronously. It returns false when Send throws; exceptions
        /// raised while building the message, such as a missing attachment file, are not caught
        /// here.
        /// </summary>
        public static bool SendMail()
        {
            var message = new System.Net.Mail.MailMessage();
            var smtp = new System.Net.Mail.SmtpClient();
            string soporteEmail = "soporte@correo.example";
            message.From = new System.Net.Mail.MailAddress("notificaciones@correo.example");
            message.To.Add(new System.Net.Mail.MailAddress(soporteEmail));
            // The subject combines AppNombre with ExMensaje, which ExceptionToString leaves
            // holding the outermost exception's message.
            message.Subject = "ERROR " + itemEx.AppNombre + " [" + itemEx.ExMensaje + "]";
            message.Body = itemEx.UserText;
            message.IsBodyHtml = false;
            if (itemEx.CapturaOk)
                message.Attachments.Add(new System.Net.Mail.Attachment(itemEx.CapturaRuta));

            smtp.Host = "smtp.gmail.com";
            // With EnableSsl set, SmtpClient upgrades the port 587 connection using STARTTLS.
            smtp.Port = 587;
            smtp.Credentials = new NetworkCredential("notificaciones@correo.example", "<SMTP_PASSWORD>");
            smtp.EnableSsl = true;
            try
            {
                smtp.Send(message);
                return true;
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e.Message);
                return false;
            }
        }
        #region string formats

        /// <summary>
        /// Builds the technical report recursively, writing inner exceptions first, with each level
        /// preceded by a system-info block. The outer level writes its itemEx fields after the
        /// recursive call, so those fields end up describing the outermost exception. Requires
        /// itemEx to exist.
        /// </summary>
        internal static string ExceptionToString(Exception objException)
        {
            StringBuilder strMessage = new StringBuilder();

            if (objException.InnerException != null)
            {
                strMessage.Append("(Inner Exception)");
                strMessage.Append(Environment.NewLine);
                strMessage.Append(ExceptionToString(objException.InnerException));
                strMessage.Append(Environment.NewLine);

                strMessage.Append("(Outer Exception)");
                strMessage.Append(Environment.NewLine);
            }

            strMessage.Append(SysInfoToString());
            strMessage.Append("Exception Source: ");
            // Each property read has its own try, so a failing getter only replaces that one value
            // with the error's message.
            try
            {
                itemEx.ExFuente = objException.Source;
                strMessage.Append(itemEx.ExFuente);
            }
            catch (Exception exReadingEx)
            {
                strMessage.Append(exReadingEx.Message);
            }
            strMessage.Append(Environment.NewLine);
            strMessage.Append("Exception Type: ");
            try
            {
                itemEx.ExTipo = objException.GetType().FullName;
                strMessage.Append(itemEx.ExTipo);
            }
            catch (Exception exReadingEx)
            {
                strMessage.Append(exReadingEx.Message);
            }
            strMessage.Append(Environment.NewLine);
            strMessage.Append("Exception Message: ");
            try
            {
                itemEx.ExMensaje = objException.Message;
                strMessage.Append(itemEx.ExMensaje);
            }
            catch (Exception exReadingEx)
            {
                strMessage.Append(exReadingEx.Message);
            }
            strMessage.Append(Environment.NewLine);
            strMessage.Append("Exception Target Site: ");
            try
            {
                // TargetSite is null for an exception that was never thrown. The resulting
                // exception is caught and its message written instead, and ExLugar keeps its
                // earlier value.
                itemEx.ExLugar = objException.TargetSite.Name;
                strMessage.Append(itemEx.ExLugar);
            }
            catch (Exception exReadingEx)
            {
                strMessage.Append(exReadingEx.Message);
            }
            strMessage.Append(Environment.NewLine);

            try
            {
                string stackTrace = EnhancedStackTrace(objException);
                itemEx.ExStackTraceText = stackTrace;
                strMessage.Append(stackTrace);
            }
            catch (Exception exReadingEx)
            {
                itemEx.ExStackTraceText = exReadingEx.Message;
                strMessage.Append(exReadingEx.Message);
            }
            strMessage.Append(Environment.NewLine);

            return strMessage.ToString();
        }

        private static string EnhancedStackTrace(Exception objException)
        {
            // Passing true asks for file and line information, which exists only when symbol files
            // are available.
            StackTrace objStackTrace = new StackTrace(objException, true);
            return EnhancedStackTrace(objStackTrace);
        }

        private static string EnhancedStackTrace()
        {
            StackTrace objStackTrace = new StackTrace(true);
            // Traces the current call stack instead of an exception, skipping frames from types
            // whose name contains ExceptionManager.
            return EnhancedStackTrace(objStackTrace, "ExceptionManager");
        }

        /// <summary>
        /// Formats every frame under a header. When strSkipClassName is non-empty, frames whose
        /// declaring type name contains it are left out; with the default empty value, nothing is
        /// skipped.
        /// </summary>
        private static string EnhancedStackTrace(StackTrace objStackTrace, string strSkipClassName = "")
        {
            int intFrameNumber;

            StringBuilder strMessage = new StringBuilder();
            strMessage.Append(Environment.NewLine);
            strMessage.Append("---- Stack Trace ----");
            strMessage.Append(Environment.NewLine);

            for (intFrameNumber = 0; intFrameNumber <= objStackTrace.FrameCount - 1; intFrameNumber++)
            {
                StackFrame objStackFrame = objStackTrace.GetFrame(intFrameNumber);
                MemberInfo objMethodBase = objStackFrame.GetMethod();
                string strSfString;

                // IndexOf is a substring test, so a type named MyExceptionManagerHelper is skipped
                // too.
                if (!(string.IsNullOrEmpty(strSkipClassName)) && objMethodBase.DeclaringType.Name.IndexOf(strSkipClassName) > -1)
                {
                    continue;
                }

                strSfString = StackFrameToString(objStackFrame);
                strMessage.Append(strSfString);
            }

            strMessage.Append(Environment.NewLine);
            return strMessage.ToString();
        }

        private static string StackFrameToString(StackFrame sf)
        {
            StringBuilder strMessage = new StringBuilder();
            int intParam;

            MemberInfo objMethodBase = sf.GetMethod();
            strMessage.Append("   ");
            strMessage.Append(objMethodBase.DeclaringType.Namespace);
            strMessage.Append(".");
            strMessage.Append(objMethodBase.DeclaringType.Name);
            strMessage.Append(".");
            strMessage.Append(objMethodBase.Name);

            ParameterInfo[] objParameters = sf.GetMethod().GetParameters();
            strMessage.Append("(");
            intParam = 0;

            foreach (ParameterInfo objParameter in objParameters)
            {
                intParam += 1;

                // intParam counts parameters so the separator goes before each one except the
                // first.
                if (intParam > 1)
                    strMessage.Append(", ");

                strMessage.Append(objParameter.Name);
                strMessage.Append(" As ");
                strMessage.Append(objParameter.ParameterType.Name);
            }

            strMessage.Append(")");
            strMessage.Append(Environment.NewLine);

            strMessage.Append("       ");
            // Without symbols, the native offset is shown instead, padded to five digits: 42
            // becomes 00042.
            if (sf.GetFileName() == null || sf.GetFileName().Length == 0)
            {   // The file name will be blank if the executable is compiled in Release 
                // mode instead of Debug mode.
                strMessage.Append(Path.GetFileName(ParentAssembly().CodeBase));
                strMessage.Append(": N ");
                strMessage.Append(string.Format("{0:#00000}", sf.GetNativeOffset()));
            }
            else
            {
                strMessage.Append(Path.GetFileName(sf.GetFileName()));
                strMessage.Append(": line ");
                strMessage.Append(string.Format("{0:#0000}", sf.GetFileLineNumber()));
                strMessage.Append(", col ");
                strMessage.Append(string.Format("{0:#00}", sf.GetFileColumnNumber()));

                // The IL offset is added only when the runtime knows it.
                if (sf.GetILOffset() != StackFrame.OFFSET_UNKNOWN)
                {
                    strMessage.Append(", IL ");
                    strMessage.Append(String.Format("{0:#0000}", sf.GetILOffset()));
                }
            }
            strMessage.Append(Environment.NewLine);

            return strMessage.ToString();
        }

        /// <summary>
        /// Writes time, machine, user and assembly details both into the text and into the matching
        /// itemEx fields. It runs once per exception level in ExceptionToString, so the fields hold
        /// the values from the last call.
        /// </summary>
        internal static string SysInfoToString()
        {
            StringBuilder strMessage = new StringBuilder();
            strMessage.Append("Hora: ");
            itemEx.Hora = System.DateTime.Now;
            strMessage.Append(itemEx.Hora);
            strMessage.Append(Environment.NewLine);

            strMessage.Append("Computador: ");
            try
            {
                itemEx.Computador = System.Environment.MachineName;
                strMessage.Append(itemEx.Computador);
            }
            catch (Exception exReadingEx)
            {
                itemEx.Computador = exReadingEx.Message;
                strMessage.Append(itemEx.Computador);
            }
            strMessage.Append(Environment.NewLine);

            strMessage.Append("IP Local: ");
            // GetCurrentIP and UserIdentity have their own fallbacks, so these two reads need no
            // try.
            itemEx.LocalIp = GetCurrentIP();
            strMessage.Append(itemEx.LocalIp);
            strMessage.Append(Environment.NewLine);

            strMessage.Append("Usuario: ");
            itemEx.UsuarioWindows = UserIdentity();
            strMessage.Append(itemEx.UsuarioWindows);
            strMessage.Append(Environment.NewLine);
            strMessage.Append(Environment.NewLine);

            strMessage.Append("Applicacion: ");
            try
            {
                itemEx.AppNombreFile = AppDomain.CurrentDomain.FriendlyName;
                strMessage.Append(itemEx.AppNombreFile);
            }
            catch (Exception exReadingEx)
            {
                itemEx.AppNombreFile = exReadingEx.Message;
                strMessage.Append(itemEx.AppNombreFile);
            }
            strMessage.Append(Environment.NewLine);

            strMessage.Append("Assembly Codebase: ");
            try
            {
                itemEx.AppRuta = ParentAssembly().CodeBase;
                strMessage.Append(itemEx.AppRuta);
            }
            catch (Exception exReadingEx)
            {
                itemEx.AppRuta = exReadingEx.Message;
                strMessage.Append(itemEx.AppRuta);
            }
            strMessage.Append(Environment.NewLine);

            strMessage.Append("Assembly Full Name: ");
            try
            {
                itemEx.AppNombreEnsamblado = ParentAssembly().FullName;
                strMessage.Append(itemEx.AppNombreEnsamblado);
            }
            catch (Exception exReadingEx)
            {
                itemEx.AppNombreEnsamblado = exReadingEx.Message;
                strMessage.Append(itemEx.AppNombreEnsamblado);
            }
            strMessage.Append(Environment.NewLine);

            strMessage.Append("Assembly Version: ");
            try
            {
                itemEx.AppVersionEnsamblado = ParentAssembly().GetName().Version.ToString();
                strMessage.Append(itemEx.AppVersionEnsamblado);
            }
            catch (Exception exReadingEx)
            {
                itemEx.AppVersionEnsamblado = exReadingEx.Message;
                strMessage.Append(itemEx.AppVersionEnsamblado);
            }
            strMessage.Append(Environment.NewLine);

            strMessage.Append("Assembly Build Date: ");
            try
            {
                // The build date is the assembly file's last-write time. If AssemblyFileTime
                // fails, DateTime.MaxValue is printed like any other date.
                itemEx.AppFechaEnsamblado = AssemblyBuildDate(ParentAssembly()).ToString();
                strMessage.Append(itemEx.AppFechaEnsamblado);
            }
            catch (Exception exReadingEx)
            {
                itemEx.AppFechaEnsamblado = exReadingEx.Message;
                strMessage.Append(itemEx.AppFechaEnsamblado);
            }
            strMessage.Append(Environment.NewLine);
            strMessage.Append(Environment.NewLine);

            return strMessage.ToString();
        }

        /// <summary>
        /// Builds the text shown in the dialog and used as the mail body: a bullet giving the
        /// screenshot path or a failure note, followed by the full ExText.
        /// </summary>
        private static string FormatExceptionForUser()
        {
            StringBuilder strMessage = new StringBuilder();
            string vblDashes = "•";

            strMessage.Append("Se guardo la siguiente informacion acerca del error: ");
            strMessage.Append(Environment.NewLine);
            strMessage.Append(" ");
            strMessage.Append(vblDashes);
            strMessage.Append(" ");
            if (itemEx.CapturaOk)
            {
                strMessage.Append("Captura de pantalla guardada en:");
                strMessage.Append(Environment.NewLine);
                strMessage.Append("   ");
                strMessage.Append(itemEx.CapturaRuta);
            }
            else
                strMessage.Append("No se pudo tomar captura de pantalla.");

            strMessage.Append(Environment.NewLine);
            strMessage.Append(Environment.NewLine);

            strMessage.Append("Informacion tecnica detallada:");
            strMessage.Append(Environment.NewLine);

            strMessage.Append(itemEx.ExText);

            return strMessage.ToString();
        }
        #endregion

        #region Assembly helpers
        /// <summary>
        /// Resolves the assembly once and caches it: the entry assembly when there is one,
        /// otherwise the calling assembly. Its code base feeds the paths, the stack frames and the
        /// system info.
        /// </summary>
        private static Assembly ParentAssembly()
        {
            if (_objParentAssembly == null)
            {
                if (Assembly.GetEntryAssembly() == null)
                    _objParentAssembly = Assembly.GetCallingAssembly();
                else
                    _objParentAssembly = Assembly.GetEntryAssembly();
            }

            return _objParentAssembly;
        }

        private static DateTime AssemblyBuildDate(Assembly objAssembly, bool blnForceFileDate = false)
        {
            return AssemblyFileTime(objAssembly);
        }

        /// <summary>
        /// DateTime.MaxValue marks a write time that could not be read.
        /// </summary>
        private static DateTime AssemblyFileTime(Assembly objAssembly)
        {
            try
            {
                return System.IO.File.GetLastWriteTime(objAssembly.Location);
            }
            catch (Exception)
            {
                return DateTime.MaxValue;
            }
        }
        #endregion

        #region **********  Get machine info  **********

        /// <summary>
        /// Get the machine's IP address
        /// </summary>
        private static string GetCurrentIP()
        {
            try
            {
                // Returns the first address the resolver lists for the host name. Any failure,
                // including an empty list, yields 127.0.0.1.
                return System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName()).AddressList[0].ToString();
            }
            catch (Exception)
            {
                return "127.0.0.1";
            }
        }

        /// <summary>
        /// Get the user's name and network domain name
        /// </summary>
        private static string UserIdentity()
        {
            // An empty string from CurrentWindowsIdentity means the lookup threw, so the
            // environment's domain and user name are used instead. An empty string results if both
            // fail.
            string strUser = CurrentWindowsIdentity();

            if (strUser == "")
                strUser = CurrentEnvironmentIdentity();

            return strUser;
        }

        private static string CurrentWindowsIdentity()
        {
            try
            {
                return WindowsIdentity.GetCurrent().Name;
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static string CurrentEnvironmentIdentity()
        {
            try
            {
                return System.Environment.UserDomainName + "\\" + System.Environment.UserName;
            }
            catch (Exception)
            {
                return "";
            }
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Report record passed from ExControl to the dialog. Json.NET serializes its public properties
    /// for the web service, so the property names become the JSON keys the server receives, and
    /// renaming one changes the payload.
    /// </summary>
    public class ItemExHandled
    {
        public string UserText { get; set; }
        public string CapturaRuta { get; set; }
        public bool CapturaOk { get; set; }
        public string LogRuta { get; set; }
        public string QuePaso { get; set; }
        public string QueHacer { get; set; }
        /// <summary>
        /// Overwritten each time SysInfoToString runs.
        /// </summary>
        public DateTime Hora { get; set; }
        public string Computador { get; set; }
        public string LocalIp { get; set; }
        public string UsuarioWindows { get; set; }
        public string AppNombre { get; set; }
        public string AppVersion { get; set; }
        public string AppNombreFile { get; set; }
        public string AppRuta { get; set; }
        public string AppNombreEnsamblado { get; set; }
        public string AppVersionEnsamblado { get; set; }
        public string AppFechaEnsamblado { get; set; }
        /// <summary>
        /// Full technical text from ExceptionToString, also embedded in UserText.
        /// </summary>
        public string ExText { get; set; }
        public string ExFuente { get; set; }
        public string ExTipo { get; set; }
        public string ExMensaje { get; set; }
        public string ExLugar { get; set; }
        public string ExStackTraceText { get; set; }
    }
}
