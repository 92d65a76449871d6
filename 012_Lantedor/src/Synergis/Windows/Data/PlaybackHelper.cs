/*
 * Maps video playback steps to signed rate multipliers and back, sorts a rate into ranges such as
 * fast, slow or reverse, and finds the next faster step in either direction. A negative rate means
 * reverse, 0 means stopped and a fraction means slow motion. Every classifier compares against
 * ConvertEnumValueToSpeed, so its table is the one place the numbers live. The stepping methods
 * rely on the enum's declared order: reverse steps are 1 to 9 from fastest to slowest, NotPlaying
 * is 10, forward steps are 11 to 19, and the slow-motion steps follow from 20.
 */
namespace Lantedor.Synergis.Windows.Data
{
    /// <summary>
    /// Helper which helps with everything related to playback speeds
    /// </summary>
    public static class PlaybackHelper
    {
        /// <summary>
        /// Converts the eplayback enum.
        /// </summary>
        /// <param name="speed">The playback speed.</param>
        /// <returns>The speed value</returns>
        public static double ConvertEnumValueToSpeed(ePlaybackSpeed speed)
        {
            // Each step maps to its multiplier. The thirds are rounded to ±0.333, and scaling by
            // 100 in ConvertSpeedToEnumValue still truncates them to ±33, so the round trip holds.
            switch (speed)
            {
                case ePlaybackSpeed.Forward1x:
                    return 1;
                case ePlaybackSpeed.Forward2x:
                    return 2;
                case ePlaybackSpeed.Forward4x:
                    return 4;
                case ePlaybackSpeed.Forward6x:
                    return 6;
                case ePlaybackSpeed.Forward8x:
                    return 8;
                case ePlaybackSpeed.Forward10x:
                    return 10;
                case ePlaybackSpeed.Forward20x:
                    return 20;
                case ePlaybackSpeed.Forward40x:
                    return 40;
                case ePlaybackSpeed.Forward100x:
                    return 100;
                // NotPlaying maps to 0, the boundary that IsForward and IsRewind compare against.
                case ePlaybackSpeed.NotPlaying:
                    return 0;
                case ePlaybackSpeed.Reverse1x:
                    return -1;
                case ePlaybackSpeed.Reverse2x:
                    return -2;
                case ePlaybackSpeed.Reverse4x:
                    return -4;
                case ePlaybackSpeed.Reverse6x:
                    return -6;
                case ePlaybackSpeed.Reverse8x:
                    return -8;
                case ePlaybackSpeed.Reverse10x:
                    return -10;
                case ePlaybackSpeed.Reverse20x:
                    return -20;
                case ePlaybackSpeed.Reverse40x:
                    return -40;
                case ePlaybackSpeed.Reverse100x:
                    return -100;
                // Slow reverse steps are negative fractions between -1 and 0, which is the range
                // IsReverseSlowMotion accepts.
                case ePlaybackSpeed.SlowReverse1by8x:
                    return -0.125;
                case ePlaybackSpeed.SlowReverse1by4x:
                    return -0.25;
                case ePlaybackSpeed.SlowReverse1by3x:
                    return -0.333;
                case ePlaybackSpeed.SlowReverse1by2x:
                    return -0.5;
                case ePlaybackSpeed.SlowForward1by8x:
                    return 0.125;
                case ePlaybackSpeed.SlowForward1by4x:
                    return 0.25;
                case ePlaybackSpeed.SlowForward1by3x:
                    return 0.333;
                case ePlaybackSpeed.SlowForward1by2x:
                    return 0.5;
            }

            // Any value with no case falls back to 1, the normal-play rate. This covers 0 and any
            // number cast to the enum outside the declared members.
            return 1;
        }

