/*
 * Writes the version number, prefixed with "V.", into a child label on start.
 */
using UnityEngine;

public class TitleVerInfo : MonoBehaviour 
{
	void Start () 
	{
		UILabel v = transform.Find("Container/Label_version").gameObject.GetComponent<UILabel>();
		v.text = "V." + GameSetting.VERSION.ToString();
	}    
}
