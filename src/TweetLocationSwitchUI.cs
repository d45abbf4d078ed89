/*
 * Switch that passes the new state to the base OnChenged, then to OnChangeState, logging when no
 * handler is set.
 */
using System;
using UnityEngine;

public class TweetLocationSwitchUI : SwitchUI
{
    public Action<bool> OnChangeState;

    public void OnChange(bool enable)
    {
        OnChenged(enable);

        if (OnChangeState != null)
        {
            OnChangeState(enable);
        }
        else
        {
            Debug.Log("Null roi");
        }
    }
}
