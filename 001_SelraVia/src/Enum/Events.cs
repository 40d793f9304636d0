namespace SelraVia.Enum
{
    /// <summary>
    /// Events sent through OTPUtilities; the name is the message key.
    /// </summary>
    public enum Events
    {
        SmsRecieved
    }
}
