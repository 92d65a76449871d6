using System;

namespace Lantedor.StreamManagement.Common
{
    /// <summary>
    /// This class provides an asynchronous callback conversion
    /// mechanism. The TFrom type is called and the TTo is the
    /// callback provided by the user.
    /// </summary>
    /// <typeparam name="TFrom">The Async called type</typeparam>
    /// <typeparam name="TTo">The Async callee type</typeparam>
    internal class AsyncCallbackConverter<TFrom, TTo>
    {
        private readonly AsyncCallback m_callback;
        private readonly object m_context;
        private readonly Func<TFrom, TTo> m_convert;

        /// <summary>
        /// Constructs a new instance of AsyncCallbackConverter.
        /// </summary>
        /// <param name="callback">An asynchronous callback, which summons the compute conversions method.</param>
        /// <param name="context">Some context for the operation.</param>
        /// <param name="convert">The matching function to be applied to the underlying operation.</param>
        public AsyncCallbackConverter(AsyncCallback callback, object context, Func<TFrom, TTo> convert)
        {
            m_callback = callback;
            m_context = context;
            m_convert = convert;
        }

        /// <summary>
        /// Callback for the async method call.
        /// </summary>
        /// <param name="ar">The async result of the operation</param>
        public void Callback(IAsyncResult ar)
        {
            AsyncResult<TTo> from = new AsyncResult<TTo>(m_callback, m_context);

            try
            {
                TFrom res = ((AsyncResult<TFrom>)ar).EndInvoke();

                TTo ret = m_convert(res);
                from.Complete(ret);
            }
            catch (Exception exception)
            {
                from.Complete(exception);
            }
        }
    }

}
