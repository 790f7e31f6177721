/*
 * Captures the screen as a full-size JPEG and a small thumbnail JPEG in persistentDataPath, then
 * calls a Lua callback. Take deletes both old files and starts CheckFile on the GameApplication
 * instance. CheckFile waits for the end of a frame so the rendered image is complete, then reads
 * the framebuffer, scales it, writes both files and calls the callback. The textures live in
 * static fields, and the previous pair is destroyed on each capture.
 */
using LuaInterface;
using System.Collections;
using System.IO;
using UnityEngine;

public static class TakeScreenShot
{
    static string screenshotpath;
    static string thumbpath;
    static Texture2D screenShot;
    static Texture2D thumb;
    static int w, h;

    static TakeScreenShot()
    {
        screenshotpath = Application.persistentDataPath + "/screenshot.jpg";
        thumbpath = Application.persistentDataPath + "/thumb.jpg";
    }
    
    public static void Take(LuaFunction callback)
    {
        if(FileExist(screenshotpath))
        {
            File.Delete(screenshotpath);
        }

        if(FileExist(thumbpath))
        {
            File.Delete(thumbpath);
        }

        GameApplication.Instance.StartCoroutine(CheckFile(callback));
    }

    private static IEnumerator CheckFile(LuaFunction callback)
    {
        // If both files still exist, it waits one frame and starts a new copy of itself, repeating
        // until at least one is gone.
        if (FileExist(screenshotpath) == true && FileExist(thumbpath))
        {
            yield return new WaitForEndOfFrame();
            GameApplication.Instance.StartCoroutine(CheckFile(callback));
        }else
        {
            yield return new WaitForEndOfFrame();
            // Destroying the previous textures (null on the first capture) keeps only one pair in
            // memory.
            Object.Destroy(screenShot);
            Object.Destroy(thumb);
            screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            Rect rect = new Rect(0, 0, Screen.width, Screen.height);
            screenShot.ReadPixels(rect, 0, 0, false);
            screenShot.Apply();

            // Thumbnail width is fixed and height keeps the screen's aspect: a 1920x1080 landscape
            // screen gives 240x135, and a 1080x1920 portrait screen gives 134x238.
            if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight)
            {
                w = 240;
                h = (int)(240f * Screen.height / Screen.width);
            }else
            {
                w = 134;
                h = (int)(134f * Screen.height / Screen.width);
            }
            thumb = ScaleTexture(screenShot, w, h);
            // Uses JPEG quality 80 for the full image and 60 for the thumbnail.
            byte[] screenshotdata = screenShot.EncodeToJPG(80);
            byte[] thumbdata = thumb.EncodeToJPG(60);
            File.WriteAllBytes(screenshotpath, screenshotdata);
            File.WriteAllBytes(thumbpath, thumbdata);

            if (callback != null)
            {
                callback.Call();
                callback.Dispose();
            }
        }
    }

    private static Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);

        for (int i = 0; i < result.height; i++)
        {
            for (int j = 0; j < result.width; j++)
            {
                // Samples the source with normalized coordinates, so each target pixel takes a
                // bilinear blend from the matching spot of the full image; pixels are set one by
                // one and uploaded once by Apply.
                Color newColor = source.GetPixelBilinear((float)j / result.width, (float)i / result.height);
                result.SetPixel(j, i, newColor);
            }
        }

        result.Apply();

        return result;
    }

    private static bool FileExist(string path)
    {
        return File.Exists(path);
    }
}
