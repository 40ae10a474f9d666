/*
 * Drives countdown timers held as keys of TimerManager.Tickables. Each routine call may initialize
 * active tickables, then subtract 1000 from TimeLeft of each initialized, active one and call its
 * Ticker. It then fires Triggerer for any whose TimeLeft is at or below zero. Each phase is gated
 * by a Helpers.Timers check on the collection, and null entries and types not globally enabled are
 * skipped. The routine also counts down the shared TimerManager.MinuteUpdateTimer.
 */
using Eco.Gameplay.Players;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.Interfaces;
using System.Collections.Concurrent;

namespace Eco.Welbeto.Timers
{
    public class Tickables
    {
        public static void TickablesRoutine()
        {
            if (Helpers.Timers.NeedsInit(TimerManager.Tickables))
                TickablesInitialize();

            if (Helpers.Timers.NeedsTick(TimerManager.Tickables))
                TickablesTick();

            if (Helpers.Timers.NeedsTrigger(TimerManager.Tickables))
                TickablesTrigger();

            // When the counter is at 0, a call leaves it at -1. The next call resets it to 60 and
            // decrements it to 59, so one cycle spans 61 calls.
            if (TimerManager.MinuteUpdateTimer < 0)
                TimerManager.MinuteUpdateTimer = 60;
            TimerManager.MinuteUpdateTimer--;
        }

        private static void TickablesInitialize()
        {
            foreach (IWelbetoTickable Tickable in TimerManager.Tickables.Keys)
            {
                if (Tickable == null || !Helpers.Timers.IsGlobalEnabled(Tickable.GetType().FullName))
                    continue;

                if (!Tickable.IsInitialized && Tickable.IsActive)
                {
                    // Marked before Initializer runs, so a throwing initializer is not retried.
                    Tickable.IsInitialized = true;
                    Tickable.Initializer();
                }
            }
        }

        private static void TickablesTick()
        {
            foreach (IWelbetoTickable Tickable in TimerManager.Tickables.Keys)
            {
                if (Tickable == null || !Helpers.Timers.IsGlobalEnabled(Tickable.GetType().FullName))
                    continue;

                if (Tickable.IsInitialized && Tickable.IsActive)
                {
                    // Tick runs before trigger in the same call: a TimeLeft of 5000 reaches 0 on
                    // the fifth call and fires in that call.
                    Tickable.TimeLeft -= 1000f;
                    Tickable.Ticker();
                }
            }
        }

        private static void TickablesTrigger()
        {
            foreach (IWelbetoTickable Tickable in TimerManager.Tickables.Keys)
            {
                if (Tickable == null || !Helpers.Timers.IsGlobalEnabled(Tickable.GetType().FullName))
                    continue;

                if (Tickable.IsActive && Tickable.IsInitialized && Tickable.TimeLeft <= 0)
                {
                    // After clamping, the next tick takes TimeLeft to -1000. Unless Triggerer or
                    // other code resets it, it fires again on every call while active.
                    Tickable.TimeLeft = 0;
                    Tickable.Triggerer();
                }
            }
        }
    }
}
