using Zalletra;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds every screen and opens or closes them by their object's name. A popup is a panel shown
/// over the others.
/// </summary>
public class Interface : Singleton<Interface>
{
    public List<Panel> Panels;
    public GenericPanel GenericPanel;

    // The WinLosePanel's background and message.
    public Image WinLoseBackground;
    public Text WinLoseText;

    public void OpenPanel(string panelName)
    {
        FindPanel(panelName).Open();
    }

    public void ClosePanel(string panelName)
    {
        FindPanel(panelName).Close();
    }

    public void ClosePopup(string panelName)
    {
        FindPanel(panelName).Close();
    }

    public void OpenWinLose(bool win)
    {
        WinLoseBackground.sprite = win ? Singleton<SkinsManager>.Instance.UISkin.Win_Background : Singleton<SkinsManager>.Instance.UISkin.Lose_Background;
        WinLoseText.text = win ? "You win!" : "You lose!";
        OpenPanel("WinLosePanel");
    }

    private Panel FindPanel(string panelName)
    {
        return Panels.Find(x => x.name == panelName);
    }
}
