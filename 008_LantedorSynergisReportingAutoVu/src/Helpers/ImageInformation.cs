namespace Lantedor.Synergis.Reporting.AutoVu.Helpers
{
    using System;
    using System.Drawing;
    using System.IO;

    /// <summary>
    /// An image of a row printed in the enhanced image report: its bytes, and whether they are an image that can be
    /// printed.
    /// </summary>
    internal sealed class ImageInformation
    {
        public ImageInformation(byte[] data)
        {
            Data = data;
            IsValid = IsImage(data);
        }

        public byte[] Data { get; }

        public bool IsValid { get; }

        static bool IsImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            try
            {
                using (var stream = new MemoryStream(data))
                using (Image.FromStream(stream))
                {
                    return true;
                }
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
