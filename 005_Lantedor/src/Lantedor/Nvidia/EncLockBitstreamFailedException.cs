using System;

namespace Lantedor.Nvidia
{
    /// <summary>
    /// Exception corresponding to NV_ENC_LOCK_BITSTREAM Pointer specific issue
    /// </summary>
    public class EncLockBitstreamFailedException : Exception
    {
        /// <summary>
        /// The message holds only the numeric NVENC status code.
        /// </summary>
        public EncLockBitstreamFailedException(_NVENCSTATUS status) : base(String.Format("{0}", (int)status))
        {

        }
    }
}
