/*
 * Records short voice messages from the default microphone and uploads them, and downloads
 * messages to play back as AudioClips. BeginRecord starts a 20-second, 8000 Hz mono capture.
 * EndRecord trims it, converts the floats to 16-bit PCM bytes, caches a clip of the user's latest
 * message under its generated file name, and uploads the deflate-compressed bytes. DownLoad
 * returns a cached clip directly, or fetches the file from VoiceDownload and reverses the
 * encoding. Each Lua callback is disposed after its single call.
 */
using BestHTTP.Decompression.Zlib;
using LuaInterface;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Voice
{
    public const int SamplingRate = 8000;//录音采样率

    #region 录音
    public static string VoiceUpload;
    public static string VoiceDownload;
    //存放当前录制的录音数据
    private static AudioClip _clip;
    //存放已录制的录音数据,Map<Url,AudioClip>
    private static Dictionary<string, string> cacheRecordUrlMap = new Dictionary<string, string>();
    private static Dictionary<string, AudioClip> cacheRecordClipMap = new Dictionary<string, AudioClip>();
    //开始录音
    public static void BeginRecord()
    {
        // Ends any recording still running so the new one starts from sample 0; the null device
        // name selects the default microphone, and the clip does not loop.
        Microphone.End(null);
        _clip = Microphone.Start(null, false, 20, SamplingRate);
    }
    //结束录音
    public static bool EndRecord(string desk,string userid,LuaFunction callback)
    {
        //没有录音或已取消
        if (_clip == null)
        {
            Microphone.End(null);
            return false;
        }
        int recordTimes;
        // While still recording, the duration is the sample position divided by the rate: position
        // 12000 gives 1 second, and anything under 8000 gives 0, which discards the take. If
        // recording already stopped, the 20-second limit was reached, and 10 is used only to pass
        // that check.
        int position = Microphone.GetPosition(null);
        if (Microphone.IsRecording(null))
        {
            recordTimes = position / SamplingRate;
        }
        else
        {
            recordTimes = 10;
        }
        //录满20秒后麦克风自动停止，整段都是录音
        int sampleCount = Microphone.IsRecording(null) ? position : _clip.samples;
        Microphone.End(null);
        
        if (recordTimes < 1)
        {
            _clip = null;
            return false;
        }
        
        float[] samples = new float[sampleCount];
        _clip.GetData(samples, 0);
        DateTime now = DateTime.Now;

        //文件名格式，d和i后面跟内容
        string url = "" + now.Day + now.Hour + now.Minute + now.Second + (now.Millisecond + UnityEngine.Random.Range(100,999)) + "d" + desk + "i" + userid + ".wav";

        //量化压缩录音数据
        byte[] data = new byte[samples.Length * 2];
        // Each float in -1..1 is scaled by 32767 and truncated to a short, stored as two bytes in
        // BitConverter's order: 0.5 becomes 16383, and 20 seconds (160000 samples) give 320000
        // bytes.
        int rescale = short.MaxValue;
        for (int i = 0; i < samples.Length; i++)
        {
            short temshort = (short)(samples[i] * rescale);
            byte[] temdata = BitConverter.GetBytes(temshort);
            data[i * 2] = temdata[0];
            data[i * 2 + 1] = temdata[1];
        }

        //缓存当前录音
        //伪LRU，只缓存自己最新的一次录音，这样可以防止内存泄漏
        string oldurl = null;
        // The url map is keyed by user id, so each user keeps one cached clip; the earlier clip
        // leaves the clip map when a new file name arrives.
        cacheRecordUrlMap.TryGetValue(userid, out oldurl);
        if (oldurl != url)
        {
            if (!string.IsNullOrEmpty(oldurl))
            {
                //移除缓存
                cacheRecordClipMap.Remove(oldurl);
            }
            // The cached clip is built from the original float samples, so DownLoad with this file
            // name returns it without a network request.
            AudioClip rclip = AudioClip.Create(url, samples.Length, 1, SamplingRate, false);
            rclip.SetData(samples, 0);
            cacheRecordClipMap[url] = rclip;
            cacheRecordUrlMap[userid] = url;
        }
        
        // Cleared before the upload starts, so a later EndRecord without a new BeginRecord returns
        // false.
        _clip = null;
        //上传
        GameApplication.Instance.StartCoroutine(UpLoad(data, url,callback));
        return true;
    }
    //上传
    private static IEnumerator UpLoad(byte[] data, string filename,LuaFunction callback)
    {
        // Compresses the raw PCM with deflate and posts it as the "post" file field, together with
        // the name; the callback gets the file name when the WWW error is empty.
        byte[] cdata = BestHTTP.Decompression.Zlib.DeflateStream.CompressBuffer(data);
        WWWForm form = new WWWForm();
        form.AddField("name", filename);
        form.AddBinaryData("post", cdata, filename);
        WWW www = new WWW(VoiceUpload, form);
        yield return www;
        if (callback != null)
        {
            //上传失败时回调nil
            callback.Call<string>(string.IsNullOrEmpty(www.error) ? filename : null);
            callback.Dispose();
        }
    }
    //取消录音
    public static void CrealRecord()
    {
        if (_clip != null)
        {
            // Unloads the in-progress clip and empties both caches, so later requests for
            // previously cached names go over the network.
            _clip.UnloadAudioData();
            _clip = null;
        }
        cacheRecordUrlMap.Clear();
        cacheRecordClipMap.Clear();
    }
    #endregion

    #region 播放录音
    /// <summary>
    /// 下载录音
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static void DownLoad(string url, LuaFunction callback)
    {
        AudioClip cachedclip = null;
        cacheRecordClipMap.TryGetValue(url, out cachedclip);
        if (cachedclip != null)
        {
            if (callback != null)
            {
                callback.Call<AudioClip>(cachedclip);
                callback.Dispose();
            }
            return;
        }
        else
        {
            GameApplication.Instance.StartCoroutine(DownloadVoice(url, callback));
        }
    }
    /// <summary>
    /// 下载录音核心
    /// </summary>
    /// <param name="url"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    private static IEnumerator DownloadVoice(string url, LuaFunction callback)
    {
        // The file name is appended to VoiceDownload with no separator added.
        string murl = VoiceDownload + url;
        WWW www = new WWW(murl);
        Debug.Log(murl);
        yield return www;
        if (string.IsNullOrEmpty(www.error) == true)
        {
            byte[] data = www.bytes;
            // Reverses UpLoad: inflate, then read two bytes per sample as a short and divide by
            // 32767, so 16383 becomes about 0.5; an odd trailing byte is dropped by the integer
            // division.
            data = BestHTTP.Decompression.Zlib.DeflateStream.UncompressBuffer(data);
            AudioClip clip = AudioClip.Create(url, data.Length / 2, 1, SamplingRate, false);
            float[] f = new float[data.Length / 2];
            float rescale = short.MaxValue;
            for (int i = 0; i < f.Length; i++)
            {
                f[i] = BitConverter.ToInt16(data, i * 2) / rescale;
            }
            clip.SetData(f, 0);
            clip.name = url;
            if (callback != null)
            {
                callback.Call<AudioClip>(clip);
                callback.Dispose();
            }
        }
        else if (callback != null)
        {
            //下载失败时回调nil
            callback.Call<AudioClip>(null);
            callback.Dispose();
        }
    }
    #endregion
}
