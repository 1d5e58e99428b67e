/*
 * A yes/no popup. CreateAlert opens it, Show sets its text and callback, and either button closes
 * it and reports the answer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPopUpController : BasePopUp
{
    [Space]
    public Text txtInfo;
    Action<bool> _onAnswer;

    public static ConfirmPopUpController CreateAlert()
    {
        return BasePopUp.Show<ConfirmPopUpController>("ConfirmPopUp");
    }

    public void Show(string text, Action<bool> onAnswer)
    {
        txtInfo.text = text;
        _onAnswer = onAnswer;
    }

    public void OnYesClick()
    {
        Answer(true);
    }

    public void OnNoClick()
    {
        Answer(false);
    }

    void Answer(bool yes)
    {
        // The callback runs as the close animation starts, before OnClose runs and the popup is
        // destroyed.
        Close();
        if (_onAnswer != null)
            _onAnswer(yes);
    }
}
