/*
 * Cycles the inventory sort order on each click through date, price, quality, name and back to
 * date, updating the icon and calling the matching sort on eqSupplier.
 */
using UnityEngine;
using UnityEngine.UI;

public class SortButton : MonoBehaviour
{
	public InventorySupplierUpgraded eqSupplier;
	public Sprite dateIcon, priceIcon, qualityIcon, nameIcon;

	/// <summary>
	/// Static, so the current order is shared by every SortButton and kept while this one is
	/// disabled.
	/// </summary>
	public static SortType sort = SortType.DATE;

	private float lasttimeClicked;

	void OnEnable ()
	{
	}

	public void clicked ()
	{
		// Clicks within half a second of the last accepted one are ignored.
		if ((Time.time - lasttimeClicked) < 0.5f) {
			return;
		}
		lasttimeClicked = Time.time;

		if (sort == SortType.DATE) {
			setIcon (priceIcon);
			sort = SortType.PRICE;
			eqSupplier.sortByPrice ();
		} else if (sort == SortType.PRICE) {
			setIcon (qualityIcon);
			sort = SortType.QUALITY;
			eqSupplier.sortByQuality ();
		} else if (sort == SortType.QUALITY) {
			setIcon (nameIcon);
			sort = SortType.NAME;
			eqSupplier.sortByName ();
		} else if (sort == SortType.NAME) {
			setIcon (dateIcon);
			sort = SortType.DATE;
			eqSupplier.sortByDate ();
		}
	}

	public void setIcon (Sprite sprite)
	{
		transform.GetChild (0).GetComponent<Image> ().sprite = sprite;
	}
}
