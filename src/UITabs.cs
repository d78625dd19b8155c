/// <summary>
/// A group of tabs of which one is selected at a time; Lua listens on its onSelect and onDeselect
/// proxies.
/// </summary>
public class UITabs : Proxy
{
    public UITab[] tabs;

    void Awake()
    {
        initProxy("onSelect", "onDeselect");
        foreach (UITab tab in tabs)
        {
            tab.tabs = this;
        }
    }

    public void selectTab(UITab tab)
    {
        foreach (UITab other in tabs)
        {
            if (other != tab && other.selected)
                other.deselect();
        }
        if (!tab.selected)
            tab.select();
    }

    public void select(int i)
    {
        selectTab(tabs[i]);
    }
}
