/*
 * Hidden debug console that opens only after a held press traces the quadrant sequence in key.
 * Update records each new quadrant the pointer enters while pressed and compares the trace with
 * key on release; a match builds the rows once through init and shows the panel. From then on
 * HandleLog keeps newest-first title and detail lists of every Unity log message. refreshText
 * copies the titles into the rows, and clicking a row shows its detail through onClickText.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;

public class DebugPannel : MonoBehaviour
{
	// 一次显示行数
	public const int row_max_len = 128;
	/// <summary>
	/// Cap on recorded quadrant entries; once it is reached, further quadrants are dropped, so an
	/// overlong trace fails the length check on release.
	/// </summary>
	public const int key_max_len = 64;
    // 开启debug口令
 	public const string key = "123412341";

	public GameObject parent;
	public GameObject obj;
	public GameObject obj2;
	public Text txtDetail;
	public Button bt1;
	public Button bt2;
	public Button bt3;

    // 显示条目
	public DebugPannelItem[] items;

	// 是否初始化过
	private bool initialized;
	// 录入口令位置
	private int pos;
	// 录入口令字符串对应切片区域的序号
	private char[] str;
	// 显示的纯字符串
	private List<string> titles;
	// 显示的带U3D标签的字符串
	private List<string> details;
	private RectTransform rt;
	// 是否为按下状态
	private bool down;

	void Start()
	{
        obj.SetActive(false);

	    pos = 0;
		str = new char[key_max_len];
		details = new List<string>();
		titles = new List<string>();
		down = false;
		initialized = false;
		rt = GetComponent<RectTransform>();

        //define the method to be called
        Application.logMessageReceived += HandleLog;

		bt1.onClick.AddListener (onCloseClick);
		bt2.onClick.AddListener (onDeleteClick);
		bt3.onClick.AddListener (onCloseDetailClick);
	}

	void Update ()
	{
		if (!down) 
		{
			if (Input.GetMouseButtonDown (0)) 
			{
				down = true;
			} 
			else 
			{
				return;
			}
		} 
		else 
		{
			Vector2 localPos;
			RectTransformUtility.ScreenPointToLocalPointInRectangle (rt, Input.mousePosition, Camera.main, out localPos);
			// A point exactly on either axis leaves quadrant as the null char, which the > 0 test
			// below skips.
			char quadrant = '\0';
            // 点击点位于页面右上记为1，顺时针转四分之一圆则依次为2, 3, 4
			if (localPos.x > 0 && localPos.y > 0) 
			{
				quadrant = '1';
			} 
			else if (localPos.x > 0 && localPos.y < 0)
			{
				quadrant = '2';
			} 
			else if (localPos.x < 0 && localPos.y < 0)
			{
				quadrant = '3';
			} 
			else if (localPos.x < 0 && localPos.y > 0)
			{
				quadrant = '4';
			}
			if (quadrant > 0 && pos < key_max_len) 
			{
				// A quadrant is recorded only when it differs from the previous entry, so
				// lingering in one quadrant adds one entry; dragging through quadrants 1, 2, 2, 3
				// records 1, 2, 3.
				if (pos <= 0 || (pos > 0 && str[pos - 1] != quadrant))
				{
					str[pos++] = quadrant;
				}
			}
			if (Input.GetMouseButtonUp (0)) 
			{
				down = false;
				bool ok = true;
                // 口令未完成
				if (key.Length != pos) 
				{
					ok = false;
				}
                else
                {
                    for (int i = 0; i != pos; ++i)
                    {
                        if (str[i] != key[i])      // 存在不匹配
                        {
                            ok = false;
                            break;
                        }
                    }
                }
                
                // 口令匹配成功，激活debug面板
                if (ok)
				{
					if (!initialized) 
					{
						init ();
					}
					obj.SetActive (true);
					parent.transform.SetAsLastSibling ();
				}
				pos = 0;
			}
		}
	}

	void HandleLog(string message, string stackTrace, LogType type)
	{
		// Messages logged before the first successful key entry, or after the rows are deleted,
		// are not kept.
		if (!initialized)
			return;
		//you can use different strings for each log types
		string cmd = "{0}";
		if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert) 
		{
			cmd = "<color=red>{0}</color>";
		}
		else if (type == LogType.Warning) 
		{
			cmd = "<color=yellow>{0}</color>";
		}
		//custom message + default log message
		string title = Regex.Replace (message, "<(.*?)>", string.Empty);
		int pos = title.IndexOf('\n');
		title = title.Substring (0, pos >= 0 ? pos : title.Length);

		string time = "<color=#95F7E7>[" + System.DateTime.Now.ToString ("HH:mm:ss") + "]</color>";
		string outString = time + string.Format (cmd, title);

		string outDetail = message + '\n' + stackTrace;

		// Both lists hold at most row_max_len entries: the oldest, at the end, is dropped before
		// the new one goes in at index 0.
		if (titles.Count >= row_max_len)
		{
			titles.RemoveAt(titles.Count - 1);
		}
		if (details.Count >= row_max_len)
		{
			details.RemoveAt(details.Count - 1);
		}
		// 后进前出
		titles.Insert (0, outString);
		details.Insert (0, outDetail);
		refreshText ();
	}

	void init()
	{
		initialized = true;
		items = new DebugPannelItem[DebugPannel.row_max_len];
		// Prefab is a template row; each clone becomes its sibling, with the item component on the
		// clone's Wrap child and txt on the clone itself.
		GameObject root = obj.transform.Find("Viewport/Content/Prefab").gameObject;
		// 实例化row_max_len份条目
		for (int i = 0; i != DebugPannel.row_max_len; i++) 
		{
			GameObject go = GameObject.Instantiate<GameObject> (root);
			GameObject wrap = go.transform.Find ("Wrap").gameObject;
			go.SetActive (true);
			go.transform.SetParent (root.transform.parent, false);
			items [i] = wrap.AddComponent<DebugPannelItem> ();
			items [i].dp = this;
			items [i].index = i;
			items [i].txt = items [i].transform.parent.GetComponent<Text> ();
			wrap.transform.SetAsLastSibling ();
		}
	}

	void destroy()
	{
        // 销毁条目
		for (int i = 0; i != items.Length; i++) 
		{
			items [i].dp = null;
			items [i].txt = null;
			Destroy (items [i].transform.parent.gameObject);
			items [i] = null;
		}
		// Only the rows are removed; titles and details stay, and a later key match rebuilds the
		// rows through init.
		initialized = false;
	}

	private void refreshText()
	{
		if (!initialized)
			return;
		for (int i = 0; i != row_max_len; ++i)
		{
			items[i].txt.text = i < titles.Count ? titles[i] : string.Empty;
		}
	}

    /// <summary>
    /// 关闭Debug面板
    /// </summary>
	void onCloseClick()
	{
		obj.SetActive (false);
		obj2.SetActive (false);
	}

    /// <summary>
    /// 删除Debug面板
    /// </summary>
	void onDeleteClick()
	{
		onCloseClick ();
		destroy ();
	}

	void onCloseDetailClick()
	{
		obj2.SetActive (false);
	}

	public void onClickText(int index)
	{
		// A blank row has no details.
		if (index >= details.Count)
			return;
		txtDetail.text = details [index];
		obj2.SetActive (true);
	}
}
