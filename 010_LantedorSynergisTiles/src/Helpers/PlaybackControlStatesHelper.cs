/*
 * Holds one prebuilt ControlStates object per player state in public static properties. Each
 * object is named after its matching ePlaybackState member and then adjusted by its own Setup
 * method. The static constructor runs Initialize once, so the set is complete before any property
 * is first read. Initialize always calls Cleanup first, then for each state creates the object and
 * only afterwards runs its Setup method, because every Setup method writes through the property it
 * configures. Callers read a property and apply its stored button settings; nothing here watches
 * the player itself.
 */
namespace Lantedor.Synergis.Tiles.Helpers
{
    using Lantedor.Sentinel.Common.Enumerations.Images;
    using Lantedor.Sentinel.Resources;
    using System.Windows;

    /// <summary>
    /// A state with no Setup writes keeps whatever a new ControlStates holds. The per-state methods
    /// only change the buttons that differ from that starting point, so two states can look alike
    /// even when their methods differ in length.
    /// </summary>
    public static class PlaybackControlStatesHelper
    {
        /// <summary>
        /// The setters are private, so only Initialize and Cleanup replace these 27 objects.
        /// Callers can still change the buttons inside an object they read, and such a change stays
        /// until Initialize builds a new one.
        /// </summary>
        public static ControlStates BeginReached { get; private set; }
        public static ControlStates EndReached { get; private set; }
        public static ControlStates FastForwarding { get; private set; }
        public static ControlStates Invalid { get; private set; }
        public static ControlStates Live { get; private set; }
        public static ControlStates LiveNoCache { get; private set; }
        public static ControlStates LiveNoPlayback { get; private set; }
        public static ControlStates Paused { get; private set; }
        public static ControlStates PausedReverse { get; private set; }
        public static ControlStates PausedNoFrameByFrame { get; private set; }
        public static ControlStates PausedReverseNoFrameByFrame { get; private set; }
        public static ControlStates PausedInSlowMotion { get; private set; }
        public static ControlStates PausedReverseInSlowMotion { get; private set; }
        public static ControlStates Playing { get; private set; }
        public static ControlStates PlayingInSlowMotion { get; private set; }
        public static ControlStates PlayingReverseInSlowMotion { get; private set; }
        public static ControlStates FastRewinding { get; private set; }
        public static ControlStates Rewinding { get; private set; }
        public static ControlStates RewindingSmoothNotSupported { get; private set; }
        public static ControlStates Stopped { get; private set; }
        public static ControlStates WaitingForRecordedVideo { get; private set; }
        public static ControlStates RewindingPauseNotSupported { get; private set; }
        public static ControlStates PlayingForwardMaxSpeed { get; private set; }
        public static ControlStates RewindingMaxSpeed { get; private set; }
        public static ControlStates EndReachedVideoFile { get; private set; }
        public static ControlStates SlowMotionMaxSpeed { get; private set; }
        public static ControlStates SlowMotionRewindMaxSpeed { get; private set; }


        /// <summary>
        /// Used only through ToString to name each ControlStates object. For example,
        /// ePlaybackState.Live.ToString() gives "Live". Renaming a member changes that string, and
        /// any code that compares state names would see the new text.
        /// </summary>
        private enum ePlaybackState
        {
            None,
            Playing,
            Paused,
            PausedReverse,
            PausedNoFrameByFrame,
            PausedReverseNoFrameByFrame,
            FastForwarding,
            Rewinding,
            FastRewinding,
            RewindingSmoothNotSupported,
            PlayingInSlowMotion,
            PausedInSlowMotion,
            PlayingReverseInSlowMotion,
            PausedReverseInSlowMotion,
            Stopped,
            Invalid,
            Live,
            LiveNoPlayback,
            LiveNoCache,
            WaitingForRecordedVideo,
            BeginReached,
            EndReached,
            RewindingPauseNotSupported,
            PlayingForwardMaxSpeed,
            RewindingMaxSpeed,
            EndReachedVideoFile,
            SlowMotionMaxSpeed,
            SlowMotionRewindMaxSpeed
        }


        /// <summary>
        /// Runs once, before the first access to any member of the class, so the properties are
        /// never null at first use unless Cleanup is called later on its own.
        /// </summary>
        static PlaybackControlStatesHelper()
        {
            Initialize();
        }


