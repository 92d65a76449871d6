/*
 * Runs a per-tile state machine that cycles a content group through the Idle, WaitingForBaseline,
 * WaitingForPrepare, Preparing, WaitingForDisplay and Displaying states. One shared one-second
 * dispatcher timer drives it, and each instance counts that timer's ticks on its own. A TileState
 * supplies the content group and raises next, previous and cycling events, which turn into Play,
 * Pause or manual steps. Setting Content either swaps the tile's content at once, or first asks
 * the outgoing group to prepare the incoming item and applies it when preparation reports done or
 * a fail-safe timer fires, whichever comes first. Initialize must run before State or Content is
 * set, and Dispose detaches the instance from the shared timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Math = System.Math;

namespace Lantedor.Synergis.Tiles
{
    /// <summary>
    /// Controls the flow of content being set on a tile. 
    /// 
    /// Replacement logic, when there is a change of tile content or new content in the sequence, is as followed:
    /// * Existing tile content is replaced directly if PrepareReplacement is false or if the new content is already prepared.
    /// * If the new content is not already prepared and the PrepareEntityReplacement configuration is set:
    /// ** If new content dwell time is larger than PreparationTime, wait until the PreparationTime before dwell time ends.
    /// ** Prepare new content until Content PrepareContentsDone is triggered.
    /// ** Replace existing content with new content. 
    /// </summary>
    public sealed class TileSequencer : DependencyObject, IDisposable
    {
        #region Constants

        /// <summary>
        /// Upper bound, in seconds, on the first wait after Play; a longer dwell time is cut down
        /// to this value.
        /// </summary>
        private const int MaxBaseLineWaitTime = 30;

        #endregion

        #region Static fields

        /// <summary>
        /// Lead time by which the next item is prepared before its slot. It defaults to one second
        /// and the static constructor replaces it from configuration in whole seconds. A zero value
        /// makes state coercion skip the preparation steps.
        /// </summary>
        public static readonly TimeSpan PreparationTime = TimeSpan.FromSeconds(1);
        /// <summary>
        /// When false, which is the default without configuration, OnContentChanged always applies
        /// a content change at once.
        /// </summary>
        public static readonly bool PrepareReplacement;

        /// <summary>
        /// Shared by every sequencer; each instance subscribes in its constructor and counts the
        /// ticks itself.
        /// </summary>
        private static readonly DispatcherTimer s_masterTimer;

        /// <summary>
        /// When set, entering Idle, or a current-item change while Idle, prepares the neighbours of
        /// the current item.
        /// </summary>
        private static readonly bool s_preparePausedSequenceContents;

        #endregion

        #region Fields

        /// <summary>
        /// Set by Initialize; ApplyContent, OnStateChanged and the Displaying step all rely on it.
        /// </summary>
        private Tile m_tile;
        /// <summary>
        /// Ticks counted since SetSequencingTimer last reset it; compared against
        /// m_currentDwellTime whenever no baseline wait is active.
        /// </summary>
        private int m_secondsCount;
        /// <summary>
        /// Target of the current wait in whole seconds, truncated from a TimeSpan, so 9.8 s becomes
        /// 9.
        /// </summary>
        private int m_currentDwellTime;
        /// <summary>
        /// Length of the first wait after Play, in seconds, from 0 to MaxBaseLineWaitTime.
        /// </summary>
        private int m_baselineWaitTime;
        /// <summary>
        /// Ticks since this instance was constructed, incremented even while Idle; during the
        /// baseline wait the state advances when this count is a multiple of m_baselineWaitTime.
        /// </summary>
        private ulong m_masterCount;
        /// <summary>
        /// Fail-safe timer that applies delayed content if preparation never reports done.
        /// </summary>
        private DispatcherTimer m_timerReplacement;
        /// <summary>
        /// Outgoing group; its event handlers stay attached until ApplyContent moves them to the
        /// new group.
        /// </summary>
        private ITileContentGroup m_oldContent;
        /// <summary>
        /// True while OnContentChanged runs; it keeps the state transitions made during a content
        /// swap from writing State.IsContentCycling.
        /// </summary>
        private bool m_isApplyingContent;
        /// <summary>
        /// Selects the baseline branch in OnMasterTimerTick; set when the baseline wait starts and
        /// cleared when it completes or the content changes.
        /// </summary>
        private bool m_isWaitingForBaseline;

        #endregion

        #region Dependency properties

        /// <summary>
        /// Written only through ApplyStateContent; its change callback runs the replacement logic
        /// in OnContentChanged.
        /// </summary>
        private static readonly DependencyPropertyKey ContentPropertyKey = DependencyProperty.RegisterReadOnly("Content", typeof(ITileContentGroup), typeof(TileSequencer),
            new PropertyMetadata(null, OnPropertyContentChanged, OnPropertyContentCoerceValue));

        /// <summary>
        /// Every assignment passes through coercion, and the change callback runs the matching
        /// step. That step often assigns the next state synchronously, so several transitions can
        /// chain within one call.
        /// </summary>
        private static readonly DependencyPropertyKey SequencerStatePropertyKey = DependencyProperty.RegisterReadOnly("SequencerState", typeof(SequencerState), typeof(TileSequencer),
            new PropertyMetadata(SequencerState.Idle, OnPropertySequencerStateChanged, OnPropertySequencerStateCoerceValue));

        /// <summary>
        /// Setting this moves the event subscriptions from the old tile state to the new one and
        /// pulls in the new state's content.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(TileState), typeof(TileSequencer),
            new PropertyMetadata(null, OnPropertyStateChanged));

        #endregion

        #region Properties

        public ITileContentGroup Content
        {
            get { return (ITileContentGroup)GetValue(ContentPropertyKey.DependencyProperty); }

            private set { SetValue(ContentPropertyKey, value); }
        }

        public SequencerState SequencerState
        {
            get { return (SequencerState)GetValue(SequencerStatePropertyKey.DependencyProperty); }

            private set { SetValue(SequencerStatePropertyKey, value); }
        }

        public TileState State
        {
            get { return (TileState)GetValue(StateProperty); }

            set { SetValue(StateProperty, value); }
        }

        /// <summary>
        /// Used to invalidate the cycling commands whenever the cycling flag changes.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        #endregion

        #region Static constructor/destructor

        /// <summary>
        /// Runs once, on the thread that first uses the type; the shared timer is bound to that
        /// thread's dispatcher and starts ticking before any sequencer exists. Without a
        /// UiApplicationConfigurationBase, the static defaults stay in place.
        /// </summary>
        static TileSequencer()
        {
            s_masterTimer = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher.CurrentDispatcher);
            s_masterTimer.Interval = TimeSpan.FromSeconds(1);
            s_masterTimer.Start();

            var appConfig = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            
            if (appConfig != null)
            {
                // Converts milliseconds to seconds, rounding up: 200 ms gives 1 s, 1500 ms gives 2
                // s, and 0 gives zero.
                PreparationTime = TimeSpan.FromSeconds(Math.Ceiling(appConfig.Tiles.PreparationTime/1000d));
                PrepareReplacement = appConfig.Tiles.PrepareEntityReplacement;
                s_preparePausedSequenceContents = appConfig.Tiles.PreparePausedSequenceContents;
            }
        }

        #endregion

        #region Constructors

        public TileSequencer()
        {
            // The sequencer itself is updated at intervals specified by the master timer.
            s_masterTimer.Tick += OnMasterTimerTick;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Call this before setting State or Content, because those paths use the tile and the
        /// replacement timer created here. Only the workspace is checked for null.
        /// </summary>
        public void Initialize(IWorkspace workspace, Tile tile)
        {
            if (workspace == null)
            {
                throw new ArgumentNullException();
            }

            Workspace = workspace;
            m_tile = tile;

            // Create timer used to when replacing content.
            m_timerReplacement = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher);
            // Bound to this object's dispatcher; only SetReplacementTimer starts it.
            m_timerReplacement.Tick += OnTimerReplacementTick;
        }

        /// <summary>
        /// Each call re-runs SetupSequencing on every item of the current group, even when the
        /// sequencer is already running; the state itself changes only from Idle.
        /// </summary>
        public void Play()
        {
            ITileContentGroup content = Content;

            if (content != null)
            {
                foreach (ITileContent tileContent in content.Contents)
                {
                    tileContent.SetupSequencing();
                }
            }

            if (SequencerState == SequencerState.Idle)
            {
                // Starts the first, capped wait. With no current item the state stays here,
                // because the tick handler has no transition out of it.
                SequencerState = SequencerState.WaitingForBaseline;
            }
        }

        /// <summary>
        /// Entering Idle resets the counters and, if configured, prepares the neighbours of the
        /// current item.
        /// </summary>
        public void Pause()
        {
            if (SequencerState != SequencerState.Idle)
            {
                SequencerState = SequencerState.Idle;
            }
        }

        /// <summary>
        /// Does nothing without a group; the group's CurrentChanged event then triggers neighbour
        /// preparation while the sequencer is Idle.
        /// </summary>
        public void SetCurrentContent(ITileContent content)
        {
            ITileContentGroup contentGroup = Content;
            if (contentGroup != null)
            {
                contentGroup.Current = content;
            }
        }

        /// <summary>
        /// Steps forward with wrap-around; a group with fewer than two cyclable items stays
        /// unchanged.
        /// </summary>
        public void ApplyNextContent()
        {
            ITileContent nextContent = RetrieveNextContent();

            if (nextContent != null)
            {
                SetCurrentContent(nextContent);
            }
        }

        public void ApplyPrevContent()
        {
            ITileContent prevContent = RetrievePrevContent();

            if (prevContent != null)
            {
                SetCurrentContent(prevContent);
            }
        }

        public void ApplyStateContent()
        {
            // Requires a non-null State. Assigning Content runs OnContentChanged, which stops the
            // cycle and performs the replacement.
            Content = State.Content;
        }

        /// <summary>
        /// Subscribes to events of a rule state.
        /// </summary>
        /// <param name="state">Rule state to subscribe to.</param>
        private void SubscribeState(ITileState state)
        {
            if (state != null)
            {
                state.ContentChanged += OnStateContentChanged;
                state.GotoNextContentInCycle += OnStateGotoNextContentInCycle;
                state.GotoPrevContentInCycle += OnStateGotoPrevContentInCycle;
                state.IsContentCyclingChanged += OnStateIsContentCyclingChanged;
            }
        }

        /// <summary>
        /// Unsubscribes to events of a rule state.
        /// </summary>
        /// <param name="state">Rule state to unsubscribe from.</param>
        private void UnsubscribeState(ITileState state)
        {
            if (state != null)
            {
                state.ContentChanged -= OnStateContentChanged;
                state.GotoNextContentInCycle -= OnStateGotoNextContentInCycle;
                state.GotoPrevContentInCycle -= OnStateGotoPrevContentInCycle;
                state.IsContentCyclingChanged -= OnStateIsContentCyclingChanged;
            }
        }

        /// <summary>
        /// Subscribes to events of a tile content group.
        /// </summary>
        /// <param name="content">Content group to subscribe to.</param>
        private void SubscribeContent(ITileContentGroup content)
        {
            if (content != null)
            {
                // The handlers stay attached to one group at a time, and ApplyContent is the only
                // place that moves them.
                content.CurrentChanged += OnContentCurrentChanged;
                content.PrepareContentsDone += OnPrepareContentsDone;
            }
        }

        /// <summary>
        /// Unsubscribes to events of a tile content group.
        /// </summary>
        /// <param name="content">Content group to unsubscribe from.</param>
        private void UnsubscribeContent(ITileContentGroup content)
        {
            if (content != null)
            {
                content.CurrentChanged -= OnContentCurrentChanged;
                content.PrepareContentsDone -= OnPrepareContentsDone;
            }
        }

        /// <summary>
        /// Passes the value through unchanged.
        /// </summary>
        private object OnContentCoerceValue(ITileContentGroup content)
        {
            return content;
        }

        private void OnContentChanged(ITileContentGroup oldContent)
        {
            try
            {
                // Set before the Idle transition below so that transition does not write the
                // cycling flag back to State.
                m_isApplyingContent = true;
                if (m_oldContent != null)
                {
                    // A delayed replacement is still pending; hand the subscriptions to the group
                    // being replaced now and cancel the pending replacement.
                    m_timerReplacement.Stop();
                    UnsubscribeContent(m_oldContent);
                    SubscribeContent(oldContent);
                }
                m_oldContent = oldContent;
                // Stops any cycle in progress and resets the counters; the baseline flag is
                // cleared so no leftover baseline wait applies to the new content.
                SequencerState = SequencerState.Idle;
                m_isWaitingForBaseline = false;
                bool delayReplacement = false;

                // Determine if we replace content now or if we prepare the replacement before.
                // Tiles with replacements of a currently prepared content are already available and replaced directly.
                // Entity content set as replacement is prepared for a second of initialization.
                if (PrepareReplacement
                && Content != null
                && !(Content is IEventContent)
                && oldContent != null 
                && !oldContent.PreparedContents.Contains(Content.Current))
                {
                    // Reached only when replacement preparation is configured, the new group is
                    // not event content, and the old group has not already prepared the new
                    // current item. If the old group prepared another item with the same entity
                    // GUID, the new content is applied directly rather than prepared again.
                    bool preparingSameEntityContent = false;

                    foreach (ITileContent preparedContent in oldContent.PreparedContents)
                    {
                        var prepared = preparedContent as IEntityContent;

                        // Only entity items are compared, and only by GUID; non-entity prepared
                        // items never match.
                        if (prepared != null && Content.Current is IEntityContent current && prepared.EntityGuid == current.EntityGuid)
                        {
                            preparingSameEntityContent = true;
                            break;
                        }
                    }

                    if (!preparingSameEntityContent)
                    {
                        // Get the new value that will be applied after either Prepare completes or thread execution is delayed by the timer.
                        var nextContent = Content.Current;
                        
                        // A null current item, or one the old group cannot prepare, falls through
                        // to direct application.
                        if (nextContent != null)
                        {
                            // Check if the content can prepare, as some content types do not.
                            if (PreparationTime > TimeSpan.Zero && oldContent.CanPrepare(new List<ITileContent> { nextContent }))
                            {
                                // Entities take 1 second, so we prepare it prior to the current dwell time ending.
                                SetReplacementTimer(PreparationTime);

                                // Preparing will call PrepareContentsDone when content is ready or the timer will execute (fail-safe).
                                oldContent.Prepare(new List<ITileContent> { Content.Current });

                                // The replacement timer runs for PreparationTime (1 s by default)
                                // while the old group prepares. Whichever fires first,
                                // PrepareContentsDone from the still-subscribed old group or the
                                // timer tick, calls ApplyContent. Both paths stop the timer, so
                                // only the first one applies.
                                delayReplacement = true;
                            }
                        }
                    }
                }

                if (!delayReplacement)
                {
                    // Replace content directly.
                    ApplyContent();

                }
            }
            finally
            {
                // Cleared even if the replacement throws. A delayed ApplyContent runs after this
                // point, so a Play it triggers does update State.IsContentCycling.
                m_isApplyingContent = false;
            }
        }

        /// <summary>
        /// Apply new content to Tile.
        /// </summary>
        private void ApplyContent()
        {
            // Content may have been set again since the delay began; the value read here is the
            // one applied.
            ITileContentGroup newContent = Content;

            // Move content event subscriptions to the new content.
            UnsubscribeContent(m_oldContent);
            // The old group's handlers are removed before the new group's are added, so a later
            // PrepareContentsDone from the outgoing group no longer triggers ApplyContent.
            SubscribeContent(newContent);

            m_oldContent = null;

            m_tile.ApplyContent(newContent);

            // Resume sequencing if the new content is a running sequence.
            if (newContent is ISequenceableContent && newContent.Contents.Count > 1 && ((ISequenceableContent)newContent).IsRunning)
            {
                // Only a group that implements ISequenceableContent, holds more than one item and
                // reports IsRunning resumes; any other group stays Idle after the swap.
                Play();
            }
        }

        /// <summary>
        /// Coerces the proposed sequencer state.
        /// </summary>
        private SequencerState OnSequencerStateCoerceValue(SequencerState proposedState)
        {
            // We are not using prepare, so we switch directly to displaying.
            if (proposedState == SequencerState.WaitingForDisplay
                || proposedState == SequencerState.Preparing
            )
            {
                // A configured preparation time of 0 ms gives a zero PreparationTime, so Preparing
                // and WaitingForDisplay are coerced to Displaying and no preparation happens.
                if (PreparationTime <= TimeSpan.Zero)
                {
                    return SequencerState.Displaying;
                }
            }

            return proposedState;
        }

        /// <summary>
        /// Runs the step that matches the new sequencer state.
        /// </summary>
        private void OnSequencerStateChanged()
        {
            if (State != null
                && !m_isApplyingContent)
            {
                // Mirrors whether the sequencer is running or idle into the tile state, except
                // during a content swap.
                State.IsContentCycling = SequencerState != SequencerState.Idle;
            }

            switch (SequencerState)
            {
                case SequencerState.Idle:
                    // Resets the counters to a zero target; OnMasterTimerTick returns while Idle,
                    // before it uses them.
                    SetSequencingTimer(TimeSpan.Zero);
                    
                    // Prepare paused contents if required
                    PrepareContents();
                    break;

                case SequencerState.WaitingForBaseline:
                    m_baselineWaitTime = 0;
                    //Don't wait for base line if there is no content
                    if (Content != null && Content.Current != null)
                    {
                        // Wait for the current content dwell time, capped at 'MaxBaseLineWaitTime' seconds.
                        var newDwellTime = (int)Content.Current.DwellTime.TotalSeconds;
                        // A dwell of 12.6 s gives 12, and a dwell of 45 s is capped to 30. A dwell
                        // under one second gives 0, which the tick handler treats as no baseline
                        // and falls back to the ordinary counters.
                        m_baselineWaitTime = newDwellTime <= MaxBaseLineWaitTime ? newDwellTime : MaxBaseLineWaitTime;
                        m_isWaitingForBaseline = true;
                        // Moves straight on, so the prepare lead time is set up while the baseline
                        // wait runs.
                        SequencerState = SequencerState.WaitingForPrepare;
                    }
                 
                    break;

                case SequencerState.WaitingForPrepare:
                    bool isTimerSet = false;
                    // Entities take 1 second to prepare update, we end the dwell time early to allow the preparing time.
                    if (Content != null)
                    {
                        ITileContent tileContent = Content.Current;

                        // With a 10 s dwell and a 1 s PreparationTime, the sequencer waits 9 ticks
                        // and leaves one tick for preparation. A dwell at or below PreparationTime
                        // goes to Preparing at once.
                        if (tileContent != null && tileContent.DwellTime > PreparationTime)
                        {
                            var newDwellTime = tileContent.DwellTime - PreparationTime;
                            SetSequencingTimer(newDwellTime);
                            isTimerSet = true;
                        }
                    }

                    if (!isTimerSet)
                    {
                        // This assignment chains synchronously through Preparing into
                        // WaitingForDisplay.
                        SequencerState = SequencerState.Preparing;
                    }

                    break;

                case SequencerState.Preparing:

                    // Only the item after the current one is prepared here.
                    PrepareNextContent();

                    SequencerState = SequencerState.WaitingForDisplay;
                    break;

                case SequencerState.WaitingForDisplay:

                    // Waits PreparationTime ticks for the prepared item before showing it.
                    SetSequencingTimer(PreparationTime);
                    break;

                case SequencerState.Displaying:

                    bool inRemotingSequence = false;

                    if (m_tile != null)
                    {
                        var context = m_tile.DataContext as IMonitorContext;
                        // Checks whether the active page of the tile's monitor context is a
                        // remoting page.
                        inRemotingSequence = context != null && context.ActivePage is IRemotingPage;
                    }

                    // If the tile is inside a remoting page, the remote sequence management handles moving to the next content.
                    if (!inRemotingSequence)
                    {
                        // Advances, then re-enters WaitingForPrepare with the new item's dwell
                        // time. In a remoting page the state stays Displaying, and
                        // OnMasterTimerTick has no transition out of that state.
                        ApplyNextContent();
                        SequencerState = SequencerState.WaitingForPrepare;
                    }

                    break;
            }
        }

        private void OnStateChanged()
        {
            if (State == null)
            {
                return;
            }

            // Only a value of true skips the update; the current content then stays in place.
            if (m_tile.DiscardEvents == true)
            {
                return;
            }

            ApplyStateContent();
        }

        /// <summary>
        /// Prepare paused contents (previous and next).
        /// </summary>
        private void PrepareContents()
        {
            if (Content != null && s_preparePausedSequenceContents)
            {
                var contentsToPrepare = new List<ITileContent>();
                ITileContent prevContent = RetrievePrevContent();
                if (prevContent != null)
                {
                    contentsToPrepare.Add(prevContent);
                }
                ITileContent nextContent = RetrieveNextContent();
                // With two cyclable items the previous and next item are the same; for [A, B] with
                // A current, B is found twice but listed once.
                if (nextContent != null && !contentsToPrepare.Contains(nextContent))
                {
                    contentsToPrepare.Add(nextContent);
                }

                // Preparation is requested from the current group, and only if it accepts the
                // whole list.
                if (contentsToPrepare.Count > 0 && Content.CanPrepare(contentsToPrepare))
                {
                    Content.Prepare(contentsToPrepare);
                }
            }
        }

        /// <summary>
        /// Prepare next content in sequence.
        /// </summary>
        private void PrepareNextContent()
        {
            // Runs when the Preparing state is entered.
            if (Content != null)
            {
                ITileContent nextContent = RetrieveNextContent();
                if (nextContent != null)
                {
                    if (Content.CanPrepare(new List<ITileContent> { nextContent }))
                    {
                        Content.Prepare(new List<ITileContent> { nextContent });
                    }
                }
            }
        }

        private ITileContent RetrieveNextContent()
        {
            ITileContentGroup contentGroup = Content;

            if (contentGroup != null)
            {
                ITileContent currentContent = contentGroup.Current;
                // Items marked IsIgnoredWhenCycling are skipped here but stay in the group.
                var contentList = contentGroup.Contents.Where(x => !x.IsIgnoredWhenCycling).ToList();

                if (currentContent != null && contentList.Count > 1)
                {
                    // For items [A, B (ignored), C, D] with C current, the filtered list is [A, C,
                    // D] and index 1 + 1 gives D; with D current the index wraps to A. A current
                    // item missing from the filtered list gives -1 + 1 = 0, which is the first
                    // item.
                    int nextContentIndex = contentList.IndexOf(currentContent) + 1;
                    if (nextContentIndex >= contentList.Count)
                    {
                        nextContentIndex = 0;
                    }

                    return contentList[nextContentIndex];
                }
            }

            return null;
        }

        private ITileContent RetrievePrevContent()
        {
            ITileContentGroup contentGroup = Content;

            if (contentGroup != null)
            {
                ITileContent currentContent = contentGroup.Current;
                var contentList = contentGroup.Contents.Where(x => !x.IsIgnoredWhenCycling).ToList();

                if (currentContent != null && contentList.Count > 1)
                {
                    // Mirrors the next-item logic: with C current in [A, C, D] this gives A, and A
                    // wraps to D. A current item missing from the list gives -2, which wraps to
                    // the last item.
                    int prevContentIndex = contentList.IndexOf(currentContent) - 1;
                    if (prevContentIndex < 0)
                    {
                        prevContentIndex = contentList.Count - 1;
                    }
                    return contentList[prevContentIndex];
                }
            }

            return null;
        }

        /// <summary>
        /// Uses no timer object: it resets the counters, and OnMasterTimerTick counts ticks up to
        /// the whole-second target.
        /// </summary>
        private void SetSequencingTimer(TimeSpan dwellTime)
        {
            m_secondsCount = 0;
            m_currentDwellTime = (int)dwellTime.TotalSeconds;
        }

        /// <summary>
        /// Stopping first restarts the countdown from the full interval; a zero argument only stops
        /// the timer.
        /// </summary>
        private void SetReplacementTimer(TimeSpan preparationTime)
        {
            m_timerReplacement.Stop();

            if (preparationTime != TimeSpan.Zero)
            {
                // Fail-safe that applies the new content if preparation does not report completion in time.
                m_timerReplacement.Interval = preparationTime;
                m_timerReplacement.Start();
            }
        }

        #endregion

        #region Dependency property handlers

        private static object OnPropertyContentCoerceValue(DependencyObject d, object baseValue)
        {
            var sequencer = d as TileSequencer;

            if (sequencer != null)
            {
                // Non-group values are coerced to null before the instance method sees them.
                return sequencer.OnContentCoerceValue(baseValue as ITileContentGroup);
            }

            return null;
        }

        private static void OnPropertyContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sequencer = d as TileSequencer;

            if (sequencer != null)
            {
                // Only the old value is passed on; the new value is read back through Content.
                sequencer.OnContentChanged(e.OldValue as ITileContentGroup);
            }
        }

        private static object OnPropertySequencerStateCoerceValue(DependencyObject d, object baseValue)
        {
            var sequencer = d as TileSequencer;

            if (sequencer != null && baseValue is SequencerState)
            {
                // Forwards only SequencerState values to the instance coercion.
                return sequencer.OnSequencerStateCoerceValue((SequencerState)baseValue);
            }

            return null;
        }

        private static void OnPropertySequencerStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sequencer = d as TileSequencer;

            if (sequencer != null)
            {
                sequencer.OnSequencerStateChanged();
            }
        }

        private static void OnPropertyStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sequencer = d as TileSequencer;

            if (sequencer != null)
            {
                // The old state's handlers are removed first, then the content is pulled from the
                // new state, and only then are the new state's events attached.
                sequencer.UnsubscribeState(e.OldValue as TileState);
                sequencer.OnStateChanged();
                sequencer.SubscribeState(e.NewValue as TileState);
            }
        }

        #endregion

        #region Interface methods

        private void OnStateContentChanged(object sender, EventArgs e)
        {
            ApplyStateContent();
        }

        /// <summary>
        /// A manual step is honoured only while Idle; during a running cycle the request is ignored
        /// and the timer keeps control. Remote sequences are skipped entirely.
        /// </summary>
        private void OnStateGotoNextContentInCycle(object sender, EventArgs e)
        {
            if (State.Content is IRemoteSequenceableContent)
            {
                return; // remote transfer calls to next content is already handled with prepare and replacements.
            }

            if (SequencerState == SequencerState.Idle)
            {
                ApplyNextContent();
            }
        }

        private void OnStateGotoPrevContentInCycle(object sender, EventArgs e)
        {
            if (State.Content is IRemoteSequenceableContent)
            {
                return; // remote transfer calls to previous content is already handled with prepare and replacements.
            }

            if (SequencerState == SequencerState.Idle)
            {
                ApplyPrevContent();
            }
        }

        private void OnStateIsContentCyclingChanged(object sender, EventArgs e)
        {
            // Play or Pause happens only for local groups with more than one item. The three
            // cycling commands are invalidated in every case, so their enabled state follows the
            // new flag; this requires the Workspace from Initialize.
            if (State.Content != null && !(State.Content is IRemoteSequenceableContent) && State.Content.Contents.Count > 1)
            {
                if (State.IsContentCycling)
                {
                    Play();
                }
                else
                {
                    Pause();
                }
            }

            //Since Execute and  CanExecute use the CommandTargetManager (WorkspaceCommands), we need to update the state of the command (toggle button in this case)

            var content = State.Content;
            
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ToggleStartStopCycling, content);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.GotoNextContentInCycle, content);
            Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.GotoPrevContentInCycle, content);
        }

        private void OnContentCurrentChanged(object sender, EventArgs eventArgs)
        {
            // Only prepare the contents if the sequencer is inactive.
            // Adding the 'prepare' logic to be executed later allows the UI to display before resources continue to be allocated.
            if (SequencerState == SequencerState.Idle)
            {
                // Input priority is lower than Render, so the preparation runs after pending
                // layout and rendering work.
                Dispatcher.BeginInvoke(new Action(PrepareContents), DispatcherPriority.Input);
            }
        }

        private void OnPrepareContentsDone(object sender, EventArgs e)
        {
            // Ensures ApplyContent runs once per delayed replacement: if the fail-safe has already
            // fired, the timer is stopped and this does nothing. It also ignores preparations
            // started by PrepareContents or PrepareNextContent, because those do not start the
            // timer.
            if (m_timerReplacement.IsEnabled)
            {
                // If the replacement timer is running, we cancel it and apply the content directly.
                m_timerReplacement.Stop();

                ApplyContent();
            }
        }

        #endregion

        #region Timer callbacks

        /// <summary>
        /// This is the master timer for all tile sequence manipulation interval timing.
        /// It ticks every second; each sequencer counts its own waiting time from these ticks.
        /// </summary>
        private void OnMasterTimerTick(object sender, EventArgs e)
        {
            // Counted before the Idle check, so it also advances while paused.
            m_masterCount++;

            if (SequencerState == SequencerState.Idle)
            {
                return;
            }

            // If there is baseline, then wait the dwell time of the current content for the first content of a tile sequencer
            if (m_isWaitingForBaseline && m_baselineWaitTime > 0 && m_baselineWaitTime <= MaxBaseLineWaitTime)
            {
                // Suppose Play happens while m_masterCount is 37, with a 10 s baseline and a 9 s
                // prepare target. At tick 39 the remainder is 9, so the state moves to Preparing
                // and on to WaitingForDisplay. At tick 40 the remainder is 0, so the next item is
                // shown. The first wait therefore ends at the next multiple of the baseline on
                // this instance's count and can be shorter than the dwell.
                ulong remainder = m_masterCount % (ulong)m_baselineWaitTime;

                if (remainder == 0)
                {
                    // Change the waiting state and go to the following sequence
                    m_isWaitingForBaseline = false;
                    // Displaying advances the item and re-enters WaitingForPrepare, which resets
                    // the counters for the ordinary branch.
                    SequencerState = SequencerState.Displaying;
                }
                else if (remainder >= (ulong)m_currentDwellTime && SequencerState == SequencerState.WaitingForPrepare)
                {
                    // Prepare the sequence, after the dwell time has passed
                    SequencerState = SequencerState.Preparing;
                }
            }
            else
            {
                // Ordinary branch: only the WaitingForPrepare and WaitingForDisplay states advance
                // here; other states let the count run without effect.
                m_secondsCount++;

                if (m_secondsCount >= m_currentDwellTime)
                {
                    // Reset before the transition, because the transition's step may call
                    // SetSequencingTimer and set a new target.
                    m_secondsCount = 0;

                    switch (SequencerState)
                    {
                        case SequencerState.WaitingForPrepare:
                            SequencerState = SequencerState.Preparing;
                            break;

                        case SequencerState.WaitingForDisplay:
                            SequencerState = SequencerState.Displaying;
                            break;
                    }
                }
            }
        }

        private void OnTimerReplacementTick(object sender, EventArgs e)
        {
            // The preparation did not complete in time, so the new content is applied anyway.
            m_timerReplacement.Stop();
            // Applies the new content whether or not preparation finished; the timer is stopped
            // first so it fires only once.
            ApplyContent();
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Only the disposing path detaches anything. The shared timer's Tick list keeps a
        /// reference to this instance until the handler is removed here.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                s_masterTimer.Tick -= OnMasterTimerTick;
                UnsubscribeState(State);
                UnsubscribeContent(Content);
                UnsubscribeContent(m_oldContent);

                if (m_timerReplacement != null)
                {
                    m_timerReplacement.Stop();
                    m_timerReplacement.Tick -= OnTimerReplacementTick;
                    // Nulling the field leaves the null check above as the guard against a
                    // repeated Dispose.
                    m_timerReplacement = null;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppresses the finalizer, because managed cleanup has already run.
            GC.SuppressFinalize(this);
        }

        ~TileSequencer()
        {
            // The finalizer passes false, so it touches no managed objects.
            Dispose(false);
        }

        #endregion
    }
}
