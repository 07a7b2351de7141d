using PlayerIOClient;
using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows the cost, brand logo and picture for each of the six prize categories of the party named
/// in panel/EventName.
/// </summary>
public class ViewPricePanel : MonoBehaviour
{
    public GameObject EarlyFive, TopLine, MiddleLine, BottomLine, FourCorner, FullHouse;
    public void Cancel()
    {
        Destroy(this.gameObject);
    }

    private void Start()
    {
        FetchViewPrice();
    }
    /// <summary>
    /// Queries the ByPartyName index with the displayed name, returning up to 1000 matches, and
    /// fills the panel in the callback.
    /// </summary>
    public void FetchViewPrice()
    {
        LoadingScript.player.BigDB.LoadRange("AdminParties", "ByPartyName", new object[] {
        gameObject.transform.Find("panel/EventName").GetComponent<TextMeshProUGUI>().text},null,null,1000,delegate (DatabaseObject[] result)
                                            {
                                                // With no results, or when the panel was cancelled
                                                // meanwhile, the categories are left alone, but the
                                                // loading dialog is still closed below.
                                                if (this && result.Length > 0)
                                                {
                                                    foreach(DatabaseObject _eachEvent in result)
                                                    {
                                                        string partyName = _eachEvent.GetString("PartyName");

                                                        // The name is compared again, so only exact matches
                                                        // fill the panel; if several records match, the last
                                                        // one's values are what remain.
                                                        if (partyName == gameObject.transform.Find("panel/EventName").GetComponent<TextMeshProUGUI>().text)
                                                        {
                                                            Texture2D textureObject;
                                                            Sprite convertToImage;

                                                            // A category is filled only when its object has a
                                                            // Cost; without one, its logo and picture are
                                                            // skipped as well.
                                                            if (_eachEvent.GetObject("EarlyFive").Contains("Cost"))
                                                            {
                                                                // The first child of each category object must be
                                                                // the cost label.
                                                                EarlyFive.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = _eachEvent.GetObject("EarlyFive").GetString("Cost");

                                                                // An empty byte array means no image was stored, so
                                                                // the existing sprite is kept.
                                                                if (_eachEvent.GetObject("EarlyFive").GetBytes("BrandLogo").Length > 0)
                                                                {
                                                                   // The 100 by 100 size is only a starting size;
                                                                   // LoadImage resizes the texture to the decoded
                                                                   // image, so the sprite rect uses the final width and
                                                                   // height.
                                                                   textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, _eachEvent.GetObject("EarlyFive").GetBytes("BrandLogo"));
                                                                    // Pivot 0.5, 0.5 centres the sprite. A new texture
                                                                    // and sprite are created on every load.
                                                                    convertToImage = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    EarlyFive.transform.Find("BrandLogo").GetComponent<UnityEngine.UI.Image>().sprite = convertToImage;

                                                                }

                                                                if (_eachEvent.GetObject("EarlyFive").GetBytes("Picture").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, _eachEvent.GetObject("EarlyFive").GetBytes("Picture"));
                                                                    convertToImage = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    EarlyFive.transform.Find("Picture").GetComponent<UnityEngine.UI.Image>().sprite = convertToImage;

                                                                }
                                                            }

                                                            // Same steps as the first category, for TopLine.
                                                            if (_eachEvent.GetObject("TopLine").Contains("Cost"))
                                                            {
                                                                TopLine.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = _eachEvent.GetObject("TopLine").GetString("Cost");

                                                                if (_eachEvent.GetObject("TopLine").GetBytes("BrandLogo").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, _eachEvent.GetObject("TopLine").GetBytes("BrandLogo"));
                                                                    convertToImage = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    TopLine.transform.Find("BrandLogo").GetComponent<UnityEngine.UI.Image>().sprite = convertToImage;

                                                                }

                                                                if (_eachEvent.GetObject("TopLine").GetBytes("Picture").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, _eachEvent.GetObject("TopLine").GetBytes("Picture"));
                                                                    convertToImage = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    TopLine.transform.Find("Picture").GetComponent<UnityEngine.UI.Image>().sprite = convertToImage;

                                                                }
                                                            }

                                                            // Same steps for MiddleLine.
                                                            if (_eachEvent.GetObject("MiddleLine").Contains("Cost"))
                                                            {
                                                                MiddleLine.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = _eachEvent.GetObject("MiddleLine").GetString("Cost");

                                                                if (_eachEvent.GetObject("MiddleLine").GetBytes("BrandLogo").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, _eachEvent.GetObject("MiddleLine").GetBytes("BrandLogo"));
                                                                    convertToImage = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    MiddleLine.transform.Find("BrandLogo").GetComponent<UnityEngine.UI.Image>().sprite = convertToImage;

                                                                }

                                                                if (_eachEvent.GetObject("MiddleLine").GetBytes("Picture").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, _eachEvent.GetObject("MiddleLine").GetBytes("Picture"));
                                                                    convertToImage = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    MiddleLine.transform.Find("Picture").GetComponent<UnityEngine.UI.Image>().sprite = convertToImage;

                                                                }
                                                            }

