using Zalletra;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single-player setup: the CPU level, 1 to 3, is picked on the slider.
/// </summary>
public class PlayPanel : Panel
{
    public Slider slider;

    public float Difficulty
    {
        get
        {
            return slider.value;
        }
    }

    /// <summary>
    /// The board exists only after GameManager.StartGame, so it is skinned last.
    /// </summary>
    public void StartGame()
    {
        Singleton<Interface>.Instance.ClosePanel("PlayPanel");
        Singleton<Interface>.Instance.OpenPanel("GamePanel");
        Singleton<GameManager>.Instance.StartGame();
        Singleton<GameManager>.Instance.gameBoard.Skin();
    }
}
