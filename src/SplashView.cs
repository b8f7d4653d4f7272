/*
 * Calls Deactivate(false) as soon as the splash finishes animating in, and raises the static
 * fadeDone event once it has animated out.
 */
using System;
using UnityEngine;
using dranevel.UI;

public class SplashView : UIView 
{
    protected override void OnAnimateIn()
    {
        base.OnAnimateIn();
        Deactivate(false);
    }

    protected override void OnAnimateOut()
    {
        base.OnAnimateOut();
        if (fadeDone != null) { fadeDone(); }
    }

    public static event Action fadeDone;
}