        /// <summary>
        /// Sets all 27 properties to null. When called directly and not through Initialize, every
        /// property stays null until Initialize runs again, and reading a button from one of them
        /// throws NullReferenceException. Objects callers already hold are not affected.
        /// </summary>
        public static void Cleanup()
        {
            Live = null;
            LiveNoPlayback = null;
            LiveNoCache = null;
            Playing = null;
            Paused = null;
            PausedReverse = null;
            PausedNoFrameByFrame = null;
            PausedReverseNoFrameByFrame = null;
            FastForwarding = null;
            Rewinding = null;
            FastRewinding = null;
            RewindingSmoothNotSupported = null;
            PlayingInSlowMotion = null;
            PausedInSlowMotion = null;
            PlayingReverseInSlowMotion = null;
            PausedReverseInSlowMotion = null;
            WaitingForRecordedVideo = null;
            RewindingPauseNotSupported = null;
            Stopped = null;
            Invalid = null;
            BeginReached = null;
            EndReached = null;
            PlayingForwardMaxSpeed = null;
            RewindingMaxSpeed = null;
            EndReachedVideoFile = null;
            SlowMotionMaxSpeed = null;
            SlowMotionRewindMaxSpeed = null;
        }


        /// <summary>
        /// Builds a new object for every state, so callers that kept a reference from an earlier
        /// run still hold the old objects. Tooltip text is fetched through TLanguage.GetString
        /// while the Setup methods run, and that returned text is what gets stored. A later call to
        /// Initialize fetches it again.
        /// </summary>
        public static void Initialize()
        {
            // Clears the old objects first, so a state whose pair of lines below was removed would
            // stay null instead of keeping a stale object.
            Cleanup();

            // Each pair of lines must keep this order: assign the property, then call its Setup.
            // Setup reads the property, so the object has to exist before Setup can write to its
            // buttons.
            Live = new ControlStates(ePlaybackState.Live.ToString());
            SetupLive();

            LiveNoPlayback = new ControlStates(ePlaybackState.LiveNoPlayback.ToString());
            SetupLiveNoPlayback();

            LiveNoCache = new ControlStates(ePlaybackState.LiveNoCache.ToString());
            SetupLiveNoCache();

            Playing = new ControlStates(ePlaybackState.Playing.ToString());
            SetupPlaying();

            Paused = new ControlStates(ePlaybackState.Paused.ToString());
            SetupPaused();

            PausedReverse = new ControlStates(ePlaybackState.PausedReverse.ToString());
            SetupPausedReverse();

            PausedNoFrameByFrame = new ControlStates(ePlaybackState.PausedNoFrameByFrame.ToString());
            SetupPausedNoFrameByFrame();

            PausedReverseNoFrameByFrame = new ControlStates(ePlaybackState.PausedReverseNoFrameByFrame.ToString());
            SetupPausedReverseNoFrameByFrame();

            FastForwarding = new ControlStates(ePlaybackState.FastForwarding.ToString());
            SetupFastForwarding();

            Rewinding = new ControlStates(ePlaybackState.Rewinding.ToString());
            SetupRewinding();

            FastRewinding = new ControlStates(ePlaybackState.FastRewinding.ToString());
            SetupFastRewinding();

            RewindingSmoothNotSupported = new ControlStates(ePlaybackState.RewindingSmoothNotSupported.ToString());
            SetupRewindingSmoothNotSupported();

            PlayingInSlowMotion = new ControlStates(ePlaybackState.PlayingInSlowMotion.ToString());
            SetupPlayingInSlowMotion();

            PausedInSlowMotion = new ControlStates(ePlaybackState.PausedInSlowMotion.ToString());
            SetupPausedInSlowMotion();

            PlayingReverseInSlowMotion = new ControlStates(ePlaybackState.PlayingReverseInSlowMotion.ToString());
            SetupPlayingReverseInSlowMotion();

            PausedReverseInSlowMotion = new ControlStates(ePlaybackState.PausedReverseInSlowMotion.ToString());
            SetupPausedReverseInSlowMotion();

            WaitingForRecordedVideo = new ControlStates(ePlaybackState.WaitingForRecordedVideo.ToString());
            SetupWaitingForRecordedVideo();

            Stopped = new ControlStates(ePlaybackState.Stopped.ToString());
            SetupStopped();

            Invalid = new ControlStates(ePlaybackState.Invalid.ToString());
            SetupInvalid();

            BeginReached = new ControlStates(ePlaybackState.BeginReached.ToString());
            SetupBeginReached();

            EndReached = new ControlStates(ePlaybackState.EndReached.ToString());
            SetupEndReached();


            // These last six states are built after the others. No Setup method reads another
            // state's object, so the order between pairs does not change the result.
            RewindingPauseNotSupported = new ControlStates(ePlaybackState.RewindingPauseNotSupported.ToString());
            SetupRewindingPauseNotSupported();

            PlayingForwardMaxSpeed = new ControlStates(ePlaybackState.PlayingForwardMaxSpeed.ToString());
            SetupPlayingForwardMaxSpeed();

            RewindingMaxSpeed = new ControlStates(ePlaybackState.RewindingMaxSpeed.ToString());
            SetupRewindingMaxSpeed();

            EndReachedVideoFile = new ControlStates(ePlaybackState.EndReachedVideoFile.ToString());
            SetupEndReachedVideoFile();

            SlowMotionMaxSpeed = new ControlStates(ePlaybackState.SlowMotionMaxSpeed.ToString());
            SetupSlowMotionMaxSpeed();

            SlowMotionRewindMaxSpeed = new ControlStates(ePlaybackState.SlowMotionRewindMaxSpeed.ToString());
            SetupSlowMotionRewindMaxSpeed();
        }


