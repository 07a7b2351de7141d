/*
 * Keeps shared name lists in FBAppRequest in step with one row's checkbox, using the name of the
 * toggle's parent object as the entry. Each handler then re-derives ToggleManager's select-all
 * toggle, so ToggleManager._Instance must already be set by its Start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SingleToggle : MonoBehaviour
{   
    //node under toggle
    public void ChangeIndividualToggleState()
    {
        if (gameObject.GetComponent<Toggle>().isOn)
        {
            FBAppRequest.SendGiftList.Add(gameObject.GetComponent<Toggle>().transform.parent.name);
            // Distinct builds a new list, so a name added twice is kept once, and SendGiftList
            // afterwards refers to a different list object.
            FBAppRequest.SendGiftList = FBAppRequest.SendGiftList.Distinct().ToList();

        }
        else
        {
            FBAppRequest.SendGiftList.Remove(gameObject.GetComponent<Toggle>().transform.parent.name);
        }

        // Select-all turns on only when every toggle ToggleManager collected is on. Setting isOn
        // raises that toggle's onValueChanged.
        if (ToggleManager._Instance.allToggles.Any(ele => !ele.isOn))
        {
            ToggleManager._Instance.SelectAllToggle.isOn = false;
        }
        else
        {
            ToggleManager._Instance.SelectAllToggle.isOn = true;
        }
    }

    //node under toggle
    public void ChangeIndividualToggleState_Invite()
    {
        if (gameObject.GetComponent<Toggle>().isOn)
        {
            FBAppRequest.InviteFriendsList.Add(gameObject.GetComponent<Toggle>().transform.parent.name);
            FBAppRequest.InviteFriendsList = FBAppRequest.InviteFriendsList.Distinct().ToList();

        }
        else
        {
            FBAppRequest.InviteFriendsList.Remove(gameObject.GetComponent<Toggle>().transform.parent.name);
        }

        if (ToggleManager._Instance.allToggles.Any(ele => !ele.isOn))
        {
            ToggleManager._Instance.SelectAllToggle.isOn = false;
        }
        else
        {
            ToggleManager._Instance.SelectAllToggle.isOn = true;
        }
    }
}
