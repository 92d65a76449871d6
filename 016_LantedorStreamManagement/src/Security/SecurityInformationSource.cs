/*
 * Keeps a cached security token for RTSP requests and renews it through a main renewal strategy
 * whose result may be passed through further chained strategies. Callers get the token from
 * AcquireTokenResponseAsync, which under an async lock either returns the cached token or awaits
 * an acquisition started by EnsureCurrentTokenValid. Invalidations and certificate updates go
 * through a propagator that copies of a source share, and each registered source applies them to
 * itself under the same lock. InternalReset expects its caller to already hold that lock.
 */
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Platform.Security.Utilities;
using Lantedor.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Diagnostics;
using Lantedor.Concurrency.Tasks;
using System.Threading.Tasks;
using Lantedor.Serialization;
using System.Reflection;
using System.Linq;
namespace Lantedor.StreamManagement.Security
{
  [DataContract]
  [BackwardCompatibilityIgnore(true)]
  public class SecurityInformationSource : Disposable, IAsyncRequestCallback<ISecurityUpdateRequest>
  {
    /// <summary>
    /// Held even while awaiting a pending acquisition, so concurrent callers queue and then find
    /// the stored token instead of starting another request.
    /// </summary>
    private readonly AsyncLock m_lock = new AsyncLock();
    private readonly Lazy<ILogger> m_lazyLogger;
    /// <summary>
    /// Applied in insertion order after the main strategy; owned here and disposed on reset or
    /// dispose.
    /// </summary>
    private readonly List<ITokenRenewalStrategy> m_additionalStrategies = new List<ITokenRenewalStrategy>();
    private ITokenRenewalStrategy m_renewalStrategy;
    private ITokenRenewalStrategyFactory m_renewalStrategyFactory;
    private readonly AsyncRequestPropagator<ISecurityUpdateRequest> m_invalidatePropagator;
    [DataMember]
    private readonly string m_friendlyName;
    private SecurityTokenResult m_token;
    /// <summary>
    /// Acquisition in flight, or finished but not yet consumed; its continuation turns a faulted
    /// acquisition into null instead of rethrowing.
    /// </summary>
    private Task<SecurityTokenResult> m_pendingRequest;

    [DataMember]
    public string ClientCertificateBase64 { get; set; }

    [DataMember]
    public string MediaRouterCertificateBase64 { get; set; }

    public ITokenRenewalStrategyFactory RenewalStrategyFactory
    {
      get => m_renewalStrategyFactory;
      // A null factory is stored but leaves the existing strategy in place; a non-null one
      // disposes the old strategy, creates a new one and tries to start an acquisition.
      private set
      {
        m_renewalStrategyFactory = value;
        if (m_renewalStrategyFactory == null)
          return;
        m_renewalStrategy?.Dispose();
        m_renewalStrategy = m_renewalStrategyFactory.Create();
        EnsureCurrentTokenValid();
      }
    }

    [DataMember]
    private TimeSpan RenewalThreshold { get; set; }

    [DataMember]
    private ITokenRenewalStrategyFactory SerializedRenewalStrategyFactory
    {
      get
      {
        // Returns the factory only when its runtime type carries DataContract, so factories that
        // cannot be serialized are written as null.
        return m_renewalStrategyFactory == null || m_renewalStrategyFactory.GetType().GetCustomAttribute<DataContractAttribute>() != null ? m_renewalStrategyFactory : null;
      }
      set
      {
        m_renewalStrategyFactory = value;
        if (m_renewalStrategyFactory == null)
          return;
        m_renewalStrategy?.Dispose();
        m_renewalStrategy = m_renewalStrategyFactory.Create();
        EnsureCurrentTokenValid();
      }
    }

    private ILogger Logger => m_lazyLogger.Value;

    public SecurityInformationSource()
        : this(true)
    {
      m_invalidatePropagator = new AsyncRequestPropagator<ISecurityUpdateRequest>();
      m_invalidatePropagator.Register(this);
    }

