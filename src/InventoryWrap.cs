/*
 * Gives the skin list the XML names SkinList, Skins and Skin for serializeSkins.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;

[XmlRootAttribute("SkinList")]
public class InventoryWrap
{
    [XmlArrayAttribute("Skins")]
    [XmlArrayItemAttribute("Skin")]
    public List<Skin> skins = new List<Skin>();
}
