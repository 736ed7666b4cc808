/*
 * At Start, reads the grid's cell width and prints this object's RectTransform height to the
 * console.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectFitter : MonoBehaviour
{
	void Start ()
	{
		fit ();
	}

	private void fit ()
	{
		float parentWidth = GetComponent<GridLayoutGroup> ().cellSize.x;
		RectTransform r = transform.GetComponent<RectTransform> ();
		print (r.sizeDelta.y);

	}
}
