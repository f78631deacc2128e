namespace GardaNia
{
    /// <summary>
    /// Defines the way of opening the articleDialog Window.
    /// </summary>
    public enum DialogOpeningMode
    {
        add,
        edit,
        delete
    }
}
