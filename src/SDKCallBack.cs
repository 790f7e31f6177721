/*
 * Runs the WeChat OAuth login as a chain of HTTP requests and reports each outcome through
 * AuthCallback, while OnShareAction relays share results to ShareCallback. WXGetToken exchanges an
 * authorization code for tokens and stores them in WXData, then checks the access token. A valid
 * token leads to the user-info request; an invalid one leads to a refresh followed by user info.
 * CheckAccessToken enters the same chain at the check step when tokens are already stored.
 * AuthCallback receives 10 when a code exchange starts, 1 on any failure, and 0 with the user-info
 * JSON text on success.
 */
using UnityEngine;
using System.Collections;
using System;
using BestHTTP;
using DS.Core;
using MiniJSON;

public class SDKCallBack : MonoBehaviour
{
    public static SDKCallBack Instance
    {
        get;
        private set;
    }
    /// <summary>
    /// 微信登陆回调
    /// </summary>
    public Action<int, string> AuthCallback
    {
        get;
        set;
    }
    /// <summary>
    /// 分享回调
    /// </summary>
    public Action ShareCallback
    {
        get;
        set;
    }

    void Awake()
    {
        Instance = this;
    }
    /// <summary>
    /// 通过code获取Token
    /// </summary>
    /// <param name="code"></param>
    public void WXGetToken(string code)
    {
        WXApplyToken(code);
    }

    public void CheckAccessToken()
    {
        // Both the access token and the openid must be present, since the check URL carries both;
        // otherwise failure (1) is reported without sending any request.
        if (string.IsNullOrEmpty(WXData.AccessToken) == false && string.IsNullOrEmpty(WXData.OpenID)==false)
        {
            WXCheckToken();
            return;
        }
        if(AuthCallback!=null)
        {
            AuthCallback(1, null);
        }
    }

    #region 分享
    public void OnShareAction()
    {
        if (ShareCallback != null)
        {
            ShareCallback();
        }
    }
    #endregion

    #region 微信授权登录 http://mp.weixin.qq.com/wiki/index.php?title=%E7%BD%91%E9%A1%B5%E6%8E%88%E6%9D%83%E8%8E%B7%E5%8F%96%E7%94%A8%E6%88%B7%E5%9F%BA%E6%9C%AC%E4%BF%A1%E6%81%AF

    private void WXApplyToken(string code)
    {
        string url = WXData.GetApplyTokenURL(code);
        // Logs only the part before '?', which keeps the query string with the app credentials and
        // the code out of the log.
        Debugger.Log("url:" + url.Split('?')[0]);

        if (AuthCallback != null)
        {
            // Code 10 tells the listener that the exchange has started, before the request is
            // sent.
            AuthCallback(10, null);
        }

        HTTPRequest request = new HTTPRequest(new System.Uri(url), delegate (HTTPRequest r, HTTPResponse response)
        {
            if (r.State == HTTPRequestStates.Finished && r.Response.IsSuccess)
            {
                // The body is expected to be a JSON object; all three values are stored before the
                // check, because WXData builds the check URL from them.
                var hashtable =Json.Deserialize(r.Response.DataAsText) as System.Collections.Hashtable;
                WXData.RefreshToken = (string)hashtable["refresh_token"];
                WXData.AccessToken = (string)hashtable["access_token"];
                WXData.OpenID = (string)hashtable["openid"];

                WXCheckToken();
            }
            else
            {
                string error = "Request Finished with Error! " + (r.Exception != null ? (r.Exception.Message + "\n" + r.Exception.StackTrace) : "No Exception");
                if(AuthCallback!=null)
                {
                    AuthCallback(1, null);
                }
                Debugger.LogError("微信登陆Apply:" + error);
            }
        });

        request.EnableTimoutForStreaming = true;

        // Start processing the request
        request.Send();
    }

