using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup with a title, a text, an optional image and one button per label.
/// </summary>
public class GenericPanel : Panel
{
    public Text titleText;
    public Text bodyText;
    public Image image;
    public Transform buttonsParent;
    // Kept inactive; each popup button is a copy of it.
    public Button buttonTemplate;

    private List<Button> buttons = new List<Button>();

    /// <summary>
    /// Each button is named by its label and runs the action at the same index.
    /// </summary>
    public void Open(string title, string text, Sprite image, List<string> buttonLabels, List<Action> buttonActions)
    {
        foreach (Button button in buttons)
        {
            Destroy(button.gameObject);
        }
        buttons.Clear();

        titleText.text = title;
        bodyText.text = text;
        this.image.sprite = image;
        this.image.gameObject.SetActive(image != null);

        for (int i = 0; i < buttonLabels.Count; i++)
        {
            Button button = Instantiate(buttonTemplate);
            button.transform.SetParent(buttonsParent);
            button.name = buttonLabels[i];
            button.gameObject.GetComponentInChildren<Text>(true).text = buttonLabels[i];
            Action action = buttonActions[i];
            button.onClick.AddListener(() => action());
            button.gameObject.SetActive(true);
            buttons.Add(button);
        }

        Open();
    }
}
