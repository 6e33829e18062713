/*
 * Entry points for triangulating polygons, polygon sets and point sets. Each overload creates a
 * triangulation context, loads the input into it, then runs the sweep on that context; a polygon
 * set is handled one polygon at a time.
 */
namespace Poly2Tri
{
    public static class P2T
    {
        // Algorithm to use when triangulating
        private static TriangulationAlgorithm _defaultAlgorithm = TriangulationAlgorithm.DTSweep;

        public static void Triangulate(PolygonSet ps)
        {
            foreach (var poly in ps.Polygons)
            {
                Triangulate(poly);
            }
        }

        public static void Triangulate(Polygon p)
        {
            Triangulate(_defaultAlgorithm, p);
        }

        public static void Triangulate(ConstrainedPointSet cps)
        {
            Triangulate(_defaultAlgorithm, cps);
        }

        public static void Triangulate(PointSet ps)
        {
            Triangulate(_defaultAlgorithm, ps);
        }

        public static TriangulationContext CreateContext(TriangulationAlgorithm algorithm)
        {
                return new DTSweepContext();
        }

        public static void Triangulate(TriangulationAlgorithm algorithm, ITriangulatable t)
        {
            TriangulationContext tcx = CreateContext(algorithm);
            // The context must be prepared with the input before the sweep runs, because the sweep
            // reads its points and edges from the context.
            tcx.PrepareTriangulation(t);
            Triangulate(tcx);
        }

        public static void Triangulate(TriangulationContext tcx)
        {
            // The cast requires a DTSweepContext; any other context type throws an
            // InvalidCastException here.
            DTSweep.Triangulate((DTSweepContext)tcx);
        }

        public static void Warmup()
        {
        }
    }
}
