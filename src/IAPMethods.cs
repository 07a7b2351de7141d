/*
 * Starts AndroidIAP billing setup in Awake unless isInited already reports true.
 */
using UnityEngine;


public class IAPMethods : MonoBehaviour
{

    void Awake()
    {
        Debug.Log("Init Called");
        if (!AndroidIAP.isInited)
        {
            AndroidIAP.init();
        }
    }
}
