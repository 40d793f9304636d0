namespace SelraVia.Enum
{
    /// <summary>
    /// Color names that view models bind to text colors.
    /// </summary>
    public enum ColorEnum
    {
        Blue
    }
}
