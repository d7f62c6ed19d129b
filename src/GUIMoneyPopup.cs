/*
 * Shows a reward popup that counts coins from StartMoney up or down to StartMoney plus
 * GiveMoneyCount. Show scales the root in and then starts the ChangeCoins coroutine. That
 * coroutine ticks the two labels by one per step, punches the total and shrinks the root. It then
 * asks the popup manager to hide this popup by its Id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// Gui money popup.
/// </summary>
public class GUIMoneyPopup : GUIPopup 
{
    [SerializeField]
    private Text currentCoins;

    [SerializeField]
    private Text giveCoins;

    [SerializeField]
    private RectTransform root;

    [SerializeField]
    private RectTransform currentRoot;

    /// <summary>
    /// Static, so they are read at Show time; their sum and StartMoney set the range the counter
    /// runs over.
    /// </summary>
    public static int GiveMoneyCount;
    public static int StartMoney;


    /// <summary>
    /// Show the specified immediately and action.
    /// </summary>
    /// <param name="immediately">If set to <c>true</c> immediately.</param>
    /// <param name="action">Action.</param>
    public override void Show(bool immediately = false, System.Action action = null)
    {
        currentCoins.text = MonoBehaviourSingleton<BonusManager>.Instance.Coins.ToString();
        giveCoins.text = GiveMoneyCount.ToString();

        // The root starts at zero scale so the later scale tween grows it from nothing.
        root.localScale = Vector3.zero;


        // Wraps the caller's action so the scale-in and count start only after base.Show's
        // transition delay.
        System.Action act = () =>
        {
            if (action != null)
            {
                action();
            }

            LeanTween.scale(root, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
                {
                    // Stops any running count first, so showing again does not run two counters on
                    // the same labels.
                    StopCoroutine("ChangeCoins");
                    // The Vector2 packs the target in x and the start in y; for StartMoney 100 and
                    // GiveMoneyCount 5 it is (105, 100).
                    StartCoroutine("ChangeCoins", new Vector2(GiveMoneyCount + StartMoney, StartMoney));
                });
        };
        base.Show(immediately, act);
    }

    /// <summary>
    /// Changes the coins.
    /// </summary>
    /// <returns>The coins.</returns>
    /// <param name="data">Data.</param>
    private IEnumerator ChangeCoins(Vector2 data)
    {
        yield return new WaitForSeconds(0.7f);

        // For (105, 100) this gives 5: the total shows 101 through 105 while the remainder shows 4
        // down to 0; a negative gap counts down instead.
        int addCoins = (int)data.x - (int)data.y;

        while (addCoins != 0)
        {
            

            data.y += addCoins > 0 ? 1 : -1;
            currentCoins.text = data.y.ToString();
            addCoins -= addCoins > 0 ? 1 : -1;

            giveCoins.text = addCoins.ToString();

            MonoBehaviourSingleton<SoundManager>.Instance.PlayCounterClick();

            yield return new WaitForSeconds(0.03f);
        }

        LeanTween.scale(currentRoot, Vector3.one * 0.5f, 0.3f).setEase(LeanTweenType.punch);


        yield return new WaitForSeconds(0.3f);
        // Once shrunk, the popup closes itself through the manager, which also fades the overlay
        // and raises OnPopupClosed.
        LeanTween.scale(root, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
        {
            MonoBehaviourSingleton<GUIPopupManager>.Instance.HidePopupWithId(Id);

        });
       
    }
}
