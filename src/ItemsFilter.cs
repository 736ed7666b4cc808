/*
 * Narrows the full skin list from InventorySupplierUpgraded by three lowercase filters (type,
 * weapon, quality) and hands the result back to the supplier for display. addFilter normalizes the
 * value and re-runs sort at once, while clearFilters resets all three to "all" and re-sorts only
 * when ready is set. Matching uses substring tests, so one filter string can admit several
 * categories.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemsFilter : MonoBehaviour
{
	public bool ready;

	private string typeFilter = "all";
	private string weaponFilter = "all";
	private string qualityFilter = "all";
	private int lastShowed;

	void Start ()
	{
	}

	public static ItemsFilter getInstance ()
	{
		return GameObject.Find ("skinPanel").GetComponent<ItemsFilter> ();
	}

	public void addFilter (Filter filter, string value, bool updatePosition)
	{
		if (filter == Filter.TYPE) {
			typeFilter = value.ToLower ();
		} else if (filter == Filter.WEAPON) {
			weaponFilter = value.ToLower ();
			// "knives" becomes "knife" so the filter text contains the weapon type name; "purple"
			// becomes "violet" below for the same reason with rarity names.
			weaponFilter = weaponFilter.Replace ("knives", "knife");
		} else if (filter == Filter.QUALITY) {
			qualityFilter = value.ToLower ();
			qualityFilter = qualityFilter.Replace ("purple", "violet");
		}
		sort (updatePosition);
	}

	public void addFilter (Filter filter, string value)
	{
		addFilter (filter, value, true);
	}

	public string getQualityFilter ()
	{
		return qualityFilter;
	}

	public void clearFilters ()
	{
		typeFilter = "all";
		weaponFilter = "all";
		qualityFilter = "all";

		if (ready) {
			sort (true);
		}
	}

	public void sort (bool updatePosition)
	{
		int items = 0;
		InventorySupplierUpgraded eqSupplier = InventorySupplierUpgraded.getInstance ();
		List<Skin> newList = eqSupplier.getAllSkins ();
		List<Skin> removeAfter = new List<Skin> ();
		// Failing skins are gathered and removed after the loop, because removing from newList
		// while enumerating it would throw.
		foreach (Skin s in newList) {
			bool pass = true;

			//filter type
			if (typeFilter.Contains ("stattrak") && !s.isStatTrak ()) {
				pass = false;
			}
			if (typeFilter.Contains ("nost")) {
				if (s.isStatTrak () || s.isSouvenir ()) {
					pass = false;
				}
			}
			if (typeFilter.Contains ("souvenir") && !s.isSouvenir ()) {
				pass = false;
			}

			//filter weapon
			if (!weaponFilter.Contains ("all")) {
				string weapon = WeaponUtils.getWeaponType (s.getWeapon ()).ToLower ();
				if (!weaponFilter.Contains (weapon)) {
					pass = false;
				}
				// Needed because "sniper rifles" contains the substring "rifle", which would
				// otherwise let plain rifles through.
				if (weaponFilter == "sniper rifles" && weapon == "rifle") {
					pass = false;
				}
			}

			//filter quality
			if (!qualityFilter.Contains ("all")) {
				// Underscores become spaces and the name is lowercased so it can be looked up
				// inside the filter text.
				string quality = s.getSkinRarity ().ToString ().Replace ("_", " ").ToLower ();
				if (!qualityFilter.Contains (quality)) {
					pass = false;
				}
				// "light blue" contains "blue", so BLUE skins must be excluded explicitly.
				if (qualityFilter == "light blue" && s.getSkinRarity () == SkinRarity.BLUE) {
					pass = false;
				}
			}

			if (pass) {
				items++;
			} else {
				removeAfter.Add (s);
			}
		}

		foreach (Skin item in removeAfter) {
			newList.Remove (item);
		}

		//after cleaning filtered items update equipment inventory
		eqSupplier.setToShowList (newList);
		eqSupplier.supply ();
		eqSupplier.refreshSorting ();
	}

	public void showDeposit ()
	{
		InventorySupplierUpgraded eqSupplier = InventorySupplierUpgraded.getInstance ();
		// Shows the casino deposit without applying any filter; the new List hands the supplier a
		// copy rather than the inventory's own list.
		List<Skin> newList = new List<Skin> (Inventory.getInstance ().getCasinoDeposit ());
		eqSupplier.setToShowList (newList);
		eqSupplier.supply ();
		eqSupplier.refreshSorting ();
	}

	public void updateHeight (int items)
	{
	}
}
