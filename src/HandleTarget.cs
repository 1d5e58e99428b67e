using UnityEngine;

/// <summary>
/// Shows or hides an arrow object; disabling this component destroys the arrow.
/// </summary>
public class HandleTarget : MonoBehaviour {
    public GameObject arrow;

    // Use this for initialization
    void Start () {
	
	}

    void ShowArrow()
    {
        arrow.SetActive(true);
    }

    void HideArrow()
    {
        arrow.SetActive(false);
    }

    void OnDisable()
    {
        // The arrow is destroyed, not hidden, so ShowArrow fails after this object has been
        // disabled once.
        Destroy(arrow);
    }

    // Update is called once per frame
    void Update () {
	
	}
}
