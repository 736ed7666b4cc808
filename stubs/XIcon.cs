// Stand-in for WelteBex's icon font asset types that the game's XIconFont (src/WelteBex) reads: an icon (tag and the
// font character) and the cheat sheet listing them. A cheat sheet is an asset: null until the scene assigns one.
using System;
using System.Collections.Generic;

namespace WelteBex
{
    [Serializable]
    public class XIcon
    {
        public string m_Tag = "";
        public string m_Unicode = "";
    }

    public class XIconCheatSheet : UnityEngine.Object
    {
        public List<XIcon> m_IconData = new List<XIcon>();
    }
}
