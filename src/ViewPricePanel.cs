/*
 * Shows the prize panel for one event: on Start it queries the AdminParties table through the
 * BigDB index ByPartyName, using the text of the panel/EventName label as the key, and fills six
 * category objects from the matching record. Each category is a sub-object of the record with a
 * Cost string and optional BrandLogo and Picture image bytes, which become the first child's text
 * and sprites on the BrandLogo and Picture children. The query is asynchronous, and its callback
 * closes the loading dialog through DialogLoader whatever it found; Cancel simply destroys the
 * panel.
 */
using PlayerIOClient;
using System;
using TMPro;
using UnityEngine;

public class ViewPricePanel : MonoBehaviour
{
    /// <summary>
    /// Each of these objects must have a TextMeshProUGUI on its first child for the cost, plus
    /// direct children named BrandLogo and Picture carrying UI Images, or the lookups in the
    /// callback do not find them.
    /// </summary>
    public GameObject EarlyFive, TopLine, MiddleLine, BottomLine, FourCorner, FullHouse;
    /// <summary>
    /// Nothing here stops a pending query; the callback checks for a destroyed panel itself.
    /// </summary>
    public void Cancel()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// The event name label must hold its text by the time Start runs, since that text is the only
    /// query key.
    /// </summary>
    private void Start()
    {
        FetchViewPrice();
    }
    /// <summary>
    /// Public, so it can be called again; each call issues a new query and creates fresh textures
    /// for every image found.
    /// </summary>
    public void FetchViewPrice()
    {
        // One index-path value with null start and stop selects records whose ByPartyName key
        // equals the label text, at most 1000 of them; the delegate runs when the server answers.
        LoadingScript.player.BigDB.LoadRange("AdminParties", "ByPartyName", new object[] {
        gameObject.transform.Find("panel/EventName").GetComponent<TextMeshProUGUI>().text},null,null,1000,delegate (DatabaseObject[] result)
                                            {
                                                // With no results, or when the panel was cancelled
                                                // meanwhile, the categories are left alone, but the
                                                // loading dialog is still closed below.
                                                if (this && result.Length > 0)
                                                {
                                                    // Every returned record is visited, so if several
                                                    // match, a later one overwrites the categories it
                                                    // carries a Cost for.
                                                    foreach(DatabaseObject partyRecord in result)
                                                    {
                                                        string partyName = partyRecord.GetString("PartyName");

                                                        // The name is checked again with an exact,
                                                        // case-sensitive comparison against the label as it
                                                        // reads now, so only records equal to the displayed
                                                        // name are applied.
                                                        if (partyName == gameObject.transform.Find("panel/EventName").GetComponent<TextMeshProUGUI>().text)
                                                        {
                                                            // These two locals serve all twelve image loads
                                                            // below; each load assigns a new texture and sprite
                                                            // before use.
                                                            Texture2D textureObject;
                                                            Sprite sprite;

                                                            // A category changes only when its sub-object has a
                                                            // Cost field; without it, the cost text and both
                                                            // images keep what the scene already shows and the
                                                            // image bytes are never read.
                                                            if (partyRecord.GetObject("EarlyFive").Contains("Cost"))
                                                            {
                                                                // The cost is copied as a plain string into the
                                                                // first child's text, with no parsing or formatting.
                                                                EarlyFive.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = partyRecord.GetObject("EarlyFive").GetString("Cost");

                                                                // An empty byte array means no logo, and the current
                                                                // sprite is kept.
                                                                if (partyRecord.GetObject("EarlyFive").GetBytes("BrandLogo").Length > 0)
                                                                {
                                                                   // 100x100 is only a starting size;
                                                                   // ImageConversion.LoadImage resizes the texture to
                                                                   // the decoded PNG or JPG data.
                                                                   textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, partyRecord.GetObject("EarlyFive").GetBytes("BrandLogo"));
                                                                    // The rect is read after loading, so it spans the
                                                                    // whole decoded image, e.g. a 256x128 logo gives
                                                                    // Rect(0, 0, 256, 128), pivot at the centre.
                                                                    sprite = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    // Transform.Find with a plain name searches direct
                                                                    // children only, so the logo Image must sit right
                                                                    // under the category object.
                                                                    EarlyFive.transform.Find("BrandLogo").GetComponent<UnityEngine.UI.Image>().sprite = sprite;

                                                                }

                                                                // Picture is handled independently of the logo, so
                                                                // either, both or neither may be replaced.
                                                                if (partyRecord.GetObject("EarlyFive").GetBytes("Picture").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, partyRecord.GetObject("EarlyFive").GetBytes("Picture"));
                                                                    sprite = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    EarlyFive.transform.Find("Picture").GetComponent<UnityEngine.UI.Image>().sprite = sprite;

                                                                }
                                                            }

                                                            // The remaining five categories repeat the EarlyFive
                                                            // steps; each record key used here must match the
                                                            // category's name exactly.
                                                            if (partyRecord.GetObject("TopLine").Contains("Cost"))
                                                            {
                                                                TopLine.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = partyRecord.GetObject("TopLine").GetString("Cost");

                                                                if (partyRecord.GetObject("TopLine").GetBytes("BrandLogo").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, partyRecord.GetObject("TopLine").GetBytes("BrandLogo"));
                                                                    sprite = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    TopLine.transform.Find("BrandLogo").GetComponent<UnityEngine.UI.Image>().sprite = sprite;

                                                                }

                                                                if (partyRecord.GetObject("TopLine").GetBytes("Picture").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, partyRecord.GetObject("TopLine").GetBytes("Picture"));
                                                                    sprite = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    TopLine.transform.Find("Picture").GetComponent<UnityEngine.UI.Image>().sprite = sprite;

                                                                }
                                                            }

                                                            // Nothing totals or validates the costs, so any
                                                            // string stored in the record appears as is.
                                                            if (partyRecord.GetObject("MiddleLine").Contains("Cost"))
                                                            {
                                                                MiddleLine.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = partyRecord.GetObject("MiddleLine").GetString("Cost");

                                                                if (partyRecord.GetObject("MiddleLine").GetBytes("BrandLogo").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, partyRecord.GetObject("MiddleLine").GetBytes("BrandLogo"));
                                                                    sprite = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    MiddleLine.transform.Find("BrandLogo").GetComponent<UnityEngine.UI.Image>().sprite = sprite;

                                                                }

                                                                if (partyRecord.GetObject("MiddleLine").GetBytes("Picture").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, partyRecord.GetObject("MiddleLine").GetBytes("Picture"));
                                                                    sprite = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    MiddleLine.transform.Find("Picture").GetComponent<UnityEngine.UI.Image>().sprite = sprite;

                                                                }
                                                            }

