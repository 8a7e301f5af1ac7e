using UnityEngine;

public class Dice : MonoBehaviour
{
    // Set by Roll, or from the network when the other peer rolled.
    public int Number;

    public void Roll()
    {
        // The integer Random.Range excludes its maximum, so this gives 1 to 6.
        Number = UnityEngine.Random.Range(1, 7);
    }
}
