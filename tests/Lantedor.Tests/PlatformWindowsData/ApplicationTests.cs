/*
 * Exercises application helpers of the Windows data layer. A second instance's command line passes
 * through a named pipe and is parsed into DefaultCommandLineArguments, and a directory connection
 * built from those arguments logs on. Certificates load from PEM text and from a binary file, and
 * the tools-menu list is read from XML. Every pipe, file and folder name carries a new Guid so
 * runs cannot collide, and finally blocks remove whatever was written to disk.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Platform.Security.Credentials;
using Lantedor.Platform.Windows.Data.Certificates;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.CommandLine;
using Lantedor.Synergis.Windows.Data.Extensions;
using Lantedor.Utils;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsData
{
    public class ApplicationTests
    {
        /// <summary>
        /// Base64 body of one certificate. It is used both wrapped in PEM markers and decoded to
        /// raw bytes in a file, so both loading paths must yield the same certificate.
        /// </summary>
        const string Certificate = "MIICDjCCAXegAwIBAgIUeTNk7DfqJzUjhNchr6f4tMxZ5qQwDQYJKoZIhvcNAQELBQAwGTEXMBUGA1UEAwwOTG9iYnkgUmVjb3JkZXIwHhcNMjYxMjE4MTIwMjU1WhcNMzYxMjE1MTIwMjU1WjAZMRcwFQYDVQQDDA5Mb2JieSBSZWNvcmRlcjCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAzpJlG5puoYUqVYbC3xBoNiBzA6B2OBzBtHRMtDfuuurqOInZNdg5lw7wVX1yFVesodCm1+E8rqtgkKpo+3A2ulsdsWSJCCtAWipYk30paHbOq6cvtiMrjGkUTlqMFfhBh2WEWj4QAOo/hVdbNgDx80Z/ueu1Xx4qPZeVIAMz59ECAwEAAaNTMFEwHQYDVR0OBBYEFOGv6iUS51fZt6rJxWrmHb3Of7ibMB8GA1UdIwQYMBaAFOGv6iUS51fZt6rJxWrmHb3Of7ibMA8GA1UdEwEB/wQFMAMBAf8wDQYJKoZIhvcNAQELBQADgYEAR1lPq9BOQXN+mpgX5dOVwVXM2AW1IKcUgxSlwmzQcP/T3LXxboBGFTW4ZgQUA3yAr4p+7fFa8+eD2J9h3rCnzLC3fsQPhrmEJWxt3/Xm62Dd2P4JKb7e010tENDR7R0Q/LKHAyvz4fGnaPwusMzC8QCxbW1cqtEfHKIRRmahQxc=";

        [Fact]
        public void CommandLineOfAnotherInstanceIsSplitAndRead()
        {
            // A second start hands its command line to the running instance, which splits it.
            string[] secondStart = { "/directory", "main server", "/username", "admin", "/fullscreen", "/opentasks:a,b", "/appmode", "normal" };
            // A per-run pipe name, so no other listener or earlier run can take the message.
            string pipe = "single-instance-" + Guid.NewGuid().ToString("N");
            // The listener callback may run on another thread; a BlockingCollection lets the test
            // wait for it with a timeout instead of polling.
            var received = new BlockingCollection<string>();
            SingleInstancePipe.Listen(pipe, received.Add);
            SingleInstancePipe.Send(pipe, secondStart, 5000);
            // Waits up to 5000 ms. If nothing arrives the assertion fails rather than the test
            // hanging.
            Assert.True(received.TryTake(out string commandLine, 5000));
            string[] tokens = CommandLine.SplitArguments(commandLine);

            // The token "main server" contains a space and must come back whole, so the text sent
            // over the pipe and SplitArguments together keep it as one argument.
            Assert.Equal(secondStart, tokens);

            var arguments = new DefaultCommandLineArguments();
            // /fullscreen stands alone with no value, /opentasks:a,b carries its value after a
            // colon, and the other switches take the next token as their value.
            CommandLine.Process(arguments, tokens);

            Assert.Equal("main server", arguments.Directory);
            Assert.Equal(true, arguments.Fullscreen);
            Assert.Equal("a,b", arguments.OpenTasks);
            Assert.Equal(ApplicationMode.Normal, arguments.Mode);
            // The user name is not exposed on the arguments; it shows up only in the connection
            // built by CreateDirectoryConnection.
            Assert.Equal("admin", arguments.CreateDirectoryConnection().UserName);
            // A switch that needs a value but ends the line throws ArgumentException.
            Assert.Throws<ArgumentException>(() => CommandLine.Process(new DefaultCommandLineArguments(), new[] { "/directory" }));
        }

        [Fact]
        public void CommandLineConnectionLogsOnOnlyWithTheRightPassword()
        {
            // Runs the same steps once with the directory's password from TestDirectory and once
            // with a wrong one.
            foreach (string password in new[] { "secret", "wrong" })
            {
                var arguments = new DefaultCommandLineArguments();
                CommandLine.Process(arguments, new[] { "/directory", "localhost", "/username", "admin", "/password", password });
                var connection = arguments.CreateDirectoryConnection();
                var credential = (LoginCredentials)connection.UserCredential;
                var directory = new TestDirectory();
                var service = new DirectoryService(directory.Client);
                // The result starts as null so the assertion fails if neither event fires.
                // LogonStatus and LogonFailed both write to it.
                LogonResult? result = null;
                service.LogonStatus += (sender, e) => result = e.Code;
                service.LogonFailed += (sender, e) => result = e.Code;

                // LogOn returns true for both passwords, so the outcome must be judged from the
                // event code and IsLoggedOn, not from this return value.
                Assert.True(service.LogOn(credential.TryGetUsername(), credential.Password, connection.Directory, false, null, null));
                Assert.Equal(password == "secret" ? LogonResult.Success : LogonResult.InvalidCredentials, result);
                Assert.Equal(password == "secret", directory.Client.IsLoggedOn);
            }
        }

        [Fact]
        public void CertificatesAreReadOnceEachFromTheirTextOrFile()
        {
            string pem = "-----BEGIN CERTIFICATE-----\n" + Certificate + "\n-----END CERTIFICATE-----\n";
            // Passing the same PEM text twice yields one item, so duplicate certificates are
            // dropped.
            var certificates = CertificateContainer.LoadCertificates(new[] { pem, pem });

            CertificateItem item = Assert.Single(certificates);
            Assert.Equal("Lobby Recorder", item.IssuedTo);
            Assert.Equal("Lobby Recorder", item.IssuedBy);
            // CertificateString holds the base64 body without the PEM header, footer or newlines.
            Assert.Equal(Certificate, item.CertificateString);

            string path = Path.Combine(Path.GetTempPath(), "certificate-" + Guid.NewGuid().ToString("N") + ".cer");
            // Writes the decoded binary form. The file path must read the same certificate, which
            // is compared by thumbprint.
            File.WriteAllBytes(path, Convert.FromBase64String(Certificate));
            try
            {
                Assert.Equal(item.Thumbprint, CertificateContainer.GetCertificateFromFile(path).Thumbprint);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ToolsMenuKeepsOnlyTheProgramsThatExist()
        {
            string folder = Path.Combine(Path.GetTempPath(), "tools-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            try
            {
                // FilePath points into a new, empty folder. The first retrieve finds no file,
                // returns no entries and creates the file.
                var service = new ToolsMenuExtensionsService { FilePath = Path.Combine(folder, "ToolsMenuExtensions.xml") };
                // Uses the Begin/End asynchronous pattern with no callback or state; EndRetrieve
                // returns the list.
                Assert.Empty(service.EndRetrieve(service.BeginRetrieve(null, null)));
                Assert.True(File.Exists(service.FilePath));

                string tool = Path.Combine(folder, "tool.exe");
                // The file is empty, yet its entry is kept below, so its contents are not needed
                // for the listing.
                File.WriteAllText(tool, string.Empty);
                // Two entries: one names the file just written, the other a path that is never
                // created.
                File.WriteAllText(service.FilePath,
                    "<ArrayOfToolsMenuExtension><ToolsMenuExtension><Name>Tool</Name><FileName>" + tool + "</FileName></ToolsMenuExtension>" +
                    "<ToolsMenuExtension><Name>Gone</Name><FileName>" + Path.Combine(folder, "gone.exe") + "</FileName></ToolsMenuExtension></ArrayOfToolsMenuExtension>");
                // A second instance on the same path makes the list come from the rewritten file.
                var fresh = new ToolsMenuExtensionsService { FilePath = service.FilePath };

                // Only "Tool" survives, because the entry whose program file does not exist is
                // dropped.
                Assert.Equal(new[] { "Tool" }, fresh.EndRetrieve(fresh.BeginRetrieve(null, null)).Select(t => t.Name));
            }
            finally
            {
                // The recursive delete removes the XML file and the tool file with the folder.
                System.IO.Directory.Delete(folder, true);
            }
        }
    }
}