        /// <summary>Converts the speed value to an enum value.</summary>
        /// <param name="speed">The speed value.</param>
        /// <returns>The play back speed value</returns>
        public static ePlaybackSpeed ConvertSpeedToEnumValue(double speed)
        {
            // Scales to hundredths and truncates toward zero so fractional rates can be matched as
            // int cases: 0.125 gives 12.5 and then 12, -0.125 gives -12, and 0.333 gives 33.
            switch ((int)(speed * 100))
            {
                case 12:
                    return ePlaybackSpeed.SlowForward1by8x;
                case 25:
                    return ePlaybackSpeed.SlowForward1by4x;
                case 33:
                    return ePlaybackSpeed.SlowForward1by3x;
                case 50:
                    return ePlaybackSpeed.SlowForward1by2x;
                case 100:
                    return ePlaybackSpeed.Forward1x;
                case 200:
                    return ePlaybackSpeed.Forward2x;
                case 400:
                    return ePlaybackSpeed.Forward4x;
                case 600:
                    return ePlaybackSpeed.Forward6x;
                case 800:
                    return ePlaybackSpeed.Forward8x;
                case 1000:
                    return ePlaybackSpeed.Forward10x;
                case 2000:
                    return ePlaybackSpeed.Forward20x;
                case 4000:
                    return ePlaybackSpeed.Forward40x;
                case 10000:
                    return ePlaybackSpeed.Forward100x;
                // Any rate whose size is below 0.01 also lands here, because truncation turns
                // 0.009 into 0.
                case 0:
                    return ePlaybackSpeed.NotPlaying;
                case -12:
                    return ePlaybackSpeed.SlowReverse1by8x;
                case -25:
                    return ePlaybackSpeed.SlowReverse1by4x;
                case -33:
                    return ePlaybackSpeed.SlowReverse1by3x;
                case -50:
                    return ePlaybackSpeed.SlowReverse1by2x;
                case -100:
                    return ePlaybackSpeed.Reverse1x;
                case -200:
                    return ePlaybackSpeed.Reverse2x;
                case -400:
                    return ePlaybackSpeed.Reverse4x;
                case -600:
                    return ePlaybackSpeed.Reverse6x;
                case -800:
                    return ePlaybackSpeed.Reverse8x;
                case -1000:
                    return ePlaybackSpeed.Reverse10x;
                case -2000:
                    return ePlaybackSpeed.Reverse20x;
                case -4000:
                    return ePlaybackSpeed.Reverse40x;
                case -10000:
                    return ePlaybackSpeed.Reverse100x;
            }

            // A rate that matches no step, such as 3 (300) or 150, falls back to Forward1x. That
            // is the same result a real 1x rate gives, and IsSupportedSpeed tells the two apart.
            return ePlaybackSpeed.Forward1x;
        }

        /// <summary>
        /// Determines whether is playing forward a maximum speed.
        /// </summary>
        /// <param name="speed">The speed.</param>
        /// <returns>
        ///   <c>true</c> if [is playing forward maximum speed] [the specified speed]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsPlayingForwardMaxSpeed(double speed)
        {
            // Uses exact equality with 100, so 99.9 and 150 are not treated as the maximum.
            return speed == ConvertEnumValueToSpeed(ePlaybackSpeed.Forward100x);
        }

        /// <summary>
        /// Determines whether is reverse a maximum speed.
        /// </summary>
        /// <param name="speed">The speed.</param>
        /// <returns>
        ///   <c>true</c> if [is reverse maximum speed] [the specified speed]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsReverseMaxSpeed(double speed)
        {
            // True only for exactly -100.
            return speed == ConvertEnumValueToSpeed(ePlaybackSpeed.Reverse100x);
        }

        /// <summary>
        /// Determines whether is slow motion a maximum speed.
        /// </summary>
        /// <param name="speed">The speed.</param>
        /// <returns>
        ///   <c>true</c> if [is slow motion maximum speed] [the specified speed]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSlowMotionMaxSpeed(double speed)
        {
            // Compares with 0.5, the fastest forward slow-motion step.
            return speed == ConvertEnumValueToSpeed(ePlaybackSpeed.SlowForward1by2x);
        }

        /// <summary>
        /// Determines whether is slow motion a reverse maximum speed.
        /// </summary>
        /// <param name="speed">The speed.</param>
        /// <returns>
        ///   <c>true</c> if [is slow motion reverse maximum speed] [the specified speed]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSlowMotionReverseMaxSpeed(double speed)
        {
            // Compares with -0.5, the fastest reverse slow-motion step.
            return speed == ConvertEnumValueToSpeed(ePlaybackSpeed.SlowReverse1by2x);
        }

        /// <summary>
        /// Determines whether is fast forward speed.
        /// </summary>
        /// <param name="speed">The speed.</param>
        /// <returns>
        ///   <c>true</c> if [is fast forward] [the specified speed]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsFastForward(double speed)
        {
            // Strictly above 1, so normal play is not fast forward, while 2 and any larger rate
            // are, whether listed or not.
            return speed > ConvertEnumValueToSpeed(ePlaybackSpeed.Forward1x);
        }

        /// <summary>
        /// Determines whether is fast reverse speed.
        /// </summary>
        /// <param name="speed">The speed.</param>
        /// <returns>
        ///   <c>true</c> if [is fast reverse] [the specified speed]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsFastReverse(double speed)
        {
            // Strictly below -1, so -1 is plain reverse and -1.5 already counts as fast reverse.
            return speed < ConvertEnumValueToSpeed(ePlaybackSpeed.Reverse1x);
        }

