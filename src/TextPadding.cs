using UnityEngine;
using UnityEngine.UI;

public class TextPadding : MonoBehaviour
{
	public int leftPadding, rightPadding;

	void Start ()
	{
		string padding = string.Empty;
		for (int i = 0; i < leftPadding; i++) {
			padding += " ";
		}
		string right = string.Empty;
		for (int i = 0; i < rightPadding; i++) {
			right += " ";
		}

		GetComponent<Text> ().text = padding + GetComponent<Text> ().text+right;
	}
}