        /// <summary>
        /// Mirrors SlowMotionMaxSpeed with the direction swapped. Reverse is disabled and fast
        /// forward enabled, while the play button gets the same tooltip, icons and enabled flag.
        /// The tooltip number 1250 is shared only by these two slow-motion states.
        /// </summary>
        private static void SetupSlowMotionRewindMaxSpeed()
        {
            SlowMotionRewindMaxSpeed.ButtonReverse.Enabled = false;
            SlowMotionRewindMaxSpeed.ButtonFastForward.Enabled = true;
            SlowMotionRewindMaxSpeed.ButtonPlay.Tooltip = TLanguage.GetString(1250);
            SlowMotionRewindMaxSpeed.ButtonPlay.SmallImage = SmallImage.PLAY_SLOW;
            SlowMotionRewindMaxSpeed.ButtonPlay.MediumImage = MediumImage.PLAY_SLOW;
            SlowMotionRewindMaxSpeed.ButtonPlay.Enabled = true;
        }


        /// <summary>
        /// Same as SlowMotionRewindMaxSpeed except for the two direction buttons. Here reverse is
        /// enabled and fast forward disabled.
        /// </summary>
        private static void SetupSlowMotionMaxSpeed()
        {
            SlowMotionMaxSpeed.ButtonReverse.Enabled = true;
            SlowMotionMaxSpeed.ButtonFastForward.Enabled = false;
            SlowMotionMaxSpeed.ButtonPlay.Tooltip = TLanguage.GetString(1250);
            SlowMotionMaxSpeed.ButtonPlay.SmallImage = SmallImage.PLAY_SLOW;
            SlowMotionMaxSpeed.ButtonPlay.MediumImage = MediumImage.PLAY_SLOW;
            SlowMotionMaxSpeed.ButtonPlay.Enabled = true;
        }


        /// <summary>
        /// Blocks reverse and leaves fast forward available. The play button gets the 1249 tooltip
        /// with the backward-play icons and is enabled. The last point matters because EndReached
        /// sets the same icons but disables play.
        /// </summary>
        private static void SetupRewindingMaxSpeed()
        {
            RewindingMaxSpeed.ButtonReverse.Enabled = false;
            RewindingMaxSpeed.ButtonFastForward.Enabled = true;
            RewindingMaxSpeed.ButtonPlay.Tooltip = TLanguage.GetString(1249);
            RewindingMaxSpeed.ButtonPlay.SmallImage = SmallImage.PLAY_BACKWARD;
            RewindingMaxSpeed.ButtonPlay.MediumImage = MediumImage.PLAY_BACKWARD;
            RewindingMaxSpeed.ButtonPlay.Enabled = true;
        }


        /// <summary>
        /// The reverse of RewindingMaxSpeed. Fast forward is off and reverse is on. The play button
        /// setup, icons, tooltip 1249 and enabled, matches RewindingMaxSpeed line for line.
        /// </summary>
        private static void SetupPlayingForwardMaxSpeed()
        {
            PlayingForwardMaxSpeed.ButtonFastForward.Enabled = false;
            PlayingForwardMaxSpeed.ButtonReverse.Enabled = true;
            PlayingForwardMaxSpeed.ButtonPlay.Tooltip = TLanguage.GetString(1249);
            PlayingForwardMaxSpeed.ButtonPlay.SmallImage = SmallImage.PLAY_BACKWARD;
            PlayingForwardMaxSpeed.ButtonPlay.MediumImage = MediumImage.PLAY_BACKWARD;
            PlayingForwardMaxSpeed.ButtonPlay.Enabled = true;
        }