    /// <summary>
    /// Shares the other source's factory and propagator, so it builds its own strategy but can
    /// receive the same requests; the threshold falls back to the configured default and additional
    /// strategies are not copied. A null other gives a source with no strategy.
    /// </summary>
    public SecurityInformationSource(SecurityInformationSource other)
        : this(other?.m_friendlyName, other?.m_renewalStrategyFactory, other?.MediaRouterCertificateBase64, other?.m_invalidatePropagator)
    {
      ClientCertificateBase64 = other?.ClientCertificateBase64 ?? string.Empty;
    }

    public SecurityInformationSource(
        string friendlyName,
        ITokenRenewalStrategyFactory strategyFactory,
        string mediaRouterCertificate = null,
        AsyncRequestPropagator<ISecurityUpdateRequest> propagator = null,
        TimeSpan? renewalThreshold = null)
        : this(false)
    {
      // Set before the factory, because the factory setter may log and the lazy logger reads the
      // friendly name when first created.
      m_friendlyName = friendlyName;
      MediaRouterCertificateBase64 = mediaRouterCertificate ?? string.Empty;
      RenewalThreshold = renewalThreshold ?? SecurityCenterAccessTokenConfiguration.Default.DefaultRenewalThreshold;
      RenewalStrategyFactory = strategyFactory;
      if (m_renewalStrategy != null)
        m_renewalStrategy.RenewalThreshold = RenewalThreshold;
      m_invalidatePropagator = propagator ?? new AsyncRequestPropagator<ISecurityUpdateRequest>();
      m_invalidatePropagator.Register(this);
    }

    private SecurityInformationSource(bool isDeserialized)
    {
      AddDisposableMember(m_lock);
      m_lazyLogger = new Lazy<ILogger>(delegate
      {
        // Sources from the parameterless constructor log under the friendly name with an _MC
        // suffix.
        ILogger logger = GlobalLogManager.CreateInstanceLogger(this, isDeserialized ? m_friendlyName + "_MC" : m_friendlyName);
        AddDisposableMember(logger);
        return logger;
      });
    }

    protected override void OnDispose()
    {
      base.OnDispose();
      m_invalidatePropagator.Unregister(this);
      m_renewalStrategy?.Dispose();
      foreach (ITokenRenewalStrategy additionalStrategy in m_additionalStrategies)
        additionalStrategy.Dispose();
      if (m_lazyLogger.IsValueCreated)
        m_lazyLogger.Value.Dispose();
    }

    public async Task<SecurityTokenResult> AcquireTokenResponseAsync()
    {
      using (await m_lock.LockAsync())
      {
        if (IsDisposed)
          throw new ObjectDisposedException("SecurityTokenSubscription");
        if (m_renewalStrategy == null)
          throw new InvalidOperationException("Renewal strategy is not set. ");
        // False means the pending acquisition must be awaited, either because it finished or
        // because no usable token exists; true means the cached token stays usable, possibly while
        // a renewal runs.
        if (!EnsureCurrentTokenValid())
        {
          SecurityTokenResult securityToken = await m_pendingRequest;
          m_pendingRequest = null;
          if (securityToken != null)
          {
            if (IsDisposed)
              throw new ObjectDisposedException("SecurityTokenSubscription");
            // An error description counts as no token, so the previous token, even an expired one,
            // is kept and returned.
            if (!string.IsNullOrWhiteSpace(securityToken.ErrorDescription))
            {
              Logger.Warning?.Trace(new TraceEntry("Cannot acquire new tokens...").SetDetailedMessage(securityToken.ErrorDescription));
              securityToken = null;
            }
          }
          if (securityToken != null)
          {
            m_token = securityToken;
            Logger.Performance?.Trace("AcquireTokenResponseAsync -> New token valid until {0}", Utilities.ToLogTime(m_token.ValidUntil));
          }
        }
        else if (m_token != null)
          Logger.Performance?.Trace("AcquireTokenResponseAsync -> Old token valid until {0}", Utilities.ToLogTime(m_token.ValidUntil));
        return m_token;
      }
    }

