namespace ZaldeVel.ChipAndPin.ElementPayments
{
    /// <summary>
    /// How the card was read.
    /// </summary>
    public enum EntryMode
    {
        ContactIcc,
        ContactlessIcc,
        Keyed,
        Swiped,
        ContactlessMsd
    }
}
