/*
 * Implements the pointer and drag handler interfaces with empty virtual methods, so subclasses
 * override only the events they react to; UIButton's override adds nothing to the base. Any
 * subclass keeps drags from bubbling up to parent handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSender : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerDownHandler,IPointerUpHandler,IBeginDragHandler,IEndDragHandler,IDragHandler
{
    public virtual void OnPointerDown(PointerEventData eventData)
    {
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
    }

    public virtual void OnPointerClick(PointerEventData eventData) 
    {
        
    }

    public virtual void OnBeginDrag(PointerEventData eventData) 
    { 
        
    }

    public virtual void OnEndDrag(PointerEventData eventData) 
    {
        
    }

    public virtual void OnDrag(PointerEventData eventData) 
    {
        
    }
}

public class UIButton : EventSender
{
    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
    }
}
