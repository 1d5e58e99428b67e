/// <summary>
/// A popup whose rate button records through UnlockManager that the player rated, then closes.
/// </summary>
public class RateUsPopUp : BasePopUp
{
    public void OnRateClick()
    {
        UnlockManager.instance.SetRateused();
        Close();
    }

    public void OnCloseBtnClick()
    {
        Close();
    }
}
