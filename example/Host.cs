using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Text;
using Facebook.Unity;
using HedgehogTeam.EasyTouch;
using PlayerIOClient;
using StandIn.Servers;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host: does Unity's part (frames, scene loads, taps and keys) and the game server's part (room messages typed in),
/// with the stand-in time, SMS and mail servers on loopback. The tests drive the game through the same functions.
/// </summary>
public class Host : IDisposable
{
    public const float FrameStep = 1f / 30;
    public TimeServer Time;
    public SmsApiServer Sms;
    public MailServer Mail;

    public void Start(bool online = true)
    {
        Engine.Boot(AppContext.BaseDirectory);
        Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        Screen.width = 1920;
        Screen.height = 1080;
        SystemInfo.deviceUniqueIdentifier = "device-1";
        Time = new TimeServer().Start();
        Sms = new SmsApiServer().Start();
        Mail = new MailServer().Start();
        string certificate = Mail.Certificate.GetCertHashString();
        ServicePointManager.ServerCertificateValidationCallback = (s, c, chain, errors) =>
            errors == SslPolicyErrors.None || c?.GetCertHashString() == certificate;
        PlayerIO.FacebookTokenResolver = FB.UserIdForToken;
        Launch();
    }

    // The game starts as a new process: fresh statics, settings pointed at the stand-in servers, the Loading scene.
    void Launch()
    {
        ResetGameStatics();
        GetServerTime.NtpHost = "127.0.0.1";
        GetServerTime.NtpPort = Time.Port;
        ZensavikApi.ApiBaseUrl = Sms.BaseUrl;
        PlayerIO_PlayerInfo.MailHost = "localhost";
        PlayerIO_PlayerInfo.MailPort = Mail.Port;
        SceneStart.Hook();
        SceneManager.LoadScene(0);
        Wait(1);
    }

    // The app closes as a phone closes it, SECONDS of network time pass, and it starts again on the same device and backend.
    public void Restart(float seconds = 0)
    {
        Quit();
        Time.Offset += TimeSpan.FromSeconds(seconds);
        Engine.Boot(AppContext.BaseDirectory, restart: true);
        Launch();
    }

    // The app is closed: Unity's application-quit call, then the frame ends.
    public void Quit()
    {
        Engine.ApplicationQuit();
        Wait(FrameStep);
    }

    public void Pause(bool paused)
    {
        Engine.ApplicationPause(paused);
        Wait(FrameStep);
    }

    // A fresh start of the game, as a new process: its static fields get back the values they had before it first ran.
    static List<(FieldInfo Field, object Value)> initialStatics;

    static void ResetGameStatics()
    {
        initialStatics ??= typeof(MainCanvas).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToList();
        foreach ((FieldInfo field, object value) in initialStatics)
            field.SetValue(null, value is ICollection && !(value is Array) ? Activator.CreateInstance(value.GetType()) : value);
    }

    public void Dispose()
    {
        Time?.Stop();
        Sms?.Stop();
        Mail?.Stop();
    }

    // Simulated time; the time server's clock moves with it.
    public void Wait(float seconds)
    {
        int frames = Math.Max(1, (int)Math.Round(seconds / FrameStep));
        Time.Offset += TimeSpan.FromSeconds(frames * FrameStep);
        for (int i = 0; i < frames; i++) Engine.Step(FrameStep);
    }

    // An active object by its path, or by the end of its path ("Dialog/Back" finds "MainCanvas/X(Clone)/Dialog/Back").
    public GameObject Find(string path)
    {
        return Engine.Objects.Where(go => go && go.activeInHierarchy)
            .FirstOrDefault(go => { string p = PathOf(go); return p == path || p.EndsWith("/" + path); });
    }

    static string PathOf(GameObject go)
    {
        Transform parent = go.transform.parent;
        return parent == null ? go.name : PathOf(parent.gameObject) + "/" + go.name;
    }

    GameObject Need(string path)
    {
        GameObject go = Find(path);
        if (go == null) throw new ArgumentException("no active object " + path);
        return go;
    }

    // Selects and presses a button, flips a toggle, or touches a ticket cell; then the object's pointer-click triggers run.
    public void Tap(string path)
    {
        GameObject go = Need(path);
        Button button = go.GetComponent<Button>();
        Toggle toggle = go.GetComponent<Toggle>();
        if (button != null) button.Press();
        else if (toggle != null) toggle.Press();
        else
        {
            // EasyTouch picks only objects whose collider is on.
            Collider2D collider = go.GetComponent<Collider2D>();
            if (collider == null || !collider.enabled) throw new ArgumentException("nothing to tap at " + path);
            EventSystem.current.SetSelectedGameObject(go);
            EasyTouch.RaiseTouchStart(go);
            EasyTouch.RaiseTouchUp(go);
        }
        foreach (EventTrigger trigger in go.GetComponents<EventTrigger>()) trigger.OnPointerClick();
        Wait(FrameStep);
    }

