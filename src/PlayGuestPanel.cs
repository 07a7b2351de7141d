/*
 * Lets a player view their name and choose a profile picture, either from a fixed set of picture
 * buttons or from a device camera photo. On enable it restores the saved name from PlayerPrefs,
 * copies the name and picture from MainCanvas, and in build index 2 marks the entry in
 * AllProfilePic whose index matches the picture's name. On Android, TakeImageFromCamera opens a
 * WebCamTexture preview and TakePhoto grabs a frame; on iPhone the IOSCamera picker calls OnImage,
 * which is subscribed only while the panel is enabled. Both paths save the image under
 * persistentDataPath and reload it through setCapturedImg, which sets the preview sprite and
 * closes the camera panel. Change stores the sprite name, sends it with the player name to
 * PlayerIO_PlayerInfo, and a coroutine copies the sprite to MainCanvas and hides the panel after
 * two seconds.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;
using Facebook.Unity;

public class PlayGuestPanel : MonoBehaviour
{
    public TextMeshProUGUI playerName;
    public InputField txtPlayerName;

    public GameObject cameraPanel;

    public GameObject ChangeBtn;

    public Image image;

    public RawImage cameraScreen;

    private WebCamTexture webCamTexture;
    WebCamDevice[] devices;

    public GameObject btnSelfy, btnCapture;

    /// <summary>
    /// Index i is activated for the sprite name "Picture" plus i+1, so entries must follow Picture1
    /// to Picture10 in order, and Picture10 needs ten entries.
    /// </summary>
    public GameObject[] AllProfilePic;

    void OnEnable()
    {
        // Gives a first-time player the first built-in picture, so later reads of this key find a
        // value.
        if(!PlayerPrefs.HasKey("ProfilePicture"))
        {
            PlayerPrefs.SetString("ProfilePicture", "Picture1");
        }

        if (txtPlayerName != null)
        {
            if (!string.IsNullOrEmpty(PlayerPrefs.GetString("PlayerName")))
            {
                txtPlayerName.text = PlayerPrefs.GetString("PlayerName");
            }
            else
            {
                txtPlayerName.text = "player1";
            }
        }
        // Must run before MakeProfileSelected, which reads the name of the sprite set here.
        if (playerName && MainCanvas._Instance)
        {
            playerName.text = MainCanvas._Instance.playerName.text;
            image.sprite = MainCanvas._Instance.ProfilePicture.sprite;
        }        

        cameraScreen.transform.localScale = new Vector3(1, 1, 1);
        cameraPanel.SetActive(false);

        if (SceneManager.GetActiveScene().buildIndex == 2)
        {
            DeselectPreviousPicture();
            MakeProfileSelected();
        }

        // Change is disabled in scene 2 while logged in with Facebook, and enabled in every other
        // case.
        if (SceneManager.GetActiveScene().buildIndex == 2 && FB.IsLoggedIn)
        {
            ChangeBtn.GetComponent<Button>().interactable = false;
        }
        else if (ChangeBtn != null)
        {
            ChangeBtn.GetComponent<Button>().interactable = true;
        }

        if(ADMediationSDK._Instance != null)
        {
            ADMediationSDK._Instance.HideBannerAd();
        }
        // Paired with the removal in OnDisable, so repeated enables never add OnImage twice.
        IOSCamera.OnImagePicked += OnImage;
    }

    void OnDisable()
    {
        IOSCamera.OnImagePicked -= OnImage;
        // A hidden panel releases the camera; OnEnable opens it with the preview closed.
        if (webCamTexture != null)
        {
            webCamTexture.Stop();
        }

        if (ADMediationSDK._Instance != null)
        {
            ADMediationSDK._Instance.ShowBannerAd();
        }
    }

    void OnImage(IOSImagePickResult result)
    {
        if (result.IsSucceeded)
        {
            // Pivot at the bottom-left with one pixel per unit; this sprite is shown at once and
            // replaced when setCapturedImg reloads the saved file.
            image.sprite = Sprite.Create(result.Image, new Rect(0.0f, 0.0f, result.Image.width, result.Image.height), new Vector2(0, 0), 1);
            // ToFileTimeUtc counts 100-nanosecond ticks, so separate captures get different names;
            // such a name never matches PictureN, so MakeProfileSelected marks nothing for it.
            string imgName = ("DevicePic" + System.DateTime.Now.ToFileTimeUtc());
            byte[] bytes = result.Image.EncodeToPNG();
            File.WriteAllBytes(Application.persistentDataPath + "/" + imgName + ".jpg", bytes);
            StartCoroutine(setCapturedImg((Application.persistentDataPath + "/" + imgName + ".jpg"), imgName));
        }
    }

    public void TakeImageFromCamera()
    {
        if (SoundManager._Instance)
        {
            SoundManager._Instance.buttonTapMusic();
        }
        // Chosen at run time, so the editor and other platforms do nothing here.
        if (Application.platform == RuntimePlatform.Android) //UNITY_ANDROID
        {
            devices = WebCamTexture.devices;

            if (devices.Length > 0)
            {
                // Each call starts a fresh texture on the first device with the preview
                // unmirrored.
                webCamTexture = new WebCamTexture();
                webCamTexture.deviceName = devices[0].name;
                cameraPanel.SetActive(true);
                cameraScreen.transform.localScale = new Vector3(1, 1, 1);
                cameraScreen.texture = webCamTexture;
                webCamTexture.Play();
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            ISN_Singleton<IOSCamera>.Instance.PickImage(ISN_ImageSource.Camera);
        }
    }

    public void Selfy()
    {
        // This toggles between the first two devices only, so with a single camera the preview
        // goes on as it is. It needs a prior TakeImageFromCamera call.
        if (devices.Length < 2)
        {
            return;
        }
        webCamTexture.Stop();

        webCamTexture.deviceName = webCamTexture.deviceName == devices[0].name ? devices[1].name : devices[0].name;

        // With devices A and B, switching to B mirrors the preview on x (scale -1); switching back
        // to A restores scale 1.
        if (webCamTexture.deviceName == devices[0].name)
        {
            cameraScreen.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            cameraScreen.transform.localScale = new Vector3(-1, 1, 1);
        }
        cameraScreen.texture = webCamTexture;

        webCamTexture.Play();
    }

    public void CaptureImage()
    {
        StartCoroutine(TakePhoto());
    }

    IEnumerator TakePhoto()                                    // Start this Coroutine on some button click
    {
        // Reads the camera frame after rendering has finished; webCamTexture must already exist
        // from TakeImageFromCamera.
        yield return new WaitForEndOfFrame();

        Texture2D photo = new Texture2D(webCamTexture.width, webCamTexture.height);
        photo.SetPixels(webCamTexture.GetPixels());
        photo.Apply();//              SetPixels copies the pixels in without applying, 

        // so you need to call Apply



        string imgName = ("DevicePic" + System.DateTime.Now.ToFileTimeUtc());
        byte[] bytes = photo.EncodeToPNG();
        // The PNG bytes are already encoded, so the temporary texture can be freed before the
        // write.
        Destroy(photo);
        File.WriteAllBytes(Application.persistentDataPath + "/" + imgName + ".jpg", bytes);

        StartCoroutine(setCapturedImg((Application.persistentDataPath + "/" + imgName + ".jpg"), imgName));
    }

    IEnumerator setCapturedImg(string capturedImgPath, string ImageName)
    {       
        // The image shown comes back from the saved file, and its sprite name becomes the file
        // stem that Change later stores as ProfilePicture.
        string url = "file:///" + capturedImgPath;

        using WWW www = new WWW(url);

        yield return www;

        Texture2D texture = www.texture;
        float width = texture.width;

        float height = texture.height;

        Rect rect = new Rect(0, 0, width, height);

        image.sprite = Sprite.Create(texture, rect, new Vector2(0, 0), 1);
        image.sprite.name = ImageName;

        // Also runs on the iPhone path, where the camera panel was never opened.
        cancle();
    }

    public void cancle()
    {
        if (webCamTexture != null)
        {
            webCamTexture.Stop();
        }
        cameraPanel.SetActive(false);
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Saves the clicked button's sprite name at once but does not call PlayerPrefs.Save; a sprite
    /// with an empty name leaves the stored key unchanged.
    /// </summary>
    public void SetProfilePicture()
    {
        SoundManager._Instance.buttonTapMusic();
        GameObject currentobj = EventSystem.current.currentSelectedGameObject;
        image.sprite = currentobj.GetComponent<Image>().sprite;
        if (!string.IsNullOrEmpty(image.sprite.name))
        {
            PlayerPrefs.SetString("ProfilePicture", image.sprite.name);
        }
    }

    public void Change()
    {      

        // The dialog is closed by waitForSetNewPic after a fixed delay, not when the update
        // finishes.
        DialogLoader._Instance.LoadFetchingDataDialog("Updating...");

        StartCoroutine(waitForSetNewPic());


        if (!string.IsNullOrEmpty(image.sprite.name))
        {
            PlayerPrefs.SetString("ProfilePicture", image.sprite.name);
        }
        PlayerPrefs.Save();

        // Reads back the value just stored; PlayerName comes from PlayerPrefs as it was last
        // saved.
        PlayerIO_PlayerInfo._Instance.UpdatePlayerImage(PlayerPrefs.GetString("ProfilePicture"), PlayerPrefs.GetString("PlayerName"));
    }

    IEnumerator waitForSetNewPic()
    {
        MainCanvas._Instance.ProfilePicture.sprite = image.sprite;
		// A fixed two-second wait before the dialog is closed and the panel is hidden.
		yield return new WaitForSeconds(2);

		DialogLoader._Instance.CloseFetchingDataDialog();

        this.gameObject.SetActive(false);
	}

    /// <summary>
    /// Changes only the preview and the highlight frame; nothing is stored until Change or
    /// SetProfilePicture runs.
    /// </summary>
    public void selectPicture()
    {
        DeselectPreviousPicture();
        GameObject currentobj = EventSystem.current.currentSelectedGameObject;
        image.sprite = currentobj.GetComponent<Image>().sprite;
        // The clicked button needs a child named Frame; its highlight is cleared by
        // DeselectPreviousPicture on the next pick.
        currentobj.transform.Find("Frame").gameObject.SetActive(true);
    }

    void DeselectPreviousPicture()
    {
        foreach (GameObject pics in AllProfilePic)
        {
            pics.SetActive(false);
        }
    }

    void MakeProfileSelected()
    {
        // Any name other than Picture1 to Picture10, such as a camera photo, leaves every entry
        // inactive.
        if (image.sprite.name == "Picture1")
        {
            AllProfilePic[0].SetActive(true);
        }
        else if (image.sprite.name == "Picture2")
        {
            AllProfilePic[1].SetActive(true);
        }
        else if (image.sprite.name == "Picture3")
        {
            AllProfilePic[2].SetActive(true);
        }
        else if (image.sprite.name == "Picture4")
        {
            AllProfilePic[3].SetActive(true);
        }
        else if (image.sprite.name == "Picture5")
        {
            AllProfilePic[4].SetActive(true);
        }
        else if (image.sprite.name == "Picture6")
        {
            AllProfilePic[5].SetActive(true);
        }
        else if (image.sprite.name == "Picture7")
        {
            AllProfilePic[6].SetActive(true);
        }
        else if (image.sprite.name == "Picture8")
        {
            AllProfilePic[7].SetActive(true);
        }
        else if (image.sprite.name == "Picture9")
        {
            AllProfilePic[8].SetActive(true);
        }
        else if (image.sprite.name == "Picture10")
        {
            AllProfilePic[9].SetActive(true);
        }
    }
}
