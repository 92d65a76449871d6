/*
 * Gathers a feedback description, attached files, monitor screenshots and optional system
 * information, then zips them and uploads the archive through a cloud client. Constructing the
 * dialog starts a background worker that runs an external harvester into a per-session folder
 * under the shared temp feedback folder, and screenshots are saved into that same folder.
 * Initialize must be called with the workspace before the dialog is used, because it supplies the
 * notification service, the owner window and the file-attach permission. On Send the window closes
 * and finalization runs at once, or is deferred to the worker's completion when the harvester is
 * still running. Upload progress and completion are reported to a background-process notification
 * identified by a token.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Lantedor.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.License;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Serialization;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.Cloud;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Data.Application;
using Lantedor.Windows.Data.Diagnostics;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;


namespace Lantedor.Platform.Windows.Controls.HomePage
{
    using Images = Lantedor.Sentinel.Common.Enumerations.Images;

    /// <summary>
    /// Interaction logic for SendFeedbackDlg.xaml
    /// </summary>
    public partial class SendFeedbackDlg : WorkspaceWindow
    {
        /// <summary>
        /// Created once in the constructor with its progress and completion events wired;
        /// OnFinalizeEvent is the only caller of Upload.
        /// </summary>
        private readonly CloudClient m_cloudClient;
        public static readonly DependencyProperty CanAttachFilesProperty = DependencyProperty.Register("CanAttachFiles", typeof(bool), typeof(SendFeedbackDlg), new PropertyMetadata(false));
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(SendFeedbackDlg), new PropertyMetadata(string.Empty));        
        public static readonly DependencyProperty IsFilesCheckedProperty = DependencyProperty.Register("IsFilesChecked", typeof(bool), typeof(SendFeedbackDlg), new PropertyMetadata(false));
        public static readonly DependencyProperty IsScreenShotsCheckedProperty = DependencyProperty.Register("IsScreenShotsChecked", typeof(bool), typeof(SendFeedbackDlg), new PropertyMetadata(false));
        /// <summary>
        /// Starts true and is cleared by DisableSystemInformationHarvester when launching the
        /// harvester throws.
        /// </summary>
        public static readonly DependencyProperty IsSystemInformationAvailableProperty = DependencyProperty.Register("IsSystemInformationAvailable", typeof(bool), typeof(SendFeedbackDlg), new PropertyMetadata(true));
        /// <summary>
        /// Registered without metadata, so it starts as false.
        /// </summary>
        public static readonly DependencyProperty IsSystemInformationCheckedProperty = DependencyProperty.Register("IsSystemInformationChecked", typeof(bool), typeof(SendFeedbackDlg));
        /// <summary>
        /// Static and shared by every dialog instance; Feedback.zip is written directly here, while
        /// each session's content lives in a subfolder.
        /// </summary>
        public static string FeedbackFolder = Path.Combine(Path.GetTempPath(), "Lantedor\\Feedback\\");
        private BackgroundWorker m_harvesterWorker;
        /// <summary>
        /// Set by Send when the harvester is still busy, so the worker's completion handler
        /// performs the finalization instead.
        /// </summary>
        private bool m_isReadyToSend;
        private IBackgroundProcessNotificationService m_notificationService;
        /// <summary>
        /// Identifies the notification created on Send; progress and completion use it, and
        /// completion resets it to Guid.Empty.
        /// </summary>
        private Guid m_notificationToken;
        /// <summary>
        /// Evaluated when the instance is constructed, so the subfolder is named after the creation
        /// time to the second in yyyy-MM-dd_HH-mm-ss form.
        /// </summary>
        public string FeedbackSessionFolder = Path.Combine(FeedbackFolder, string.Format("{0:yyyy-MM-dd_HH-mm-ss}", DateTime.Now));
        /// <summary>
        /// Default constructor.
        /// </summary>
        public SendFeedbackDlg()
        {
            // Runs before InitializeComponent so the harvester starts as early as possible and the
            // Screenshots and Files collections already exist when the XAML is loaded.
            PreInitializeComponent();
            InitializeComponent();

            // Init cloud client
            m_cloudClient = new CloudClient();
            m_cloudClient.UploadProgressChanged += OnUploadProgressChanged;
            m_cloudClient.UploadCompleted += OnUploadCompleted;
        }
        public bool CanAttachFiles
        {
            get
            {
                return (bool)GetValue(CanAttachFilesProperty);
            }
            set
            {
                SetValue(CanAttachFilesProperty, value);
            }
        }

        /// <summary>
        /// Only assigned by Initialize.
        /// </summary>
        public ApplicationData Data { get; private set; }

        public string Description
        {
            get
            {
                return (string)GetValue(DescriptionProperty);
            }

            set
            {
                SetValue(DescriptionProperty, value);
            }
        }

        /// <summary>
        /// Holds full paths of user-chosen files; they are read in place when the zip is built and
        /// are never copied into the session folder.
        /// </summary>
        public ObservableCollection<string> Files { get; set; }

        public bool IsFilesChecked
        {
            get
            {
                return (bool)GetValue(IsFilesCheckedProperty);
            }
            set
            {
                SetValue(IsFilesCheckedProperty, value);
            }
        }
        public bool IsScreenShotsChecked
        {
            get
            {
                return (bool)GetValue(IsScreenShotsCheckedProperty);
            }
            set
            {
                SetValue(IsScreenShotsCheckedProperty, value);
            }
        }

        public bool IsSystemInformationAvailable
        {
            get
            {
                return (bool)GetValue(IsSystemInformationAvailableProperty);
            }
            set
            {
                SetValue(IsSystemInformationAvailableProperty, value);
            }
        }
        public bool IsSystemInformationChecked
        {
            get
            {
                return (bool)GetValue(IsSystemInformationCheckedProperty);
            }
            set
            {
                SetValue(IsSystemInformationCheckedProperty, value);
            }
        }
        public ObservableCollection<string> Screenshots { get; set; }

        /// <summary>
        /// Runs when the harvester worker finishes. It moves the harvester's sih.zip from the SIH
        /// subfolder to the session folder root and removes the SIH folder; any failure, such as no
        /// zip having been produced, is silently ignored.
        /// </summary>
        private void OnBackgroundWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                var sihFolderPath = Path.Combine(FeedbackSessionFolder, "SIH");

                if(!System.IO.Directory.Exists(FeedbackSessionFolder))
                {
                    System.IO.Directory.CreateDirectory(FeedbackSessionFolder);
                }
                System.IO.Directory.Move(Path.Combine(sihFolderPath, "sih.zip"), Path.Combine(FeedbackSessionFolder, "sih.zip"));
                System.IO.Directory.Delete(sihFolderPath, true);
            }
            catch { }
        
            // True only when Send was clicked while the harvester was running; finalizing here
            // makes the upload include the harvester output.
            if (m_isReadyToSend)
            {
                OnFinalizeEvent();
            }
        }

        /// <summary>
        /// Runs on a worker thread: starts SystemInformationHarvester.exe from this assembly's
        /// folder with no window and blocks the worker until the process exits, so the completion
        /// handler sees the finished output.
        /// </summary>
        private void OnBackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var psi = new ProcessStartInfo { CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden };

                var assemblyPath = Assembly.GetExecutingAssembly().Location;
                var directoryName = Path.GetDirectoryName(assemblyPath);

                psi.FileName = Path.Combine(directoryName, "SystemInformationHarvester.exe");

                var configFile = Path.Combine(directoryName, "SystemInformationHarvesterFeedbackConfiguration.xml");

                // Passes /s, the configuration file after /c and the session's SIH output folder
                // after /d, each path quoted so spaces survive.
                psi.Arguments = string.Format("/s /c \"{0}\" /d \"{1}\"", configFile, Path.Combine(FeedbackSessionFolder,"SIH"));
                using (var process = Process.Start(psi))
                {
                    process.WaitForExit();
                }
            }
            catch (Exception)
            {
                // Any launch or wait failure hides the system information option; this runs off
                // the UI thread, hence the dispatcher hop inside.
                DisableSystemInformationHarvester();
            }
        }

        private void OnButtonAttachFileClicked(object sender, RoutedEventArgs e)
        {
            // Multiselect with CheckFileExists, so only existing files are returned; cancelling
            // adds nothing.
            var fileDialog = new OpenFileDialog { RestoreDirectory = false, CheckFileExists = true, Multiselect = true, Filter = "All files | *.*" };

            if (fileDialog.ShowDialog() == true)
            {
                Files.AddRange(fileDialog.FileNames);
            }
        }

        /// <summary>
        /// Captures every monitor whose window implements IMonitorWindow, encodes each capture as
        /// JPEG into the session folder and adds the path to Screenshots. A failure on one monitor
        /// is traced and reported, then the loop continues with the next monitor.
        /// </summary>
        private void OnButtonAttachScreenshotClicked(object sender, RoutedEventArgs e)
        {
            foreach (var monitor in Workspace.Monitors)
            {
                var monitorWindow = monitor.Window as IMonitorWindow;
                if (monitorWindow != null)
                {
                    try
                    {
                        var screenshot = monitorWindow.GetScreenshot() as BitmapSource;

                        if (screenshot != null)
                        {
                            var encoder = new JpegBitmapEncoder();
                            var newFrame = BitmapFrame.Create(screenshot);

                            encoder.Frames.Add(newFrame);

                            // Including the logical monitor id and a millisecond timestamp keeps
                            // repeated captures of the same monitor in separate files.
                            var filePath = Path.Combine(FeedbackSessionFolder, $"Monitor {monitor.LogicalId} screenshot - {$"{DateTime.Now:yyyy-MM-dd_HH-mm-ss-fff}"}.jpg");
                            // The session folder may not exist yet if the harvester has not
                            // created it.
                            if (!System.IO.Directory.Exists(FeedbackSessionFolder))
                            {
                                System.IO.Directory.CreateDirectory(FeedbackSessionFolder);
                            }

                            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                            {
                                encoder.Save(stream);
                            }

                            Screenshots.Add(filePath);
                        }
                    }
                    catch (Exception exception)
                    {
                        ApplicationDiagnostic.Trace("Unable to retrieve snapshot", exception);

                        // Security exceptions get their own localized message; every other
                        // exception shares a generic one.
                        if (exception is SecurityException)
                        {
                            EmoMessageBox.Show(TLanguage.GetString(1307), TLanguage.GetString(10930), TLanguage.GetString(25), EmoMessageBoxImage.Stop);
                        }
                        else
                        {
                            EmoMessageBox.Show(TLanguage.GetString(1307), TLanguage.GetString(10933), TLanguage.GetString(25), EmoMessageBoxImage.Stop);
                        }
                    }
                }
            }

            // Scrolls to the right end so the newest screenshots are in view.
            m_screenshotScrollViewer.ScrollToRightEnd();
        }

        private void OnButtonCancelClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only removes the path from the list; the user's file on disk is left alone.
        /// </summary>
        private void OnButtonDeleteFileClicked(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                var file = button.DataContext as string;
                if (file != null)
                {
                    Files.Remove(file);
                }
            }
        }

        /// <summary>
        /// The screenshot file is also deleted because CreateZipFile zips everything in the session
        /// folder; removing it only from the list would still send it. Delete failures are ignored.
        /// </summary>
        private void OnButtonDeleteScreenshotClicked(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                var screenshot = button.DataContext as string;
                if (screenshot != null)
                {
                    Screenshots.Remove(screenshot);

                    try
                    {
                        File.Delete(screenshot);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// The window closes first, but the instance keeps handling the worker and upload events
        /// afterwards. The token is created before finalization so progress updates can refer to
        /// it.
        /// </summary>
        private void OnButtonSendClicked(object sender, RoutedEventArgs e)
        {
            Close();

            //Upload notification
            if (m_notificationService != null)
            {
                m_notificationToken = m_notificationService.AddProcess(TLanguage.GetString(10135),
                    ImageProvider.GetImageSource(Images.SmallImage.Cloud));
            }

            //Evaluate status of harvester
            if (m_harvesterWorker.IsBusy)
            {
                m_isReadyToSend = true;
            }
            else
            {
                OnFinalizeEvent();
            }
        }

        /// <summary>
        /// Reached on the UI thread either from Send or from the worker's completion handler.
        /// </summary>
        private void OnFinalizeEvent()
        {
            // License and options are written into the session folder only when the user opted in
            // to system information.
            if (IsSystemInformationChecked)
            {
                SaveLicenseToFile();
                SaveOptionsToFile();
            }

            if (!System.IO.Directory.Exists(FeedbackFolder))
            {
                System.IO.Directory.CreateDirectory(FeedbackFolder);
            }

            // When the user opted out, the harvested zip and SIH folder are removed so they are
            // not packed; errors here are ignored.
            if (!IsSystemInformationChecked)
            {
                try
                {
                    File.Delete(Path.Combine(FeedbackSessionFolder, "sih.zip"));
                    var sihFolderPath = Path.Combine(FeedbackSessionFolder, "SIH");
                    if (System.IO.Directory.Exists(sihFolderPath))
                    {
                        System.IO.Directory.Delete(sihFolderPath, true);
                    }
                }
                catch { }
            }

            //Create feedback .zip
            var outPathname = Path.Combine(FeedbackFolder, "Feedback.zip");
            // Packs the session folder tree with paths relative to it, then each attached file at
            // the archive root under its bare file name.
            CreateZipFile(outPathname, FeedbackSessionFolder, Files);
            var user = "Disconnected";
            if (Workspace.Proxy.Login.IsLoggedOn)
            {
                user = Workspace.Proxy.Login.UserCredentials.ToString();
            }

            // Produces "application name; user; text", with user set to "Disconnected" when nobody
            // is logged on.
            var description = $"{Workspace.Proxy.ApplicationName}; {user}; {Description}";
            // A fresh Guid identifies each upload.
            m_cloudClient.Upload(Guid.NewGuid(), outPathname, "Feedback", description, "feedback", "feedback");
        }

        /// <summary>
        /// Shows a fixed legal information message instead of navigating to the requested link.
        /// </summary>
        private void OnHyperlinkLearnMore(object sender, RequestNavigateEventArgs e)
        {
            var paragraph = new Paragraph();

            string message = "Legal information";
            paragraph.Inlines.Add(message);

            EmoMessageBox.Show("Legal information", new FlowDocument(paragraph), "OK", EmoMessageBoxImage.Information);
        }

        /// <summary>
        /// Maps IsSuccess to a Result and a localized message, closes the notification when a
        /// service exists, and always clears the token.
        /// </summary>
        private void OnUploadCompleted(object sender, CloudClient.UploadCompletedEventArgs uploadCompletedEventArgs)
        {
            //Notify background process failed/succeeded
            Result result;
            string message;
            if (uploadCompletedEventArgs.IsSuccess)
            {
                result = Result.SUCCESS;
                message = TLanguage.GetString(10136);
            }
            else
            {
                result = Result.FAILED;
                message = TLanguage.GetString(10415);
            }

            m_notificationService?.EndProcess(m_notificationToken, result, message);
            m_notificationToken = Guid.Empty;
        }

        /// <summary>
        /// Forwarded with the current token; without a notification service the progress is
        /// dropped.
        /// </summary>
        private void OnUploadProgressChanged(object sender, CloudClient.UploadProgressChangedEventArgs e)
        {
            m_notificationService?.UpdateProgress(m_notificationToken, e.Progress);
        }

        /// <summary>
        /// Overwrites any existing output file and writes it at compression level 6. Entry names
        /// are cut at folderOffset: for folderName "C:\T\S" (length 6, no trailing backslash) the
        /// offset is 7, so "C:\T\S\a.jpg" becomes "a.jpg". For an attached file "D:\docs\log.txt"
        /// the offset is 15 - 7 = 8, giving "log.txt".
        /// </summary>
        public void CreateZipFile(string outPathname, string folderName, IEnumerable<string> individualFiles)
        {
            FileStream fsOut = File.Create(outPathname);
            var zipStream = new ZipOutputStream(fsOut);
            // With IsStreamOwner set, closing zipStream also closes fsOut; the inner finally still
            // closes fsOut if zipStream.Close throws, and a second close of a FileStream has no
            // effect.
            zipStream.IsStreamOwner = true;

            try
            {
                zipStream.SetLevel(6);

                var folderOffset = folderName.Length + (folderName.EndsWith("\\") ? 0 : 1);

                CompressFolder(folderName, zipStream, folderOffset);

                foreach (string file in individualFiles)
                {
                    folderOffset = file.Length - Path.GetFileName(file).Length;
                    CompressFile(zipStream, folderOffset, file);
                }
            }
            finally
            {
                try
                {
                    zipStream.Close();
                }
                finally
                {
                    fsOut.Close();
                }
            }
        }

        /// <summary>
        /// Must be called after construction. It stores the data, fetches the notification service
        /// and sets the active monitor's window as owner. Files may be attached when nobody is
        /// logged on, or when the logged-on user holds the ChangeClientViews privilege.
        /// </summary>
        public void Initialize(IWorkspace workspace, ApplicationData data)
        {
            base.Initialize(workspace);

            Data = data;

            m_notificationService = Workspace.Services.Get<IBackgroundProcessNotificationService>();

            //The owner window is the active monitor's window.
            Owner = Workspace.ActiveMonitor.Window;
            
            CanAttachFiles = !Proxy.Login.IsLoggedOn || Workspace.Privileges.HasPrivilege(Privilege.ChangeClientViews);
        }

        /// <summary>
        /// Recurses depth-first, files before subfolders, using the same offset throughout so
        /// nested entries keep their relative path, for example "SIH\x.txt".
        /// </summary>
        private void CompressFolder(string path, ZipOutputStream zipStream, int folderOffset)
        {
            string[] files = System.IO.Directory.GetFiles(path);

            foreach (string filename in files)
            {
                CompressFile(zipStream, folderOffset, filename);
            }

            string[] folders = System.IO.Directory.GetDirectories(path);

            foreach (string folder in folders)
            {
                CompressFolder(folder, zipStream, folderOffset);
            }
        }

        /// <summary>
        /// Writes one entry: its name is the path past folderOffset, normalized by CleanName, with
        /// the file's last write time and length. Contents are copied through a 4 KB buffer, and
        /// CloseEntry ends the entry before the next PutNextEntry.
        /// </summary>
        private void CompressFile(ZipOutputStream zipStream, int folderOffset, string filename)
        {
            var fileInfo = new FileInfo(filename);
            var entryName = filename.Substring(folderOffset);        // Makes the name in zip based on the folder 

            entryName = ZipEntry.CleanName(entryName);                  // Removes drive from name and fixes slash direction
            var newEntry = new ZipEntry(entryName) { DateTime = fileInfo.LastWriteTime, Size = fileInfo.Length };

            zipStream.PutNextEntry(newEntry);

            var buffer = new byte[4096];

            using (FileStream streamReader = File.OpenRead(filename))
            {
                StreamUtils.Copy(streamReader, zipStream, buffer);
            }

            zipStream.CloseEntry();
        }

        /// <summary>
        /// Called from the worker thread, so it re-invokes itself synchronously on the dispatcher
        /// thread, where the dependency property may be set.
        /// </summary>
        private void DisableSystemInformationHarvester()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(DisableSystemInformationHarvester));
                return;
            }

            IsSystemInformationAvailable = false;
        }

        /// <summary>
        /// Starts the harvester worker, so it runs while the dialog is shown, and creates the two
        /// collections.
        /// </summary>
        private void PreInitializeComponent()
        {
            //Spawn SIH
            m_harvesterWorker = new BackgroundWorker();
            m_harvesterWorker.DoWork += OnBackgroundWorkerDoWork;
            m_harvesterWorker.RunWorkerCompleted += OnBackgroundWorkerCompleted;
            m_harvesterWorker.RunWorkerAsync();

            //Screenshots collection
            Screenshots = new ObservableCollection<string>();
            //Files collection
            Files = new ObservableCollection<string>();
        }

        /// <summary>
        /// Skipped when the workspace is not connected or has no license object. The license is
        /// serialized with its runtime type into Licence.xml; only write failures are caught and
        /// traced.
        /// </summary>
        private void SaveLicenseToFile()
        {
            if (!Workspace.IsConnected)
            {
                return;
            }

            var license = Workspace.Proxy.EntityManager.SystemConfiguration.License.ActualLicenseObject;
            if (license != null)
            {
                var filePath = Path.Combine(FeedbackSessionFolder, "Licence.xml");
                var text = SerializationHelper.SerializeToCompactXml(license, license.GetType(), true);

                try
                {
                    using (var writer = new StreamWriter(filePath))
                    {
                        writer.Write(text);
                    }
                }
                catch (Exception e)
                {
                    ApplicationDiagnostic.Trace("Failed to save license to file", e);
                }
            }
        }

        /// <summary>
        /// Writes the exported options to Options.xml when the export is non-empty; write
        /// exceptions are not caught here and reach OnFinalizeEvent.
        /// </summary>
        private void SaveOptionsToFile()
        {
            var export = Workspace.Options.Export();

            if (!string.IsNullOrEmpty(export))
            {
                var filePath = Path.Combine(FeedbackSessionFolder, "Options.xml");
                using (var writer = new StreamWriter(filePath))
                {
                    writer.Write(export);
                }
            }
        }
    }
}
