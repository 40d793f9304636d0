namespace SelraVia.Constants
{
    /// <summary>
    /// MessagingCenter messages between the contact popup and the page that opened it.
    /// </summary>
    public static class MessagingConstants
    {
        public const string EncryptedContactSelected = nameof(EncryptedContactSelected);
        public const string DecryptedContactSelected = nameof(DecryptedContactSelected);
    }
}
