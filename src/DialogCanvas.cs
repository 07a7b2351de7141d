using UnityEngine;

/// <summary>
/// Any new instance replaces the static reference.
/// </summary>
public class DialogCanvas : MonoBehaviour {

	public static DialogCanvas _Instance;
    public GameObject FetchingDataDialog;
	// Use this for initialization
	void Start () {
		_Instance = this;
	}
}
