namespace EvneRex
{
    /// <summary>
    /// Values of ListItem.ItemType for the rows of the navigation modals.
    /// </summary>
    public static class ModalItemType
    {
        public const int SectionItem = 1;
    }
}
