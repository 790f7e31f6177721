/*
 * Reads the device's GPS position once and reports it to a Lua callback as (success, latitude,
 * longitude). LocalAddress rejects the request at once when the user has location turned off.
 * Otherwise it runs StartGPS as a coroutine on the GameApplication instance. StartGPS starts the
 * location service, polls its status, and stops it again on each exit path. The callback is called
 * once and then disposed, so the caller cannot reuse it.
 */
using LuaInterface;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public static class GPSAddress
{
    public static void LocalAddress(LuaFunction callback)
    {
        if (Input.location.isEnabledByUser == false)
        {
            LuaInterface.Debugger.LogError("isEnabledByUser value is:" + Input.location.isEnabledByUser + " Please turn on the GPS");
            callback.Call<bool, int, int>(false, 0, 0);
            callback.Dispose();
            return;
        }

        GameApplication.Instance.StartCoroutine(StartGPS(callback));
    }

    private static IEnumerator StartGPS(LuaFunction callback)
    {
        // Desired accuracy and update distance are both 10 meters.
        Input.location.Start(10f, 10f);
        // Polls once per second while the service is initializing, so it gets about 20 seconds
        // before this counts as a timeout.
        int maxWait = 20;
        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            maxWait--;
        }

        if (maxWait < 1)
        {
            LuaInterface.Debugger.LogError("Init GPS service time out");
            Input.location.Stop();
            callback.Call<bool, int, int>(false, 0, 0);
            callback.Dispose();
            yield break;
        }

        if (Input.location.status == LocationServiceStatus.Failed)
        {
            LuaInterface.Debugger.LogError("Unable to determine device location");
            Input.location.Stop();
            callback.Call<bool, int, int>(false, 0, 0);
            callback.Dispose();
            yield break;
        }
        
        // Reached when the status is no longer Initializing within the wait and is not Failed;
        // lastData holds the most recent fix, and the service is stopped after the callback runs.
        callback.Call<bool, float, float>(true, Input.location.lastData.latitude, Input.location.lastData.longitude);
        callback.Dispose();
        Input.location.Stop();
    }
}
