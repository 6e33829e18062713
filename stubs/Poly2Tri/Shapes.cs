// Stand-in for the Poly2Tri triangulation library's shapes (plain: empty shapes; a polygon set holds its polygons)
using System.Collections.Generic;

namespace Poly2Tri
{
    public class Polygon : ITriangulatable
    {
    }

    public class PolygonSet
    {
        public List<Polygon> Polygons = new List<Polygon>();
    }

    public class PointSet : ITriangulatable
    {
    }

    public class ConstrainedPointSet : ITriangulatable
    {
    }
}
