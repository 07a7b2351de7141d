using UnityEngine;

using System;

public class GetRealServerTime : MonoBehaviour
{

    public static DateTime GetCurrentServerTime()
    {
        return GetServerTime.GetNetworkTime();
    }

    public static DateTime GetStoredServerTime()
    {
        return GetServerTime.UnixTimeStampToDateTime(PlayerPrefs.GetInt("StoredServerTime"));
    }

    public static double GeTotalHours()
    {
        return ((TimeSpan)(GetCurrentServerTime() - GetStoredServerTime())).TotalHours;
    }

    public static double GetTotalMinutes()
    {
        return ((TimeSpan)(GetCurrentServerTime() - GetStoredServerTime())).TotalMinutes;
    }

    public static double GetTotalSeconds()
    {
        return ((TimeSpan)(GetCurrentServerTime() - GetStoredServerTime())).TotalSeconds;
    }

    public static void SetCurrentServerTimeInPrefs()
    {
        DateTime dateTime = GetCurrentServerTime();
        int value = GetServerTime.DateTimeToUnixTimestamp(dateTime);
        PlayerPrefs.SetInt("StoredServerTime", value);
    }

}
