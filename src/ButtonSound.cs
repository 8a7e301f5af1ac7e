/*
 * Adds a click listener that plays the "ButtonPress" sound through AudioPlayer, and leaves objects
 * without a Button alone.
 */
using Zalletra;
using UnityEngine;
using UnityEngine.UI;

public class ButtonSound : MonoBehaviour
{
    private void Start()
    {
        if (this.GetComponent<Button>())
        {
            this.GetComponent<Button>().onClick.AddListener(() => Singleton<AudioPlayer>.Instance.Play("ButtonPress"));
        }
    }
}
