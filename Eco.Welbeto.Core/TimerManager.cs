using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Eco.Welbeto.Helpers;
using Eco.Welbeto.Interfaces;

namespace Eco.Welbeto
{
    /// <summary>
    /// Static registries of schedulables and tickables, keyed by instance with the ModId as value.
    /// Obj must be set before any add or remove, since those raise the events through it.
    /// </summary>
    public sealed class TimerManager
    {
        public static TimerManager Obj { get; internal set; }
        
        /// <summary>
        /// Lookups by title scan every entry, because the key is the instance.
        /// </summary>
        public static ConcurrentDictionary<IWelbetoSchedulable, string> Schedulables { get; internal set; } = new();
        
        public static ConcurrentDictionary<IWelbetoTickable, string> Tickables { get; internal set; } = new();
        
        /// <summary>
        /// This contains the Type and if the Type is enabled or not.
        /// </summary>
        internal static ConcurrentDictionary<string, bool> InterfacesEnabled { get; private set; } = new();
        
        /// <summary>
        /// Sets the Minute Update Timer interval
        /// </summary>
        public static int MinuteUpdateTimer { get; internal set; } = 60;
        
        /// <summary>
        /// Raised by the single add and remove methods and by OnTimeZoneChange; the bulk Remove
        /// methods raise nothing.
        /// </summary>
        public event EventHandler<IWelbetoTickable> OnTickableAddedEvent;
        public event EventHandler<IWelbetoTickable> OnTickableRemovedEvent;
        public event EventHandler<IWelbetoSchedulable> OnSchedulableAddedEvent;
        public event EventHandler<IWelbetoSchedulable> OnSchedulableRemovedEvent;

        /// <summary>
        /// Re-adds every schedulable after a timezone change with IsInitialized cleared, so
        /// NeedsInit reports them again. Added events fire for each, but no removed events fire for
        /// the clearing.
        /// </summary>
        public static void OnTimeZoneChange()
        {
            if (!GetAllSchedulables().Any()) return; // No schedulables found
            // The copy is taken before clearing because it is the only source for re-adding.
            var SchedulableCopy = Schedulables.ToHashSet();
            RemoveSchedulables();
            foreach (var schedulable in SchedulableCopy)
            {
                schedulable.Key.IsInitialized = false;
                if (Schedulables.TryAdd(schedulable.Key, schedulable.Key.ModId))
                {
                    Obj.OnSchedulableAddedEvent?.Invoke(Obj, schedulable.Key);
                }
            }
        }
        
        /// <summary>
        /// Forces the plugin to use the specific timezone.
        /// </summary>
        /// <returns>Timezone selected or host timezone</returns>
        public static TimeZoneInfo SetOverriddenTimezone()
        {
            // A blank ForceTimezone, or one that does not resolve, gives TimeZoneInfo.Local
            // itself, which GetCurrentTime treats as no override.
            if (string.IsNullOrWhiteSpace(WelbetoToolbox.GeneralConfig.ForceTimezone)) return TimeZoneInfo.Local;
            var forceTimezone = Timezones.GetTimeZoneInfo(WelbetoToolbox.GeneralConfig.ForceTimezone.Trim());
            if (forceTimezone != null) return forceTimezone;
            Errors.ErrorConsole(Textual.LocalizeFormat("Selected timezone to force {0} is incorrect, will use host timezone.", WelbetoToolbox.GeneralConfig.ForceTimezone));
            return TimeZoneInfo.Local;
        }

        /// <summary>
        /// Adds a tickable to Manager.
        /// </summary>
        public static void AddTickable<T>(IWelbetoTickable tickable) where T : IWelbetoTickable
        {
            // A duplicate is an entry of exactly type T with the same title, ignoring case, so
            // "Restart" and "restart" clash. The check is against T, not the runtime type of the
            // argument. If the instance is already a key, TryAdd fails and no event is raised.
            // Exceptions are logged, not thrown.
            if (tickable == default) return;
            try
            {
                if (!Tickables.Any(t => tickable.Title.Equals(t.Key.Title, StringComparison.OrdinalIgnoreCase) && t.Key.GetType() == typeof(T)))
                {
                    // Adds tickable to the Tickables register.
                    if (Tickables.TryAdd(tickable, tickable.ModId)) Obj.OnTickableAddedEvent?.Invoke(Obj, tickable);
                    return;
                }
                Errors.ErrorConsoleElementNameExists(tickable.Title);
            }
            catch (Exception e)
            {
                Errors.ErrorConsoleUnableAddTickable(tickable.Title, e.Message);
            }
        }
        
