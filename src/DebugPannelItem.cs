/*
 * Forwards a click on one debug log row to its panel, passing the row's index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DebugPannelItem : MonoBehaviour, IPointerClickHandler
{
    public int index;
    public DebugPannel dp;
    public Text txt;

	public void OnPointerClick (PointerEventData eventData)
    {
	    dp.onClickText(index);
	}
}