        /// <summary>
        /// Button setup is identical to RewindingMaxSpeed: reverse off, fast forward on, play
        /// enabled with the 1249 tooltip and backward-play icons.
        /// </summary>
        private static void SetupBeginReached()
        {
            BeginReached.ButtonFastForward.Enabled = true;
            BeginReached.ButtonReverse.Enabled = false;
            BeginReached.ButtonPlay.Tooltip = TLanguage.GetString(1249);
            BeginReached.ButtonPlay.SmallImage = SmallImage.PLAY_BACKWARD;
            BeginReached.ButtonPlay.MediumImage = MediumImage.PLAY_BACKWARD;
            BeginReached.ButtonPlay.Enabled = true;
        }


        /// <summary>
        /// Differs from PlayingForwardMaxSpeed only in leaving the play button disabled. In this
        /// state fast forward and play are both off and only reverse stays enabled.
        /// </summary>
        private static void SetupEndReached()
        {
            EndReached.ButtonFastForward.Enabled = false;
            EndReached.ButtonReverse.Enabled = true;
            EndReached.ButtonPlay.Tooltip = TLanguage.GetString(1249);
            EndReached.ButtonPlay.SmallImage = SmallImage.PLAY_BACKWARD;
            EndReached.ButtonPlay.MediumImage = MediumImage.PLAY_BACKWARD;
            EndReached.ButtonPlay.Enabled = false;
        }


        /// <summary>
        /// The only state that uses tooltip 853 and the PLAY_FROM_BEGINNING icons, and the only one
        /// besides Invalid, Live, LiveNoCache, LiveNoPlayback and WaitingForRecordedVideo that
        /// disables the jump-forward button. Play stays enabled, as do reverse and the buttons not
        /// named here.
        /// </summary>
        private static void SetupEndReachedVideoFile()
        {
            EndReachedVideoFile.ButtonReverse.Enabled = true;
            EndReachedVideoFile.ButtonFastForward.Enabled = false;
            EndReachedVideoFile.ButtonJumpForward.Enabled = false;
            EndReachedVideoFile.ButtonPlay.Tooltip = TLanguage.GetString(853);
            EndReachedVideoFile.ButtonPlay.SmallImage = SmallImage.PLAY_FROM_BEGINNING;
            EndReachedVideoFile.ButtonPlay.MediumImage = MediumImage.PLAY_FROM_BEGINNING;
            EndReachedVideoFile.ButtonPlay.Enabled = true;
        }


        /// <summary>
        /// Changes only the play button's tooltip and both icon sizes. All enabled flags keep their
        /// starting values.
        /// </summary>
        private static void SetupFastForwarding()
        {
            FastForwarding.ButtonPlay.Tooltip = TLanguage.GetString(1249);
            FastForwarding.ButtonPlay.SmallImage = SmallImage.PLAY_BACKWARD;
            FastForwarding.ButtonPlay.MediumImage = MediumImage.PLAY_BACKWARD;
        }


        /// <summary>
        /// Disables every button this class ever touches: fast forward, reverse, slow motion, play,
        /// looping, jump back, jump forward and go-live. Tooltip and icons are still set, so the
        /// play button shows the same look as most other states while it cannot be clicked.
        /// </summary>
        private static void SetupInvalid()
        {
            Invalid.ButtonFastForward.Enabled = false;
            Invalid.ButtonReverse.Enabled = false;
            Invalid.ButtonSlowMotion.Enabled = false;
            Invalid.ButtonPlay.Tooltip = TLanguage.GetString(1249);
            Invalid.ButtonPlay.SmallImage = SmallImage.PLAY_BACKWARD;
            Invalid.ButtonPlay.MediumImage = MediumImage.PLAY_BACKWARD;
            Invalid.ButtonPlay.Enabled = false;
            Invalid.ButtonLooping.Enabled = false;
            Invalid.ButtonJumpBack.Enabled = false;
            Invalid.ButtonJumpForward.Enabled = false;
            Invalid.ButtonGoLive.Enabled = false;
        }


