/*
 * Keeps delegates of type T through weak references, so this list alone does not keep a delegate
 * alive. Invoke calls the delegates that are still alive and drops the collected ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

internal class WeakDelegateList<T>
     where T : class
{
    private List<WeakReference> _reps = new List<WeakReference>();

    public WeakDelegateList()
    {
        // The class constraint cannot require a delegate type, so it is checked at construction.
        if (!typeof(T).IsSubclassOf(typeof(Delegate)))
        {
            throw new InvalidOperationException(typeof(T).Name + " is not a delegate type");
        }
    }

    public void Add(T actionDel)
    {
        _reps.Add(new WeakReference(actionDel));
    }

    public void Remove(T actionDel)
    {
        var target = (from rep in _reps where rep.Target == actionDel select rep).FirstOrDefault();
        _reps.Remove(target);
    }

    public object Invoke(params object[] args)
    {
        var returnValue = (object)null;

        // Loops over a copy because collected entries are removed inside the loop; returns the
        // last live delegate's result, or null if none ran.
        foreach (var weakRef in _reps.ToList())
        {
            var del = weakRef.Target as Delegate;

            if (del != null)
            {
                returnValue = del.DynamicInvoke(args);
            }
            else
            {
                _reps.Remove(weakRef);
            }
        }

        return returnValue;
    }
}
