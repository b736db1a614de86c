/*
 * Shows a random phrase from a fixed list on the TMP_Text of the same GameObject, choosing a new
 * one each time the object is enabled.
 */
using UnityEngine;
using TMPro;

public class GUILoadingText : MonoBehaviour
{
	private TMP_Text loadingText;

	private string[] loadingPhrases = new string[]
	{
		"Insert Coin to Continue",
		"Entering cheat codes",
		"Rushing B... database",
		"Pressing random buttons",
		"Spinning to win",
		"We don't need a healer for this, right?",
		"Wubba Lubba Dub Dub",
		"Dispatching carrier pigeons",
		"Carving data into stone",
		"Eating mom's spaghetti",
		"Stop Poking Me",
		"On Your Mark, Get Set... Bang",
		"Taming delivery horse",
		"Shovelling coal into the server",
		"Take a moment and win our lovely prizes",
		"It's still faster than you could draw it"
	};
	
	private void Awake()
	{
		loadingText = GetComponent<TMP_Text>();
	}

	private void OnEnable()
	{
		 // Awake has already cached the component by the first OnEnable, and the integer
		 // Random.Range excludes its upper bound, so the index stays valid.
		 if(loadingText != null)
		 
		 	loadingText.text = loadingPhrases[Random.Range(0, loadingPhrases.Length)];
	}
}
