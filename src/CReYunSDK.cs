/*
 * Wraps the TrackingIO analytics singleton behind static calls. Init finds or creates one
 * persistent "reyunSDK" object carrying this component, and that component's Start later
 * initializes TrackingIO, so initialization runs after Init returns, not inside it. The static
 * event methods forward account registration, login and recharge start and success straight to
 * TrackingIO.
 */
using UnityEngine;
using System;
using System.Runtime;

public class CReYunSDK:MonoBehaviour {

	//全局引用
	static GameObject thisGo;

	static CReYunSDK instance = null;

	void Awake()
	{
		instance = this;
	}

	void Start(){
		TrackingIO.Instance.init("YOUR_TRACKINGIO_APP_KEY", "_default_");
	}
	
	/// <summary>
	/// Only a newly created object turns on TrackingIO logging; an existing object found by name is
	/// reused as it is.
	/// </summary>
	public static void Init (){
        thisGo = GameObject.Find("reyunSDK");
        if (!thisGo)
        {
            Debug.Log("init reyunSDK");
            thisGo = new GameObject("reyunSDK");
            thisGo.AddComponent<CReYunSDK>();
            DontDestroyOnLoad(thisGo);

            TrackingIO.Instance.setPrintLog(true);
        }
	}

	//注册事件
	public static void Register (String accountId ){
		TrackingIO.Instance.register(accountId);
	}
    //登录事件
    public static void Login(String accountId)
    {
        TrackingIO.Instance.login(accountId);
    }
	//充值开始 
	public static void StartRecharge(string orderId, string payType,string currencyType,  float currencyCount){
		TrackingIO.Instance.setryzfStart(orderId, payType, currencyType, currencyCount);
	}

	//充值成功 
	public static void RechargeSuccess(string orderId, string payType,string currencyType,  float currencyCount){
		TrackingIO.Instance.setryzf(orderId, payType, currencyType, currencyCount);
	}
}