        /// <summary>
        /// Determines whether is forward speed.
        /// </summary>
        /// <param name="speed">The speed.</param>
        /// <returns>
        ///   <c>true</c> if [is forward] [the specified speed]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsForward(double speed)
        {
            // Any positive rate counts as forward, slow motion included; 0 does not.
            return speed > ConvertEnumValueToSpeed(ePlaybackSpeed.NotPlaying);
        }

        /// <summary>
        /// Determines whether is forward slow motion speed.
        /// </summary>
        /// <param name="speed">The speed.</param>
        /// <returns>
        ///   <c>true</c> if [is forward slow motion] [the specified speed]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsForwardSlowMotion(double speed)
        {
            // Open interval (0, 1): 0.5 is forward slow motion, while 1 and 0 are not.
            return speed > ConvertEnumValueToSpeed(ePlaybackSpeed.NotPlaying) && speed < ConvertEnumValueToSpeed(ePlaybackSpeed.Forward1x);
        }

        /// <summary>
        /// Determines whether is key frame only speed.
        /// </summary>
        /// <param name="speed">The speed.</param>
        /// <returns>
        ///   <c>true</c> if [is key frame only] [the specified speed]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsKeyFrameOnly(double speed)
        {
            // Outside [-4, 4]: 4x and -4x still return false, while 6x and -6x return true.
            return speed < ConvertEnumValueToSpeed(ePlaybackSpeed.Reverse4x) || speed > ConvertEnumValueToSpeed(ePlaybackSpeed.Forward4x);
        }

        /// <summary>
        /// Determines whether playing normally at 1x.
        /// </summary>
        /// <param name="speed">The speed.</param>
        /// <returns>
        ///   <c>true</c> if [is playing normally] [the specified speed]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsPlayingNormally(double speed)
        {
            // Exact match with 1.
            return speed == ConvertEnumValueToSpeed(ePlaybackSpeed.Forward1x);
        }

        /// <summary>
        /// Determines whether is reverse slow motion speed.
        /// </summary>
        /// <param name="speed">The speed.</param>
        /// <returns>
        ///   <c>true</c> if [is reverse slow motion] [the specified speed]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsReverseSlowMotion(double speed)
        {
            // Open interval (-1, 0): -0.5 qualifies, while -1 and 0 do not.
            return speed > ConvertEnumValueToSpeed(ePlaybackSpeed.Reverse1x) && speed < ConvertEnumValueToSpeed(ePlaybackSpeed.NotPlaying);
        }

        /// <summary>
        /// Determines whether is rewind speed.
        /// </summary>
        /// <param name="speed">The speed.</param>
        /// <returns>
        ///   <c>true</c> if [is rewind] [the specified speed]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsRewind(double speed)
        {
            // Any negative rate, whether slow or fast.
            return speed < ConvertEnumValueToSpeed(ePlaybackSpeed.NotPlaying);
        }

        /// <summary>
        /// Determines whether [is slow motion] [the specified speed].
        /// </summary>
        /// <param name="speed">The speed.</param>
        /// <returns>
        ///   <c>true</c> if [is slow motion] [the specified speed]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSlowMotion(double speed)
        {
            // Open interval (-1, 1) with only the bounds checked, so 0 returns true, as do ±0.5.
            return speed > ConvertEnumValueToSpeed(ePlaybackSpeed.Reverse1x) && speed < ConvertEnumValueToSpeed(ePlaybackSpeed.Forward1x);
        }

        /// <summary>
        /// Determines whether is supported speed.
        /// </summary>
        /// <param name="speed">The speed.</param>
        /// <returns>
        ///   <c>true</c> if [is supported speed] [the specified speed]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSupportedSpeed(double speed)
        {
            // A rate is supported when it converts to a step other than the Forward1x fallback, or
            // when its truncated hundredths are 100, which lets a real 1x rate through. For
            // example, 0.5 and 1 give true, and 1.5 and 3 give false.
            return ConvertSpeedToEnumValue(speed) != ePlaybackSpeed.Forward1x || (int)(speed * 100) == 100;
        }

