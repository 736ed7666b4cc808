/*
 * Serializable so Unity can store and edit its title and id.
 */
using UnityEngine;
using System;

[Serializable]
public class ListItem
{
	public string title;

	public int id;
}
