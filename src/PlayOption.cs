/*
 * Drives the start screen's play choices: guest play, help and Facebook login each play a tap
 * sound and open their dialog through the shared dialog loader. Start publishes the instance
 * statically and restarts Facebook login when the loader flags it as needed. Update routes the
 * Escape key: it closes the guest panel first, else destroys a dialog tagged "Dialog", and offers
 * the quit dialog only when no forced-update dialog clone exists.
 */
using UnityEngine;

using UnityEngine.UI;
using System.Threading.Tasks;

public class PlayOption : MonoBehaviour {

    public static PlayOption _instance;

    public GameObject AppleButton;

    public GameObject GuestButton;   

    public GameObject PlayGuestPanel;

    public Image ProfilePicture;

    public static bool check=true;

    public static int Ticket;

    void OnEnable(){
        // Runs on every enable, not just once, so the Apple button is re-hidden whenever this
        // object is reactivated.
        AppleButton.SetActive(false);
    }

    void Start(){
        _instance = this;
        //restart FB login
        if(DialogLoader.NeedFbLogin){
            FBConnection._Instance.LoginWithReadPermission();
        }
    }

    void Update () {
        if(Input.GetKeyDown(KeyCode.Escape)){
            GameObject openDialog=GameObject.FindGameObjectWithTag("Dialog");
            if(PlayGuestPanel.activeSelf){
                PlayGuestPanel.SetActive(false);
            }
            else if(openDialog!=null){
                Destroy(openDialog);
            }
            else if(GameObject.Find("ForceUpdateDialog(Clone)")==null){
                DialogLoader._Instance.LoadQuitZensavikDialog();
            }
        }
    }

    public void PlayGuest(){
        // Void wrapper so a UI event can start the task; the returned Task is discarded.
        _ = PlayGuestAsync();
    }

    /// <summary>
    /// Contains no await, so it runs synchronously: the wait dialog opens, the connectivity check
    /// runs, and the dialog closes before the result is used.
    /// </summary>
    public async Task PlayGuestAsync(){
        SoundManager._Instance.buttonTapMusic();
        DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
        bool internetStatus=LoadingScript.checkInternetConnection();
        DialogLoader._Instance.CloseFetchingDataDialog();
        if(internetStatus){
            DialogLoader._Instance.LoadPlayGuestDialog();
        }
        else{
           DialogLoader._Instance.LoadInformationDialog("No internet connetction.");
        }
    }

    public void OnHelp(){
        SoundManager._Instance.buttonTapMusic();
        DialogLoader._Instance.LoadHelpDialog();
    }

    public void LoginWithFacebook(){
        _ = LoginWithFacebookAsync();
    }

    /// <summary>
    /// Same wait-check-close sequence as guest play, but a successful check starts Facebook login
    /// instead of a dialog.
    /// </summary>
    public async Task LoginWithFacebookAsync(){
        SoundManager._Instance.buttonTapMusic();
        DialogLoader._Instance.LoadFetchingDataDialog("Please Wait");
        bool internetStatus=LoadingScript.checkInternetConnection();
        DialogLoader._Instance.CloseFetchingDataDialog();
        if(internetStatus ){
            FBConnection._Instance.LoginWithReadPermission();
        }
        else{
            DialogLoader._Instance.LoadInformationDialog("No internet connetction.");
        }
    }

}
