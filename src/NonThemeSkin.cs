/*
 * Sprites shared by every theme: bomb and treasure marks, their tutorial variants, and the turn
 * images MultiplayerSwitcher swaps by IsMyTurn.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NonThemeSkin", menuName = "NonThemeSkin", order = 2)]
public class NonThemeSkin : ScriptableObject
{

    public Sprite Bomb;
    public Sprite Treasure;
    public Sprite TutorialBomb;
    public Sprite TutorialTreasure;
	public Sprite TurnActive;
	public Sprite TurnInactive;
}
