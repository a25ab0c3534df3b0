/*
 * Runs store purchases and restores as coroutines through StoreService and turns each granted
 * product into GameUI coins, continues or unlocks, saving the record afterwards. A purchase from
 * the store screen ends by removing GameUI's overlay. A purchase from elsewhere settles the
 * continue popup on the UICanvases of GameUI.objUI instead: it continues the game when paid, or
 * shows popupFinish when not.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Store;

public class Purchaser : MonoBehaviour
{
    private static Purchaser instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// When no Purchaser has awoken, one is added to GameUI's object so the coroutines have a host.
    /// </summary>
    public static Purchaser GetInstance()
    {
        if (instance == null)
        {
            instance = GameUI.GetInstance().gameObject.AddComponent<Purchaser>();
        }
        return instance;
    }

    public void BuyProductID(string productId, bool isStore)
    {
        // The delegate carries isStore through, since StoreService reports only the ID and whether
        // it was paid.
        StartCoroutine(StoreService.Purchase(productId, delegate (string id, bool isPaid)
        {
            onPurchase(id, isPaid, isStore);
        }));
    }

    public void RestorePurchases()
    {
        StartCoroutine(StoreService.Restore(onRestore));
    }

    void onPurchase(string productId, bool isPaid, bool isStore)
    {
        GameUI.CustomLog("purchase " + productId + (isPaid ? " paid" : " unpaid"));
        if (isPaid)
        {
            grantProduct(productId);
            GameUI.saveRecord();
        }
        if (isStore)
        {
            GameUI.removeOverlay();
            return;
        }
        // The continue popup of the game screen.
        UICanvases ui = GameUI.objUI.GetComponent<UICanvases>();
        // The button is unblocked and the connecting popup hidden whether or not the purchase was
        // paid.
        ui.isBlockBtnContinueBuy = false;
        ui.transform.Find("popupConnecting").gameObject.SetActive(false);
        if (isPaid)
        {
            ui.btnContinue();
        }
        else
        {
            // Its button runs btnPurchaseContinueFail.
            ui.transform.Find("popupFinish").gameObject.SetActive(true);
        }
    }

    void onRestore(List<string> products)
    {
        GameUI.CustomLog("restore " + products.Count + " products");
        foreach (string productId in products)
        {
            grantProduct(productId);
        }
        // The record is saved only when at least one product came back; the overlay is removed
        // either way.
        if (products.Count > 0)
        {
            GameUI.saveRecord();
        }
        GameUI.removeOverlay();
    }

    /// <summary>
    /// An unknown ID grants nothing. The upgrade pack grants only once: after isFullUnlock is set,
    /// buying it again adds no coins or continues.
    /// </summary>
    void grantProduct(string productId)
    {
        if (productId == "toonshooters2coinpack1")
        {
            GameUI.myCoin += 10000;
        }
        if (productId == "toonshooters2coinpack2")
        {
            GameUI.myCoin += 100000;
        }
        if (productId == "toonshooters2upgradepack")
        {
            if (!GameUI.isFullUnlock)
            {
                GameUI.isFullUnlock = true;
                for (int i = 0; i < GameUI.MAX_CHAR_ID; i++)
                {
                    GameUI.unlockedChar[i] = true;
                }
                GameUI.myContinue += 20;
                GameUI.myCoin += 20000;
            }
        }
        if (productId == "toonshooters2continue")
        {
            GameUI.myContinue += 25;
        }
    }
}
