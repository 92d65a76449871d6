using Lantedor.Video.IO.Helpers;
using Lantedor.VideoSurveillance.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Lantedor.StreamManagement.Playback
{
    /// <summary>
    /// Message containing the results of a file header request
    /// </summary>
    public class GetFileHeaderResultMessage
    {
        /// <summary>
        /// Our constructor
        /// </summary>
        /// <param name="results">Results</param>
        public GetFileHeaderResultMessage(IList<FileHeaderResult> results)
        {
            Results = results;
        }

        #region Properties

        /// <summary>
        /// Gets the result for this message
        /// </summary>
        public IList<FileHeaderResult> Results { get; private set; }
        #endregion Proeprties

        #region Methods

        /// <summary>
        /// Deserialize a string message into a <see cref="GetFileHeaderResultMessage"/>
        /// </summary>
        /// <param name="message">Message to deserialize</param>
        /// <param name="version">The version of the message</param>
        /// <returns></returns>
        public static GetFileHeaderResultMessage Deserialize(String message, Version version)
        {
            IList<FileHeaderResult> results = new List<FileHeaderResult>();
            var reader = new StringReader(message);
            var stringBuilder = new StringBuilder();
            int numberOfLinesInKey;
            if (version >= FeatureVersions.BoschWatermarking)
            {
                numberOfLinesInKey = FileHeaderResult.MessageKeys.BoschWatermarkingKeyNumbers;
            }
            else if (version >= FeatureVersions.StreamEncryption)
            {
                numberOfLinesInKey = FileHeaderResult.MessageKeys.FusionStreamKeyNumbers;
            }
            else if (version >= FeatureVersions.NStream)
            {
                numberOfLinesInKey = FileHeaderResult.MessageKeys.NStreamKeyNumbers;
            }
            else
            {
                numberOfLinesInKey = FileHeaderResult.MessageKeys.LegacyKeyNumbers;
            }
            while (reader.Peek() != -1)
            {
                for (int i = 0; i < numberOfLinesInKey; i++)
                {
                    stringBuilder.AppendLine(reader.ReadLine());
                }

                var entry = FileHeaderResult.Deserialize(stringBuilder.ToString(), version);
                results.Add(entry);
                stringBuilder.Clear();
            }
            return new GetFileHeaderResultMessage(results);
        }

        /// <summary>
        /// Serialize the message to a string format
        /// </summary>
        /// <param name="message">Message to serialize</param>
        /// <param name="version">The version of the message to serialize</param>
        /// <returns>A string representing the <see cref="GetFileHeaderResultMessage"/></returns>
        public static string Serialize(GetFileHeaderResultMessage message, Version version)
        {
            StringBuilder builder = new StringBuilder();

            foreach (var header in message.Results)
            {
                builder.Append(header.Serialize(version));
            }

            return builder.ToString();
        }
        #endregion Methods
    }
}
