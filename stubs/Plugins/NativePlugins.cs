// Stand-in for the native device plugins (local notifications, iOS camera picker, Android share sheet, in-app
// browser): they record what was asked in public static lists (cleared on boot) and answer as a device would.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidNotificationManager
{
    public static readonly List<int> Cancelled = new List<int>();
    public static int CancelAllCalls;

    static AndroidNotificationManager() { Engine.OnBoot += () => { Cancelled.Clear(); CancelAllCalls = 0; }; }

    /// <summary>
    /// Only the id is recorded, and clearFromPrefs is ignored.
    /// </summary>
    public void CancelLocalNotification(int id, bool clearFromPrefs = true) { Cancelled.Add(id); }
    public void CancelAllLocalNotifications() { CancelAllCalls++; }
}

public class IOSNotificationController
{
    public static readonly List<int> Cancelled = new List<int>();
    public static int CancelAllCalls;

    static IOSNotificationController() { Engine.OnBoot += () => { Cancelled.Clear(); CancelAllCalls = 0; }; }

    public void CancelLocalNotificationById(int id) { Cancelled.Add(id); }
    public void CancelAllLocalNotifications() { CancelAllCalls++; }
}

public enum ISN_ImageSource { Camera }

public class IOSImagePickResult : ISN_Result
{
    public Texture2D Image { get; private set; }
    public IOSImagePickResult(Texture2D image) : base(image != null) { Image = image; }
}

// The picker "takes" a blank 100x100 photo (PickSize) and hands it to OnImagePicked on the next frame.
public class IOSCamera
{
    public static event Action<IOSImagePickResult> OnImagePicked;
    public static readonly List<ISN_ImageSource> PickRequests = new List<ISN_ImageSource>();
    public static int PickSize = 100;

    static IOSCamera() { Engine.OnBoot += () => { OnImagePicked = null; PickRequests.Clear(); PickSize = 100; }; }

    public void PickImage(ISN_ImageSource source)
    {
        PickRequests.Add(source);
        Engine.Post(() => OnImagePicked?.Invoke(new IOSImagePickResult(new Texture2D(PickSize, PickSize))));
    }
}

public static class AndroidSocialGate
{
    public class Share { public string Caption, Message, Subject; }
    public static readonly List<Share> Shared = new List<Share>();

    static AndroidSocialGate() { Engine.OnBoot += () => Shared.Clear(); }

    public static void StartShareIntent(string caption, string message, string subject = "")
    {
        Shared.Add(new Share { Caption = caption, Message = message, Subject = subject });
        // No share sheet opens; the request is only recorded and logged.
        Debug.Log("[Share] " + caption + ": " + message);
    }
}

public static class InAppBrowser
{
    public class DisplayOptions
    {
        public string pageTitle, barBackgroundColor, textColor;
        public bool displayURLAsPageTitle = true;
    }

    public static readonly List<string> OpenedURLs = new List<string>();
    public static readonly List<DisplayOptions> OpenedOptions = new List<DisplayOptions>();
    public static int ClearCacheCalls;

    static InAppBrowser() { Engine.OnBoot += () => { OpenedURLs.Clear(); OpenedOptions.Clear(); ClearCacheCalls = 0; }; }

    public static void OpenURL(string url, DisplayOptions options = null)
    {
        OpenedURLs.Add(url);
        OpenedOptions.Add(options);
        // No browser opens; the URL and its options, which may be null, are only recorded and
        // logged.
        Debug.Log("[InAppBrowser] " + url);
    }

    public static void ClearCache() { ClearCacheCalls++; }
}
