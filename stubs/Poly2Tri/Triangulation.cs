// Stand-in for the Poly2Tri triangulation library's sweep (plain: the context keeps what it is given; the sweep notes the shapes it gets; no triangles are made)
using System.Collections.Generic;

namespace Poly2Tri
{
    public enum TriangulationAlgorithm
    {
        DTSweep
    }

    public interface ITriangulatable
    {
    }

    public class TriangulationContext
    {
        public ITriangulatable Triangulatable { get; private set; }

        public void PrepareTriangulation(ITriangulatable t)
        {
            Triangulatable = t;
        }
    }

    public class DTSweepContext : TriangulationContext
    {
    }

    public static class DTSweep
    {
        /// <summary>Host-facing: every shape swept, in order.</summary>
        public static readonly List<ITriangulatable> Swept = new List<ITriangulatable>();

        public static void Triangulate(DTSweepContext tcx)
        {
            Swept.Add(tcx.Triangulatable);
        }
    }
}
