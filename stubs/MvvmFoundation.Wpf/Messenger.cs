/*
 * Stand-in for MvvmFoundation.Wpf.Messenger (the library is not served here): colleagues register
 * an action under a message name, and NotifyColleagues(name) runs every action registered under it.
 * The messenger does not keep a colleague alive: an action on an object is held through a weak
 * reference, and dropped once the object is gone.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MvvmFoundation.Wpf
{
    public class Messenger
    {
        private readonly Dictionary<string, List<(WeakReference Target, MethodInfo Method, Action Static)>> _actions =
            new Dictionary<string, List<(WeakReference, MethodInfo, Action)>>();

        public void Register(string message, Action callback)
        {
            lock (_actions)
            {
                if (!_actions.TryGetValue(message, out var list))
                    _actions[message] = list = new List<(WeakReference, MethodInfo, Action)>();
                list.Add(callback.Target == null ? (null, null, callback) : (new WeakReference(callback.Target), callback.Method, null));
            }
        }

        public void NotifyColleagues(string message)
        {
            var calls = new List<Action>();
            lock (_actions)
            {
                if (!_actions.TryGetValue(message, out var list))
                    return;
                list.RemoveAll(entry => entry.Target != null && !entry.Target.IsAlive);
                foreach (var (target, method, action) in list)
                {
                    object instance = target?.Target;
                    if (action != null)
                        calls.Add(action);
                    else if (instance != null)
                        calls.Add((Action)Delegate.CreateDelegate(typeof(Action), instance, method));
                }
            }
            foreach (Action call in calls)
                call();
        }
    }
}
