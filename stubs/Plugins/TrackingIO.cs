// Stand-in for the TrackingIO (ReYun) analytics SDK: records each call and, after
// setPrintLog(true), prints it.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class TrackingIO
{
    public static readonly TrackingIO Instance = new TrackingIO();
    /// <summary>Each call, e.g. "register(acc)" or "setryzf(o1, alipay, CNY, 6)".</summary>
    public readonly List<string> Calls = new List<string>();
    bool printLog;

    public void init(string appKey, string channelId) { Record("init", appKey, channelId); }
    public void setPrintLog(bool print) { printLog = print; Record("setPrintLog", print ? "true" : "false"); }
    public void register(string accountId) { Record("register", accountId); }
    public void login(string accountId) { Record("login", accountId); }
    public void setryzfStart(string transactionId, string paymentType, string currencyType, float currencyAmount)
    { Record("setryzfStart", transactionId, paymentType, currencyType, currencyAmount.ToString(CultureInfo.InvariantCulture)); }
    public void setryzf(string transactionId, string paymentType, string currencyType, float currencyAmount)
    { Record("setryzf", transactionId, paymentType, currencyType, currencyAmount.ToString(CultureInfo.InvariantCulture)); }

    /// <summary>
    /// Calls stay in memory and the Unity log; the real TrackingIO SDK instead reports each event
    /// to its service.
    /// </summary>
    void Record(string name, params string[] args)
    {
        string call = name + "(" + string.Join(", ", args) + ")";
        lock (Calls) Calls.Add(call);
        if (printLog) Debug.Log("TrackingIO " + call);
    }
}
