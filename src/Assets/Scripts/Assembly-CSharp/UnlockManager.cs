/*
 * Keeps purchase and unlock state in PlayerPrefs: four whole-game flags, plus unlocks per id that
 * are either permanent or last UnlockHours from when they were saved. SaveUnlock writes and
 * Islocked reads, checking the flags first, then a permanent unlock, then a timed one. Every write
 * calls PlayerPrefs.Save at once.
 */
using System;
using UnityEngine;

/// <summary>
/// 解锁管理：内购标志和单个物品的解锁（永久或限时）保存在PlayerPrefs
/// </summary>
public class UnlockManager
{
    public enum UnLockTime
    {
        UnLockOnce,
        UnLockInTime
    }

    private const string FullUnlockedKey = "unlock_full";
    private const string ToolsUnlockedKey = "unlock_tools";
    private const string LevelsUnlockedKey = "unlock_levels";
    private const string AdsUnlockedKey = "unlock_ads";
    private const string UnlockOncePrefix = "unlock_once_";
    private const string UnlockInTimePrefix = "unlock_in_time_";
    //限时解锁的有效时间
    private const double UnlockHours = 24;

    public static readonly UnlockManager instance = new UnlockManager();

    public bool isFullUnlocked
    {
        get { return GetFlag(FullUnlockedKey); }
        set { SetFlag(FullUnlockedKey, value); }
    }

    public bool isToolsUnlocked
    {
        get { return GetFlag(ToolsUnlockedKey); }
        set { SetFlag(ToolsUnlockedKey, value); }
    }

    public bool isLevelsUnlocked
    {
        get { return GetFlag(LevelsUnlockedKey); }
        set { SetFlag(LevelsUnlockedKey, value); }
    }

    public bool isAdsUnlocked
    {
        get { return GetFlag(AdsUnlockedKey); }
        set { SetFlag(AdsUnlockedKey, value); }
    }

    public void SaveUnlock(UnLockTime time, string id)
    {
        if (time == UnLockTime.UnLockOnce)
            PlayerPrefs.SetInt(UnlockOncePrefix + id, 1);
        else
            PlayerPrefs.SetString(UnlockInTimePrefix + id, DateTime.UtcNow.Ticks.ToString());
        PlayerPrefs.Save();
    }

    public bool Islocked(UnLockTime time, string lockId, MiniShopController.ShopType shopType)
    {
        if (isFullUnlocked)
            return false;
        if (shopType == MiniShopController.ShopType.Tools && isToolsUnlocked)
            return false;
        if (shopType == MiniShopController.ShopType.Levels && isLevelsUnlocked)
            return false;
        // A permanent unlock counts whatever time is passed in.
        if (PlayerPrefs.GetInt(UnlockOncePrefix + lockId, 0) == 1)
            return false;

        if (time == UnLockTime.UnLockInTime)
        {
            long ticks;
            // A missing or unparsable value stays locked. Saved at 10:00 UTC, the id is unlocked
            // at 09:00 the next day and locked again at 11:00.
            if (long.TryParse(PlayerPrefs.GetString(UnlockInTimePrefix + lockId, string.Empty), out ticks)
                && DateTime.UtcNow - new DateTime(ticks, DateTimeKind.Utc) < TimeSpan.FromHours(UnlockHours))
                return false;
        }
        return true;
    }

    private bool GetFlag(string key)
    {
        // Only a stored 1 counts; missing keys read as 0.
        return PlayerPrefs.GetInt(key, 0) == 1;
    }

    private void SetFlag(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        PlayerPrefs.Save();
    }
}
