using Zalletra;
using System;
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

    private bool running;
    private float elapsed;

    /// <summary>
    /// Counts time down from its current value once a second and calls timerFinished at zero.
    /// It runs while the screen is shown, as a network match starts it before the screen opens.
    /// </summary>
    public void StartTimer()
    {
        running = true;
        elapsed = 0;
        ShowTime();
    }

    public void StopTimer()
    {
        running = false;
    }

    /// <summary>
    /// Shows the current time. A countdown the match has already started keeps running.
    /// </summary>
    public void StartGame()
    {
        ShowTime();
    }

    private void Update()
    {
        if (!running)
        {
            return;
        }
        elapsed += Time.deltaTime;
        while (running && elapsed >= 1f)
        {
            elapsed -= 1f;
            time--;
            ShowTime();
            if (time <= 0)
            {
                running = false;
                timerFinished.Fire();
            }
        }
    }

    private void ShowTime()
    {
        // TimeSpan formats as hh:mm:ss, and the substring keeps mm:ss.
        string mixed = new TimeSpan(0, 0, time).ToString();
        timer.text = mixed.Substring(3, mixed.Length - 3);
    }
}