    private void WXCheckToken()
    {
        string url = WXData.GetCheckTokenURL();
        Debugger.Log("url:" + url.Split('?')[0]);
        HTTPRequest request = new HTTPRequest(new System.Uri(url), delegate(HTTPRequest r, HTTPResponse response)
        {
            if (r.State == HTTPRequestStates.Finished && r.Response.IsSuccess)
            {
                var hashtable = Json.Deserialize(r.Response.DataAsText) as System.Collections.Hashtable;
                // MiniJSON returns whole numbers as long, so the value is unboxed as long before
                // it is narrowed to int.
                int errCode=(int)((long)hashtable["errcode"]);
                Debugger.Log("微信登陆Check:" + errCode);
                // errcode 0 means the access token is still valid; any other value tries a refresh
                // instead of failing straight away.
                if (errCode == 0)
                {
                    WXGetUserInfo();
                }
                else
                {
                    WXRefreshToken();
                    Debugger.Log("微信登陆Check:更新");
                }
            }
            else
            {
                if(AuthCallback!=null)
                {
                    AuthCallback(1, null);
                }
                Debugger.LogError("微信登陆Check:" + r.State);
            }
        });

        request.EnableTimoutForStreaming = true;

        // Start processing the request
        request.Send();
    }

    private void WXRefreshToken()
    {
        string url = WXData.GetRefreshTokenURL();
        Debugger.Log("url:" + url.Split('?')[0]);
        HTTPRequest request = new HTTPRequest(new System.Uri(url), delegate(HTTPRequest r, HTTPResponse response)
        {
            if (r.State == HTTPRequestStates.Finished && r.Response.IsSuccess)
            {
                System.Collections.Hashtable hashtable = null;

                int errCode = 0;
                try
                {
                    // Parsing is wrapped so that a malformed or unexpected body counts as errcode
                    // 1 and is reported as a failure.
                    hashtable = Json.Deserialize(r.Response.DataAsText) as System.Collections.Hashtable;
                    errCode = (int)((long)hashtable["errcode"]);
                }catch(Exception ex)
                {
                    errCode = 1;
                    Debugger.LogError(ex);
                }
                
                if (errCode == 0)
                {
                    // A successful refresh replaces all three stored values before the user info
                    // is fetched, so that request uses the new access token.
                    WXData.RefreshToken = (string)hashtable["refresh_token"];
                    WXData.AccessToken = (string)hashtable["access_token"];
                    WXData.OpenID = (string)hashtable["openid"];
                    WXGetUserInfo();
                }
                else
                {
                    Debugger.Log("微信登陆Refresh:" + errCode);
                    if (AuthCallback != null)
                    {
                        AuthCallback(1, null);
                    }
                }
            }
            else
            {
                if (AuthCallback != null)
                {
                    AuthCallback(1, null);
                }
                Debugger.LogError("微信登陆Refresh:" + r.State);
            }
        });

        request.EnableTimoutForStreaming = true;

        // Start processing the request
        request.Send();
    }

    private void WXGetUserInfo()
    {
        string url = WXData.GetUserInfoURL();
        HTTPRequest request = new HTTPRequest(new System.Uri(url), delegate (HTTPRequest r, HTTPResponse response)
        {
            if (r.State == HTTPRequestStates.Finished && r.Response.IsSuccess)
            {
                string ret = r.Response.DataAsText;
                if (AuthCallback != null)
                {
                    // An empty body is reported as failure (1) even though the HTTP request
                    // succeeded; otherwise the raw JSON text is passed on with code 0.
                    if (string.IsNullOrEmpty(ret) == true)
                    {
                        AuthCallback(1, ret);
                    }
                    else
                    {
                        AuthCallback(0, ret);
                    }
                }
            }
            else
            {
                if (AuthCallback != null)
                {
                    AuthCallback(1, null);
                }
                Debugger.LogError("微信登陆Info:" + r.State);
            }
        });

        request.EnableTimoutForStreaming = true;

        // Start processing the request
        request.Send();
    }
    #endregion
}
