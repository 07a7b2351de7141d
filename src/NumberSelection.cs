/*
 * Lets a card cell toggle its marked state on a tap that is not a drag, and records marked numbers
 * that are among the drawn balls. Each instance subscribes to EasyTouch's global events and
 * ignores gestures picked on other objects. Touch start remembers the cell and a drag over it
 * clears AllowSelection. Touch up toggles the cell only if the touch started on it and no drag
 * happened. Marking a drawn number adds it to the card's CardNumberSelected and to
 * GiveOldTicketData.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;
using System.Security.Cryptography.X509Certificates;
using System.Linq;

public class NumberSelection : MonoBehaviour
{
    /// <summary>
    /// This is set only by a touch start on this cell, so a touch that starts on another cell
    /// leaves it null and a release here toggles nothing.
    /// </summary>
    private GameObject selectedGameobject;
    private bool AllowSelection = true;
    private void OnEnable()
    {
        // The handlers are removed again in both OnDisable and OnDestroy.
        EasyTouch.On_TouchStart += On_TouchStart;
        EasyTouch.On_TouchUp += On_TouchUp;
        EasyTouch.On_Drag += On_Drag;
    }

    void Start()
    {
        // A cell with empty Number text loses its collider, so it can never be picked or toggled.
        if (string.IsNullOrEmpty(gameObject.transform.Find("Number").GetComponent<TextMeshProUGUI>().text))
        {
            gameObject.GetComponent<BoxCollider2D>().enabled = false;
        }
    }
        private void OnDisable()
    {
        UnsubscribeTouchEvent();
        UnsubscribeDragEvent();
    }
    private void OnDestroy()
    {
        UnsubscribeTouchEvent();
        UnsubscribeDragEvent();
    }
    private void UnsubscribeTouchEvent()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_TouchUp -= On_TouchUp;
    }
    private void UnsubscribeDragEvent()
    {
        EasyTouch.On_Drag -= On_Drag;
    }
    private void On_TouchStart(Gesture gesture)
    {
        if (gesture.pickedObject == gameObject)
        {
            selectedGameobject = gameObject;
            // A drag that ended over another cell left the flag off; each new touch starts clean.
            AllowSelection = true;
        }
    }
    private void On_TouchUp(Gesture gesture)
    {
        if (gesture.pickedObject == gameObject)
        {
            // For example, if a touch starts here, drags, and is released here, AllowSelection is
            // false and nothing toggles. The flag is then reset for the next touch.
            if (AllowSelection)
            {
                if (selectedGameobject == gameObject)
                {
                    NumberSelected(gameObject);
                }
            }
            AllowSelection = true;
            selectedGameobject = null;
        }
    }
    void On_Drag(Gesture gesture)
    {
        if (gesture.pickedObject == gameObject)
        {
            AllowSelection = false;
        }
    }
    /// <summary>
    /// The enabled state of the SelectionImg image decides whether this call marks or unmarks the
    /// cell. Unmarking restores the original colour and scale.
    /// </summary>
    public void NumberSelected(GameObject SelectedObject)
    {
        GameObject selectionImage = SelectedObject.transform.Find("SelectionImg").gameObject;
     
        if (selectionImage.GetComponent<Image>().enabled == true)
        {
            selectionImage.GetComponent<Image>().enabled = false;
            SelectedObject.transform.Find("Number").GetComponent<TextMeshProUGUI>().color = new Color(0.08f, 0.38f, 0.44f);
            SelectedObject.transform.Find("Number").transform.DOScale(Vector3.one, 0.1f);
        }
        else
        {
            SoundManager._Instance.soundAudioSource.PlayOneShot(SoundManager._Instance.ticketClick);
            selectionImage.GetComponent<Image>().enabled = true;
            SelectedObject.transform.Find("Number").GetComponent<TextMeshProUGUI>().color = new Color(0.99f, 0.24f, 0.24f);
            SelectedObject.transform.Find("Number").transform.DOScale(Vector3.one * 0.75f, 0.1f);
            selectionImage.transform.DOScale(Vector3.one * 0.95f, 0.1f);
            selectionImage.transform.DOPunchScale(Vector3.one * 0.1f, 0.4f, 6, 1);
            // Only marking reaches this call. Unmarking removes nothing from the lists below.
            NumberBallSelection(SelectedObject);
        }
    }
    public void NumberBallSelection(GameObject SelectedObject)
    {
        if (GameManager._Instance.randomBallNumber.Count > 0)
        {
            // This parses the first TextMeshProUGUI found in the children, and text that is not an
            // integer makes int.Parse throw.
            int SelectedNumber = int.Parse(SelectedObject.GetComponentInChildren<TextMeshProUGUI>().text);
            if (GameManager._Instance.randomBallNumber.Contains(SelectedNumber))
            {
                // The CardNumberSelected is looked up from the cell's grandparent upward.
                SelectedObject.transform.parent.transform.parent.GetComponentInParent<CardNumberSelected>().BallSelected.Add(SelectedNumber);
                SelectedObject.transform.parent.transform.parent.GetComponentInParent<CardNumberSelected>().BallSelected = SelectedObject.transform.parent.transform.parent.GetComponentInParent<CardNumberSelected>().BallSelected.Distinct().ToList();
                // The count follows the distinct numbers recorded, so a re-marked number is not
                // counted twice, and stops at 5.
                if (SelectedObject.transform.parent.transform.parent.GetComponentInParent<CardNumberSelected>().counts < System.Math.Min(5, SelectedObject.transform.parent.transform.parent.GetComponentInParent<CardNumberSelected>().BallSelected.Count))
                {
                    // For example, with counts at 4 and 6 distinct numbers, the minimum is 5 and
                    // counts becomes 5. The next call then fails the check 5 < 5.
                    SelectedObject.transform.parent.transform.parent.GetComponentInParent<CardNumberSelected>().counts++;
                }
                GiveOldTicketData.selectedNumberList.Add(SelectedNumber);
                GiveOldTicketData.selectedNumberList = GiveOldTicketData.selectedNumberList.Distinct().ToList();
                // Unlike selectedNumberList, this text gets "n," appended on every call, with no
                // removal of repeats.
                GiveOldTicketData.SelectedNoList.Append(SelectedNumber + ",");
            }
        }
    }
}
