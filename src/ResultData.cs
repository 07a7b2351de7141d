/*
 * Declares a plain record of a player's id, name and per-prize coin counts, and a static list of
 * such records reset by a component.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResultData
{
    public string PlayerId { get; set; }
    public string PlayerName { get; set; }
    public int EarlyFiveCoins { get; set; }
    public int TopLineCoins { get; set; }
    public int MiddleLineCoins { get; set; }
    public int BottomLineCoins { get; set; }
    public int FourCornersCoins { get; set; }
    public int FullHouseCoins { get; set; }
    public int PlayerWinCoins { get; set; }
}
public class PlayerResultData : MonoBehaviour
{
    public static List<ResultData> PlayerDataList;

    void Start()
    {
        // Each Start replaces the list, dropping earlier entries; it stays null until then.
        PlayerDataList = new List<ResultData>();
    }
}
