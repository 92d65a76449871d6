// Stand-in for the cloud upload client (the cloud service cannot be reached here): uploads a file by copying it, in the
// background, into the folder that the setting LANTEDOR_CLOUD (environment variable) names on this machine, under the
// upload's category, with its description beside it; without that setting the upload fails, as it does offline.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Lantedor.Synergis.Windows.Data.Cloud
{
    public class CloudClient
    {
        private const int BufferSize = 81920;

        /// <summary>
        /// Raised while a file uploads, with the part sent in percent.
        /// </summary>
        public event EventHandler<UploadProgressChangedEventArgs> UploadProgressChanged;

        /// <summary>
        /// Raised once an upload ended, telling whether it succeeded.
        /// </summary>
        public event EventHandler<UploadCompletedEventArgs> UploadCompleted;

        /// <summary>
        /// Uploads a file in the background under an id, a name, a description, a category and tags.
        /// </summary>
        public void Upload(Guid id, string filePath, string name, string description, string category, string tags)
        {
            Task.Run(() =>
            {
                bool isSuccess;
                try
                {
                    isSuccess = Send(id, filePath, name, description, category, tags);
                }
                catch (IOException)
                {
                    isSuccess = false;
                }
                catch (UnauthorizedAccessException)
                {
                    isSuccess = false;
                }
                UploadCompleted?.Invoke(this, new UploadCompletedEventArgs(id, isSuccess));
            });
        }

        private bool Send(Guid id, string filePath, string name, string description, string category, string tags)
        {
            string storage = Environment.GetEnvironmentVariable("LANTEDOR_CLOUD");
            if (string.IsNullOrEmpty(storage) || !System.IO.Directory.Exists(storage))
            {
                return false;
            }
            string folder = Path.Combine(storage, category ?? string.Empty);
            System.IO.Directory.CreateDirectory(folder);
            string target = Path.Combine(folder, id + "_" + name + Path.GetExtension(filePath));

            using (FileStream source = File.OpenRead(filePath))
            using (FileStream destination = File.Create(target))
            {
                var buffer = new byte[BufferSize];
                long sent = 0;
                int read;
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    destination.Write(buffer, 0, read);
                    sent += read;
                    UploadProgressChanged?.Invoke(this, new UploadProgressChangedEventArgs(id, (int)(sent * 100 / Math.Max(1, source.Length))));
                }
            }
            File.WriteAllText(target + ".txt", description + Environment.NewLine + tags);
            return true;
        }

        public class UploadProgressChangedEventArgs : EventArgs
        {
            public UploadProgressChangedEventArgs(Guid id, int progress)
            {
                Id = id;
                Progress = progress;
            }

            public Guid Id { get; }

            /// <summary>
            /// The part of the file sent, in percent.
            /// </summary>
            public int Progress { get; }
        }

        public class UploadCompletedEventArgs : EventArgs
        {
            public UploadCompletedEventArgs(Guid id, bool isSuccess)
            {
                Id = id;
                IsSuccess = isSuccess;
            }

            public Guid Id { get; }

            public bool IsSuccess { get; }
        }
    }
}
