/*
 * Builds a lobby roster: after a short delay it adds one row per real player and, outside party or
 * live modes when the server's current total is under 10, one row per dummy player, each also
 * copied into the friend panel's scroll list. CreatePartyOption's PartyCreator/PartyJoiner flags
 * choose whether ids come from Serversidecoding's joiningParty list or its joiningPlayer
 * dictionary, and every name and ticket helper re-checks those flags. Rows are named with the
 * player id so that DestroyLeftPlayer can later find them by name. RefreshFriendsPanel adds a row
 * for a late joiner, and DestroyFriendsPanelList clears the rows and resets shared claim state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;

public class CreateDummyPlayer : MonoBehaviour
{
    /// <summary>
    /// Assigned in OnEnable, so the most recently enabled instance is the one other classes reach.
    /// </summary>
    public static CreateDummyPlayer _Instance;
    /// <summary>
    /// Incremented once per dummy row in CreatePlayer and never reset in this class.
    /// </summary>
    public int DummyCount;
    /// <summary>
    /// Running total of dummy tickets, added to only by roster rows (PlayerInstantiate), not by
    /// friend-panel rows.
    /// </summary>
    public int dummyTicket;
    public int Realplayercount;
    /// <summary>
    /// Filled only when the dummy branch of CreatePlayer runs; otherwise it keeps whatever it held
    /// before.
    /// </summary>
    public static PlayerInfo[] playersInfo;
    /// <summary>
    /// CreatePlayer picks indices with Random.Range(1, 10), which for ints yields 1 to 9, so this
    /// array needs at least 10 sprites and index 0 is never chosen by that path.
    /// </summary>
    public Sprite[] ProfilePictures;
    public TextAsset txtfile;

    private string[] TextFileLines;

    /// <summary>
    /// Maps each dummy display name to an int seeded at 0; a repeated name is stored once.
    /// </summary>
    public Dictionary<string, int> DummyPlayerInfo;

    /// <summary>
    /// Each enable replaces the dictionary and restarts CreatePlayer, so a second enable adds
    /// another full set of rows unless DestroyFriendsPanelList ran in between.
    /// </summary>
    private void OnEnable()
    {
        _Instance = this;
        DummyPlayerInfo = new Dictionary<string, int>();
        StartCoroutine(CreatePlayer());
    }

    /// <summary>
    /// Removes the first child named LeftPlayerId from this roster and then from the friend panel
    /// content; the break means a second row with the same name stays.
    /// </summary>
    public void DestroyLeftPlayer(string LeftPlayerId)
    {
        if (gameObject != null)
        {
            if (gameObject.transform.childCount > 0 && !string.IsNullOrEmpty(LeftPlayerId))
            {
                for (int i = 0; i < gameObject.transform.childCount; i++)
                {
                    if (LeftPlayerId == gameObject.transform.GetChild(i).name)
                    {
                        Destroy(gameObject.transform.GetChild(i).gameObject);                     
                        break;
                    }
                }
            }
        }
        if(GameManager._Instance.FriendPanel != null)
        {
            // The "Scroll View/Viewport/Content" path must exist under FriendPanel, since
            // .gameObject is read straight off the Find result.
            GameObject friendPanelContent = GameManager._Instance.FriendPanel.transform.Find("Scroll View/Viewport/Content").gameObject;
            if (friendPanelContent != null)
            {
                if (friendPanelContent.transform.childCount > 0)
                {
                    for (int i = 0; i < friendPanelContent.transform.childCount; i++)
                    {
                        if (LeftPlayerId == friendPanelContent.transform.GetChild(i).name)
                        {
                            Destroy(friendPanelContent.transform.GetChild(i).gameObject);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Timing: 0.5 s, then 0.1 s after each real row, 0.4 s, then 0.1 s after each dummy row; with
    /// 3 real players and 4 dummies rows finish after 0.5 + 0.3 + 0.4 + 0.4 = 1.6 s.
    /// </summary>
    public IEnumerator CreatePlayer()
    {
        yield return new WaitForSeconds(0.5f);

        if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
        {
            for (int j = 0; j < Serversidecoding._Instance.joiningParty.Count; j++)    //Instantiate real Player
            {
                PlayerInstantiate("RealPlayer", j, 0);
                InstantiateFriendsPanelPlayer("RealPlayer", j, 0);
                Realplayercount++;
                yield return new WaitForSeconds(0.1f);
            }
        }
        else
        {
            // joiningPlayer is a dictionary read by position through ElementAt, so rows follow its
            // enumeration order.
            for (int j = 0; j < Serversidecoding._Instance.joiningPlayer.Count; j++)    //Instantiate real Player
            {
                PlayerInstantiate("RealPlayer", j, 0);
                InstantiateFriendsPanelPlayer("RealPlayer", j, 0);
                Realplayercount++;
                yield return new WaitForSeconds(0.1f);
            }
        }

        yield return new WaitForSeconds(0.4f);

        // Dummies are added only when no party flag and no LivePlayer flag is set and the server
        // reports fewer than 10 current players.
        if (!CreatePartyOption._Instance.PartyCreator && !CreatePartyOption._Instance.PartyJoiner && !CreatePartyOption._Instance.LivePlayer && Serversidecoding._Instance.TotalCurrentPlayer < 10)
        {
            for (int i = 0; i < Serversidecoding._Instance.DummyPlayers.Count; i++)    //Instantiate Dummy Player
            {
                int ProfilePic = UnityEngine.Random.Range(1, 10);
                PlayerInstantiate("DummyPlayer", i, ProfilePic);
                InstantiateFriendsPanelPlayer("DummyPlayer", i, ProfilePic);
                DummyCount++;
                yield return new WaitForSeconds(0.1f);

            }

            // Gathers PlayerInfo components after all dummy rows exist, so rows created later are
            // not in this array.
            playersInfo = FindObjectsOfType<PlayerInfo>();
        }

        // Cleared whether or not dummies were added; RefreshFriendsPanelAnim only acts while this
        // flag is false.
        Serversidecoding._Instance.GameStarted = false;
    }

    /// <summary>
    /// Callers pass either joiningPlayer or partyPlayer; with both null the coroutine reaches
    /// partyPlayer.Last() on a null list.
    /// </summary>
    public void RefreshFriendsPanel(string joining_Player ,Dictionary<string, int> joiningPlayer= null,List<string> partyPlayer = null)
    {
        StartCoroutine(RefreshFriendsPanelAnim(joining_Player, joiningPlayer, partyPlayer));
    }

    IEnumerator RefreshFriendsPanelAnim(string joining_Player, Dictionary<string, int> joiningPlayer = null, List<string> partyPlayer = null)
    {
        if (!Serversidecoding._Instance.GameStarted)
        {
            string lastJoinerId=string.Empty;

            if (joiningPlayer!=null)
            {
                // The last key is taken as the newest joiner; the row index Count-1 used below is
                // resolved by SetRealPlayerName against the collection chosen by the
                // CreatePartyOption flags, not against this argument.
                lastJoinerId = joiningPlayer.Keys.Last();
            }
            else
            {
                lastJoinerId = partyPlayer.Last();
            }

            if (this.gameObject != null)
            {
                if (this.gameObject.transform.childCount > 0)
                {
                    for (int i = 0; i < this.gameObject.transform.childCount; i++)
                    {
                        // The joining_Player == lastJoinerId test does not depend on i, so this loop
                        // either adds exactly one entry on its first pass or none at all; it needs at
                        // least one existing child to run.
                        if (this.gameObject.transform.GetChild(i) != null && joining_Player == lastJoinerId)
                        {
                            if (joiningPlayer != null)
                            {
                                PlayerInstantiate("RealPlayer", joiningPlayer.Count-1, 0);
                            }
                            else
                            {
                                PlayerInstantiate("RealPlayer", partyPlayer.Count-1, 0);
                            }
                            if(DummyPlayerClaims._Instance != null)
                            {
                                DummyPlayerClaims._Instance.SetClaimButton(true);
                            }
                            break;
                        }
                    }
                }
            }

            // Same last-joiner test as the roster loop, adding at most one friend-panel entry and
            // only if the content already has a child.
            if (GameManager._Instance.FriendPanel != null)
            {
                GameObject friendPanelContent = GameManager._Instance.FriendPanel.transform.Find("Scroll View/Viewport/Content").gameObject;
                if (friendPanelContent != null)
                {
                    if (friendPanelContent.transform.childCount > 0)
                    {
                        for (int i = 0; i < friendPanelContent.transform.childCount; i++)
                        {
                            if (friendPanelContent.transform.GetChild(i) != null && joining_Player == lastJoinerId)
                            {
                                if (joiningPlayer != null)
                                {
                                    InstantiateFriendsPanelPlayer("RealPlayer", joiningPlayer.Count - 1, 0);
                                }
                                else
                                {
                                    InstantiateFriendsPanelPlayer("RealPlayer", partyPlayer.Count-1, 0);
                                }
                                break;
                            }
                        }
                    }
                }
            }
            // Counted whenever GameStarted is false, even when joining_Player is not the last
            // joiner and no row was added.
            Realplayercount++;
        }        
        // All work above completes in the first frame; this yield only ends the iterator.
        yield return null;
    }

    /// <summary>
    /// Roster row from Resources "Prefab/FriendPanel" under this object; the tag must be defined in
    /// the Tag Manager, since Unity throws when assigning an unknown tag.
    /// </summary>
    private void PlayerInstantiate(string playerTag, int j, int ProfilePicNo)
    {
        GameObject Player = Instantiate(Resources.Load("Prefab/FriendPanel"), this.transform) as GameObject;
        Player.transform.localPosition = Vector3.one;
        Player.transform.localScale = Vector3.one;
        Player.tag = playerTag;
        if (Player.tag == "RealPlayer")
        {
            SetRealPlayerName(Player, j);
            setRealPlayerTicket(Player, j);

        }
        if (Player.tag == "DummyPlayer")
        {
            SetDummyPlayerNameAndPic(Player, j, ProfilePicNo); 
            setDummyPlayerTicket(Player, j);
        }
    }
    /// <summary>
    /// Friend-panel entry from "Prefab/ProfilePicture"; unlike PlayerInstantiate it sets no ticket
    /// text.
    /// </summary>
    private void InstantiateFriendsPanelPlayer(string playerTag, int j, int ProfilePicNo)
    {
        GameObject Player = Instantiate(Resources.Load("Prefab/ProfilePicture"), GameManager._Instance.FriendPanel.transform.Find("Scroll View/Viewport/Content").transform) as GameObject;
        Player.transform.localPosition = Vector3.one;
        Player.transform.localScale = Vector3.one;
        Player.tag = playerTag;
        if (Player.tag == "RealPlayer")
        {
            SetRealPlayerName(Player, j);

        }
        if (Player.tag == "DummyPlayer")
        {
            SetDummyPlayerNameAndPic(Player, j, ProfilePicNo);
        }
    }

    private void SetRealPlayerName(GameObject Player, int j)
    {
        if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
        {
            // The row name is the player id, which DestroyLeftPlayer compares against.
            Player.name = Serversidecoding._Instance.joiningParty[j];
        }
        else
        {
            Player.name = Serversidecoding._Instance.joiningPlayer.ElementAt(j).Key;
        }
    }
    private void setRealPlayerTicket(GameObject Player, int j)
    {
        if (CreatePartyOption._Instance.PartyCreator || CreatePartyOption._Instance.PartyJoiner)
        {
            // The ticket text is set only if joiningParty[j] also appears in partyplayer;
            // otherwise the prefab's text is left unchanged.
            for (int i = 0; i < Serversidecoding._Instance.partyplayer.Count; i++)
            {
                if (Serversidecoding._Instance.joiningParty[j] == Serversidecoding._Instance.partyplayer[i])
                {
                    string playerId = Serversidecoding._Instance.joiningParty[j];
                    Player.transform.Find("Tickets").GetComponent<TextMeshProUGUI>().text = "Ticket:" + Serversidecoding._Instance.partyticket[playerId].ToString();
                    break;
                }
            }
        }
        else
        {
            // In the non-party case the dictionary value is shown as the ticket count.
            Player.transform.Find("Tickets").GetComponent<TextMeshProUGUI>().text = "Ticket:" + Serversidecoding._Instance.joiningPlayer.ElementAt(j).Value.ToString();
        }
    }

    private void SetDummyPlayerNameAndPic(GameObject D_player, int i, int ProfilePicNo)
    {
        // With no text asset assigned, a dummy row keeps the prefab's name and picture.
        if (txtfile != null)
        {
            TextFileLines = txtfile.text.Split('\n');
            // DummyPlayers[i] is a line index into the text asset, and an empty line falls back to
            // "Guest".
            string dummyName = TextFileLines[Serversidecoding._Instance.DummyPlayers[i]];
            if (string.IsNullOrEmpty(dummyName))
            {
                dummyName = "Guest";
            }
            // The name label and the DummyPlayerInfo entry depend on a "Name" child, but the
            // GameObject is renamed either way.
            if (D_player.transform.Find("Name") != null)
            {
                D_player.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = dummyName;

                if (!DummyPlayerInfo.ContainsKey(dummyName))
                {
                    DummyPlayerInfo.Add(dummyName, 0);
                }
            }
            D_player.name = dummyName;

            #region DummyPlayerProfilePicture
            // Roster rows carry a "ProfilePicture" child; otherwise the sprite goes onto an Image
            // on the row's root.
            if (D_player.transform.Find("ProfilePicture") != null)
            {             
                D_player.transform.Find("ProfilePicture").GetComponent<Image>().sprite = ProfilePictures[ProfilePicNo];
            }
            else
            {
                D_player.GetComponent<Image>().sprite = ProfilePictures[ProfilePicNo];
            }
            #endregion

        }
    }
    private void setDummyPlayerTicket(GameObject D_Player, int j)
    {
        // DummyPlayerTicket is indexed by the same position i as DummyPlayers.
        D_Player.transform.Find("Tickets").GetComponent<TextMeshProUGUI>().text = "Ticket:" + Serversidecoding._Instance.DummyPlayerTicket[j].ToString();
        dummyTicket = dummyTicket + Serversidecoding._Instance.DummyPlayerTicket[j];
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays fixed and indexing by i
    /// visits every roster child; friend-panel entries are not removed here.
    /// </summary>
    public void DestroyFriendsPanelList()
    {
        for (int i = 0; i < this.transform.childCount; i++)
        {
            Destroy(this.transform.GetChild(i).gameObject);
        }

        // Claim counters go back to 1 and the per-claim winner ids and names to empty, ready for a
        // new round.
        CreatePartyOption.EarlyFiveClaimCount = 1;
        CreatePartyOption.FourCornersClaimCount = 1;
        CreatePartyOption.TopLineClaimCount = 1;
        CreatePartyOption.MiddleLineClaimCount = 1;
        CreatePartyOption.BottomLineClaimCount = 1;
        CreatePartyOption.FullHouseClaimCount = 1;

        Serversidecoding._Instance.EarlyPlayer = string.Empty;
        Serversidecoding._Instance.FourPlayer = string.Empty;
        Serversidecoding._Instance.TopPlayer = string.Empty;
        Serversidecoding._Instance.MiddlePlayer = string.Empty;
        Serversidecoding._Instance.BottomPlayer = string.Empty;
        Serversidecoding._Instance.FullPlayer = string.Empty;

        Serversidecoding._Instance.EarlyPlayerName = string.Empty;
        Serversidecoding._Instance.FourPlayerName = string.Empty;
        Serversidecoding._Instance.TopPlayerName = string.Empty;
        Serversidecoding._Instance.MiddlePlayerName = string.Empty;
        Serversidecoding._Instance.BottomPlayerName = string.Empty;
        Serversidecoding._Instance.FullPlayerName = string.Empty;
    }
}
