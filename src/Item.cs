/*
 * Serializable item record. MakeKeyFromString appends an underscore and a fresh GUID in Base64
 * with "=" and "+" removed, so each call yields a different key even for the same base.
 */
using UnityEngine;

[System.Serializable]
public class Item
{
	public string readableName;
	public string keyName;
	public Sprite mySprite;

	public string MakeKeyFromString(string keybase)
	{
		System.Guid myGuid = System.Guid.NewGuid();
		string encoded = System.Convert.ToBase64String(myGuid.ToByteArray());
		encoded = encoded.Replace("=", "");
		encoded = encoded.Replace("+", "");
		string keyNameAdd = keybase + "_" + encoded;
		return keyNameAdd;
	}
}
