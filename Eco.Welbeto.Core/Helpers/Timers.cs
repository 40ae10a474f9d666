/*
 * Predicates that tell a timer loop whether any registered timer needs initializing, ticking,
 * triggering or resetting, plus a reflection pass that marks every timer class as enabled. Each
 * predicate takes a concurrent dictionary keyed by timer objects (the string values are not read
 * here) and returns false for a null or empty dictionary, skipping null keys. Schedulable checks
 * compare each timer's Hour and Minutes with Timezones.GetCurrentTime(), so they follow the
 * configured override timezone. IsGlobalEnabled reads the flags that PopulateTimedTypesEnableLists
 * fills.
 */
using System.Collections.Concurrent;
using Eco.Welbeto.Interfaces;
using Eco.Shared.Utils;

namespace Eco.Welbeto.Helpers
{
    public class Timers
    {
        public static bool NeedsInit
        (
            ConcurrentDictionary<IWelbetoTickable, string> tickables
        )
        {
            // True as soon as one active tickable has not been initialized yet.
            return tickables != null && !tickables.IsEmpty == true && tickables.Any
            (
                i => i.Key != null && i.Key.IsActive == true && i.Key.IsInitialized == false
            );
        }
        public static bool NeedsInit
        (
            ConcurrentDictionary<IWelbetoSchedulable, string> schedulables
        )
        {
            return schedulables != null && !schedulables.IsEmpty == true && schedulables.Any
            (
                i => i.Key != null && i.Key.IsActive == true && i.Key.IsInitialized == false
            );
        }
        public static bool NeedsReset
        (
            ConcurrentDictionary<IWelbetoSchedulable, string> schedulables
        )
        {
            // A triggering schedulable needs a reset once the clock has left its scheduled minute;
            // for a timer set to 14:30, the time 14:31 differs in Minute, so this returns true.
            return schedulables != null && !schedulables.IsEmpty == true && schedulables.Any
            (
                i => i.Key != null 
                && i.Key.IsTriggering == true
                && (Timezones.GetCurrentTime().Value.Hour != i.Key.Hour
                || Timezones.GetCurrentTime().Value.Minute != i.Key.Minutes)
            );
        }
        public static bool NeedsTick
        (
            ConcurrentDictionary<IWelbetoTickable, string> tickables
        )
        {
            return tickables != null && !tickables.IsEmpty == true && tickables.Any
            (
                t => t.Key != null 
                && t.Key.IsActive == true 
                && t.Key.IsInitialized == true 
            );
        }
        public static bool NeedsTrigger
        (
            ConcurrentDictionary<IWelbetoTickable, string> tickables
        )
        {
            // TimeLeft is a countdown, read as milliseconds by TimersDisplay, so zero or below
            // means the countdown has run out.
            return tickables != null && !tickables.IsEmpty == true && tickables.Any
            (
                t => t.Key != null
                && t.Key.IsActive == true
                && t.Key.IsInitialized == true
                && t.Key.TimeLeft <= 0.0f
            );
        }

        public static bool NeedsTrigger
        (
            ConcurrentDictionary<IWelbetoSchedulable, string> schedulables
        )
        {
            // Passes only during second 0 of the scheduled hour and minute: a 14:30 timer matches
            // at 14:30:00 but not at 14:30:01. The current time is read separately for each
            // comparison.
            return schedulables != null && !schedulables.IsEmpty == true && schedulables.Any
            (
                t => t.Key != null
                && t.Key.IsActive == true
                && t.Key.IsInitialized == true
                && t.Key.Hour.Equals(Timezones.GetCurrentTime().Value.Hour)
                && t.Key.Minutes.Equals(Timezones.GetCurrentTime().Value.Minute)
                && Timezones.GetCurrentTime().Value.Second.Equals(0)
            );
        }

        public static bool NeedsTick
        (
            ConcurrentDictionary<IWelbetoSchedulable, string> schedulables
        )
        {
            // Schedulables that are already triggering are left out, so only idle initialized
            // timers count as needing a tick.
            return schedulables != null && !schedulables.IsEmpty == true && schedulables.Any
            (
                t => t.Key != null
                && t.Key.IsActive == true
                && t.Key.IsInitialized == true
                && t.Key.IsTriggering == false
            );
        }

        public static bool IsGlobalEnabled
        (
            string name
        )
        {
            // A name that was never registered leaves result at its default of false, so unknown
            // types read as disabled.
            TimerManager.InterfacesEnabled.TryGetValue(name, out bool result);

            return result;
        }

        internal static void PopulateTimedTypesEnableLists()
        {
            Type schedulable = typeof(IWelbetoSchedulable);

            // Scans every type in every loaded assembly; IsAssignableFrom also matches the
            // interface itself, which the IsClass filter removes.
            var iSchedulableFoundTypes = AppDomain.CurrentDomain.GetAssemblies().SelectMany
            (
                assembly => assembly.GetTypes()
            ).Where
            (
                type => schedulable.IsAssignableFrom(type) 
                && type.IsClass == true
            );

            if (iSchedulableFoundTypes != null && iSchedulableFoundTypes.Any() == true)
            {
                iSchedulableFoundTypes.ForEach
                (x =>
                { 
                    // TryAdd keeps an existing entry, so a flag already stored under this FullName
                    // is not reset to true, and a class implementing both interfaces gets a single
                    // entry.
                    TimerManager.InterfacesEnabled.TryAdd
                    (
                        x.FullName, 
                        true
                    );
                });
            }

            Type tickable = typeof(IWelbetoTickable);

            var iTickableFoundTypes = AppDomain.CurrentDomain.GetAssemblies().SelectMany
            (
                assembly => assembly.GetTypes()
            ).Where
            (
                type => tickable.IsAssignableFrom(type) 
                && type.IsClass == true
            );

            if (iTickableFoundTypes != null && iTickableFoundTypes.Any() == true)
            {
                iTickableFoundTypes.ForEach
                (x =>
                {
                    TimerManager.InterfacesEnabled.TryAdd
                    (
                        x.FullName,
                        true
                    );
                });
            }
        }
    }
}
