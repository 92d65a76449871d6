/*
 * Turns a RecordingState into a localized label through TLanguage. It uses the same texts as
 * RecordingStateToActionStringConverter for Metadata, Stopped, VideoMetadata and Unknown, but
 * Setup texts for MetadataVideo and Video.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    [ValueConversion( typeof( RecordingState ), typeof( string ) )]
    [System.Reflection.Obfuscation( ApplyToMembers = true, Exclude = true )]
    public sealed class RecordingStateToStringConverter : IValueConverter
    {
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            // This text is returned for null, for a value that is not a RecordingState, and for
            // any state without a case below.
            string resultValue = TLanguage.GetString( TID.X );
            if ( value is RecordingState )
            {
                switch ( (RecordingState)value )
                {
                    case RecordingState.Metadata:
                        resultValue = TLanguage.GetString( TID.StartMetadata );
                        break;
                    // MetadataVideo and Video take Setup texts here, which is what sets this
                    // converter apart from the action-string one.
                    case RecordingState.MetadataVideo:
                        resultValue = TLanguage.GetString( TID.SetupMetadataVideo );
                        break;
                    case RecordingState.Stopped:
                        resultValue = TLanguage.GetString( TID.StartRecording );
                        break;
                    case RecordingState.Video:
                        resultValue = TLanguage.GetString( TID.SetupVideo );
                        break;
                    case RecordingState.VideoMetadata:
                        resultValue = TLanguage.GetString( TID.SetupVideoMetadata );
                        break;
                    case RecordingState.Unknown:
                        resultValue = TLanguage.GetString( TID.NotAvailable );
                        break;
                }
            }
            return resultValue;
        }

        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            // ConvertBack throws a plain Exception, so this converter suits only one-way bindings.
            throw new Exception( "The method or operation is not implemented." );
        }
    }
}
