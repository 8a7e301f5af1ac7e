/*
 * A board piece with a kind (Bomb, Peon or Treasure) and a side (Player, CPU or Obstacle). Skin
 * picks its sprite from SkinsManager by comparing the side with GameManager's currentPlayerSide.
 * Own pieces show their real kind. Opposing bombs and treasures show the same face as opposing
 * peons unless show is true, and obstacles get a random obstacle sprite. OnEnable calls Skin, so
 * currentPlayerSide should be set before pieces become active.
 */
using Zalletra;
using UnityEngine;
using UnityEngine.UI;

public class PlayerTile : MonoBehaviour
{
    public PlayerTileStateEnum playerTileState;
    public PlayerSideEnum playerSide;

    public enum PlayerTileStateEnum
    {
        Bomb,
        Peon,
        Treasure
    }

    public enum PlayerSideEnum
    {
        Player,
        CPU,
        Obstacle
    }

    public void OnEnable()
    {
        Skin();
    }

    public void Skin(bool show = false)
    {
        // The piece's object needs an Image component, because every branch below writes to it.
        Image img = this.GetComponent<Image>();

        // These are the local side's pieces: peons show their back, and bombs and treasures show
        // their own icons.
        if (playerSide == Singleton<GameManager>.Instance.switcher.currentPlayerSide)
        {
            switch (playerTileState)
            {
                case PlayerTileStateEnum.Peon:
                    img.sprite = Singleton<SkinsManager>.Instance.ActiveThemeSkin.PlayerCharacterBack;
                    break;

                case PlayerTileStateEnum.Bomb:
                    img.sprite = Singleton<SkinsManager>.Instance.NonThemeSkin.Bomb;
                    break;

                case PlayerTileStateEnum.Treasure:
                    img.sprite = Singleton<SkinsManager>.Instance.NonThemeSkin.Treasure;
                    break;
            }
        }

        // Opposing pieces are hidden by default, so a bomb or treasure looks like a peon until
        // show is true.
        if (playerSide != Singleton<GameManager>.Instance.switcher.currentPlayerSide && playerSide != PlayerSideEnum.Obstacle)
        {
            switch (playerTileState)
            {
                case PlayerTileStateEnum.Peon:
                    img.sprite = Singleton<SkinsManager>.Instance.ActiveThemeSkin.CPUCharacterFront;

                    break;

                case PlayerTileStateEnum.Bomb:
                    if (show)
                        img.sprite = Singleton<SkinsManager>.Instance.NonThemeSkin.Bomb;
                    else
                        img.sprite = Singleton<SkinsManager>.Instance.ActiveThemeSkin.CPUCharacterFront;
                    break;

                case PlayerTileStateEnum.Treasure:
                    if (show)
                        img.sprite = Singleton<SkinsManager>.Instance.NonThemeSkin.Treasure;
                    else
                        img.sprite = Singleton<SkinsManager>.Instance.ActiveThemeSkin.CPUCharacterFront;
                    break;
            }
        }

        // A new random pick is made on every call, so re-skinning an obstacle can change its
        // picture.
        if (playerSide == PlayerSideEnum.Obstacle)
        {
            img.sprite = Singleton<SkinsManager>.Instance.ActiveThemeSkin.Obstacles.Random();
        }

        // Applies the same -10 degree X tilt that Tile uses when it places pieces.
        img.transform.localEulerAngles = new Vector3(-10, 0, 0);
    }
}
