/*
 * MultiKeyBinding only accepts a MultiKeyGesture. That gesture matches keys pressed in a set order
 * with at most one second between consecutive keys, and checks modifiers only on the first key.
 * Progress is held in keyIndex and a stopwatch inside the gesture, so one instance tracks one
 * sequence at a time across every element it is used on.
 */
namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    using System;
    using System.Diagnostics;
    using System.Windows.Input;

    public class MultiKeyBinding : InputBinding
    {
        public override InputGesture Gesture
        {
            get => base.Gesture;
            set
            {
                if (value is not MultiKeyGesture)
                {
                    // Any other gesture, including null, throws.
                    throw new ArgumentException("Not a MultiKeyGesture", "value");
                }

                base.Gesture = value;
            }
        }
    }

    public class MultiKeyGesture : KeyGesture
    {
        private readonly Key[] Keys;

        private readonly TimeSpan delayBetweenKeys;

        private readonly Stopwatch stopWatch;

        private int keyIndex;

        public MultiKeyGesture(ModifierKeys modifiers, params Key[] keys)
            : base(Key.F1, modifiers)
        {
            Keys = keys;
            delayBetweenKeys = TimeSpan.FromSeconds(1);
            stopWatch = Stopwatch.StartNew();
        }

        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            if (inputEventArgs is not KeyEventArgs keyEventArgs)
            {
                return false;
            }

            Key key = keyEventArgs.Key;

            if (keyIndex == 0)
            {
                stopWatch.Restart();
            }
            // Modifiers are only compared on the first key, so later keys may be pressed with or
            // without them.
            bool modifiersMismatch = keyIndex == 0 && keyEventArgs.KeyboardDevice.Modifiers != Modifiers;
            if (modifiersMismatch)
            {
                return false;
            }
            // Example with keys A then B. A at t=0 sets keyIndex to 1 and restarts the timer. B at
            // 0.5 s matches and returns true. B at 1.5 s resets keyIndex and returns false.
            if (stopWatch.Elapsed > delayBetweenKeys)
            {
                keyIndex = 0;
                return false;
            }
            // A wrong key resets progress and is not tried as the start of a new sequence. With an
            // empty Keys array, nothing ever matches.
            if (keyIndex >= Keys.Length || Keys[keyIndex] != key)
            {
                keyIndex = 0;
                return false;
            }
            if (keyIndex != Keys.Length - 1)
            {
                keyIndex++;
                stopWatch.Restart();
                return false;
            }
            keyIndex = 0;
            return true;
        }
    }
}
