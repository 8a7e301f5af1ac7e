/*
 * Designer-editable asset of game tuning, read through SkinsManager: tutorial popup titles and
 * texts, the obstacle count range and move speed, and the multiplayer placement and turn timer
 * lengths.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Config", menuName = "Config", order = 3)]
public class Config : ScriptableObject
{
    [Header("Tutorial")]
    public string TutorialTreasureTitle;
    public string TutorialTreasureText; 
    public string TutorialBombTitle;
    public string TutorialBombText;
    public string TutorialEndedTitle;
    public string TutorialEndedText;
    public bool ShowTutorialAlways;

    [Header("Obstacles")]
    public int MinObstacles;
    public int MaxObstacles;
    public float PlayerMoveSpeed;

    [Header("Multiplayer")]
    public int BombTreasureTimer;
    public int TurnTimer;
} 
