using Zalletra;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows both sides' rolled numbers with the active theme's dice faces.
/// </summary>
public class DicePanel : MonoBehaviour, ISkinnable
{
    public Image PlayerDice;
    public Image CPUDice;

    public void Skin()
    {
        List<Player> players = Singleton<GameManager>.Instance.switcher.players;
        PlayerDice.sprite = Singleton<SkinsManager>.Instance.ActiveThemeSkin.PlayerDices[players[0].Dice.Number - 1];
        CPUDice.sprite = Singleton<SkinsManager>.Instance.ActiveThemeSkin.CPUDices[players[1].Dice.Number - 1];
    }
}
