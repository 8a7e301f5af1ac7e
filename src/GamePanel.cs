using Zalletra;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The match screen with its countdown, shown as mm:ss.
/// </summary>
public class GamePanel : Panel
{
    public Text timer;
    public int time;
    public Action timerFinished;

    /// <summary>
    /// Counts time down from its current value once a second and calls timerFinished at zero.
    /// Starting again drops the countdown already running.
    /// </summary>
    public void StartTimer()
    {
        StopTimer();
        StartCoroutine(Countdown());
    }

    public void StopTimer()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Shows the current time. A countdown the match has already started keeps running.
    /// </summary>
    public void StartGame()
    {
        ShowTime();
    }

    private IEnumerator Countdown()
    {
        ShowTime();
        while (time > 0)
        {
            yield return new WaitForSeconds(1f);
            time--;
            ShowTime();
        }
        timerFinished.Fire();
    }

    private void ShowTime()
    {
        // TimeSpan formats as hh:mm:ss, and the substring keeps mm:ss.
        string mixed = new TimeSpan(0, 0, time).ToString();
        timer.text = mixed.Substring(3, mixed.Length - 3);
    }
}
