/*
 * On start, shows one randomly picked entry of dialogues in the textPop UI text.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoogeymanDialogue : MonoBehaviour {

	[SerializeField]
	string[] dialogues;
	[SerializeField]
	Text textPop;

	int index = -1;
	void Start(){
		SetDialogue (GetRandIndex ());
	}

	int GetRandIndex(){
		// The int overload excludes the max, so results run from 0 to Length - 1.
		return Random.Range (0, dialogues.Length);
	}
	
	void SetDialogue(int _index){
		textPop.text = dialogues [_index];
	}
}
