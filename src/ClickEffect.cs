/*
 * Gives a UI object press feedback: Scale shrinks it while held, Flash pulses its Image colour
 * while held, and None does nothing. Pointer down starts a tween stored in tweener, and pointer up
 * kills it and restores the resting state. Because this component takes drag events, a parent
 * scroll view no longer receives them. So in Flash mode a drag stops the flash and is handed to
 * flashBackgroundView, except when the parent is named "buttons".
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

public class ClickEffect : EventSender
{
    public enum Type
    {
        None,
        Scale,
        Flash,
    }

    public Type type;

    [Tooltip("在按钮拖拽时关闭闪烁，且接收拖拽事件的滚动视图对象")]
    public ScrollRect flashBackgroundView;

    public float scaleTo = 0.9f;
    public float scaleDownTime = 0.2f;
    public float scaleUpTime = 0.1f;
    public Color flashStartColor = Color.white;
    public Color flashEndColor = Color.gray;
    public float flashTime = 1;

    private Image image;
    private CanvasGroup canvasGroup;
    private Tweener tweener;
    private Sequence tweenSequence;
    // Use this for initialization

    void Awake()
    {
        image = GetComponent<Image>();
        canvasGroup = GetComponent<CanvasGroup>();
        tweenSequence = DOTween.Sequence();
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        switch (type)
        {
            case Type.Scale:
                // On release this tween is killed and a new one returns the scale to 1 over
                // scaleUpTime.
                tweener = transform.DOScale(scaleTo, scaleDownTime);
                break;
            case Type.Flash:
                image.color = flashStartColor;
                // Each leg takes half of flashTime and the endless yoyo loop alternates the start
                // and end colours, so with flashTime 1 a full pulse lasts one second.
                tweener = image.DOColor(flashEndColor, flashTime / 2);
                tweener.SetLoops(-1, LoopType.Yoyo);
                break;
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        switch (type)
        {
            case Type.Scale:
                tweener.Kill();
                transform.DOScale(1, scaleUpTime);
                break;
            case Type.Flash:
                tweener.Kill();
                image.color = flashStartColor;
                if (canvasGroup)
                {
                    // Undoes the raycast blocking that was turned off when a drag began.
                    canvasGroup.blocksRaycasts = true;
                }
                break;
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (transform.parent && transform.parent.name == "buttons")
        {
            return;
        }
        switch (type)
        {
            case Type.Flash:
                // Ends the flash the way a release would, before the drag is handed on.
                OnPointerUp(eventData);
                if (canvasGroup)
                {
                    // Lets raycasts pass through this object while the drag lasts.
                    canvasGroup.blocksRaycasts = false;
                }
                if (flashBackgroundView)
                {
                    flashBackgroundView.OnBeginDrag(eventData);
                }
                break;
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (transform.parent && transform.parent.name == "buttons")
        {
            return;
        }
        switch (type)
        {
            case Type.Flash:
                if (flashBackgroundView)
                {
                    flashBackgroundView.OnDrag(eventData);
                }
                break;
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (transform.parent && transform.parent.name == "buttons")
        {
            return;
        }
        switch (type)
        {
            case Type.Flash:
                if (flashBackgroundView)
                {
                    flashBackgroundView.OnEndDrag(eventData);
                }
                break;
        }
    }
}
