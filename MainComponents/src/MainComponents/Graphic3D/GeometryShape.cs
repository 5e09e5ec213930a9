/*
 * Lists the two primitive shapes offered for 3D geometry.
 */
namespace MainComponents.Graphic3D
{
    public enum GeometryShape { Cube, Shpere }
}