        /// <summary>
        /// Shows the record button and collapses go-live, a change made only in the three live
        /// states. Slow motion, fast forward and jump forward are disabled, and looping is turned
        /// on. Play and reverse are not set here, so they keep their starting values.
        /// </summary>
        private static void SetupLive()
        {
            Live.ButtonRecord.Visibility = Visibility.Visible;
            Live.ButtonGoLive.Visibility = Visibility.Collapsed;
            Live.ButtonSlowMotion.Enabled = false;
            Live.ButtonFastForward.Enabled = false;
            Live.ButtonJumpForward.Enabled = false;
            Live.ButtonLooping.Enabled = true;
        }


        /// <summary>
        /// Shares Live's visibility changes and disabled forward buttons. It also sets play,
        /// reverse, jump back and looping to enabled, so those four end up on whatever a new
        /// ControlStates starts with.
        /// </summary>
        private static void SetupLiveNoCache()
        {
            LiveNoCache.ButtonPlay.Enabled = true;
            LiveNoCache.ButtonRecord.Visibility = Visibility.Visible;
            LiveNoCache.ButtonGoLive.Visibility = Visibility.Collapsed;
            LiveNoCache.ButtonFastForward.Enabled = false;
            LiveNoCache.ButtonJumpForward.Enabled = false;
            LiveNoCache.ButtonReverse.Enabled = true;
            LiveNoCache.ButtonJumpBack.Enabled = true;
            LiveNoCache.ButtonLooping.Enabled = true;
            LiveNoCache.ButtonSlowMotion.Enabled = false;
        }


        /// <summary>
        /// Same visibility as the other live states, but every enabled flag set here is false. That
        /// leaves the record button shown with all the playback buttons set here switched off.
        /// </summary>
        private static void SetupLiveNoPlayback()
        {
            LiveNoPlayback.ButtonPlay.Enabled = false;
            LiveNoPlayback.ButtonRecord.Visibility = Visibility.Visible;
            LiveNoPlayback.ButtonGoLive.Visibility = Visibility.Collapsed;
            LiveNoPlayback.ButtonFastForward.Enabled = false;
            LiveNoPlayback.ButtonJumpForward.Enabled = false;
            LiveNoPlayback.ButtonReverse.Enabled = false;
            LiveNoPlayback.ButtonJumpBack.Enabled = false;
            LiveNoPlayback.ButtonLooping.Enabled = false;
            LiveNoPlayback.ButtonSlowMotion.Enabled = false;
        }


        /// <summary>
        /// Sets small icons and tooltips on the reverse and fast forward buttons as well as the
        /// play button. The REV/5310 and FWD/3242 pairs appear only in the six paused states. Only
        /// the small icon is set on those two buttons; their medium icons keep their starting
        /// values.
        /// </summary>
        private static void SetupPaused()
        {
            Paused.ButtonPlay.Tooltip = TLanguage.GetString(1249);
            Paused.ButtonPlay.SmallImage = SmallImage.PLAY_BACKWARD;
            Paused.ButtonPlay.MediumImage = MediumImage.PLAY_BACKWARD;
            Paused.ButtonReverse.SmallImage = SmallImage.REV;
            Paused.ButtonReverse.Tooltip = TLanguage.GetString(5310);
            Paused.ButtonFastForward.SmallImage = SmallImage.FWD;
            Paused.ButtonFastForward.Tooltip = TLanguage.GetString(3242);
        }


        /// <summary>
        /// Matches SetupPaused except that the play button uses the PLAY_FORWARD icons. The play
        /// tooltip stays 1249, as in Paused.
        /// </summary>
        private static void SetupPausedReverse()
        {
            PausedReverse.ButtonPlay.Tooltip = TLanguage.GetString(1249);
            PausedReverse.ButtonPlay.SmallImage = SmallImage.PLAY_FORWARD;
            PausedReverse.ButtonPlay.MediumImage = MediumImage.PLAY_FORWARD;
            PausedReverse.ButtonReverse.SmallImage = SmallImage.REV;
            PausedReverse.ButtonReverse.Tooltip = TLanguage.GetString(5310);
            PausedReverse.ButtonFastForward.SmallImage = SmallImage.FWD;
            PausedReverse.ButtonFastForward.Tooltip = TLanguage.GetString(3242);
        }


