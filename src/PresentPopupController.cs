using UnityEngine;

/// <summary>
/// Present after a level: each opening hands out the next present (kept in PlayerPrefs); closing
/// goes to the map.
/// </summary>
public class PresentPopupController : BasePopUp
{
    const string PresentIndexKey = "PresentIndex";
    const string AllPresentGotKey = "AllPresentGot";

    [Space]
    public GameObject[] presents;

    public static bool AllPresentGot
    {
        get { return PlayerPrefs.GetInt(AllPresentGotKey) == 1; }
    }

    protected override void OnStart()
    {
        base.OnStart();
        int index = Mathf.Min(PlayerPrefs.GetInt(PresentIndexKey), presents.Length - 1);
        for (int i = 0; i < presents.Length; i++)
        {
            presents[i].SetActive(i == index);
        }
        PlayerPrefs.SetInt(PresentIndexKey, index + 1);
        if (index + 1 >= presents.Length)
        {
            PlayerPrefs.SetInt(AllPresentGotKey, 1);
        }
    }

    public void OnCloseBtnClick()
    {
        Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
        Loading.Create("MapPage");
    }
}
