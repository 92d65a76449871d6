namespace Lantedor.Nvidia
{
    /// <summary>A new sequence header: returns the number of decode surfaces to use, 0 on failure.</summary>
    internal unsafe delegate int SequenceCallbackHandler(CUVIDEOFORMAT* videoFormat);

    /// <summary>A picture to decode: returns 0 on failure.</summary>
    internal unsafe delegate int DecodePictureCallbackHandler(_CUVIDPICPARAMS* picParams);

    /// <summary>A picture to show: returns 0 on failure.</summary>
    internal unsafe delegate int DisplayPictureCallbackHandler(_CUVIDPARSERDISPINFO* parserDispInfo);
}