        /// <summary>
        /// Removes specific tickable.
        /// </summary>
        public static void RemoveTickable<T>(string title) where T : IWelbetoTickable
        {
            // Removes the first entry of exactly type T with that title, ignoring case. A missing
            // title is logged.
            if(string.IsNullOrEmpty(title)) return;
            try
            {
                if (HasTickable<T>(title))
                {
                    var indexKey= Tickables.FirstOrDefault(x => x.Key.Title.Equals(title, StringComparison.OrdinalIgnoreCase) && x.Key.GetType() == typeof(T));
                    if (indexKey.Key is { Title: not null } && indexKey.Key.Title != null)
                    {
                        // This TryRemove overload removes only if both key and value still match,
                        // and the event fires only on success.
                        if (Tickables.TryRemove(indexKey)) Obj.OnTickableRemovedEvent?.Invoke(Obj, indexKey.Key);
                    }
                    return;
                }
                Errors.ErrorConsoleElementNameNoExists(title);
            }
            catch (Exception e)
            {
                Textual.WriteLine("Unable to delete " + e.Message + ".");
            }
        }

        /// <summary>
        /// Removes from Tickables T type
        /// </summary>
        public static void RemoveTickables<T>() where T : IWelbetoTickable
        {
            // Only exact type T matches, so subclasses stay. Removing during enumeration is
            // allowed on a ConcurrentDictionary. No events are raised.
            foreach (var tickable in Tickables)
            {
                if (tickable.Key == default) continue;
                if (tickable.Key.GetType() == typeof(T)) Tickables.TryRemove(tickable);
            }
        }
        
        /// <summary>
        /// Removes from Schedulables T type
        /// </summary>
        public static void RemoveSchedulables<T>() where T : IWelbetoSchedulable
        {
            foreach (var schedulable in Schedulables)
            {
                if (schedulable.Key == default) continue;
                if (schedulable.Key.GetType() == typeof(T)) Schedulables.TryRemove(schedulable);
            }
        }
        
        /// <summary>
        /// Removes all from Schedulables
        /// </summary>
        public static void RemoveSchedulables()
        {
            // Clears every entry without raising removed events.
            foreach (var schedulable in Schedulables) Schedulables.TryRemove(schedulable);
        }
        
        /// <summary>
        /// Removes all from Tickables
        /// </summary>
        public static void RemoveTickables()
        {
            foreach (var tickable in Tickables) Tickables.TryRemove(tickable);
        }
        
        /// <summary>
        /// Same rules as RemoveTickable, applied to schedulables.
        /// </summary>
        public static void RemoveSchedulable<T>(string title) where T : IWelbetoSchedulable
        {
            if(string.IsNullOrEmpty(title)) return;
            try
            {
                if (HasSchedulable<T>(title))
                {
                    var indexKey= Schedulables.FirstOrDefault(x => x.Key.Title.Equals(title, StringComparison.OrdinalIgnoreCase) && x.Key.GetType() == typeof(T));
                    if (indexKey.Key is { Title: not null } && indexKey.Key.Title != null)
                    {
                        if (Schedulables.TryRemove(indexKey)) Obj.OnSchedulableRemovedEvent?.Invoke(Obj, indexKey.Key);
                    }
                    return;
                }
                Errors.ErrorConsoleElementNameNoExists(title);
            }
            catch (Exception e)
            {
                Textual.WriteLine("Unable to delete " + e.Message + ".");
            }
        }

        /// <summary>
        /// Same duplicate rule as AddTickable, except that null keys are skipped in the check.
        /// </summary>
        public static void AddSchedulable<T>(IWelbetoSchedulable schedulable) where T : IWelbetoSchedulable
        {
            if (schedulable == default) return;
            try
            {
                if (!Schedulables.Any(t => t.Key != default && schedulable.Title.Equals(t.Key.Title, StringComparison.OrdinalIgnoreCase) && t.Key.GetType() == typeof(T)))
                {
                    // Adds schedulable to the Schedulables register.
                    if (Schedulables.TryAdd(schedulable, schedulable.ModId)) Obj.OnSchedulableAddedEvent?.Invoke(Obj, schedulable);
                    return;
                }
                Errors.ErrorConsoleElementNameExists(schedulable.Title);
            }
            catch (Exception e)
            {
                Errors.ErrorConsoleUnableAddSchedulable(schedulable.Title, e.Message);
            }
        }

