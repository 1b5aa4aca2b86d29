namespace Sellaro.Documents
{
    public enum RotationMode
    {
        None,
        /// <summary>
        /// Rotated text is shifted by one line height so that it lines up with the FGL and canvas
        /// layout.
        /// </summary>
        EvenPages
    }
}
