/*
 * Holds a room id handed in through InsertRoom until GetRoomID reads it. Reading clears the stored
 * value, so after InsertRoom("123") the first GetRoomID returns "123" and the next returns an
 * empty string.
 */
using DS.Core;
using UnityEngine;

public class PlatformIOS : MonoBehaviour
{
    public static PlatformIOS Instance;
    private static string _roomid = string.Empty;

    void Awake()
    {
        Instance = this;
    }
    /// <summary>
    /// 与该平台相关 其余平台请勿调用
    /// </summary>
    /// <param name="roomid"></param>
    public void InsertRoom(string roomid)
    {
        _roomid = roomid;
    }
    /// <summary>
    /// 与该平台相关 其余平台请勿调用
    /// </summary>
    public static string GetRoomID()
    {
        string id = _roomid;
        _roomid = string.Empty;
        return id;
    }
}
