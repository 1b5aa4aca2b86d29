namespace Sellaro.Documents
{
    public enum DocumentOrientation
    {
        Portrait,
        /// <summary>
        /// The page is turned a quarter turn clockwise before its elements are drawn.
        /// </summary>
        Landscape90Degrees
    }
}
