/*
 * Measures time elapsed since a server time saved in PlayerPrefs as an int Unix timestamp, using
 * GetServerTime for fetching and conversion.
 */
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
        // A missing key reads as 0 from PlayerPrefs.GetInt.
        return GetServerTime.UnixTimeStampToDateTime(PlayerPrefs.GetInt("StoredServerTime"));
    }

    public static double GeTotalHours()
    {
        // Each call fetches the current time again.
        return (GetCurrentServerTime() - GetStoredServerTime()).TotalHours;
    }

    public static double GetTotalMinutes()
    {
        return (GetCurrentServerTime() - GetStoredServerTime()).TotalMinutes;
    }

    public static double GetTotalSeconds()
    {
        return (GetCurrentServerTime() - GetStoredServerTime()).TotalSeconds;
    }

    public static void SetCurrentServerTimeInPrefs()
    {
        PlayerPrefs.SetInt("StoredServerTime", GetServerTime.DateTimeToUnixTimestamp(GetCurrentServerTime()));
    }

}
