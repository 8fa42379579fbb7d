// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent / UnityEvent<T0> that call the
// listeners added in code. Leaves out persistent (inspector) listeners, RemoveListener and more arguments.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();

public delegate void UnityAction<T0>(T0 arg0);

[Serializable]
public class UnityEvent
{
    List<UnityAction> listeners = new();

    public void AddListener(UnityAction call) => listeners.Add(call);

    public void Invoke()
    {
        foreach (UnityAction call in listeners.ToArray()) call();
    }
}

[Serializable]
public class UnityEvent<T0>
{
    List<UnityAction<T0>> listeners = new();

    public void AddListener(UnityAction<T0> call) => listeners.Add(call);

    public void Invoke(T0 arg0)
    {
        foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
    }
}
