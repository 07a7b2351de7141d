/*
 * Shows a popup for a scheduled live event and counts down to its start once per second.
 * SetEventData stores the event time and a starting "current" time, fills the labels and starts a
 * repeating TimeTickEvent. Each tick moves the stored current time forward by one second rather
 * than reading a clock, so the countdown depends on the caller passing a correct currentTime.
 * OnApplicationPause measures the real time spent paused and moves the same stored time forward by
 * that amount. When the event time is reached, the label switches to a live state and the
 * repeating tick stops.
 */
using System;
using UnityEngine;
using DG.Tweening;
using TMPro;
using PlayerIOClient;
using System.Threading.Tasks;

public class LiveEventPopup : MonoBehaviour
{
	private DateTime DisplayTime;
	private DateTime CurrentTime;
	public TextMeshProUGUI Title;
	public TextMeshProUGUI EventName;
	public TextMeshProUGUI EventTime;
	public TextMeshProUGUI EventType;
	public TextMeshProUGUI RegisterBtn;
	
	public void SetEventData(bool isRegisterd, string eventName, DateTime eventTime, string eventType,DateTime currentTime)
	{
		DisplayTime = eventTime;
		CurrentTime = currentTime;
		if (eventType == "WinPrizes")
		{
			Title.text = "Win Live";
			EventType.text = "Win Live";
		}
		else
		{
			Title.text = "Live Win";
			EventType.text = "Live Win";
		}
		EventName.text = eventName;
		// Until the first tick this shows the event's clock time, not the time remaining.
		// InvokeRepeating below has zero delay, so the first tick replaces it with the countdown
		// straight away.
		EventTime.text = String.Format("{0:00}:{1:00}:{2:00}",DisplayTime.Hour,DisplayTime.Minute,DisplayTime.Second);
		if (isRegisterd)
		{
			RegisterBtn.text = "Registered";
		}
		InvokeRepeating(nameof(TimeTickEvent),0,1);
	}

	void TimeTickEvent()
	{
		var current = GetServerTime.DateTimeToUnixTimestamp(CurrentTime);
		// secondsLeft is taken before CurrentTime moves forward, so the live state appears one
		// tick after the display reads 00:00:00. With one second left, that tick shows 00:00:00
		// and the next one switches to live.
		var secondsLeft = GetServerTime.DateTimeToUnixTimestamp(DisplayTime) - current;
		CurrentTime = CurrentTime.Subtract(TimeSpan.FromSeconds(-1));
		TimeSpan t = DisplayTime - CurrentTime;
		// Alternates red/grey and enlarged/normal scale on every tick so the countdown pulses. The
		// live branch then sets its own colour over this one.
		setTextColor(EventTime);
		if (secondsLeft <= 0) {
			EventTime.text = "Is Live";
			RegisterBtn.text = "Play";
			EventTime.color = new Color(0.48f, 0.47f, 0.38f);
			CancelInvoke(nameof(TimeTickEvent));
		}
		else
		{
			EventTime.text = String.Format("{0:00}:{1:00}:{2:00}",t.Hours,t.Minutes,t.Seconds);
		}
	}

	private void setTextColor(TextMeshProUGUI text)
	{
		if (text.color != Color.red)
		{
			text.color = Color.red;
			text.gameObject.transform.DOScale(Vector3.one *1.1f, 0.5f);
		}
		else
		{
			text.color = Color.grey;
			text.gameObject.transform.DOScale(Vector3.one, 0.5f);
		}
	}

	public void Close()
	{
		Destroy(gameObject);
	}

	public void Register()
	{
		// RegisterAsync contains no await, so it runs to completion inside this call. The
		// discarded task is already finished.
		_ = RegisterAsync();
	}

	public async Task RegisterAsync()
	{
		if (LoadingScript.checkInternetConnection())
		{
			EventsData._Instance.Set_lastest_event();

			Destroy(gameObject);
		}
		else
		{
			Destroy(gameObject);
			DialogLoader._Instance.LoadInformationDialog("No internet connection.");
		}
	}

	private float pauseTime;
	void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
			// On resume this turns the stored pause timestamp into seconds spent paused. For
			// example, paused at 100 s and resumed at 130 s gives 30, and CurrentTime moves
			// forward 30 s.
			pauseTime = Time.realtimeSinceStartup - pauseTime;
			TimeTickEvent_Pause(pauseTime);
        }
        else
        {
            pauseTime = Time.realtimeSinceStartup;
        }
    }

	void TimeTickEvent_Pause(float minuseTime)
	{
		var current = GetServerTime.DateTimeToUnixTimestamp(CurrentTime);
		var secondsLeft = GetServerTime.DateTimeToUnixTimestamp(DisplayTime) - current;
		CurrentTime = CurrentTime.Subtract(TimeSpan.FromSeconds(-minuseTime));
		TimeSpan t = DisplayTime - CurrentTime;
		setTextColor(EventTime);
		if (secondsLeft <= 0) {
			EventTime.text = "Is Live";
			RegisterBtn.text = "Play";
			EventTime.color = new Color(0.48f, 0.47f, 0.38f);
			// Cancelling here also stops the one-second tick when the app resumes after the start
			// time.
			CancelInvoke(nameof(TimeTickEvent));
		}
		else
		{
			EventTime.text = String.Format("{0:00}:{1:00}:{2:00}",t.Hours,t.Minutes,t.Seconds);
		}
	}
}
