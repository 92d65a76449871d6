using System;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>
    /// Event arguments specifically for encryption statistics notification.
    /// </summary>

    public sealed class EncryptionStatisticsReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the % of the encryption completed (as a percentage value unit is 1/1000 of a percent. eg. 1,1%=1100).
        /// </summary>
        public double EncryptionPercentComplete
        {
            // The unit is 1/1000 of a percent, so 1.1% is 1100 and 100% is 100000.
            get;
            private set;
        }
        /// <summary>
        /// Constructs a copy a another EncryptionStatisticsReceivedEventArgs instance.
        /// </summary>
        /// <param name="args">Instance to copy.</param>
        public EncryptionStatisticsReceivedEventArgs(EncryptionStatisticsReceivedEventArgs args) :
            this(args.Index, args.EncryptionPercentComplete, args.Context)
        {
        }

        /// <summary>
        /// Constructs a new instance of this object.
        /// </summary>
        /// <param name="index">The export index</param>
        /// <param name="percentComplete">The percentage of completion for this export.(as an integer unit is 1/1000 of a percent. eg. 1,1%=1100)).</param>
        /// <param name="context">The export context</param>
        public EncryptionStatisticsReceivedEventArgs(int index, double percentComplete, string context)
        {
            // Main constructor. The overloads fill in -1 for a missing index and string.Empty for
            // a missing context.
            Index = index;
            EncryptionPercentComplete = percentComplete;
            Context = context;
        }
        /// <summary>
        /// Constructs a new instance of this object.
        /// </summary>
        /// <param name="index">The export index</param>
        /// <param name="percentComplete">The percentage of completion for this export.(as an integer unit is 1/1000 of a percent. eg. 1,1%=1100)).</param>
        public EncryptionStatisticsReceivedEventArgs(int index, double percentComplete)
            : this(index, percentComplete, string.Empty)
        {
        }
        /// <summary>
        /// Constructs a new instance of this object.
        /// </summary>
        /// <param name="percentComplete">The percentage of completion for this export.(as an integer unit is 1/1000 of a percent. eg. 1,1%=1100)).</param>
        public EncryptionStatisticsReceivedEventArgs(double percentComplete)
            : this(-1, percentComplete, string.Empty)
        {
        }
        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public int Index
        {
            // -1 marks a statistics event built without an index.
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <remarks>
        /// We're adding this property to provide a way for specific system component to leverage the addition of one or more 
        /// context to the arguments in order to manage multiple sequence export workers
        /// </remarks>
        public string Context
        {
            // Context is empty unless it is given at construction or set afterwards.
            get;
            set;
        }
    }
}