        /// <summary>
        /// Gets the next reverse speed.
        /// </summary>
        /// <param name="speed">The speed.</param>
        /// <returns>The next faster reverse speed.</returns>
        /// <remarks>Will return the next faster if current speed is in between two speed.</remarks>
        public static ePlaybackSpeed GetNextReverseSpeed(double speed)
        {
            // Any rate above -1, including 0 and forward rates, starts reverse play at Reverse1x.
            if (speed > ConvertEnumValueToSpeed(ePlaybackSpeed.Reverse1x))
            {
                return ePlaybackSpeed.Reverse1x;
            }
            else
            {
                var newSpeed = ePlaybackSpeed.Reverse1x;
                
                // Walks from Reverse1x (9) toward Reverse100x (1) until it reaches a step faster
                // in reverse than the current rate. For -4, the steps -1, -2 and -4 are all >= -4,
                // so the walk stops at Reverse6x. A rate of -5 also gives Reverse6x, and -100 or
                // below stops at Reverse100x because of the bound.
                while (ConvertEnumValueToSpeed(newSpeed) >= speed && newSpeed > ePlaybackSpeed.Reverse100x)
                {
                    // Decrementing reaches the next faster reverse step only because the reverse
                    // members are declared fastest first, with no slow-motion members among them.
                    newSpeed--;
                }

                return newSpeed;                
            }
        }

        /// <summary>
        /// Gets the next forward speed.
        /// </summary>
        /// <param name="speed">The speed.</param>
        /// <returns>The next faster forward speed.</returns>
        /// <remarks>Will return the next faster if current speed is in between two speed.</remarks>
        public static ePlaybackSpeed GetNextForwardSpeed(double speed)
        {
            // Any rate below 1, including reverse, stopped and slow forward rates, restarts at
            // Forward1x.
            if (speed < ConvertEnumValueToSpeed(ePlaybackSpeed.Forward1x))
            {
                return ePlaybackSpeed.Forward1x;
            }
            else
            {
                var newSpeed = ePlaybackSpeed.Forward1x;

                // Walks from Forward1x (11) up toward Forward100x (19) while the step is not
                // faster than the current rate. For 4 it passes 1, 2 and 4 and stops at Forward6x;
                // 5 also gives Forward6x; 100 or more stays at Forward100x.
                while (ConvertEnumValueToSpeed(newSpeed) <= speed && newSpeed < ePlaybackSpeed.Forward100x)
                {
                    // The loop stops at Forward100x, so the slow-motion members declared after it
                    // are never reached by incrementing.
                    newSpeed++;
                }

                return newSpeed;                
            }
        }

        /// <summary>
        /// Play back speed enum
        /// </summary>
        public enum ePlaybackSpeed
        {
            /// <summary>
            /// Reverse 100x
            /// </summary>
            Reverse100x = 1,

            /// <summary>
            /// Reverse 40x
            /// </summary>
            Reverse40x,

            /// <summary>
            /// Reverse 20x
            /// </summary>
            Reverse20x,

            /// <summary>
            /// Reverse 10x
            /// </summary>
            Reverse10x,

            /// <summary>
            /// Reverse 8x
            /// </summary>
            Reverse8x,

            /// <summary>
            /// Reverse 6x
            /// </summary>
            Reverse6x,

            /// <summary>
            /// Reverse 4x
            /// </summary>
            Reverse4x,

            /// <summary>
            /// Reverse 2x
            /// </summary>
            Reverse2x,

            /// <summary>
            /// Reverse 1x
            /// </summary>
            Reverse1x,

            /// <summary>
            /// Stopped
            /// </summary>
            NotPlaying,

            /// <summary>
            /// Forward 1x
            /// </summary>
            Forward1x,

            /// <summary>
            /// Forward 2x
            /// </summary>
            Forward2x,

            /// <summary>
            /// Forward 4x
            /// </summary>
            Forward4x,

            /// <summary>
            /// Forward 6x
            /// </summary>
            Forward6x,

            /// <summary>
            /// Forward 8x
            /// </summary>
            Forward8x,

            /// <summary>
            /// Forward 10x
            /// </summary>
            Forward10x,

            /// <summary>
            /// Forward 20x
            /// </summary>
            Forward20x,

            /// <summary>
            /// Forward 40x
            /// </summary>
            Forward40x,

            /// <summary>
            /// Forward 100x
            /// </summary>
            Forward100x,

            /// <summary>
            /// Slow reverse 1/2x
            /// </summary>
            SlowReverse1by2x,

            /// <summary>
            /// Slow reverse 1/3x
            /// </summary>
            SlowReverse1by3x,

            /// <summary>
            /// Slow reverse 1/4x
            /// </summary>
            SlowReverse1by4x,

            /// <summary>
            /// Slow reverse 1/8x
            /// </summary>
            SlowReverse1by8x,

            /// <summary>
            /// Slow forward 1/8x
            /// </summary>
            SlowForward1by8x,

            /// <summary>
            /// Slow forward 1/4x
            /// </summary>
            SlowForward1by4x,

            /// <summary>
            /// Slow forward 1/3x
            /// </summary>
            SlowForward1by3x,

            /// <summary>
            /// Slow forward 1/2x
            /// </summary>
            SlowForward1by2x,
        }
    }
}
