/*
 * At Start, wraps the Text content in leftPadding and rightPadding spaces; for example, 2 and 1
 * turn "ab" into "  ab ".
 */
using UnityEngine;
using UnityEngine.UI;

public class TextPadding : MonoBehaviour
{
	public int leftPadding, rightPadding;

	void Start ()
	{
		string left = string.Empty;
		for (int i = 0; i < leftPadding; i++) {
			left += " ";
		}
		string right = string.Empty;
		for (int i = 0; i < rightPadding; i++) {
			right += " ";
		}

		GetComponent<Text> ().text = left + GetComponent<Text> ().text+right;
	}
}
