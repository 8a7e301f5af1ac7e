/*
 * Art set for one visual theme: the board background and grid that GameBoard.Skin applies, the
 * selected-tile tint, avatars, characters and dice sprite arrays for each side, and obstacle
 * sprites.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ThemeSkin", menuName = "ThemeSkin", order = 1)]
public class ThemeSkin : ScriptableObject
{
	public int Index;
	public Color SelectedTileTint;
	public Sprite Background;
	public Sprite BackgroundRoll;
    public Sprite CPUAvatar;
    public Sprite CPUCharacterBack;
    public Sprite CPUCharacterFront;
    public Sprite[] CPUDices;
    public Sprite CPURollAvatar;
    public Sprite Grid;
    public Sprite[] Obstacles;
    public Sprite PlayerAvatar;
    public Sprite PlayerCharacterBack;
    public Sprite PlayerCharacterFront;
    public Sprite[] PlayerDices;
    public Sprite PlayerRollAvatar;
    public Sprite Theme;
}