                                                            // Categories are independent: a record may carry a
                                                            // Cost for some and not others, and only those with
                                                            // one change.
                                                            if (partyRecord.GetObject("BottomLine").Contains("Cost"))
                                                            {
                                                                BottomLine.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = partyRecord.GetObject("BottomLine").GetString("Cost");

                                                                if (partyRecord.GetObject("BottomLine").GetBytes("BrandLogo").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, partyRecord.GetObject("BottomLine").GetBytes("BrandLogo"));
                                                                    sprite = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    BottomLine.transform.Find("BrandLogo").GetComponent<UnityEngine.UI.Image>().sprite = sprite;

                                                                }

                                                                if (partyRecord.GetObject("BottomLine").GetBytes("Picture").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, partyRecord.GetObject("BottomLine").GetBytes("Picture"));
                                                                    sprite = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    BottomLine.transform.Find("Picture").GetComponent<UnityEngine.UI.Image>().sprite = sprite;

                                                                }
                                                            }

                                                            // Sprites are replaced on the existing Images, so
                                                            // the panel's layout and sizing come from the scene,
                                                            // not from the image data.
                                                            if (partyRecord.GetObject("FourCorner").Contains("Cost"))
                                                            {
                                                                FourCorner.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = partyRecord.GetObject("FourCorner").GetString("Cost");

                                                                if (partyRecord.GetObject("FourCorner").GetBytes("BrandLogo").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, partyRecord.GetObject("FourCorner").GetBytes("BrandLogo"));
                                                                    sprite = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    FourCorner.transform.Find("BrandLogo").GetComponent<UnityEngine.UI.Image>().sprite = sprite;

                                                                }

                                                                if (partyRecord.GetObject("FourCorner").GetBytes("Picture").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, partyRecord.GetObject("FourCorner").GetBytes("Picture"));
                                                                    sprite = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    FourCorner.transform.Find("Picture").GetComponent<UnityEngine.UI.Image>().sprite = sprite;

                                                                }
                                                            }

                                                            // FullHouse is the last category; after it the loop
                                                            // moves to the next returned record.
                                                            if (partyRecord.GetObject("FullHouse").Contains("Cost"))
                                                            {
                                                                FullHouse.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = partyRecord.GetObject("FullHouse").GetString("Cost");

                                                                if (partyRecord.GetObject("FullHouse").GetBytes("BrandLogo").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, partyRecord.GetObject("FullHouse").GetBytes("BrandLogo"));
                                                                    sprite = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    FullHouse.transform.Find("BrandLogo").GetComponent<UnityEngine.UI.Image>().sprite = sprite;

                                                                }

                                                                // The Picture field is read only inside this Cost
                                                                // branch, like the logo above it.
                                                                if (partyRecord.GetObject("FullHouse").GetBytes("Picture").Length > 0)
                                                                {
                                                                    textureObject = new Texture2D(100, 100);
                                                                    ImageConversion.LoadImage(textureObject, partyRecord.GetObject("FullHouse").GetBytes("Picture"));
                                                                    sprite = Sprite.Create(textureObject, new Rect(0, 0, textureObject.width, textureObject.height), new Vector2(0.5f, 0.5f));

                                                                    FullHouse.transform.Find("Picture").GetComponent<UnityEngine.UI.Image>().sprite = sprite;

                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                // DialogLoader is reached through its static
                                                // instance, not through this panel, so this call
                                                // does not depend on the panel still existing.
                                                DialogLoader._Instance.CloseFetchingDataDialog();
                                            });
    }
}
