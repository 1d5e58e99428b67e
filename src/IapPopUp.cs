using System;
using UnityEngine;

/// <summary>
/// The purchase popup. Nothing is sold in this build: it only closes.
/// </summary>
public class IapPopUp : BasePopUp
{
    public enum IapShopType
    {
        Full_Level,
        All_Content
    }

    public IapShopType shopType;
    public Action OnClosed;

    public void OnCloseBtnClick()
    {
        Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
        if (OnClosed != null)
            OnClosed();
    }
}
