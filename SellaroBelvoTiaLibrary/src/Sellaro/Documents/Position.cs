/*
 * An element's X and Y on the page, in millimetres, both settable.
 */
namespace Sellaro.Documents
{
    public class Position
    {
        public Position(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }
}
