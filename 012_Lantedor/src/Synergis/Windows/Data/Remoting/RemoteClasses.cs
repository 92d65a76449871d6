using System;

namespace Lantedor.Synergis.Windows.Data.Remoting
{
    /// <summary>
    /// Marks a method as a Command on a remote proxy class
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RemoteCommandAttribute : Attribute
    {
        /// <summary>
        /// Creates a new instance of the <see cref="RemoteCommandAttribute"/>.
        /// </summary>
        /// <param name="id">Id of the corresponding command defined in the <see cref="IRemoteProxy"/> interface</param>
        public RemoteCommandAttribute(string id)
            : this(id, false, null)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="RemoteCommandAttribute"/>.
        /// </summary>
        /// <param name="id">Id of the corresponding command defined in the <see cref="IRemoteProxy"/> interface</param>
        /// <param name="ignoreModifications">When set to true, modifications pushed to the proxy will not be used in CanExecute(). This is useful for commands whose behaviour does not depend directly on the value of the Properties.</param>
        /// <param name="paramConverter">Type of the converter to convert from the command.Command parameter to Parameters</param>
        public RemoteCommandAttribute(string id, bool ignoreModifications, Type paramConverter)
        {
            Guid guid;
            if (!Guid.TryParse(id, out guid))
            {
                throw new ArgumentException("id");
            }
            Id = guid;
            IgnoreModifications = ignoreModifications;
            Converter = paramConverter;
        }

        /// <summary>
        /// Gets the command converter type
        /// </summary>
        public Type Converter { get; private set; }

        /// <summary>
        /// Gets the remote command
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the command ignores modifications to it's properties
        /// </summary>
        public bool IgnoreModifications { get; private set; }
    }

    /// <summary>
    /// Marks a property as a Property on a remote proxy class
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RemotePropertyAttribute : Attribute
    {
        /// <summary>
        /// Creates a new instance of the <see cref="RemotePropertyAttribute"/> class.
        /// </summary>
        /// <param name="id">Id of the corresponding property defined in the <see cref="IRemoteProxy"/> interface.</param>
        public RemotePropertyAttribute(string id)
            : this(id, null, 0d)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="RemotePropertyAttribute"/> class.
        /// </summary>
        /// <param name="id">Id of the corresponding property defined in the <see cref="IRemoteProxy"/> interface.</param>
        /// <param name="converterType">Type of the converter to use to convert Values from IValue to the concrete proxy property type.</param>
        public RemotePropertyAttribute(string id, Type converterType)
            : this(id, converterType, 0d)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="RemotePropertyAttribute"/> class.
        /// </summary>
        /// <param name="id">Id of the corresponding property defined in the <see cref="IRemoteProxy"/> interface.</param>
        /// <param name="converter">Type of the converter to use to convert Values from IValue to the concrete proxy property type.</param>
        /// <param name="threshold">Interval value in milliseconds, for send a single batch of updates. For more values greather that zero.</param>
        public RemotePropertyAttribute(string id, Type converter, double threshold)
        {
            Guid guid;
            if (!Guid.TryParse(id, out guid))
            {
                throw new ArgumentException("id");
            }
            Id = guid;
            Converter = converter;
            Threshold = TimeSpan.FromMilliseconds(threshold);
        }

        /// <summary>
        /// Gets the property converter type
        /// </summary>
        public Type Converter { get; private set; }

        /// <summary>
        /// Gets the remote property
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// The threshold gived in time, in spite that the values in the proxy has changed.
        /// </summary>
        public TimeSpan Threshold { get; private set; }
    }
}
