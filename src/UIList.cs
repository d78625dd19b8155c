/*
 * Runs a scrolling grid for Unity UI that gives a GameObject only to items overlapping the
 * viewport. Items are plain records in a list, and their objects come from a pool. A refresh runs
 * three steps in order. refreshContentSize works out how many items fit across one line and sizes
 * the content. refreshPositions lays out every item and marks those whose position or visibility
 * changed. refreshView fetches or returns pooled objects for marked items and raises the show,
 * hide and refresh callbacks. Scroll changes and tweens refresh without force, so only changed
 * items get callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using System;

[DisallowMultipleComponent]
[RequireComponent(typeof(Image))]
[RequireComponent(typeof(RectTransform))]
public class UIList : Proxy
{
    /// <summary>
    /// Layout record for one list entry; it gets a GameObject only while it overlaps the viewport.
    /// </summary>
    public class Item
    {
        /// <summary>
        /// Taken from a counter that clear resets, so ids are unique only between clears.
        /// </summary>
        public int id;
        /// <summary>
        /// Index in the list, written by refreshView only when the item is dirty, so it can lag
        /// behind removals.
        /// </summary>
        public int index;
        public bool visible;
        /// <summary>
        /// Offset from the content's top-left corner, with y growing downward; refreshView negates
        /// y for anchoredPosition.
        /// </summary>
        public float x;
        public float y;
        /// <summary>
        /// Pooled object, set only while the item is shown.
        /// </summary>
        public GameObject go;
        public object[] args;
        /// <summary>
        /// Set when the last layout pass changed the item's visibility or position; refreshView
        /// acts only on dirty items.
        /// </summary>
        public bool dirty = true;
    }

    /// <summary>
    /// Normal fills lines from the top-left padding. Invert fills columns from the right (vertical)
    /// or rows from the bottom (horizontal). Center centers each line along the short axis.
    /// </summary>
    public enum Align
    {
        Normal,
        Center,
        Invert,
    }

    public enum Direction
    {
        Vertical,
        Horizontal,
    };

    [Tooltip("方向")]
    public UIList.Direction direction;
    [Tooltip("对齐")]
    public UIList.Align align;
    [Tooltip("内边距")]
    public RectOffset padding;
    [Tooltip("对象间距")]
    public Vector2 spacing;
    [Tooltip("调试选项，自动填充一些默认的数据")]
    public float debugSize = 0;
    /// <summary>
    /// With -1, initializeComponent estimates the size from how many template cells fit in the
    /// view, plus two extra lines along the scroll axis.
    /// </summary>
    [Tooltip("对象池大小，-1表示自适应，0表示不开启")]
    public int poolSize = -1;
    [Tooltip("最大容量，超过时第一个元素将被丢弃，-1表示无限容量")]
    public int maxSize = -1;
    [Tooltip("滚动时，自动刷新的阀值（像素）")]
    public float refreshThreshold = 0.1f;
    [HideInInspector]
    public GameObject prefab;
    [HideInInspector]
    public GameObject view;
    [HideInInspector]
    public GameObject content;
    
    /// <summary>
    /// Starts at -1 so the first addItem gets id 0.
    /// </summary>
    private int gid = -1;
    private List<UIList.Item> items = new List<Item>();
    private Pool<GameObject> pool;

    private RectTransform rtView;
    private RectTransform rtPrefab;
    private RectTransform rtContent;
    private ScrollRect sr;

    /// <summary>
    /// Items per line across the scroll direction, e.g. columns in a vertical list; layout and view
    /// steps do nothing while it is 0 or less.
    /// </summary>
    private int capacity;
    private float scrollDistance;

    private bool initialized = false;
    /// <summary>
    /// Set by any add or remove; until then refreshContentSize leaves the size and capacity
    /// untouched.
    /// </summary>
    private bool resized = false;
    /// <summary>
    /// Raised by refreshPositions when any item became dirty; refreshView skips all work without it
    /// unless forced.
    /// </summary>
    private bool dirties = false;



    /// <summary>
    /// The public refresh methods also initialize lazily, so they work if called before Awake.
    /// </summary>
    private void Awake()
    {
        if (!this.initialized)
        {
            this.initializeComponent();
        }
    }

    /// <summary>
    /// Hides and returns every shown object before the pool itself is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        this.clear();
        this.pool.destroy();
    }

    public RectTransform RectContent {
        get{ return this.rtContent; }
    }

    /// <summary>
    /// Reads the hierarchy, builds and fills the pool, restricts the ScrollRect to one axis, and
    /// hooks scrolling to a non-forced refresh.
    /// </summary>
    private void initializeComponent()
    {
        debugSize = 0;
        this.initialized = true;

        initProxy("onItemShow", "onItemHide", "onItemRefresh");

        // Each level is the first child of the one above: view holds the ScrollRect, content holds
        // the cells, and the template is content's first child.
        this.view = this.gameObject.transform.GetChild(0).gameObject;
        this.content = this.view.transform.GetChild(0).gameObject;
        this.prefab = this.content.gameObject.transform.GetChild(0).gameObject;

        this.rtView = this.view.GetComponent<RectTransform>();
        this.rtPrefab = this.prefab.GetComponent<RectTransform>();
        this.rtContent = this.content.GetComponent<RectTransform>();
        this.sr = this.view.GetComponent<ScrollRect>();
        // The template stays hidden and is only cloned; it is never shown as an item.
        this.prefab.SetActive(false);

        if (this.poolSize == -1)
        {
            var vertical = this.direction == UIList.Direction.Vertical;
            var x = (rtView.rect.width - padding.left + padding.right + spacing.x) / (rtPrefab.rect.width + spacing.x) + (vertical ? 0 : 2);
            var y = (rtView.rect.height - padding.top + padding.bottom + spacing.y) / (rtPrefab.rect.height + spacing.y) + (vertical ? 2 : 0);
            this.poolSize = (int)x * (int)y;
        }
        // The lambdas clone the hidden template under content, destroy an object, activate one,
        // and deactivate one.
        this.pool = new Pool<GameObject>(this.poolSize, () => {
            GameObject go = GameObject.Instantiate(this.prefab);
            go.transform.SetParent(this.content.transform, false);
            go.SetActive(false);
            return go;
        }, obj => {
            GameObject.Destroy(obj);
        }, obj => {
            obj.SetActive(true);
        }, obj => {
            obj.SetActive(false);
        });

        this.pool.create();

        // 调试模式下自动添加一些数据
        for (int i = 0; i != debugSize; ++i)
        {
            this.addItem(false);
        }

        // Scrolling is allowed only along the list direction.
        this.sr.horizontal = this.direction == UIList.Direction.Horizontal;
        this.sr.vertical = this.direction == UIList.Direction.Vertical;

        this.sr.onValueChanged.AddListener((pos) => {
            this.refresh(false);
        });

        this.refresh();
    }

    // ======================================
    // public
    // ======================================
    public int refreshContentSize()
    {
        // Counts how many cells fit across the short axis, then sizes content to fit all lines but
        // never smaller than the view.
        if (!this.initialized)
        {
            this.initializeComponent();
        }

        if (!this.resized)
        {
            return 0;
        }

        var vertical = this.direction == UIList.Direction.Vertical;
        var paddingX = vertical ? this.padding.left + this.padding.right : this.padding.top + this.padding.bottom;
        var paddingY = vertical ? this.padding.top + this.padding.bottom : this.padding.left + this.padding.right;
        var spacingX = vertical ? this.spacing.x : this.spacing.y;

        var viewX = vertical ? this.rtView.rect.width : this.rtView.rect.height;
        // Example for a vertical list: view width 500, horizontal padding 20, spacing 10, cell
        // width 90 gives (500 - 20 + 10) / 100 = 4.9, which truncates to 4 columns.
        var capShort = (int)((viewX - paddingX + spacingX) / ((vertical ? this.rtPrefab.rect.width : this.rtPrefab.rect.height) + spacingX));
        // Rounds up, so 10 items in 4 columns need 3 rows; a zero capacity gives zero lines.
        var capLong = capShort == 0 ? 0 : (this.items.Count / capShort + (this.items.Count % capShort > 0 ? 1 : 0));

        if (vertical)
        {
            var x = this.rtView.rect.width;
            // Each line adds a cell plus spacing, minus the spacing after the last line; e.g. 3
            // rows of height 50, spacing 10 and padding 20 give 20 + 180 - 10 = 190.
            var y = Mathf.Max(this.rtView.rect.height, paddingY + capLong * (this.rtPrefab.rect.height + this.spacing.y) - this.spacing.y);
            this.rtContent.sizeDelta = new Vector2(x, y);
        }
        else
        {
            var y = this.rtView.rect.height;
            var x = Mathf.Max(this.rtView.rect.width, paddingY + capLong * (this.rtPrefab.rect.width + this.spacing.x) - this.spacing.x);
            this.rtContent.sizeDelta = new Vector2(x, y);
        }

        this.capacity = capShort;
        return capShort;
    }

    public int refreshPositions()
    {
        // Places each item by its index, tests it against the viewport at the current scroll
        // offset, and counts the items whose state changed.
        if (!this.initialized)
        {
            this.initializeComponent();
        }

        int dirty = 0;
        var vertical = direction == UIList.Direction.Vertical;
        // The viewport in content coordinates before scrolling; the scroll offset is applied to
        // each item rect instead.
        var rectView = new Rect(0, 0, this.rtView.rect.width, this.rtView.rect.height);
        for (int i = 0; i != items.Count; ++i)
        {
            if (this.capacity <= 0)
            {
                return 0;
            }
            var item = this.items[i];
            var pos = new Vector2(item.x, item.y);
            var capLongIndex = i / this.capacity;
            var capShortIndex = i % this.capacity;
            if (this.align == UIList.Align.Normal)
            {
                item.x = this.padding.left + (vertical ? capShortIndex : capLongIndex) * (rtPrefab.rect.width + spacing.x);
                item.y = this.padding.top + (vertical ? capLongIndex : capShortIndex) * (rtPrefab.rect.height + spacing.y);
            }
            else if (this.align == UIList.Align.Invert)
            {
                // The long-axis coordinate starts from the opposite padding, and the short-axis
                // coordinate is then mirrored across the view.
                item.x = this.padding.right + (vertical ? capShortIndex : capLongIndex) * (rtPrefab.rect.width + spacing.x);
                item.y = this.padding.bottom + (vertical ? capLongIndex : capShortIndex) * (rtPrefab.rect.height + spacing.y);
                if (vertical)
                {
                    item.x = this.rtView.rect.width - item.x - this.rtPrefab.rect.width;
                }
                else
                {
                    item.y = this.rtView.rect.height - item.y - this.rtPrefab.rect.height;
                }
            }
            else if (this.align == UIList.Align.Center)
            {
                var space = vertical ? this.spacing.x : this.spacing.y;
                // Number of cells on this line; it is full except on the last line, e.g. 10 items
                // with capacity 4 leave 2 on the third line.
                var c = capLongIndex * capacity + capacity <= items.Count ? capacity : items.Count - capLongIndex * capacity;
                var w = c * ((vertical ? this.rtPrefab.rect.width : this.rtPrefab.rect.height) + space) - space;
                // Start of the line so its total width w sits at the middle of content, shifted by
                // half the padding difference.
                var a = vertical ? rtContent.rect.width / 2 + padding.left / 2 - padding.right / 2 - w / 2 : rtContent.rect.height / 2 + padding.top / 2 - padding.bottom / 2 - w / 2;
                item.x = (vertical ? a : padding.left) + (vertical ? capShortIndex : capLongIndex) * (rtPrefab.rect.width + spacing.x);
                item.y = (vertical ? padding.top : a) + (vertical ? capLongIndex : capShortIndex) * (rtPrefab.rect.height + spacing.y);
            }

            var newPos = new Vector2(item.x, item.y);

            // 计算是否可见
            var p = vertical ? this.rtContent.anchoredPosition.y : -this.rtContent.anchoredPosition.x;
            // Vertical scrolling raises anchoredPosition.y and horizontal scrolling lowers x, so
            // both become a positive offset subtracted from the item.
            var rect = vertical ? new Rect(item.x, item.y - p, rtPrefab.rect.width, rtPrefab.rect.height) : new Rect(item.x - p, item.y , rtPrefab.rect.width, rtPrefab.rect.height);
            var oldVisible = item.visible;
            item.visible = rectView.Overlaps(rect);
            // An item that moves while staying visible is dirty too, so refreshView repositions it
            // and raises onItemShow again.
            item.dirty = item.visible != oldVisible || pos != newPos;
            dirty += item.dirty ? 1 : 0;
        }

        // 有置脏的对象则整体置脏
        if (dirty > 0)
        {
            this.dirties = true;
        }
        return dirty;
    }

    /// <summary>
    /// Unforced, it acts only on dirty items; forced, it also raises onItemRefresh for every
    /// visible item.
    /// </summary>
    public void refreshView(bool force = false)
    {
        if (!this.dirties && !force)
        {
            return;
        }
        for (int i = 0; i != items.Count; ++i)
        {
            if (this.capacity <= 0)
            {
                return;
            }
            
            var item = this.items[i];
            if (item.dirty)
            {
                // The pass is in list order, so a dirty item's index matches its current position.
                item.index = i;
                if (item.visible)
                {
                    if (item.go == null)
                    {
                        item.go = this.pool.fetch();
                    }
                    item.go.name = "item" + item.id;
                    item.go.GetComponent<RectTransform>().anchoredPosition = new Vector3(item.x, -item.y);
                    this.invokeProxy("onItemShow", item, item.args);
                }
                else if (item.go != null)
                {
                    this.invokeProxy("onItemHide", item, item.args);
                    this.pool.drop(item.go);
                    item.go = null;
                }
            }

            // Runs after the show step, so an item that just appeared gets show and then refresh
            // in a forced pass.
            if (item.visible && force)
            {
                this.invokeProxy("onItemRefresh", item, item.args);
            }
        }
    }

    /// <summary>
    /// Appends at the end without refreshing; call refresh to lay out and show it.
    /// </summary>
    public Item addItem(params object[] args)
    {
        this.resized = true;
        var item = new Item();
        item.id = ++gid;
        item.visible = false;
        item.args = args;
        this.items.Add(item);
        // Example: with maxSize 3, adding a fourth item removes the first, hiding its object if it
        // is shown.
        if (this.maxSize >= 0 && this.items.Count > this.maxSize)
        {
            this.removeItem(this.items[0]);
        }
        return item;
    }

    /// <summary>
    /// Does not refresh; the layout and the indices of later items update on the next refresh.
    /// </summary>
    public void removeItem(UIList.Item item)
    {
        this.resized = true;
        if (item.visible)
        {
            this.invokeProxy("onItemHide", item, item.args);
            this.pool.drop(item.go);
        }
        this.items.Remove(item);
    }

    public void removeAt(int index)
    {
        this.removeItem(this.items[index]);
    }

    /// <summary>
    /// Forced by default, so every visible item gets onItemRefresh; scroll and tween updates pass
    /// false.
    /// </summary>
    public void refresh(bool force = true)
    {
        this.refreshContentSize();
        this.refreshPositions();
        this.refreshView(force);
    }

    /// <summary>
    /// Uses list membership, not the stored index, to check the item; hidden items get no callback.
    /// </summary>
    public void refreshItem(UIList.Item item)
    {
        var index = this.items.IndexOf(item);
        if (index < 0)
        {
            Debug.LogError("refresh item error , item with index " + item.index + " not exist");
            return;
        }
        if (item.visible)
        {
            this.invokeProxy("onItemRefresh", item, item.args);
        }
    }

    /// <summary>
    /// All items go, and ids restart from 0 for later additions.
    /// </summary>
    public void clear()
    {
        foreach (var item in this.items)
        {
            if (item.visible)
            {
                this.invokeProxy("onItemHide", item, item.args);
                this.pool.drop(item.go);
            }
        }
        this.gid = -1;
        this.items.Clear();
        this.refresh(true);
    }

    /// <summary>
    /// Returns the live list, so changes to it bypass the resize flag and the hide callbacks.
    /// </summary>
    public List<UIList.Item> getItemList()
    {
        return this.items;
    }

    public int getItemCount()
    {
        return this.items.Count;
    }

    public UIList.Item getItem(int index)
    {
        return this.items[index];
    }

    /// <summary>
    /// Calls the Lua function once per item, in list order, with the item followed by its
    /// arguments.
    /// </summary>
    public void loopItems(LuaInterface.LuaFunction callback)
    {
        foreach (var item in this.items)
        {
            callback.BeginPCall();
            callback.Push(item);
            callback.PushArgs(item.args);
            callback.PCall();
            callback.EndPCall();
        }
    }

    /// <summary>
    /// A null item scrolls to the start. The offset is capped at content size minus view size; e.g.
    /// content 1000, view 400, item y 800 gives 600.
    /// </summary>
    public void moveTo(UIList.Item item)
    {
        var vertical = this.direction == UIList.Direction.Vertical;
        var p = 0.0f;
        if (item != null)
        {
            p = vertical ? item.y : item.x;
        } 
        p = Mathf.Min(p, vertical ? (rtContent.rect.height - rtView.rect.height) : (rtContent.rect.width - rtView.rect.width));
        
        // Vertical lists scroll with positive y, horizontal ones with negative x, matching the
        // visibility test in refreshPositions.
        this.rtContent.anchoredPosition = new Vector2(vertical ? 0 :  -p, vertical ? p : 0);
        this.refresh(false);
    }

    /// <summary>
    /// Tweens the content to the item with the same cap as moveTo and refreshes on every tween
    /// update. The item must not be null.
    /// </summary>
    public void slideTo(UIList.Item item, LuaInterface.LuaFunction luaFunc = null, float time = 0.5f)
    {
        // Stops ScrollRect inertia so it does not keep moving content while the tween runs.
        this.sr.StopMovement();

        var vertical = this.direction == UIList.Direction.Vertical;
        var p = vertical ? item.y : item.x;
        p = Mathf.Min(p, vertical ? rtContent.rect.height - rtView.rect.height : rtContent.rect.width - rtView.rect.width);
        
        Tweener t;
        if (vertical)
        {
            t = this.rtContent.DOAnchorPosY(p, time);
        }
        else
        {
            t = this.rtContent.DOAnchorPosX(-p, time);
        }
        // The Lua callback runs once the tween finishes.
        t.OnComplete(() => {
            if (luaFunc != null)
            {
                luaFunc.Call();
            }
        });
        t.OnUpdate(() => {
            this.refresh(false);
        });
    }

    /// <summary>
    /// An empty list does nothing; otherwise the tween runs for the default 0.5 seconds.
    /// </summary>
    public void slideToEnd(LuaInterface.LuaFunction luaFunc)
    {
        if (this.items.Count == 0)
        {
            return;
        }
        var item = this.items[this.items.Count - 1];
        this.slideTo(item, luaFunc);
    }

}
