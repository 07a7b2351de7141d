/*
 * Drains a fill image over a short countdown and then disables this component.
 */
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using PlayerIOClient;
public class NumberBall : MonoBehaviour
{
    public Image fillImage;
    private float time;
    private int TimerAmt = 60;
    

void Start()
    {
      

        time = TimerAmt;
    }

    private void Update()
    {
        if (time > 0)
        {
            // Time drops by 10 units per second, so the 60 units run out in 6 seconds as
            // fillAmount falls from 1 toward 0.
            time -= Time.deltaTime * 10;
            fillImage.fillAmount = time / TimerAmt;
        }
        else
        {
            // Disabling the component stops Update, which ends the countdown.
            gameObject.GetComponent<NumberBall>().enabled = false;
        }
    }


}
