/*
 * Handles in-app purchases and their rewards through static methods. RequestPurchase maps the
 * store config to a purchase type, logs the request, installs a result callback on IapManager and
 * starts the purchase. The callback logs the outcome and, on success, calls OnShopPurchaseSuccess,
 * which grants coins and removes ads for "NoAds" and "Lucky Bundle". The last request's source and
 * type stay in static fields for OnShopPurchaseFail.
 */
using MEC;
using UnityEngine;
using UnityEngine.UI;
using System;
using Facebook.Unity;
public class ShopManager : MonoBehaviour
{	
    public const int RESTORE_TAG = 9001;
    public const int PURCHASED_TAG = 9002;
    public static void OnBuyAds()
    {
        // Stores the no-ads flag first, then hides the no-ads button if the main menu is open and
        // hides banners in whichever managers exist.
        GameData.SetNoAds(true);

        if (UIManager.Instance != null)
        {
            UIMainMenu mainMenu = UIManager.Instance.GetOpenWindow<UIMainMenu>(EUIName.MainMenu);
            if (mainMenu != null)
            {
                mainMenu.Btn_NoAds.gameObject.SetActive(false);
            }
        }

        WJUtils.RemoveAds();
        WJUtils.SetAdsRemoved(true);
        if (GameManager.Instance != null)
        {
            GameManager.Instance.HideBannerAds();
        }
        if (CommonSceneManager.Instance != null)
        {
            CommonSceneManager.Instance.HideBannerAds();
        }

        if (CrossPromoView._instance != null)
        {
            CrossPromoView._instance.Hide(false);
        }

    }

    static int savedIapType;
    public static void RequestPurchase(string configKey, int iapSource, Action onSuccess, Vector3? coinPos = null)
    {
        // Values above 10000 keep only the remainder: 10023 gives 23 and 20005 gives 5, while
        // 10000 itself is kept.
        if (iapSource > 10000)
        {
            iapSource %= 10000;
        }
        savedIapSource = iapSource;
        
        StoreTemplate config = StoreTemplate.Tem(configKey);

        int iapType = 0;
        // Only "NoAds" gets type 1; every other key logs type 0.
        switch (configKey)
        {
            case "NoAds":
                {
                    iapType = 1;
                }
                break; 
        }
        savedIapType = iapType;
        RenveVanHelper.Track("iap", 1, iapSource, iapType);
        // Assigning replaces any earlier callback, so only the latest request's onSuccess can run.
        IapManager.purchaseFinishDelegate = (sku, result) =>
           {
               if (result == IapManager.IapResult.Success || result == IapManager.IapResult.RepeatedPurchase || IapManager.IapResult.IOSSandboxSuccess == result)
               {
                   // A repeated purchase still grants the item but is logged with status 3 and
                   // reason 3 instead of a payment event.
                   if (result == IapManager.IapResult.Success || IapManager.IapResult.IOSSandboxSuccess == result)
                   {
                       IapManager.SkuInfo iapSkuInfo = IapManager.GetSkuInfo(config.IapId);

                       float _revenue = float.Parse(iapSkuInfo.numericPrice);
                       string _currency = iapSkuInfo.currency;

                       if (configKey == "VIP")//重复VIP不做通知
                       {
                       }
                       else
                       {
                           // Price becomes cents then currency: 4.99 in USD gives "499.USD";
                           // Convert.ToInt32 rounds, so a float such as 498.99997 still gives 499.
                           var price = Convert.ToInt32(_revenue * 100).ToString() + "." + _currency;
                           RenveVanHelper.Track("iap", 2, iapSource, iapType);
                           RenveVanHelper.Track("pay", iapSource, config.key, price);
                       }

                   }
                   else
                   {
                       RenveVanHelper.Track("iap", 3, iapSource, iapType, 3);
                   }
                   Debug.Log("购买回调" + result);
                   OnShopPurchaseSuccess(config.key, coinPos);
                   onSuccess?.Invoke();
                   // Cleared after one call, so a later result through this same delegate does not
                   // run the caller's action again.
                   onSuccess = null;
                   Debug.Log(string.Format("===IAP Callback: Buy {0} Success", configKey));
               }
               else
               {
                   Debug.Log("购买失败" + result);
                   if (result == IapManager.IapResult.UserCancelled)
                   {
                       // Failure reason 1 marks a user cancel; any other failure is reason 2.
                       RenveVanHelper.Track("iap", 3, iapSource, iapType, 1);
                   }
                   else
                   {
                       RenveVanHelper.Track("iap", 3, iapSource, iapType, 2);
                   }

               }
           };

        IapManager.InAppPurchase(config.IapId);
    }

    static int savedIapSource = -1;
    public static void OnShopPurchaseSuccess(string key, Vector3? coinPos)
    {
        StoreTemplate template = StoreTemplate.Tem(key);
        // Coins are added only when the template grants any, before the key-specific effects
        // below.
        if(template.GetCoin > 0)
        { 
            GameData.SetCoin(template.GetCoin, coinPos, true);
        }
        switch (key)
        {
            case "NoAds":
                {
                    OnBuyAds();
                }
                break;

            case "Lucky Bundle":
                OnBuyAds();
                break;
        }
    }

    public static void OnShopPurchaseFail(string result)
    {
        RenveVanHelper.Track("iap", 3, savedIapSource, savedIapType, result);
        Debug.Log("=== IAP Callback: Fail " +result);
    }
}
