/*
 * Sets up a party room. It proposes a default name, turns a slider into a golden-chip ticket price
 * and enables the proceed button only while the player can pay that price. On proceed it checks
 * the connection, stores a fresh id and password on CreatePartyOption, and then creates the room.
 * Cancel tears the dialog down and may slide the middle panel back.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CreatePartyDialog : MonoBehaviour {
    public InputField PartyName;
    public Slider SetTicketPrice;
    public TextMeshProUGUI ChipsValue;
    public GameObject ErrorMessage;
    public GameObject ProcedBtn;
    /// <summary>
    /// Holds the last affordable ticket price. The slider can show a higher price that is not
    /// stored here.
    /// </summary>
    private int TicketValue;
    public List<int> PartyId = new List<int>();
    private System.Random random = new System.Random();
    /// <summary>
    /// Used only for the password. Party ids come from the System.Random above.
    /// </summary>
    private static readonly RandomNumberGenerator passwordRng = RandomNumberGenerator.Create();

    /// <summary>
    /// Resets the ticket to the 1000 minimum and rechecks it, so a player with fewer than 1000
    /// golden chips sees the error at once.
    /// </summary>
    void OnEnable() {
        PartyName.text = CreatePartyOption._Instance.GetPlayerName() + "\'s Party";
        TicketValue = 1000;
        CheckChipsQuantity(1000);

        if(ADMediationSDK._Instance != null) {
            ADMediationSDK._Instance.HideBannerAd();
        }
    }

    /// <summary>
    /// Maps the slider to ten tiers in 0.1 steps, doubling from 1000 to 512000. For example, 0.45
    /// passes the 0.4 check and gives 16000.
    /// </summary>
    public void OnSetTicketPrice() {
        if(SetTicketPrice.value >= 0.9f) {
            ChipsValue.text = "512000";
            CheckChipsQuantity(512000);
        }
        else if(SetTicketPrice.value >= 0.8f) {
            ChipsValue.text = "256000";
            CheckChipsQuantity(256000);
        }
        else if(SetTicketPrice.value >= 0.7f) {
            ChipsValue.text = "128000";
            CheckChipsQuantity(128000);
        }
        else if(SetTicketPrice.value >= 0.6f) {
            ChipsValue.text = "64000";
            CheckChipsQuantity(64000);
        }
        else if(SetTicketPrice.value >= 0.5f) {
            ChipsValue.text = "32000";
            CheckChipsQuantity(32000);
        }
        else if(SetTicketPrice.value >= 0.4f) {
            ChipsValue.text = "16000";
            CheckChipsQuantity(16000);
        }
        else if(SetTicketPrice.value >= 0.3f) {
            ChipsValue.text = "8000";
            CheckChipsQuantity(8000);
        }
        else if(SetTicketPrice.value >= 0.2f) {
            ChipsValue.text = "4000";
            CheckChipsQuantity(4000);
        }
        else if(SetTicketPrice.value >= 0.1f) {
            ChipsValue.text = "2000";
            CheckChipsQuantity(2000);
        }
        else if(SetTicketPrice.value < 0.1) {
            ChipsValue.text = "1000";
            CheckChipsQuantity(1000);
        }
    }

    /// <summary>
    /// Stores chips only when the golden balance covers it. With 20000 golden chips, moving to the
    /// 32000 tier shows the error, disables the button and leaves TicketValue at its earlier 16000.
    /// </summary>
    private void CheckChipsQuantity(int chips) {
        if(chips <= CoinsManager.GetGoldenChips()) {
            ErrorMessage.SetActive(false);
            this.TicketValue = chips;
            ProcedBtn.GetComponent<Button>().interactable = true;
        }
        else {
            ErrorMessage.SetActive(true);
            ProcedBtn.GetComponent<Button>().interactable = false;
        }
    }

    public void Proceed() {
        _ = ProceedAsync();
    }

    /// <summary>
    /// Contains no await, so it runs to completion synchronously on the calling frame.
    /// </summary>
    public async Task ProceedAsync() {
        CreatePartyOption._Instance.restartGame = false;

        DialogLoader._Instance.LoadFetchingDataDialog("Party Creating...");       
        bool checkInternet = LoadingScript.checkInternetConnection();
        DialogLoader._Instance.CloseFetchingDataDialog();
        if(checkInternet == true) {
            if(SoundManager._Instance) {
                SoundManager._Instance.buttonTapMusic();
            }

            SetPartyId();
            SetPartyPassword();
            // The host is charged only once the room is created, and the dialog destroys itself
            // afterwards so it cannot be submitted twice.
            if (CreatePartyOption._Instance.CreatePartyRoom(this.TicketValue, this.PartyName.text))
                CoinsManager.MinusGoldenChips(this.TicketValue);
            Destroy(this.gameObject);
        }
        else {
            DialogLoader._Instance.LoadInformationDialog("No internet connetction.");
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the checks and banner call below still run.
    /// </summary>
    public void Cancel() {
        Destroy(this.gameObject);

        if(GameObject.Find("TicketSelectionPanel(Clone)") == null && !MainCanvas._Instance.PartySelectionPanel.activeInHierarchy && 
            !MainCanvas._Instance.JoiningPanel.activeInHierarchy && !MainCanvas._Instance.LiveZensavikPanel.activeInHierarchy) {
            if(MainCanvas._Instance.middlePanel.transform.position.x != 0) {
                MainCanvas._Instance.moveMiddlePanel(true);
            }
        }

        if(ADMediationSDK._Instance != null) {
            ADMediationSDK._Instance.ShowBannerAd();
        }
    }

    private void SetPartyId() {
        // The upper bound is exclusive, so ids range from 10000 to 99998. The loop redraws any id
        // this component has already recorded.
        int newPartyId = random.Next(10000, 99999);
        while(PartyId.Contains(newPartyId)) {
            newPartyId = random.Next(10000, 99999);
        }

        PartyId.Add(newPartyId);
        CreatePartyOption._Instance.PartyId = newPartyId;
    }

    private void SetPartyPassword() {
        string word = string.Empty;
        int letterCount = "abcdefghijklmnopqrstuvwxyz".Length;
        byte[] buffer = new byte[1];
        // Builds four lowercase letters, giving 26^4 = 456976 possible passwords. Bytes of 234 or
        // more (256 - 256 % 26) are redrawn, so each letter keeps exactly nine byte values and
        // none is favoured.
        for(int i = 0; i < 4; i++) {
            do {
                passwordRng.GetBytes(buffer);
            } while(buffer[0] >= 256 - (256 % letterCount));
            int randomvalue = buffer[0] % letterCount;
            word += "abcdefghijklmnopqrstuvwxyz"[randomvalue];
        }

        CreatePartyOption._Instance.Password = word;
    }

    public void WatchVideoAd() {
        ADMediationSDK._Instance.RequestRewardedVideo();
    }
}
