namespace Lantedor.StreamManagement.Sdp
{
    /// <summary>
    /// Attributes coding of the audio stream.
    /// </summary>
    public enum AudioDataFormat
    {
        /// <summary>
        /// Unknown format.
        /// </summary>
        None = 0,

        /// <summary>
        /// Pure PCM, 16 bits, 8KHz. Also known as L16 audio.
        /// </summary>
        PCM = 1,

        /// <summary>
        /// G711a/G711u, 8 bits sample rate conversion.
        /// </summary>        
        G711 = 2,

        /// <summary>
        /// Expired (?)
        /// </summary>
        G711_Verint = 3,

        /// <summary>
        /// Expired (?)
        /// </summary>
        GSM610 = 4,

        /// <summary>
        /// Expired (?)
        /// </summary>
        G721 = 5,

        /// <summary>
        /// G722, 16 bits, 8KHz.
        /// </summary>
        G722 = 6,

        /// <summary>
        /// Expired (?)
        /// </summary>
        G723_1 = 7,
        
        /// <summary>
        /// Expired (?)
        /// </summary>
        G723_24 = 8,

        /// <summary>
        /// Expired (?)
        /// </summary>
        G723_40 = 9,

        /// <summary>
        /// G728 16 bits, 8KHz
        /// </summary>
        G728 = 10,

        /// <summary>
        /// Expired: (?)
        /// </summary>
        AAC = 11,

        /// <summary>
        /// Expired: (?)
        /// </summary>
        MPGA = 12
    }
}