        /// <summary>
        /// Gets all tickables that derive from IWelbetoTickable
        /// </summary>
        public static HashSet<IWelbetoTickable> GetAllTickables()
        {
            // Returns a copy, so changing the set does not change the registry.
            return Tickables.Keys.ToHashSet();
        }
        
        /// <summary>
        /// Gets all tickables that derive from IWelbetoTickable and returns a nullable array
        /// </summary>
        public static HashSet<IWelbetoTickable> GetAllTickables<T>()
        {
            // Gives null, not an empty set, when no entry has exactly type T.
            if(!Tickables.Any(s => s.Key != default && s.Key.GetType() == typeof(T))) return null;
            return Tickables.Keys.Where(s => s.GetType() == typeof(T)).ToHashSet();
        }
        
        /// <summary>
        /// Gets all schedulables that derive from IWelbetoSchedulable
        /// </summary>
        public static HashSet<IWelbetoSchedulable> GetAllSchedulables()
        {
            return Schedulables.Keys.ToHashSet();
        }
        
        /// <summary>
        /// Gets all schedulables that derive from IWelbetoSchedulable and returns a nullable array
        /// </summary>
        public static HashSet<IWelbetoSchedulable> GetAllSchedulables<T>()
        {
            if(!Schedulables.Any(s => s.Key != default && s.Key.GetType() == typeof(T))) return null;
            return Schedulables.Keys.Where(s => s.GetType() == typeof(T)).ToHashSet();
        }
        
        /// <summary>
        /// Gets all Schedulables that derive from type T and returns a nullable array
        /// </summary>
        public static HashSet<T> GetAllSchedulablesType<T>() where T : class, IWelbetoSchedulable
        {
            if(!Schedulables.Any(s => s.Key != default && s.Key.GetType() == typeof(T))) return null;
            // The cast always succeeds, because only entries of exactly type T get here.
            return Schedulables.Keys.Where(s => s.GetType() == typeof(T)).Select(x => x as T).ToHashSet();
        }
        
        /// <summary>
        /// Gets all Tickables that derive from type T and returns a nullable array
        /// </summary>
        public static HashSet<T> GetAllTickablesType<T>() where T : class, IWelbetoTickable
        {
            if(!Tickables.Any(s => s.Key != default && s.Key.GetType() == typeof(T))) return null;
            return Tickables.Keys.Where(s => s.GetType() == typeof(T)).Select(x => x as T).ToHashSet();
        }

        /// <summary>
        /// Checks if specific Tickable exists in timer
        /// </summary>
        public static bool HasTickable(IWelbetoTickable tickable)
        {
            // Matches by runtime type and title, not by reference, so another instance with the
            // same title counts.
            return Tickables is { IsEmpty: false } && Tickables.Any(t => t.Key != default && t.Key.GetType() == tickable.GetType() && t.Key.Title.Equals(tickable.Title, StringComparison.OrdinalIgnoreCase));
        }
        
        /// <summary>
        /// Checks if specific Tickable exists in timer
        /// </summary>
        public static bool HasTickable<T>(string tickable) where T : IWelbetoTickable
        {
            return Tickables is { IsEmpty: false } && Tickables.Any(s => s.Key != default && s.Key.GetType() == typeof(T) && s.Key.Title.Equals(tickable, StringComparison.OrdinalIgnoreCase));
        }
        
        /// <summary>
        /// Checks if specific Tickable exists in timer
        /// </summary>
        public static bool HasTickable<T>() where T : IWelbetoTickable
        {
            return Tickables is { IsEmpty: false } && Tickables.Any(s => s.Key != default && s.Key.GetType() == typeof(T));
        }
        
        /// <summary>
        /// Checks if specific Schedulable exists in timer
        /// </summary>
        public static bool HasSchedulable(IWelbetoSchedulable schedulable)
        {
            // Unlike HasTickable(instance), this needs the instance itself to be a key; another
            // object with the same title does not count.
            return Schedulables is { IsEmpty: false } && Schedulables.Keys.Any(k => k.GetType() == schedulable.GetType() && Schedulables.ContainsKey(schedulable));
        }
        
