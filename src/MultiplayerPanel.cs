/*
 * Matchmaking screen: its buttons start a quick match, create a custom match or join one by the
 * typed name and password, and pass LoadingText so MultiplayerManager can show progress. It
 * subscribes to matchSuccessful in Start. When that fires, or when the start-game message reaches
 * the client, CloseMultiplayerInterface swaps the play panel for the game panel, starts the game
 * and closes this panel.
 */
using Zalletra;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerPanel : Panel, ISkinnable
{
    public GamePanel GamePanel;
    public GameObject LoadingObject;
    public GameObject NotLoadingObject;
    public Image Farbackground;
    public Image Background;
    public InputField NameField;
    public InputField PasswordField;
    public Text LoadingText;

    private Animator anim;

    private void Start()
    {
        anim = GetComponent<Animator>();
        // The subscription needs the manager singleton to exist by the time this Start runs.
        Singleton<MultiplayerManager>.Instance.matchSuccessful += OnMatchSuccessful;


    }

    public override void Open()
    {
        base.Open();
        anim.SetTrigger("Open");
        // Each opening resets the panel to its input state, with the loading view hidden.
        NotLoadingObject.SetActive(true);
        LoadingObject.SetActive(false);
        Skin();
    }

    public override void Close()
    {
        base.Close();
        anim.SetTrigger("Close");

    }

    public void OnPressPlay()
    {
        Singleton<MultiplayerManager>.Instance.CreateOrJoinMatch(LoadingText);
    }

    private void OnMatchSuccessful(bool obj)
    {
        CloseMultiplayerInterface();
    }

    public void CloseMultiplayerInterface()
    {
        Singleton<Interface>.Instance.ClosePanel("PlayPanel");
        Singleton<Interface>.Instance.OpenPanel("GamePanel");
        Singleton<GameManager>.Instance.gameBoard.Skin();
        GamePanel.gameObject.SetActive(true);
        GamePanel.StartGame();
        Close();
    }

    /// <summary>
    /// Only plays the button sound; the new slider value is ignored.
    /// </summary>
    public void OnSliderValueChanged(float newValue)
    {
        Singleton<AudioPlayer>.Instance.Play("ButtonPress", false);
    }

    public void Skin()
    {
        Farbackground.sprite = Singleton<SkinsManager>.Instance.UISkin.PlayMenu_Farbackground;
        Background.sprite = Singleton<SkinsManager>.Instance.UISkin.OptionsMenu_Background;
    }

    public void OnCreate()
    {
        Singleton<MultiplayerManager>.Instance.CreateCustomMatch(NameField.text, PasswordField.text, LoadingText);
    }

    public void OnConnect()
    {
        Singleton<MultiplayerManager>.Instance.ConnectToCustomMatch(NameField.text, PasswordField.text, LoadingText);
    }

}
