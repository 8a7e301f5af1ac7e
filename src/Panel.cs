using UnityEngine;

/// <summary>
/// A screen of the interface, shown by Open and hidden by Close.
/// </summary>
public class Panel : MonoBehaviour
{
    public virtual void Open()
    {
        gameObject.SetActive(true);
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
    }
}
