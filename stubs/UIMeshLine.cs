// Stand-in for UIMeshLine, the UI line graphic: it holds its points and colour, draws nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class UIMeshLine : MaskableGraphic
    {
        public List<LinePoint> points = new List<LinePoint>();

        public override string Describe()
        {
            return "UIMeshLine " + points.Count + " points" + (points.Count > 0 && points.Last() != null ? ", last " + points.Last().point : "") + " " + color;
        }
    }
}
