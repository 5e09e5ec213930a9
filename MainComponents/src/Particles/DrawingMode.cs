/*
 * Lists the three particle drawing modes: alpha, additive and blur.
 */
namespace Particles
{
    public enum DrawingMode { Alpha, Additive, Blur }
}
