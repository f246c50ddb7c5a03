/*
 * Holds LTV event IDs and sends tracking events through FoxPlugin, but only when
 * LocalizationManager reports that the Fox SDK is in use. Awake makes sure the object carries a
 * MetapsPluginAndroid and an IKW component, adding whichever is missing. Each purchase overload
 * sends a purchase event priced in JPY, adds a _price parameter with the same amount, then sends
 * the purchase LTV ID.
 */
using UnityEngine;

public class PluginManager : MonoBehaviour
{
     public const int FOX_PURCHASE_LTV_ID = 2593; // [안TOP 전장]결제
     public const int FOX_AND_OUT_TUTORIAL_CLEAR_LTV_ID = 2962; // [안TOP 전장]출격 튜토리얼 클리어
     public const int FOX_AND_INGAME_TUTORIAL_CLEAR_LTV_ID = 2964; // [안TOP 전장]인게임 튜토리얼 클리어
     public const int FOX_AND_NICKNAME_LTV_ID = 2963; // [안TOP 전장]닉네임 생성
    
	void Awake()
	{
        // The name is read here and written back after the component additions, so the object ends
        // Awake with the name it had before them.
        var name = gameObject.name;
        var google = GetComponent<MetapsPluginAndroid>();
        if (google == null)
        {
            google = gameObject.AddComponent<MetapsPluginAndroid>();
        }

        var kkc = GetComponent<IKW>();
        if (kkc == null)
        {
            kkc = gameObject.AddComponent<IKW>();
        }
        gameObject.name = name;
	}

    public static void SendFoxLtvTutorial(string tutorialId)
    {
        if (Telreto.FxR.LocalizationManager.Instance.UseFoxSdk())
        {
            // [안TOP 전장]출격 튜토리얼 클리어
            if (tutorialId == TutorialManager.Instance.TutorialEndingId) {
                FoxPlugin.sendLtv(FOX_AND_OUT_TUTORIAL_CLEAR_LTV_ID);
            }
            // [안TOP 전장]인게임 튜토리얼 클리어
            if (tutorialId == "Ingame_Common") {
                // The two checks are independent, so each tutorial ID is compared against both the
                // ending ID and the in-game ID.
                FoxPlugin.sendLtv(FOX_AND_INGAME_TUTORIAL_CLEAR_LTV_ID);
            }
        }
    }

    public static void SendFoxLtvRefreshNickname(string nickname)
    {
        if (Telreto.FxR.LocalizationManager.Instance.UseFoxSdk())
        {
            // [안TOP 전장]닉네임 생성
            FoxPlugin.sendLtv(FOX_AND_NICKNAME_LTV_ID);
        }
    }

    public static void SendFoxLtvPurchase(Telreto.FxR.ShopStorage.ProductInfo productInfo)
    {
        if (Telreto.FxR.LocalizationManager.Instance.UseFoxSdk())
        {
            // [안TOP 전장]결제
            FoxPlugin.sendEventPurchase("PurchaseCrystal", null, null, null, null, productInfo.MarketId, productInfo.Price, 1, "JPY");
            FoxPlugin.addParameter("_price", productInfo.Price.ToString());
            FoxPlugin.sendLtv(FOX_PURCHASE_LTV_ID);
        }
    }

    public static void SendFoxLtvPurchase(Telreto.FxR.HotDealPackage packageInfo)
    {
        if (Telreto.FxR.LocalizationManager.Instance.UseFoxSdk())
        {
            var price = System.Convert.ToDouble(packageInfo.OriginPriceText);
            // [안TOP 전장]결제
            FoxPlugin.sendEventPurchase("PurchaseCrystal", null, null, null, null, packageInfo.MarketId, price, 1, "JPY");
            FoxPlugin.addParameter("_price", price.ToString());
            FoxPlugin.sendLtv(FOX_PURCHASE_LTV_ID);
        }
    }
}
