/*
 * Holds the scene's ToggleManager and the toggles under it, and copies a select-all toggle's state
 * to every row, adding or removing each row's parent name in FBAppRequest's gift or invite list.
 * SingleToggle reads _Instance and allToggles, so Start must run before any row changes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ToggleManager : MonoBehaviour
{
    public static ToggleManager _Instance;
    public Toggle SelectAllToggle;
    public Toggle[] allToggles;

    void Start()
    {
        _Instance = this;
        // Collected once: toggles added later, or inactive at Start, are not in the array.
        allToggles = gameObject.GetComponentsInChildren<Toggle>();
        
    }

    public void ChangeToggleState(Toggle selectAll)
    {
        foreach (Toggle toggle in allToggles)
        {
            // Setting isOn raises each toggle's onValueChanged, so per-row handlers may run too.
            toggle.isOn = selectAll.isOn;


            if (toggle.isOn)
            {
                FBAppRequest.SendGiftList.Add(toggle.transform.parent.name);
                FBAppRequest.SendGiftList = FBAppRequest.SendGiftList.Distinct().ToList();

            }
            else
            {
                FBAppRequest.SendGiftList.Remove(toggle.transform.parent.name);
            }


        }

    }


    public void ChangeToggleState_Invite(Toggle selectAll)
    {
        foreach (Toggle toggle in allToggles)
        {
            toggle.isOn = selectAll.isOn;


            if (toggle.isOn)
            {
                FBAppRequest.InviteFriendsList.Add(toggle.transform.parent.name);
                FBAppRequest.InviteFriendsList = FBAppRequest.InviteFriendsList.Distinct().ToList();

            }
            else
            {
                FBAppRequest.InviteFriendsList.Remove(toggle.transform.parent.name);
            }


        }

    }
}