                                                            // Same steps for BottomLine.
                                                            if (_eachEvent.GetObject("BottomLine").Contains("Cost"))
                                                            {
                                                                BottomLine.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = _eachEvent.GetObject("BottomLine").GetString("Cost");

                                                                if (_eachEvent.GetObject("BottomLine").GetBytes("BrandLogo").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, _eachEvent.GetObject("BottomLine").GetBytes("BrandLogo"));
                                                                    convertToImage = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    BottomLine.transform.Find("BrandLogo").GetComponent<UnityEngine.UI.Image>().sprite = convertToImage;

                                                                }

                                                                if (_eachEvent.GetObject("BottomLine").GetBytes("Picture").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, _eachEvent.GetObject("BottomLine").GetBytes("Picture"));
                                                                    convertToImage = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    BottomLine.transform.Find("Picture").GetComponent<UnityEngine.UI.Image>().sprite = convertToImage;

                                                                }
                                                            }

                                                            // Same steps for FourCorner.
                                                            if (_eachEvent.GetObject("FourCorner").Contains("Cost"))
                                                            {
                                                                FourCorner.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = _eachEvent.GetObject("FourCorner").GetString("Cost");

                                                                if (_eachEvent.GetObject("FourCorner").GetBytes("BrandLogo").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, _eachEvent.GetObject("FourCorner").GetBytes("BrandLogo"));
                                                                    convertToImage = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    FourCorner.transform.Find("BrandLogo").GetComponent<UnityEngine.UI.Image>().sprite = convertToImage;

                                                                }

                                                                if (_eachEvent.GetObject("FourCorner").GetBytes("Picture").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, _eachEvent.GetObject("FourCorner").GetBytes("Picture"));
                                                                    convertToImage = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    FourCorner.transform.Find("Picture").GetComponent<UnityEngine.UI.Image>().sprite = convertToImage;

                                                                }
                                                            }

                                                            // Same steps for FullHouse.
                                                            if (_eachEvent.GetObject("FullHouse").Contains("Cost"))
                                                            {
                                                                FullHouse.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = _eachEvent.GetObject("FullHouse").GetString("Cost");

                                                                if (_eachEvent.GetObject("FullHouse").GetBytes("BrandLogo").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, _eachEvent.GetObject("FullHouse").GetBytes("BrandLogo"));
                                                                    convertToImage = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    FullHouse.transform.Find("BrandLogo").GetComponent<UnityEngine.UI.Image>().sprite = convertToImage;

                                                                }

                                                                if (_eachEvent.GetObject("FullHouse").GetBytes("Picture").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, _eachEvent.GetObject("FullHouse").GetBytes("Picture"));
                                                                    convertToImage = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    FullHouse.transform.Find("Picture").GetComponent<UnityEngine.UI.Image>().sprite = convertToImage;

                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                // Runs whatever the result, so the fetching dialog
                                                // is closed even when nothing matched.
                                                DialogLoader._Instance.CloseFetchingDataDialog();
                                            });
    }
}
