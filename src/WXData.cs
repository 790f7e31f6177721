/// <summary>
/// Builds the WeChat OAuth request URLs and holds the token state they need. The code-exchange,
/// check, refresh and user-info URLs are formatted from the fixed app credentials, ApiUrl, and the
/// stored access token, refresh token and openid. SDKCallBack fills these in after each token
/// response. The values live in static fields, so they last for the process and are shared by every
/// caller.
/// </summary>
public static class WXData
{
    private const string _appId = "YOUR_WECHAT_APP_ID";
    private const string _appSecret = "YOUR_WECHAT_APP_SECRET";

    private static string _accessToken;
    private static string _refreshToken;
    private static string _openid;

    /// <summary>
    /// The API's base address.
    /// </summary>
    public static string ApiUrl = "https://api.weixin.qq.com";

    /// <summary>
    /// ApiUrl is prepended before formatting, so changing it redirects all four requests.
    /// </summary>
    public static string GetApplyTokenURL(string code)
    {
        return string.Format(
            ApiUrl + "/sns/oauth2/access_token?appid={0}&secret={1}&code={2}&grant_type=authorization_code",
            _appId, _appSecret, code);
    }

    /// <summary>
    /// The check and user-info URLs both need the access token and openid; before these are stored,
    /// string.Format writes the null values as empty text.
    /// </summary>
    public static string GetCheckTokenURL()
    {
        return string.Format(ApiUrl + "/sns/auth?access_token={0}&openid={1}", _accessToken,
            _openid);
    }

    public static string GetRefreshTokenURL()
    {
        return string.Format(ApiUrl + "/sns/oauth2/refresh_token?appid={0}&grant_type=refresh_token&refresh_token={1}",
                _appId, _refreshToken);
    }

    public static string GetUserInfoURL()
    {
        return string.Format(ApiUrl + "/sns/userinfo?access_token={0}&openid={1}", _accessToken,
            _openid);
    }

    public static string RefreshToken
    {
        get { return _refreshToken; }
        set { _refreshToken = value; }
    }

    public static string AccessToken
    {
        get { return _accessToken; }
        set { _accessToken = value; }
    }

    public static string OpenID
    {
        get { return _openid; }
        set { _openid = value; }
    }
}
