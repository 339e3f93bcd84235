/*
 * Routes in-app purchases through PluginManager and hands each bought or restored product id to
 * CheckIapId, which subclasses override. Listeners are attached in OnEnable and removed in
 * OnDisable. A blocking layer is shown while a product request runs and is removed when the
 * request ends or a purchase succeeds. In the editor, buying skips the store and treats the id as
 * restored.
 */
using UnityEngine;
using System.Collections.Generic;

public class PurchaseController : SoundView
{

    public void BuyByIapId(string iapId)
    {
        //如果是编辑器模拟购买，当进入商店时就去购买商品并发放商品
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            // Wraps the single id in an array so the restore path handles it as if it had been
            // purchased.
            string[] str = new string[1];
            str[0] = iapId;
            this.OnRestoreQuerySuccess(str);
        }
        else
        {
            PluginManager.Instance.PurchaseById(iapId, SkuType.Managed);
        }
    }

    public void Restore()
    {
        // A restore starts only when the network is available; otherwise an alert is shown.
        if (PluginManager.netAvailable)
        {
            PluginManager.Instance.RestoreAllPurchases();
        }
        else
        {
            PluginManager.Instance.internalSDk.popAlertDialog("Network is NOT available.");
        }
    }

    private void OnEnable()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;
        PluginManager.Instance.OnRestoreSuccessEvent += OnRestoreSuccess;
        PluginManager.Instance.OnStartIapEvent += OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent += OnProductRequestEnd;
    }

    private void OnDisable()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent -= OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent -= OnRestoreQuerySuccess;
        PluginManager.Instance.OnRestoreSuccessEvent -= OnRestoreSuccess;
        PluginManager.Instance.OnStartIapEvent -= OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent -= OnProductRequestEnd;
    }

    /// <summary>
    /// 购买成功回调.
    /// </summary>
    /// <param name="iapId">Iap identifier.</param>
    protected virtual void OnPurchaseSuccess(string iapId)
    {
        // CheckIapId runs before the thank-you alert and before the blocking layer is removed.
        MonoBehaviour.print("OnPurchaseSuccess");
        //更新商品状态
        this.CheckIapId(iapId);
        //弹出窗口
        PluginManager.Instance.internalSDk.popAlertDialog("Thank you for your purchase.");
        //移除屏蔽层
        BlockLayer.Remove(0);
    }

    private void OnPurchaseFailed(string iapId)
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Purchase failed.");
    }

    private void OnPurchaseCancelled(string iapId)
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Your purchase was canceled. No purchase was made and your account was not charged.");
    }

    private void OnRestoreFailed(string iapId)
    {
        PluginManager.Instance.internalSDk.popAlertDialog("We have detected a problem restoring your purchases. No purchases were restored. Please check your device settings and storage and try again later..");
    }

    /// <summary>
    /// A null or empty list does nothing. Each id goes to CheckIapId in order, so a duplicate id is
    /// passed again.
    /// </summary>
    private void OnRestoreQuerySuccess(string[] iapIds)
    {
        if (iapIds != null && iapIds.Length > 0)
        {
            for (int i = 0; i < iapIds.Length; i++)
            {
                string iapId = iapIds[i];
                //更新商品状态
                this.CheckIapId(iapId);

            }
        }
    }

    /// <summary>
    /// Does nothing; the per-id handling happens in OnRestoreQuerySuccess.
    /// </summary>
    private void OnRestoreSuccess(string iapId) 
    {
    }

    private void OnRestoreCancelled(string iapId)
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Sorry, restore transaction failed !");
    }

    private void OnNoRestore()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Sorry! It looks like you haven't purchased anything yet.");
    }

    private void OnProductRequestBegin()
    {
        // Shown at the start of each product request and removed in OnProductRequestEnd.
        BlockLayer.Show();
    }

    private void OnProductRequestEnd()
    {
        MonoBehaviour.print("OnProductRequestEnd");
        BlockLayer.Remove(2);
    }

    private void OnProductsNotReady()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Purchase not ready.");
    }

    /// <summary>
    /// 检查iapID 执行跟iapId对应的逻辑.
    /// </summary>
    /// <param name="iapId">Iap identifier.</param>
    protected virtual void CheckIapId(string iapId)
    {
    }
}
