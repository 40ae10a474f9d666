/*
 * Runs clock-based schedulables held as keys of the shared TimerManager.Schedulables collection
 * against the current timezone time. Each routine call may initialize active ones, tick them,
 * release their triggering latch once the clock leaves their hour and minute, and then fire those
 * whose hour and minute match now. Each phase runs only when its Helpers.Timers check on the
 * collection passes. Every phase skips null entries and types not globally enabled.
 */
using Eco.Gameplay.Players;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.Interfaces;
using System.Collections.Concurrent;

namespace Eco.Welbeto.Timers
{
    public class Schedulables
    {
        public static void SchedulablesRoutine()
        {
            // Read once so the reset and trigger phases compare against the same instant.
            DateTime now = (DateTime)Timezones.GetCurrentTime();

            if (Helpers.Timers.NeedsInit(TimerManager.Schedulables))
                SchedulablesInitialize();

            if (Helpers.Timers.NeedsTick(TimerManager.Schedulables))
                SchedulablesTick();

            if (Helpers.Timers.NeedsReset(TimerManager.Schedulables))
                SchedulablesReset(now);

            if (Helpers.Timers.NeedsTrigger(TimerManager.Schedulables))
                SchedulablesTrigger(now);
        }

        private static void SchedulablesInitialize()
        {
            foreach (IWelbetoSchedulable Schedulable in TimerManager.Schedulables.Keys)
            {
                if (Schedulable == null || !Helpers.Timers.IsGlobalEnabled(Schedulable.GetType().FullName))
                    continue;

                if (Schedulable.IsActive && !Schedulable.IsInitialized)
                {
                    Schedulable.IsActive = true;
                    // The flag is set before Initializer runs, so an exception thrown by it still
                    // leaves the schedulable marked initialized and it is not retried.
                    Schedulable.IsInitialized = true;
                    Schedulable.Initializer();
                }
            }
        }

        private static void SchedulablesTick()
        {
            foreach (IWelbetoSchedulable Schedulable in TimerManager.Schedulables.Keys)
            {
                if (Schedulable == null || !Helpers.Timers.IsGlobalEnabled(Schedulable.GetType().FullName))
                    continue;

                // Ticking pauses while a schedulable is latched during its trigger minute.
                if (Schedulable.IsActive && Schedulable.IsInitialized && !Schedulable.IsTriggering)
                {
                    Schedulable.Ticker();
                }
            }
        }

        private static void SchedulablesReset(DateTime now)
        {
            foreach (IWelbetoSchedulable Schedulable in TimerManager.Schedulables.Keys)
            {
                if (Schedulable == null || !Helpers.Timers.IsGlobalEnabled(Schedulable.GetType().FullName))
                    continue;

                // The latch is released only after the clock moves off the scheduled time: one set
                // for 14:30 stays latched through 14:30 and is released at 14:31.
                if (Schedulable.IsTriggering && (now.Hour != Schedulable.Hour || now.Minute != Schedulable.Minutes))
                {
                    Schedulable.IsTriggering = false;
                }
            }
        }

        private static void SchedulablesTrigger(DateTime now)
        {
            foreach (IWelbetoSchedulable Schedulable in TimerManager.Schedulables.Keys)
            {
                if (Schedulable == null || !Helpers.Timers.IsGlobalEnabled(Schedulable.GetType().FullName))
                    continue;

                // Only hour and minute are compared, so a schedulable fires once per day at that
                // time. IsTriggering stops repeat firing on later calls within the same minute.
                if (Schedulable.IsActive && Schedulable.IsInitialized && Schedulable.Hour.Equals(now.Hour) && Schedulable.Minutes.Equals(now.Minute) && !Schedulable.IsTriggering)
                {
                    // Latched before Triggerer runs, so an exception from it does not cause a
                    // retry within the same minute.
                    Schedulable.IsTriggering = true;
                    Schedulable.Triggerer();
                }
            }
        }
    }
}
