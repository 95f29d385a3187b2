/*
 * Windows and user controls put themselves in the IApp.IResources.Observer dictionary on Loaded
 * and take themselves out on Closed or Unloaded, and they receive the current language, possibly
 * null, as they load. Interaction broadcasts by name: Observers.Call finds a public method called
 * Cmd on each registered object by reflection and invokes it with the given arguments, skipping
 * any object that has no such method.
 */
using System.Windows;
using System.Windows.Controls;

namespace TELRELOR.Interface
{
    /// <summary>
    /// Windows and controls register themselves as observers while they are loaded, so
    /// Interaction reaches the public method of that name on each of them, and each gets the
    /// language texts when it loads.
    /// </summary>
    public abstract class BaseWindow : Window
    {
        protected BaseWindow()
        {
            Loaded += (s, e) => { Observers.Add(this); FillLanguageToObject(IApp.IResources?.Language); };
            Closed += (s, e) => Observers.Remove(this);
        }

        public virtual void FillLanguageToObject(ILanguage Language) { }

        public void Interaction(string Cmd, params object[] param) => Observers.Call(Cmd, param);
    }

    public abstract class BaseUserControl : UserControl
    {
        protected BaseUserControl()
        {
            Loaded += (s, e) => { Observers.Add(this); FillLanguageToObject(IApp.IResources?.Language); };
            Unloaded += (s, e) => Observers.Remove(this);
        }

        public virtual void FillLanguageToObject(ILanguage Language) { }

        public void Interaction(string Cmd, params object[] param) => Observers.Call(Cmd, param);
    }

    static class Observers
    {
        /// <summary>
        /// The key is the type name plus the hash code, so a second object with the same pair
        /// replaces the first entry.
        /// </summary>
        static string Key(object o) => o.GetType().FullName + "#" + o.GetHashCode();

        public static void Add(object o)
        {
            if (IApp.IResources != null) IApp.IResources.Observer[Key(o)] = o;
        }

        public static void Remove(object o) => IApp.IResources?.Observer.Remove(Key(o));

        public static void Call(string cmd, object[] param)
        {
            // Copying the keys lets an invoked method add or remove observers during the loop, and
            // TryGetValue skips any entry removed in the meantime.
            foreach (string key in new System.Collections.Generic.List<string>(IApp.IResources.Observer.Keys))
            {
                if (IApp.IResources.Observer.TryGetValue(key, out object o))
                    o.GetType().GetMethod(cmd)?.Invoke(o, param);
            }
        }
    }
}
