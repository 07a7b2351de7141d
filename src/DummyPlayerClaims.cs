/*
 * Makes the computer opponents claim prizes in single-player rounds once enough numbers have been
 * called, and switches the ticket claim buttons. Each claim goes through the current ticket, under
 * the name of the opponent with the most matched numbers. A claim is made only while
 * CreatePartyOption still has claims of that kind left.
 */
using UnityEngine;
using UnityEngine.UI;

// Game scene: computer opponents' claims in single-player rounds, made at fixed counts of called numbers.
public class DummyPlayerClaims : MonoBehaviour
{
    public static DummyPlayerClaims _Instance;

    void Awake()
    {
        _Instance = this;
    }

    int CalledCount()
    {
        // Returns zero without a GameManager, so no claim threshold is reached.
        return GameManager._Instance != null ? GameManager._Instance.randomBallNumber.Count : 0;
    }

    // Early five at 6 numbers, top line at 10, four corners at 11, middle line at 12, bottom line at 13.
    public void CheckNumberBall()
    {
        // Every threshold already passed starts its claim in the same call, and none of them is
        // awaited. With 11 numbers called, early five, top line and four corners are all tried if
        // their counts are above zero.
        int called = CalledCount();
        CardNumberSelected card = Card();
        string name = Claimant();
        if (card == null || name == null)
            return;
        if (called >= 6 && CreatePartyOption.EarlyFiveClaimCount > 0)
            _ = card.EarlyFiveClaimAsync(6, name);
        if (called >= 10 && CreatePartyOption.TopLineClaimCount > 0)
            _ = card.TopLineClaimAsync(10, name);
        if (called >= 11 && CreatePartyOption.FourCornersClaimCount > 0)
            _ = card.FourCornerClaimAsync(11, name);
        if (called >= 12 && CreatePartyOption.MiddleLineClaimCount > 0)
            _ = card.MiddleLineClaimAsync(12, name);
        if (called >= 13 && CreatePartyOption.BottomLineClaimCount > 0)
            _ = card.BottomLineClaimAsync(13, name);
    }

    public void DummyFullHouse()
    {
        // A full house needs 85 called numbers.
        if (CalledCount() < 85 || CreatePartyOption.FullHouseClaimCount <= 0)
            return;
        CardNumberSelected card = Card();
        string name = Claimant();
        if (card != null && name != null)
            _ = card.FullHouseClaimAsync(85, name);
    }

    // Switches the tickets' claim buttons of the claims still open on or off.
    public void SetClaimButton(bool enable)
    {
        foreach (CardNumberSelected card in FindObjectsOfType<CardNumberSelected>())
        {
            SetButton(card.EarlyFiveBtn, CreatePartyOption.EarlyFiveClaimCount, enable);
            SetButton(card.TopLineBtn, CreatePartyOption.TopLineClaimCount, enable);
            SetButton(card.MiddleLineBtn, CreatePartyOption.MiddleLineClaimCount, enable);
            SetButton(card.BottomLineBtn, CreatePartyOption.BottomLineClaimCount, enable);
            SetButton(card.FourCornersBtn, CreatePartyOption.FourCornersClaimCount, enable);
            SetButton(card.FullHouseBtn, CreatePartyOption.FullHouseClaimCount, enable);
        }
    }

    void SetButton(GameObject button, int claimsLeft, bool enable)
    {
        // Flips the Button component's enabled flag. Buttons of claims with no count left keep
        // whatever state they had.
        if (button != null && claimsLeft > 0 && button.GetComponent<Button>() != null)
            button.GetComponent<Button>().enabled = enable;
    }

    CardNumberSelected Card()
    {
        // Falls back to the first ticket found in the scene when no instance is set.
        return CardNumberSelected._Instance != null ? CardNumberSelected._Instance : FindObjectOfType<CardNumberSelected>();
    }

    // The computer opponent whose row has most called numbers on its ticket; null when there is none.
    string Claimant()
    {
        // Only objects tagged "DummyPlayer" count. On a tie the earlier entry in playersInfo wins,
        // because a later one must have strictly more matches.
        PlayerInfo best = null;
        if (CreateDummyPlayer.playersInfo != null)
            foreach (PlayerInfo info in CreateDummyPlayer.playersInfo)
                if (info != null && info.gameObject.tag == "DummyPlayer" && (best == null || info.MatchedNumbers.Count > best.MatchedNumbers.Count))
                    best = info;
        return best == null ? null : best.gameObject.name;
    }
}