    public void Type(string path, string text)
    {
        Need(path).GetComponent<InputField>().Type(text);
        Wait(FrameStep);
    }

    public void Slide(string path, float value)
    {
        Need(path).GetComponent<Slider>().value = value;
        Wait(FrameStep);
    }

    public void Key(string key)
    {
        Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), key, true));
        Wait(FrameStep);
    }

    // Off also loses the open room connection, as a device that loses its network does.
    public void Net(bool on)
    {
        Application.internetReachability = on ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        if (!on) Connection.Last?.Drop();
        Wait(FrameStep);
    }

    // A message from the game server to the open connection.
    public void Room(string type, params object[] values)
    {
        Connection.Last.Deliver(Message.Create(type, values));
        Wait(FrameStep);
    }

    public List<Message> Sent()
    {
        return Connection.Last == null ? new List<Message>() : Connection.Last.Sent;
    }

    // The active objects (under a path) with their texts and states, one a line.
    public string Show(string path)
    {
        StringBuilder text = new StringBuilder();
        IEnumerable<GameObject> roots = string.IsNullOrEmpty(path)
            ? Engine.Objects.Where(go => go && go.activeInHierarchy && go.transform.parent == null && go.transform.childCount > 0)
            : new[] { Need(path) };
        foreach (GameObject root in roots) Describe(root, 0, text);
        return text.ToString().TrimEnd();
    }

    static void Describe(GameObject go, int depth, StringBuilder text)
    {
        text.Append(' ', depth * 2).Append(go.name);
        TextMeshProUGUI tmp = go.GetComponent<TextMeshProUGUI>();
        Text label = go.GetComponent<Text>();
        InputField input = go.GetComponent<InputField>();
        Button button = go.GetComponent<Button>();
        Toggle toggle = go.GetComponent<Toggle>();
        Slider slider = go.GetComponent<Slider>();
        if (tmp != null) text.Append(" \"").Append(tmp.text).Append('"');
        if (label != null) text.Append(" \"").Append(label.text).Append('"');
        if (input != null) text.Append(" [input \"").Append(input.text).Append("\"]");
        if (button != null && !button.interactable) text.Append(" [disabled]");
        if (toggle != null) text.Append(toggle.isOn ? " [on]" : " [off]");
        Image image = go.GetComponent<Image>();
        if (image != null && !image.enabled) text.Append(" [image off]");
        if (slider != null) text.Append(" [").Append(slider.value.ToString(CultureInfo.InvariantCulture)).Append(']');
        text.AppendLine();
        foreach (Transform child in go.transform)
            if (child.gameObject.activeSelf) Describe(child.gameObject, depth + 1, text);
    }

    // One host command; returns what it prints.
    public string Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string rest = line.Trim().Substring(words[0].Length).Trim();
        try
        {
            switch (words[0])
            {
                case "tap": Tap(rest); return "ok";
                case "type": Type(words[1], rest.Substring(words[1].Length).Trim()); return "ok";
                case "slide": Slide(words[1], float.Parse(words[2], CultureInfo.InvariantCulture)); return "ok";
                case "key": Key(words[1]); return "ok";
                case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); return "ok";
                case "show": return Show(rest);
                case "net": Net(words[1] == "on"); return "ok";
                case "room": Room(words[1], words.Skip(2).Select(Value).ToArray()); return "ok";
                case "sent": return string.Join("\n", Sent().Select(m => m.ToString()));
                case "pause": Pause(words[1] == "on"); return "ok";
                case "restart": Restart(words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 0); return "ok";
                default: return "commands: tap PATH, type PATH TEXT, slide PATH VALUE, key escape, wait SECONDS, show [PATH], net on|off, room TYPE ARG..., sent, pause on|off, restart [SECONDS], quit";
            }
        }
        catch (Exception e)
        {
            return "error: " + e.Message;
        }
    }

    // A typed room argument: an int, true/false, or a string.
    static object Value(string word)
    {
        if (int.TryParse(word, out int number)) return number;
        if (word == "true" || word == "false") return word == "true";
        return word;
    }
}
