/*
 * Keeps the coin balance in PlayerPrefs and spawns pooled coins during a run. When the current
 * platform changes in a running game that has a next platform, coins behind the current platform's
 * rear edge go back to the pool. One new coin is then placed at the spot PlatformManager gives, if
 * that spot is active. A jelly trigger on a tracked coin collects it, and a game reset returns
 * every tracked coin. OnCoinsChanged reports the new and the previous balance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Coins: the saved balance, and the coins put ahead of the jelly during a run on a shown side, carried with it;
/// coins the jelly has passed go back to the pool.
/// </summary>
public class BonusManager : MonoBehaviourSingleton<BonusManager>
{
    private const string COINS_KEY = "Coins";

    public static event Action<int, int> OnCoinsChanged;

    [SerializeField]
    private PoolableObject coinLink;
    [SerializeField]
    private SoundsHelper soundsHelper;

    /// <summary>
    /// Coins taken from the pool and not yet returned; only these are recognised on pickup and
    /// returned on reset.
    /// </summary>
    private List<PoolableObject> coins = new List<PoolableObject>();

    /// <summary>
    /// Read from PlayerPrefs on every access, 0 when nothing has been saved.
    /// </summary>
    public int Coins
    {
        get
        {
            return PlayerPrefs.GetInt(COINS_KEY, 0);
        }
    }

    private void Awake()
    {
        MonoBehaviourSingleton<BonusManager>.Instance = this;
    }

    private void OnEnable()
    {
        PlatformManager.OnCurrentPlatformChanged += PlatformManager_OnCurrentPlatformChanged;
        GameManager.OnGameReset += GameManager_OnGameReset;
        JellyMeshReferencePoint.OnJellyTriggerEnter += JellyMeshReferencePoint_OnJellyTriggerEnter;
    }

    private void OnDisable()
    {
        PlatformManager.OnCurrentPlatformChanged -= PlatformManager_OnCurrentPlatformChanged;
        GameManager.OnGameReset -= GameManager_OnGameReset;
        JellyMeshReferencePoint.OnJellyTriggerEnter -= JellyMeshReferencePoint_OnJellyTriggerEnter;
    }

    /// <summary>
    /// Saves previous plus count at once, with no limit on count, so a negative value lowers the
    /// balance. Example: with 10 coins, AddCoins(5) stores 15 and raises OnCoinsChanged(15, 10).
    /// </summary>
    public void AddCoins(int count)
    {
        int previous = Coins;
        PlayerPrefs.SetInt(COINS_KEY, previous + count);
        PlayerPrefs.Save();
        if (OnCoinsChanged != null)
        {
            OnCoinsChanged(Coins, previous);
        }
    }

    private void PlatformManager_OnCurrentPlatformChanged()
    {
        PlatformManager pm = MonoBehaviourSingleton<PlatformManager>.Instance;
        if (!GameManager.IsGameStarted || pm.NextPlatform == null)
        {
            return;
        }
        // Rear edge of the current platform. Example: centre z 30 and forwardDistance 10 give 25,
        // and coins with z below 25 are returned.
        float passed = pm.CurrentPlatform.CachedTransform.position.z - pm.CurrentPlatform.MainConfig.forwardDistance / 2f;
        // Iterates backwards so RemoveAt does not shift an entry that has not been checked yet.
        for (int i = coins.Count - 1; i >= 0; i--)
        {
            if (coins[i].CachedTransform.position.z < passed)
            {
                MonoBehaviourSingleton<PoolManager>.Instance.MoveObjectToPool(coinLink.name, coins[i]);
                coins.RemoveAt(i);
            }
        }
        Transform place = pm.GetPositionForNearestBonus();
        if (place != null && place.gameObject.activeInHierarchy)
        {
            PoolableObject coin = MonoBehaviourSingleton<PoolManager>.Instance.GetObjectFromPool(coinLink.name, coinLink);
            // Parenting the coin to the spot makes it move with that spot.
            coin.CachedTransform.parent = place;
            coin.CachedTransform.position = place.position;
            coins.Add(coin);
        }
    }

    private void JellyMeshReferencePoint_OnJellyTriggerEnter(JellyMesh.JellyCollider obj)
    {
        // Matches by the collider's game object, so triggers from anything other than a tracked
        // coin are ignored.
        PoolableObject coin = coins.Find(x => x.gameObject == obj.Collider.gameObject);
        if (coin != null)
        {
            // The coin leaves the list before it is pooled, so a later reset does not return it a
            // second time.
            coins.Remove(coin);
            AddCoins(1);
            MonoBehaviourSingleton<Character>.Instance.FXHelper.PlayCoinsCatchFx(coin.CachedTransform.position);
            soundsHelper.PlayBonusPickUp();
            MonoBehaviourSingleton<PoolManager>.Instance.MoveObjectToPool(coinLink.name, coin);
        }
    }

    private void GameManager_OnGameReset()
    {
        for (int i = 0; i < coins.Count; i++)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.MoveObjectToPool(coinLink.name, coins[i]);
        }
        coins.Clear();
    }
}
