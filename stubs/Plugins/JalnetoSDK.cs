// Stand-in for the channel SDK's Android side, Java class com.orange.shdgr.JalnetoSDK (reached
// through AndroidJavaObject.CallStatic). It answers as a native plug-in does, by
// GameObject.Find("jalnetoSDK").SendMessage(method, text). No sign-in or payment service here.
using System.Collections.Generic;
using UnityEngine;

namespace com.orange.shdgr
{
    public static class JalnetoSDK
    {
        /// <summary>Each call, e.g. "enterGame(info)".</summary>
        public static readonly List<string> Calls = new List<string>();

        public static void initSDK() { Record("initSDK()"); Answer("initSDKSuccess"); }
        public static void login() { Record("login()"); Answer("onLoginFailed"); }
        /// <summary>Unpaid: no answer.</summary>
        public static void pay(string orderInfo) { Record("pay(" + orderInfo + ")"); }
        public static void enterGame(string playerInfo) { Record("enterGame(" + playerInfo + ")"); }
        public static void openCustomerService(string info) { Record("openCustomerService(" + info + ")"); }
        public static void openWebview(string url) { Record("openWebview(" + url + ")"); }
        public static void openPlatform(string info) { Record("openPlatform(" + info + ")"); }
        public static void payOthers() { Record("payOthers()"); }

        static void Record(string call) { lock (Calls) Calls.Add(call); }

        static void Answer(string method)
        {
            var go = GameObject.Find("jalnetoSDK");
            if (go == null) Debug.LogWarning("SendMessage: object jalnetoSDK not found!");
            else go.SendMessage(method, "");
        }
    }
}
