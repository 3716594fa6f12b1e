/*
 * Turns Unity EventSystem pointer callbacks on this object into C# events for subscribers. Enter
 * and exit go through IsPointerInside, which raises OnEnterChanged or OnExitChanged only when the
 * inside state flips; up, down and right clicks are forwarded directly.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;

public class InfoMouseEvent : MonoBehaviour, IPointerEnterHandler, IPointerUpHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler
{
    public event Action OnEnterChanged;
    public event Action OnExitChanged;
    public event Action OnPointerUpChanged;
    public event Action OnRightClick;


    private bool mouseIn;

    /// <summary>
    /// Assigning the current value raises nothing, so a repeated true fires no second
    /// OnEnterChanged; outside code may also set it.
    /// </summary>
    public bool IsPointerInside { get => mouseIn; set { if (mouseIn != value) { mouseIn = value; if (mouseIn) { OnEnterChanged?.Invoke(); } else { OnExitChanged?.Invoke(); } } } }

    public event Action OnPointerDownChanged;

    public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        OnPointerUpChanged?.Invoke();
    }

    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Left and middle clicks are ignored.
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            OnRightClick?.Invoke();
        }
    }

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        OnPointerDownChanged?.Invoke();
    }

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        IsPointerInside = true;
    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        IsPointerInside = false;
    }
}