    /// <summary>
    ///   Add another strategy for the security provider.
    /// </summary>
    public async Task AddRenewalStrategy(ITokenRenewalStrategyFactory strategyUpdate)
    {
      IDisposable disposable = await m_lock.LockAsync();
      try
      {
        // Dropping the cached token and pending request makes the next AcquireTokenResponseAsync
        // start an acquisition through the whole chain, this strategy included.
        ITokenRenewalStrategy tokenRenewalStrategy = strategyUpdate.Create();
        tokenRenewalStrategy.RenewalThreshold = RenewalThreshold;
        m_additionalStrategies.Add(tokenRenewalStrategy);
        m_token = null;
        m_pendingRequest = null;
      }
      finally
      {
        disposable?.Dispose();
      }
    }

    public async Task ApplySecurityHeadersAsync(List<RtspHeaderField> copy)
    {
      // Mutates the list in place; a header is added only when a media router certificate is set
      // and a non-empty token is obtained.
      Logger.Assert(!copy.Any(h => h.Name.Equals("X-SecurityToken", StringComparison.OrdinalIgnoreCase)), "Headers should not already contain a security token");
      if (!string.IsNullOrEmpty(MediaRouterCertificateBase64))
      {
        string tokenString = (await AcquireTokenResponseAsync())?.TokenString;
        if (!string.IsNullOrEmpty(tokenString))
          copy.Add(new RtspHeaderSecurityToken(tokenString));
      }
    }

    public async Task InvalidateAsync(ITokenRenewalStrategyFactory strategyUpdate = null)
    {
      // Sent through the propagator rather than straight to InvalidateInternalAsync, so sources
      // sharing it through the copy constructor can receive it too.
      await m_invalidatePropagator.SendRequestAsync(new InvalidateRequest(strategyUpdate));
    }

    public async Task UpdateInformationsAsync(string mediaRouterCertificate, string clientCertificate = null)
    {
      await m_invalidatePropagator.SendRequestAsync(new UpdateSecurityInformationsRequest(mediaRouterCertificate, clientCertificate));
    }

    public async Task PropagateRequest(ISecurityUpdateRequest args)
    {
      InvalidateRequest invalidateRequest = args as InvalidateRequest;
      if (invalidateRequest != null)
      {
        await InvalidateInternalAsync(invalidateRequest.StrategyUpdate);
      }
      else
      {
        UpdateSecurityInformationsRequest informationsRequest = args as UpdateSecurityInformationsRequest;
        if (informationsRequest == null)
          return;
        await UpdateInformationsInternalAsync(informationsRequest.MediaRouterCertificate, informationsRequest.ClientCertificate);
      }
    }

    public async Task Reset(bool resetOriginalStrategy = false)
    {
      using (await m_lock.LockAsync())
        await InternalReset(resetOriginalStrategy);
    }

    private async Task<SecurityTokenResult> AcquireTokenAsync()
    {
      if (m_renewalStrategy == null)
        return null;
      // Snapshot, because this task can still be running after the lock is released, while
      // AddRenewalStrategy or InternalReset change the list.
      List<ITokenRenewalStrategy> additionalStrategies = m_additionalStrategies.ToList();
      SecurityTokenResult response = await m_renewalStrategy.AcquireTokenAsync();
      if (response != null && additionalStrategies.Count > 0)
      {
        try
        {
          foreach (ITokenRenewalStrategy tokenRenewalStrategy in additionalStrategies)
          {
            // Each strategy turns the previous token string into a new result, e.g. main gives A,
            // the first gives B from A, the second C from B; a null result stops the chain and
            // null is returned.
            response = await tokenRenewalStrategy.AcquireTokenAsync(response.TokenString);
            if (response == null)
              break;
          }
        }
        catch (Exception ex)
        {
          // Any failure in the chain also discards the main strategy's token.
          Logger.Warning?.Trace(ex, "Error while aquiring token from additionnal strategies.");
          response = null;
        }
      }
      return response;
    }

    private bool CheckExpiredToken()
    {
      if (m_token.ValidUntil > DateTime.UtcNow)
        return false;
      Logger.Info?.Trace("Acquiring token since our previous token expired at {0:o}.", m_token.ValidUntil);
      return true;
    }