        /// <summary>
        /// SetupPaused plus two lines that disable reverse and fast forward. Their icons and
        /// tooltips are still set, so they show the paused look while they cannot be clicked.
        /// </summary>
        private static void SetupPausedNoFrameByFrame()
        {
            PausedNoFrameByFrame.ButtonPlay.Tooltip = TLanguage.GetString(1249);
            PausedNoFrameByFrame.ButtonPlay.SmallImage = SmallImage.PLAY_BACKWARD;
            PausedNoFrameByFrame.ButtonPlay.MediumImage = MediumImage.PLAY_BACKWARD;
            PausedNoFrameByFrame.ButtonReverse.SmallImage = SmallImage.REV;
            PausedNoFrameByFrame.ButtonReverse.Tooltip = TLanguage.GetString(5310);
            PausedNoFrameByFrame.ButtonReverse.Enabled = false;
            PausedNoFrameByFrame.ButtonFastForward.SmallImage = SmallImage.FWD;
            PausedNoFrameByFrame.ButtonFastForward.Tooltip = TLanguage.GetString(3242);
            PausedNoFrameByFrame.ButtonFastForward.Enabled = false;
        }


        /// <summary>
        /// SetupPausedReverse plus the same two disable lines used by PausedNoFrameByFrame, with
        /// the play button keeping the PLAY_FORWARD icons.
        /// </summary>
        private static void SetupPausedReverseNoFrameByFrame()
        {
            PausedReverseNoFrameByFrame.ButtonPlay.Tooltip = TLanguage.GetString(1249);
            PausedReverseNoFrameByFrame.ButtonPlay.SmallImage = SmallImage.PLAY_FORWARD;
            PausedReverseNoFrameByFrame.ButtonPlay.MediumImage = MediumImage.PLAY_FORWARD;
            PausedReverseNoFrameByFrame.ButtonReverse.SmallImage = SmallImage.REV;
            PausedReverseNoFrameByFrame.ButtonReverse.Tooltip = TLanguage.GetString(5310);
            PausedReverseNoFrameByFrame.ButtonReverse.Enabled = false;
            PausedReverseNoFrameByFrame.ButtonFastForward.SmallImage = SmallImage.FWD;
            PausedReverseNoFrameByFrame.ButtonFastForward.Tooltip = TLanguage.GetString(3242);
            PausedReverseNoFrameByFrame.ButtonFastForward.Enabled = false;
        }


        /// <summary>
        /// SetupPaused with slow motion also marked checked. The checked flag is set only in the
        /// four slow-motion play and pause states. The max-speed slow-motion states do not set it.
        /// </summary>
        private static void SetupPausedInSlowMotion()
        {
            PausedInSlowMotion.ButtonPlay.Tooltip = TLanguage.GetString(1249);
            PausedInSlowMotion.ButtonPlay.SmallImage = SmallImage.PLAY_BACKWARD;
            PausedInSlowMotion.ButtonPlay.MediumImage = MediumImage.PLAY_BACKWARD;
            PausedInSlowMotion.ButtonSlowMotion.Checked = true;
            PausedInSlowMotion.ButtonReverse.SmallImage = SmallImage.REV;
            PausedInSlowMotion.ButtonReverse.Tooltip = TLanguage.GetString(5310);
            PausedInSlowMotion.ButtonFastForward.SmallImage = SmallImage.FWD;
            PausedInSlowMotion.ButtonFastForward.Tooltip = TLanguage.GetString(3242);
        }


        /// <summary>
        /// SetupPausedReverse with the slow-motion button checked, matching PausedInSlowMotion but
        /// with PLAY_FORWARD icons on play.
        /// </summary>
        private static void SetupPausedReverseInSlowMotion()
        {
            PausedReverseInSlowMotion.ButtonPlay.Tooltip = TLanguage.GetString(1249);
            PausedReverseInSlowMotion.ButtonPlay.SmallImage = SmallImage.PLAY_FORWARD;
            PausedReverseInSlowMotion.ButtonPlay.MediumImage = MediumImage.PLAY_FORWARD;
            PausedReverseInSlowMotion.ButtonSlowMotion.Checked = true;
            PausedReverseInSlowMotion.ButtonReverse.SmallImage = SmallImage.REV;
            PausedReverseInSlowMotion.ButtonReverse.Tooltip = TLanguage.GetString(5310);
            PausedReverseInSlowMotion.ButtonFastForward.SmallImage = SmallImage.FWD;
            PausedReverseInSlowMotion.ButtonFastForward.Tooltip = TLanguage.GetString(3242);
        }


