// Stand-in for the Poly2Tri triangulation library's sweep (plain: the context keeps what it is given; no triangles are made)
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
        public static void Triangulate(DTSweepContext tcx)
        {
        }
    }
}
