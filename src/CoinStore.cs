/*
 * Drives a coin-store dialog that sells silver or golden coin packs through in-app purchases. When
 * enabled, the dialog picks its currency from its own GameObject name, fills five price labels
 * from the Android store inventory and shows the matching CoinsManager balance. Each buy button
 * plays a tap sound, opens a waiting dialog and passes a product id to the Android or iOS purchase
 * wrapper. In the Windows editor it credits the coins directly instead. AddSilverCoins,
 * AddGoldenCoins and PurchaseFailed report the outcome, and on success they credit the coins
 * through CoinsManager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CoinStore : MonoBehaviour {
    /// <summary>
    /// Set in Start, so it refers to the most recently started store dialog. After Close destroys
    /// that dialog, Unity's null comparison treats it as null.
    /// </summary>
    public static CoinStore _Instance;
    /// <summary>
    /// The five price labels are slots by position, not by amount. Golden packs fill them in the
    /// order 1000, 5000, 25000, 50000, 100000. Silver packs fill them in the order 1000, 10000,
    /// 50000, 100000, 200000, so the silver 10000 price lands in Coin5000_Price.
    /// </summary>
    public Text Coin1000_Price;
    public Text Coin5000_Price;
    public Text Coin10000_Price;
    public Text Coin50000_Price;
    public Text Coin100000_Price;
    /// <summary>
    /// Only the label for the dialog's own currency is written in OnEnable, so each store prefab
    /// needs just that one assigned.
    /// </summary>
    public TextMeshProUGUI TotalGoldenCoin;
    public TextMeshProUGUI TotalSilverCoin;

    void Start () {
        _Instance = this;
    }

    void OnEnable() {
        // The currency is chosen by exact name. Only an instantiated silver store prefab, carrying
        // Unity's "(Clone)" suffix, shows silver. Any other name, including a renamed or
        // scene-placed copy, is treated as the golden store.
        if(this.gameObject.name == "SilverCoinStoreDialog(Clone)") {
            SetLocalPrice_SilverCoin();
            this.TotalSilverCoin.text = CoinsManager.SilverCoins.ToString();
        }
        else {
            SetLocalPrice_GoldenCoin();
            this.TotalGoldenCoin.text = CoinsManager.GoldenCoins.ToString();
        }
    }

    /// <summary>
    /// Every buy method follows these same steps and differs only in product ids and amount.
    /// Platforms other than Android, iOS and the Windows editor get the waiting dialog but no
    /// purchase call.
    /// </summary>
    public void SilverCoins_1000() {
        if (SoundManager._Instance) {
            SoundManager._Instance.buttonTapMusic();
        }

        if (Application.platform != RuntimePlatform.WindowsEditor) {
            DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
        }

        // Android and iOS ids are spelled differently (the iOS silver ids have no separator), so
        // changing a pack means editing each id separately.
        if (Application.platform == RuntimePlatform.Android) {
            AndroidIAP.purchase("com.zensavik.silvercoins_1000");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            IosIAP.buyItem("com.zensavik.silvercoins1000");
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor) {
            CoinsManager.AddSilverChips(1000);
        }
    }

    public void SilverCoins_10000() {
        if (SoundManager._Instance) {
            SoundManager._Instance.buttonTapMusic();
        }

        if (Application.platform != RuntimePlatform.WindowsEditor) {
            DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
        }

        if (Application.platform == RuntimePlatform.Android) {
            AndroidIAP.purchase("com.zensavik.silvercoins_10000");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            IosIAP.buyItem("com.zensavik.silvercoins10000");
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor) {
            CoinsManager.AddSilverChips(10000);
        }
    }

    public void SilverCoins_50000() {
        if (SoundManager._Instance) {
            SoundManager._Instance.buttonTapMusic();
        }

        if (Application.platform != RuntimePlatform.WindowsEditor) {
            DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
        }

        if (Application.platform == RuntimePlatform.Android) {
            AndroidIAP.purchase("com.zensavik.silvercoins_50000");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            IosIAP.buyItem("com.zensavik.silvercoins50000");
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor) {
            CoinsManager.AddSilverChips(50000);
        }
    }

    public void SilverCoins_100000() {
        if (SoundManager._Instance) {
            SoundManager._Instance.buttonTapMusic();
        }

        if (Application.platform != RuntimePlatform.WindowsEditor) {
            DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
        }

        if (Application.platform == RuntimePlatform.Android) {
            AndroidIAP.purchase("com.zensavik.silvercoins_100000");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            IosIAP.buyItem("com.zensavik.silvercoins100000");
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor) {
            CoinsManager.AddSilverChips(100000);
        }
    }

    public void SilverCoins_200000() {
        if (SoundManager._Instance) {
            SoundManager._Instance.buttonTapMusic();
        }

        if (Application.platform != RuntimePlatform.WindowsEditor) {
            DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
        }

        if (Application.platform == RuntimePlatform.Android) {
            AndroidIAP.purchase("com.zensavik.silvercoins_200000");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            IosIAP.buyItem("com.zensavik.silvercoins200000");
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor) {
            CoinsManager.AddSilverChips(200000);
        }
    }

    /// <summary>
    /// The golden buy methods mirror the silver ones but credit through AddGoldenChips in the
    /// editor.
    /// </summary>
    public void GoldenCoins_1000() {
        if (SoundManager._Instance) {
            SoundManager._Instance.buttonTapMusic();
        }

        if (Application.platform != RuntimePlatform.WindowsEditor) {
            DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
        }

        if (Application.platform == RuntimePlatform.Android) {
            AndroidIAP.purchase("com.zensavik.goldencoins_1000");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            IosIAP.buyItem("com.zensavik.goldencoins1000");
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor) {
            CoinsManager.AddGoldenChips(1000);
        }
    }

    public void GoldenCoins_5000() {
        if (SoundManager._Instance) {
            SoundManager._Instance.buttonTapMusic();
        }

        if (Application.platform != RuntimePlatform.WindowsEditor) {
            DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
        }

        if (Application.platform == RuntimePlatform.Android) {
            AndroidIAP.purchase("com.zensavik.goldencoins_5000");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            IosIAP.buyItem("com.zensavik.goldencoins5000");
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor) {
            CoinsManager.AddGoldenChips(5000);
        }
    }

    public void GoldenCoins_25000() {
        if (SoundManager._Instance) {
            SoundManager._Instance.buttonTapMusic();
        }

        if (Application.platform != RuntimePlatform.WindowsEditor) {
            DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
        }

        if (Application.platform == RuntimePlatform.Android) {
            AndroidIAP.purchase("com.zensavik.goldencoins_25000");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            // From 25000 upward, the iOS golden ids put a dot before the amount, unlike the
            // smaller iOS golden ids and all the Android ids.
            IosIAP.buyItem("com.zensavik.goldencoins.25000");
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor) {
            CoinsManager.AddGoldenChips(25000);
        }
    }

    public void GoldenCoins_50000() {
        if (SoundManager._Instance) {
            SoundManager._Instance.buttonTapMusic();
        }

        if (Application.platform != RuntimePlatform.WindowsEditor) {
            DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
        }

        if (Application.platform == RuntimePlatform.Android) {
            AndroidIAP.purchase("com.zensavik.goldencoins_50000");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            IosIAP.buyItem("com.zensavik.goldencoins.50000");
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor) {
            CoinsManager.AddGoldenChips(50000);
        }
    }

    public void GoldenCoins_100000() {
        if (SoundManager._Instance) {
            SoundManager._Instance.buttonTapMusic();
        }

        if (Application.platform != RuntimePlatform.WindowsEditor) {
            DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
        }

        if (Application.platform == RuntimePlatform.Android) {
            AndroidIAP.purchase("com.zensavik.goldencoins_100000");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            IosIAP.buyItem("com.zensavik.goldencoins.100000");
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor) {
            CoinsManager.AddGoldenChips(100000);
        }
    }

    /// <summary>
    /// Works only on Android. It walks the purchase manager's product inventory and matches each
    /// SKU against the golden Android ids, skipping any SKU that doesn't match. On other platforms,
    /// or for packs missing from the inventory, the labels keep the text they already had.
    /// </summary>
    public void SetLocalPrice_GoldenCoin() {
        if (Application.platform == RuntimePlatform.Android) {
            foreach (GoogleProductTemplate product in AndroidInAppPurchaseManager.Client.Inventory.Products) {
                switch (product.SKU) {
                    case "com.zensavik.goldencoins_1000":
                        Coin1000_Price.text = product.LocalizedPrice;
                        break;
                    case "com.zensavik.goldencoins_5000":
                        Coin5000_Price.text = product.LocalizedPrice;
                        break;
                    case "com.zensavik.goldencoins_25000":
                        // The 25000 pack's price goes into the third slot, which carries the 10000
                        // name.
                        Coin10000_Price.text = product.LocalizedPrice;
                        break;
                    case "com.zensavik.goldencoins_50000":
                        Coin50000_Price.text = product.LocalizedPrice;
                        break;
                    case "com.zensavik.goldencoins_100000":
                        Coin100000_Price.text = product.LocalizedPrice;
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Does the same lookup for the silver Android ids, writing into the same five labels in slot
    /// order.
    /// </summary>
    public void SetLocalPrice_SilverCoin() {
        if (Application.platform == RuntimePlatform.Android) {
            foreach (GoogleProductTemplate product in AndroidInAppPurchaseManager.Client.Inventory.Products) {
                switch (product.SKU) {
                    case "com.zensavik.silvercoins_1000":
                        Coin1000_Price.text = product.LocalizedPrice;
                        break;
                    case "com.zensavik.silvercoins_10000":
                        Coin5000_Price.text = product.LocalizedPrice;
                        break;
                    case "com.zensavik.silvercoins_50000":
                        Coin10000_Price.text = product.LocalizedPrice;
                        break;
                    case "com.zensavik.silvercoins_100000":
                        Coin50000_Price.text = product.LocalizedPrice;
                        break;
                    case "com.zensavik.silvercoins_200000":
                        Coin100000_Price.text = product.LocalizedPrice;
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// On success, shows the information dialog and then adds qty silver coins through
    /// CoinsManager.
    /// </summary>
    public void AddSilverCoins(int qty) {
        DialogLoader._Instance.LoadInformationDialog("Purchase Success");
        CoinsManager.AddSilverChips(qty);
    }

    public void AddGoldenCoins(int qty) {
        DialogLoader._Instance.LoadInformationDialog("Purchase Success");
        CoinsManager.AddGoldenChips(qty);
    }

    /// <summary>
    /// Closes the waiting dialog that the buy method opened before showing the failure message. No
    /// balance changes.
    /// </summary>
    public void PurchaseFailed() {
        DialogLoader._Instance.CloseFetchingDataDialog();
        DialogLoader._Instance.LoadInformationDialog("Purchase Failed");
    }

    /// <summary>
    /// Removes the whole dialog object, not just this component, at the end of the frame.
    /// </summary>
    public void Close() {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Only plays the tap sound and grants nothing.
    /// </summary>
    public void earnFreeChips() {
        if (SoundManager._Instance) {
            SoundManager._Instance.buttonTapMusic();
        }
    }

    /// <summary>
    /// Uses the ad SDK instance without a presence check, so that instance must exist before this
    /// button is pressed.
    /// </summary>
    public void WatchVideoAd() {
        ADMediationSDK._Instance.RequestRewardedVideo();
    }
}