    private bool CheckExpiringToken()
    {
      TimeSpan timeSpan = m_token.ValidUntil - DateTime.UtcNow;
      // Example with a five minute threshold: a token valid for four more minutes is renewed, one
      // valid for six is kept.
      if (timeSpan >= RenewalThreshold)
        return false;
      Logger.Info?.Trace("Acquiring token since current will expire in expire in {0:N2}m{1:N2}s.", timeSpan.Minutes, timeSpan.Seconds);
      return true;
    }

    private bool CheckNullToken()
    {
      if (m_token != null)
        return false;
      Logger.Info?.Trace("Acquiring first token.");
      return true;
    }

    /// <summary>
    ///   Check that we have a token, or if we don't have a token, launch an acquisition.
    /// </summary>
    private bool EnsureCurrentTokenValid()
    {
      // CheckNullToken comes first so the later checks never see a null token; nothing starts
      // while a request is pending.
      if (m_pendingRequest == null && (CheckNullToken() || CheckExpiredToken() || CheckExpiringToken()))
      {
        Stopwatch sw = Logger.IsPerformanceEnabled ? Stopwatch.StartNew() : null;
        m_pendingRequest = AcquireTokenAsync().ContinueWith(t =>
        {
          if (sw != null)
            Logger.TracePerformance("Querying token took {0:F2}ms", sw.ElapsedMilliseconds);
          if (t.IsFaulted)
          {
            Logger.Warning?.Trace(t.Exception, "Error while acceding token. Will not provide token on further requests...");
            return null;
          }
          return t.Result;
        }, TaskContinuationOptions.ExecuteSynchronously);
      }
      // A finished request must be consumed by the caller, so this reports false even if the old
      // token is still valid.
      if (m_pendingRequest != null && m_pendingRequest.IsCompleted)
        return false;
      return m_token != null && m_token.ValidUntil > DateTime.UtcNow;
    }

    /// <summary>
    /// Clears token, pending request and additional strategies; the main strategy is reset only
    /// when asked and when one exists.
    /// </summary>
    public async Task InternalReset(bool resetOriginalStrategy)
    {
      m_token = null;
      m_pendingRequest = null;
      foreach (ITokenRenewalStrategy additionalStrategy in m_additionalStrategies)
        additionalStrategy.Dispose();
      m_additionalStrategies.Clear();
      if (!resetOriginalStrategy || m_renewalStrategy == null)
        return;
      await m_renewalStrategy.ResetAsync();
    }

    private async Task InvalidateInternalAsync(ITokenRenewalStrategyFactory strategyUpdate)
    {
      IDisposable disposable = await m_lock.LockAsync();
      try
      {
        // Reference comparison: the current factory again, or null while no factory is set,
        // returns without dropping the token.
        if (RenewalStrategyFactory == strategyUpdate)
          return;
        m_token = null;
        // Without a new factory a pending request is kept, so the call below starts nothing and
        // the next caller receives that result.
        if (strategyUpdate != null)
        {
          Logger.Info?.Trace("Updating strategy and invalidating.");
          RenewalStrategyFactory = strategyUpdate;
          if (m_renewalStrategy != null)
            m_renewalStrategy.RenewalThreshold = RenewalThreshold;
          // Discards any request started for the old strategy, so the call below starts a fresh
          // one with the new strategy.
          m_pendingRequest = null;
        }
        else
          Logger.Info?.Trace("Invalidating token.");
        EnsureCurrentTokenValid();
      }
      finally
      {
        disposable?.Dispose();
      }
    }

    private async Task UpdateInformationsInternalAsync(string mediaRouterCertificate, string clientCertificate)
    {
      using (await m_lock.LockAsync())
      {
        // Example: a stored empty client certificate and a null argument differ, so the update
        // proceeds and stores empty again.
        if (string.Equals(MediaRouterCertificateBase64, mediaRouterCertificate) && string.Equals(ClientCertificateBase64, clientCertificate))
          return;
        Logger.Info?.Trace("Updating media router {0}certificate", clientCertificate != null ? "and client " : "");
        MediaRouterCertificateBase64 = mediaRouterCertificate;
        ClientCertificateBase64 = clientCertificate ?? string.Empty;
        await InternalReset(true);
        EnsureCurrentTokenValid();
      }
    }
  }
}
