using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One tab of a UITabs group: a click selects it through its group, which raises the group's
/// onSelect and onDeselect proxies with the tab as data.
/// </summary>
public class UITab : EventSender
{
    public GameObject active;
    public GameObject inactive;
    public GameObject content;
    public UITabs tabs;
    public bool selected;

    public override void OnPointerClick(PointerEventData eventData)
    {
        tabs.selectTab(this);
    }

    public void select()
    {
        selected = true;
        show(true);
        onSelect();
    }

    public void deselect()
    {
        selected = false;
        show(false);
        onDeselect();
    }

    public void onSelect()
    {
        tabs.invokeProxy("onSelect", this, null);
    }

    public void onDeselect()
    {
        tabs.invokeProxy("onDeselect", this, null);
    }

    private void show(bool on)
    {
        if (active != null) active.SetActive(on);
        if (inactive != null) inactive.SetActive(!on);
        if (content != null) content.SetActive(on);
    }
}
