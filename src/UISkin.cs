/*
 * Menu art for the interface, grouped per screen: main, play, in-game, options, generic dialog,
 * pause, and the win and lose backgrounds. The CreateAssetMenu attribute adds an entry to the
 * Unity editor's create menu, labelled with the menuName string exactly as written, for making
 * instances as assets.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UISkin", menuName = "UISKin", order = 1)]
public class UISkin : ScriptableObject
{
    [Header("Main Menu")]
    public Sprite MainMenu_Background;
    public Sprite MainMenu_Farbackground;
    public Sprite MainMenu_OptionsButton;
    public Sprite MainMenu_PlayButton;

    [Header("Play Menu")]
    public Sprite PlayMenu_Background;
    public Sprite PlayMenu_Farbackground;
    public Sprite PlayMenu_SliderHandle;
    public Sprite PlayMenu_BackButton;
    public Sprite PlayMenu_PlayButton;

    [Header("Game Menu")]
    public Sprite GameMenu_Scoreboard;
    public Sprite GameMenu_OptionsButton;

    [Header("Options Menu")]
    public Sprite OptionsMenu_Background;
    public Sprite OptionsMenu_SoundButton;
    public Sprite OptionsMenu_MusicButton;
    public Sprite OptionsMenu_BackButton;

    [Header("Generic Menu")]
    public Sprite GenericMenu_Background;
    public Sprite GenericMenu_TitleImage;
    public Sprite GenericMenu_Button;

    [Header("Pause Menu")]
    public Sprite PauseMenu_Background;
    public Sprite PauseMenu_TitleImage;
    public Sprite PauseMenu_MainMenuButton;
    public Sprite PauseMenu_OptionsButton;
    public Sprite PauseMenu_ResumeButton;

    [Header("WinLose")]
    public Sprite Win_Background;
    public Sprite Lose_Background;
}
