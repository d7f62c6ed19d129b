// Stand-in for the Ketchapp cross-promotion SDK: no square is ever ready; a requested promo opens and closes at once.
using System;
using UnityEngine;

/// <summary>Cross-promotion: the square and the full-screen promo.</summary>
public static class KetchappPromo
{
    /// <summary>Raised with true when a promo opens and false when it closes.</summary>
    public static event Action<bool> OnShowPromo;

    public static bool IsSquareReady => false;

    public static void FetchKetchappSquare() => Debug.Log("KetchappPromo: fetch square");

    public static void ShowKetchappSquare(float x, float y) => Debug.Log("KetchappPromo: show square at " + x + ", " + y);

    public static void RemoveKetchappSquare() => Debug.Log("KetchappPromo: remove square");

    public static void RequestKetchappPromo()
    {
        Debug.Log("KetchappPromo: promo");
        OnShowPromo?.Invoke(true);
        OnShowPromo?.Invoke(false);
    }
}