        /// <summary>
        /// Checks if specific Schedulable exists in timer
        /// </summary>
        public static bool HasSchedulable<T>(string schedulable) where T : IWelbetoSchedulable
        {
            return Schedulables is { IsEmpty : false } && Schedulables.Any(s => s.Key != default && s.Key.GetType() == typeof(T) && s.Key.Title.Equals(schedulable, StringComparison.OrdinalIgnoreCase));
        }
        
        /// <summary>
        /// Checks if specific Schedulable exists in timer
        /// </summary>
        public static bool HasSchedulable<T>() where T : IWelbetoSchedulable
        {
            return Schedulables is { IsEmpty: false } && Schedulables.Any(s => s.Key != default && s.Key.GetType() == typeof(T));
        }

        /// <summary>
        /// Searches for an specific tickable
        /// </summary>
        public static IWelbetoTickable GetTickable<T>(string tickable) where T : IWelbetoTickable
        {
            // Null when nothing of exactly type T has that title.
            return GetAllTickables().FirstOrDefault(t => t.GetType() == typeof(T) && t.Title.Equals(tickable, StringComparison.OrdinalIgnoreCase));
        }
        
        /// <summary>
        /// Searches for a specific tickable and converts it to the specified type.
        /// </summary>
        /// <typeparam name="T">The type to convert the tickable to.</typeparam>
        /// <param name="tickable">The name of the tickable to search for.</param>
        /// <returns>The converted tickable of type T, or null if not found or conversion failed.</returns>
        public static T GetTickableAsType<T>(string tickable) where T : class, IWelbetoTickable
        {
            return GetAllTickables().FirstOrDefault(t => t.GetType() == typeof(T) && t.Title.Equals(tickable, StringComparison.OrdinalIgnoreCase)) as T;
        }
        
        /// <summary>
        /// Gets a schedulables by the Schedulable type
        /// </summary>
        public static IWelbetoSchedulable GetSchedulable<T>(string schedulable) where T : IWelbetoSchedulable
        {
            return GetAllSchedulables().FirstOrDefault(t => t.GetType() == typeof(T) && t.Title.Equals(schedulable, StringComparison.OrdinalIgnoreCase));
        }
        
        /// <summary>
        /// Gets a schedulables by the Schedulable type casting to request type
        /// </summary>
        public static T GetSchedulableAsType<T>(string schedulable) where T : class, IWelbetoSchedulable
        {
            return GetAllSchedulables().FirstOrDefault(t => t.GetType() == typeof(T) && t.Title.Equals(schedulable, StringComparison.OrdinalIgnoreCase)) as T;
        }

        /// <summary>
        /// Updates the tickables types registered if they already exist.
        /// </summary>
        public static void UpdateTickables<T>(List<T> tickables) where T : IWelbetoTickable
        {
            // Only titles already registered are replaced, and new ones are skipped. Remove then
            // Add raises removed then added events, and between the two the entry is absent for
            // other threads.
            foreach (var tickable in tickables)
            {
                if (HasTickable<T>(tickable.Title))
                {
                    RemoveTickable<T>(tickable.Title);
                    AddTickable<T>(tickable);
                }
            }
        }
        
        /// <summary>
        /// Updates the specific tickable type registered if it exists.
        /// </summary>
        public static void UpdateTickable<T>(IWelbetoTickable tickable) where T : IWelbetoTickable
        {
            if (HasTickable<T>(tickable.Title))
            {
                RemoveTickable<T>(tickable.Title);
                AddTickable<T>(tickable);
            }
        }
        
        /// <summary>
        /// Adds + Updates a specific tickable type if it exists or if it doesn't exist.
        /// </summary>
        public static void AddOrUpdateTickables<T>(HashSet<IWelbetoTickable> tickables) where T : IWelbetoTickable
        {
            // After an update the registry holds the passed instance, with its own TimeLeft and
            // flags, not the old one's.
            foreach (var item in tickables)
            {
                if (HasTickable<T>(item.Title))
                {
                    RemoveTickable<T>(item.Title);
                    AddTickable<T>(item);
                    continue;
                }
                AddTickable<T>(item);
            }
        }
        
