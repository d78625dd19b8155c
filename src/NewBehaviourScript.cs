/*
 * At start, sizes the assigned rectangle to 100 units wide and as tall as the text's preferred
 * height, and writes that height to the log at error level.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;

public class NewBehaviourScript : MonoBehaviour 
{
	public RectTransform rectTrans;
	public Image img;
	public Image img2;
	public Ease ease;

	Slider slider;
	InputField inputfield;
	Tween ter;

	DoTweenHelper dth;

	public Text txt;

	public SkeletonGraphic skeletonGraphic;
	public SkeletonDataAsset sda;

	void Start()
	{
		rectTrans.sizeDelta = new Vector2(100, txt.preferredHeight);
		Debug.LogError(txt.preferredHeight);
	}

	public void Funck()
	{
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
		}
		else if (Input.GetMouseButtonUp(0))
		{
		}
	}
}
