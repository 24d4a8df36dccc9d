/*
 * At start, passes testString through BackendManager's encrypt and then decrypt, and logs both
 * results and whether the round trip gave back the input.
 */
using UnityEngine;

public class EncryptionTester : MonoBehaviour
{
	public string testString;

	// Use this for initialization
	void Start ()
	{
		string encData = BackendManager.EncryptData(testString);

		Debug.Log("Encrypted: "+encData);

		string decData = BackendManager.DecryptData(encData);

		Debug.Log("Decrypted: "+decData);
		Debug.LogWarning("Test complete. Succes? "+(decData==testString));
	}
}
