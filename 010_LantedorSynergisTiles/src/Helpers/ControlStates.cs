/*
 * Bundles the nine playback buttons' states and gives them their starting look. Each constructor
 * creates one ControlState per button, named after the matching private enum member, and then
 * calls Initialize. Initialize sets each button's visibility, small icon and a tooltip fetched
 * from TLanguage by numeric string id. The button properties have private setters, so the state
 * objects are fixed for the instance's life, and callers change buttons through those objects'
 * properties.
 */
using System.Reflection;
using System.Windows;
using Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Synergis.Tiles.Helpers
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class ControlStates
    {
        private string Name { get; set; }

        public ControlState ButtonFastForward { get; private set; }

        public ControlState ButtonGoLive { get; private set; }

        public ControlState ButtonJumpBack { get; private set; }

        public ControlState ButtonJumpForward { get; private set; }

        public ControlState ButtonLooping { get; private set; }

        public ControlState ButtonPlay { get; private set; }

        public ControlState ButtonRecord { get; private set; }

        public ControlState ButtonReverse { get; private set; }

        public ControlState ButtonSlowMotion { get; private set; }

        /// <summary>
        /// Supplies the name given to each ControlState.
        /// </summary>
        private enum ePlaybackControl
        {
            ButtonPlay,
            ButtonFastForward,
            ButtonReverse,
            ButtonSlowMotion,
            ButtonLooping,
            ButtonJumpBack,
            ButtonJumpForward,
            ButtonGoLive,
            ButtonRecord,
        }

        public ControlStates(string name)
        {
            Name = name;

            ButtonPlay = new ControlState(ePlaybackControl.ButtonPlay.ToString());
            ButtonFastForward = new ControlState(ePlaybackControl.ButtonFastForward.ToString());
            ButtonReverse = new ControlState(ePlaybackControl.ButtonReverse.ToString());
            ButtonSlowMotion = new ControlState(ePlaybackControl.ButtonSlowMotion.ToString());
            ButtonLooping = new ControlState(ePlaybackControl.ButtonLooping.ToString());
            ButtonJumpBack = new ControlState(ePlaybackControl.ButtonJumpBack.ToString());
            ButtonJumpForward = new ControlState(ePlaybackControl.ButtonJumpForward.ToString());
            ButtonGoLive = new ControlState(ePlaybackControl.ButtonGoLive.ToString());
            ButtonRecord = new ControlState(ePlaybackControl.ButtonRecord.ToString());

            // Called last because it writes into the states created just above.
            Initialize();
        }

        public ControlStates()
        {
            Name = "";

            ButtonPlay = new ControlState(ePlaybackControl.ButtonPlay.ToString());
            ButtonFastForward = new ControlState(ePlaybackControl.ButtonFastForward.ToString());
            ButtonReverse = new ControlState(ePlaybackControl.ButtonReverse.ToString());
            ButtonSlowMotion = new ControlState(ePlaybackControl.ButtonSlowMotion.ToString());
            ButtonLooping = new ControlState(ePlaybackControl.ButtonLooping.ToString());
            ButtonJumpBack = new ControlState(ePlaybackControl.ButtonJumpBack.ToString());
            ButtonJumpForward = new ControlState(ePlaybackControl.ButtonJumpForward.ToString());
            ButtonGoLive = new ControlState(ePlaybackControl.ButtonGoLive.ToString());
            ButtonRecord = new ControlState(ePlaybackControl.ButtonRecord.ToString());

            Initialize();
        }

        /// <summary>
        /// Calling this again resets only what it sets: visibility, icons, tooltips and Looping's
        /// enabled flag. Checked, Minimum, Maximum and the other buttons' Enabled keep their
        /// values. Record is only collapsed and keeps the zero icon and empty tooltip from its
        /// constructor.
        /// </summary>
        public void Initialize()
        {
            // Go Live
            ButtonGoLive.Visibility = Visibility.Visible;
            ButtonGoLive.SmallImage = SmallImage.GoToLive;
            ButtonGoLive.Tooltip = TLanguage.GetString(3915);

            // Record
            ButtonRecord.Visibility = Visibility.Collapsed;

            // Reverse
            ButtonReverse.Visibility = Visibility.Visible;
            ButtonReverse.SmallImage = SmallImage.Reverse;
            ButtonReverse.Tooltip = TLanguage.GetString(1251);

            // Play
            ButtonPlay.Visibility = Visibility.Visible;
            ButtonPlay.SmallImage = SmallImage.Play;
            // Play is the only button given a medium icon as well as a small one.
            ButtonPlay.MediumImage = MediumImage.Play;
            ButtonPlay.Tooltip = TLanguage.GetString(1250);

            // Fast Forward
            ButtonFastForward.Visibility = Visibility.Visible;
            ButtonFastForward.SmallImage = SmallImage.FastForward;
            ButtonFastForward.Tooltip = TLanguage.GetString(1248);

            // Slow Motion
            ButtonSlowMotion.Visibility = Visibility.Visible;
            ButtonSlowMotion.SmallImage = SmallImage.SlowMotion;
            ButtonSlowMotion.Tooltip = TLanguage.GetString(3310);

            // Looping
            ButtonLooping.Visibility = Visibility.Visible;
            ButtonLooping.SmallImage = SmallImage.Repeat;
            ButtonLooping.Tooltip = TLanguage.GetString(3309);
            // Already true from the ControlState constructor, but setting it here turns Looping
            // back on when Initialize is called again.
            ButtonLooping.Enabled = true;

            // Jump Back
            ButtonJumpBack.Visibility = Visibility.Visible;
            ButtonJumpBack.SmallImage = SmallImage.JumpBack;
            ButtonJumpBack.Tooltip = TLanguage.GetString(7834);

            // Jump Forward
            ButtonJumpForward.Visibility = Visibility.Visible;
            ButtonJumpForward.SmallImage = SmallImage.JumpForward;
            ButtonJumpForward.Tooltip = TLanguage.GetString(7833);
        }
    }
}