        /// <summary>
        /// Adds + Updates a specific tickable type if it exists or if it doesn't exist.
        /// </summary>
        public static void AddOrUpdateTickable<T>(IWelbetoTickable tickable) where T : IWelbetoTickable
        {
            if (HasTickable<T>(tickable.Title))
            {
                RemoveTickable<T>(tickable.Title);
                AddTickable<T>(tickable);
                return;
            }
            AddTickable<T>(tickable);
        }
        
        /// <summary>
        /// Toggles the enabled flag from a specific interface.
        /// </summary>
        public static void ToggleTickables<T>(bool enable) where T : IWelbetoTickable
        {
            // Matches on typeof(T).FullName. A type never registered by
            // PopulateTimedTypesEnableLists has no entry, so nothing changes for it.
            if(InterfacesEnabled is null || InterfacesEnabled.IsEmpty) return;
            foreach (var type in InterfacesEnabled.Keys)
            {
                if (type is not null && type.Equals(typeof(T).FullName)) InterfacesEnabled[type] = enable;
            }
        }
        
        /// <summary>
        /// Toggles the enabled flag from a specific interface.
        /// </summary>
        public static void ToggleTickables(bool enable)
        {
            // Tickable and schedulable types share InterfacesEnabled, so this also switches every
            // schedulable type.
            if(InterfacesEnabled is null || InterfacesEnabled.IsEmpty) return;
            foreach (var type in InterfacesEnabled.Keys) InterfacesEnabled[type] = enable;
        }

        /// <summary>
        /// Updates the schedulables types registered if they already exist.
        /// </summary>
        public static void UpdateSchedulables<T>(HashSet<T> schedulables) where T : IWelbetoSchedulable
        {
            // Same replace-only-existing rule as UpdateTickables.
            foreach (var schedulable in schedulables)
            {
                if (HasSchedulable<T>(schedulable.Title))
                {
                    RemoveSchedulable<T>(schedulable.Title);
                    AddSchedulable<T>(schedulable);
                }
            }
        }
        
        /// <summary>
        /// Updates the specific schedulable type registered if it exists.
        /// </summary>
        public static void UpdateSchedulable<T>(IWelbetoSchedulable schedulable) where T : IWelbetoSchedulable
        {
            if (HasSchedulable<T>(schedulable.Title))
            {
                RemoveSchedulable<T>(schedulable.Title);
                AddSchedulable<T>(schedulable);
            }
        }
        
        /// <summary>
        /// Adds + Updates a specific schedulable type if it exists or if it doesn't exist.
        /// </summary>
        public static void AddOrUpdateSchedulables<T>(HashSet<IWelbetoSchedulable> schedulables) where T : IWelbetoSchedulable
        {
            // Same as AddOrUpdateTickables: the passed instance replaces the registered one.
            foreach (var item in schedulables)
            {
                if (HasSchedulable<T>(item.Title))
                {
                    RemoveSchedulable<T>(item.Title);
                    AddSchedulable<T>(item);
                    continue;
                }
                AddSchedulable<T>(item);
            }
        }
        
        /// <summary>
        /// Adds + Updates a specific schedulable type if it exists or if it doesn't exist.
        /// </summary>
        public static void AddOrUpdateSchedulable<T>(IWelbetoSchedulable schedulable) where T : IWelbetoSchedulable
        {
            if (HasSchedulable<T>(schedulable.Title))
            {
                RemoveSchedulable<T>(schedulable.Title);
                AddSchedulable<T>(schedulable);
                return;
            }
            AddSchedulable<T>(schedulable);
        }
        
        /// <summary>
        /// Toggles the enabled flag from a specific interface.
        /// </summary>
        public static void ToggleSchedulables<T>(bool enable) where T : IWelbetoSchedulable
        {
            if(InterfacesEnabled is null || InterfacesEnabled.IsEmpty) return;
            foreach (var type in InterfacesEnabled.Keys)
            {
                if (type is not null && type.Equals(typeof(T).FullName)) InterfacesEnabled[type] = enable;
            }
        }
        
        /// <summary>
        /// Toggles the enabled flag from a specific interface.
        /// </summary>
        public static void ToggleSchedulables(bool enable)
        {
            // Tickable and schedulable types share InterfacesEnabled, so this also switches every
            // tickable type.
            if(InterfacesEnabled is null || InterfacesEnabled.IsEmpty) return;
            foreach (var type in InterfacesEnabled.Keys) InterfacesEnabled[type] = enable;
        }
    }
}
