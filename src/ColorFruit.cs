using UnityEngine;
using UnityEngine.UI;
public class ColorFruit : MonoBehaviour
{
    /// <summary>
    /// Declaration order sets the int used as the juice slot display index.
    /// </summary>
    public enum FruitJuiceColor
    {
        Yellow,
        Red,
        Green,
        Purple
    }
    public FruitJuiceColor juiceColor;

    // Start is called before the first frame update
    void Start()
    {

    }
}
