// Stand-in for Unity's UI event system: the pointer handler interfaces, their event data and EventTrigger.
// Leaves out raycasters, input modules, selection and drag; Commands.cs delivers clicks and hovers by name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems;

public interface IEventSystemHandler { }
public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

public class EventSystem : MonoBehaviour { }

public class BaseEventData
{
    public BaseEventData(EventSystem eventSystem) { }
}

public class PointerEventData : BaseEventData
{
    public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
}

public enum EventTriggerType { PointerEnter }

/// <summary>Invokes the callbacks of its entries for the pointer events it receives (only PointerEnter here).</summary>
public class EventTrigger : MonoBehaviour, IPointerEnterHandler
{
    [Serializable]
    public class TriggerEvent : UnityEvent<BaseEventData> { }

    [Serializable]
    public class Entry
    {
        public EventTriggerType eventID;
        public TriggerEvent callback = new();
    }

    public List<Entry> triggers = new();

    void Execute(EventTriggerType id, BaseEventData eventData) => triggers.Where(e => e.eventID == id).ToList().ForEach(e => e.callback?.Invoke(eventData));

    public void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
}