        /// <summary>
        /// Left empty, so Playing keeps every value a new ControlStates starts with. Adding lines
        /// here changes only this state's object.
        /// </summary>
        private static void SetupPlaying()
        {
        }


        /// <summary>
        /// Only the checked flag changes, so tooltip, icons and enabled flags stay at their
        /// starting values, unlike PausedInSlowMotion, which also sets the play button.
        /// </summary>
        private static void SetupPlayingInSlowMotion()
        {
            PlayingInSlowMotion.ButtonSlowMotion.Checked = true;
        }


        /// <summary>
        /// Same single change as PlayingInSlowMotion. The two objects differ only in the name
        /// passed to their constructors.
        /// </summary>
        private static void SetupPlayingReverseInSlowMotion()
        {
            PlayingReverseInSlowMotion.ButtonSlowMotion.Checked = true;
        }


        /// <summary>
        /// Empty like SetupPlaying. Rewinding and Playing therefore carry the same button values
        /// and differ only in name.
        /// </summary>
        private static void SetupRewinding()
        {
        }


        /// <summary>
        /// Identical writes to SetupFastForwarding: only the play button's tooltip and icons
        /// change.
        /// </summary>
        private static void SetupFastRewinding()
        {
            FastRewinding.ButtonPlay.Tooltip = TLanguage.GetString(1249);
            FastRewinding.ButtonPlay.SmallImage = SmallImage.PLAY_BACKWARD;
            FastRewinding.ButtonPlay.MediumImage = MediumImage.PLAY_BACKWARD;
        }


        /// <summary>
        /// SetupFastRewinding plus disabling slow motion, the only enabled flag this state changes.
        /// </summary>
        private static void SetupRewindingSmoothNotSupported()
        {
            RewindingSmoothNotSupported.ButtonSlowMotion.Enabled = false;
            RewindingSmoothNotSupported.ButtonPlay.Tooltip = TLanguage.GetString(1249);
            RewindingSmoothNotSupported.ButtonPlay.SmallImage = SmallImage.PLAY_BACKWARD;
            RewindingSmoothNotSupported.ButtonPlay.MediumImage = MediumImage.PLAY_BACKWARD;
        }


        /// <summary>
        /// Disables fast forward, slow motion, play, looping and jump forward. Reverse and jump
        /// back are left untouched, unlike Invalid, which also disables those two and go-live.
        /// </summary>
        private static void SetupWaitingForRecordedVideo()
        {
            WaitingForRecordedVideo.ButtonFastForward.Enabled = false;
            WaitingForRecordedVideo.ButtonSlowMotion.Enabled = false;
            WaitingForRecordedVideo.ButtonPlay.Tooltip = TLanguage.GetString(1249);
            WaitingForRecordedVideo.ButtonPlay.SmallImage = SmallImage.PLAY_BACKWARD;
            WaitingForRecordedVideo.ButtonPlay.MediumImage = MediumImage.PLAY_BACKWARD;
            WaitingForRecordedVideo.ButtonPlay.Enabled = false;
            WaitingForRecordedVideo.ButtonLooping.Enabled = false;
            WaitingForRecordedVideo.ButtonJumpForward.Enabled = false;
        }


        /// <summary>
        /// Turns off both direction buttons but leaves play's enabled flag alone, unlike Invalid
        /// and WaitingForRecordedVideo, which disable play as well.
        /// </summary>
        private static void SetupStopped()
        {
            Stopped.ButtonFastForward.Enabled = false;
            Stopped.ButtonReverse.Enabled = false;
            Stopped.ButtonPlay.Tooltip = TLanguage.GetString(1249);
            Stopped.ButtonPlay.SmallImage = SmallImage.PLAY_BACKWARD;
            Stopped.ButtonPlay.MediumImage = MediumImage.PLAY_BACKWARD;
        }


        /// <summary>
        /// Makes the same three play-button writes as SetupFastRewinding and changes no enabled
        /// flag, so pause-related buttons are not disabled by this method.
        /// </summary>
        private static void SetupRewindingPauseNotSupported()
        {
            RewindingPauseNotSupported.ButtonPlay.Tooltip = TLanguage.GetString(1249);
            RewindingPauseNotSupported.ButtonPlay.SmallImage = SmallImage.PLAY_BACKWARD;
            RewindingPauseNotSupported.ButtonPlay.MediumImage = MediumImage.PLAY_BACKWARD;
        }
    }
}
