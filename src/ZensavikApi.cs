/*
 * Sends player details to a web API for SMS registration as query-string parameters on a
 * synchronous POST, and logs whether the reply mentions success.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using UnityEngine;

public class ZensavikApi
{
    /// <summary>
    /// The path is appended directly after this value, so it must end with a slash.
    /// </summary>
    public static string ApiBaseUrl = "https://demo.gamebackend.example/"; // SMS-registration API address
    public void RegisterPlayerDataForSMS(string DeviceId, string PlayerName, string Email, string Mobile, string EventName)
    {

        try
        {
            // Null arguments become empty strings, and each value is URL-escaped before being
            // joined into the query.
            string URI = ApiBaseUrl + "zensavik_api/index.php/home/PostMobileDataForRegsiterdUsers?device_id=" + Uri.EscapeDataString(DeviceId ?? string.Empty) + "&player_name=" + Uri.EscapeDataString(PlayerName ?? string.Empty) + "&email=" + Uri.EscapeDataString(Email ?? string.Empty) + "&mobile=" + Uri.EscapeDataString(Mobile ?? string.Empty) + "&event_name=" + Uri.EscapeDataString(EventName ?? string.Empty);
            WebRequest WEBreq = WebRequest.Create(URI);
            WEBreq.ContentType = "application/json";
            WEBreq.Method = "POST";
            // GetResponse blocks the caller until the server answers.
            HttpWebResponse WEBresp = WEBreq.GetResponse() as HttpWebResponse;
            // An empty CharacterSet falls back to UTF-8 for decoding the reply.
            Encoding enc = WEBresp.CharacterSet == string.Empty ? Encoding.UTF8 : Encoding.GetEncoding(WEBresp.CharacterSet);
            using (Stream stream = WEBresp.GetResponseStream())
            {
                StreamReader reader = new StreamReader(stream, enc);
                string reply = reader.ReadToEnd();
                if (reply.Contains("success"))
                {
                    Debug.Log("Send player data success");
                }
            }

        }
        catch (Exception e)
        {
            Debug.Log("ERROR : " + e.Message);
        }

    }
}
