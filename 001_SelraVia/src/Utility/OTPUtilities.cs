/*
 * Wraps Xamarin.Forms MessagingCenter so that messages are keyed by an Events value's name. Notify
 * sends from the private cc object, which Subscribe's sender type object matches, and TArgs must
 * agree on both sides for delivery.
 */
namespace SelraVia.Utility
{
    using System;
    using SelraVia.Enum;
    using Xamarin.Forms;

    public static class OTPUtilities
    {
        private static readonly object cc = new object();

        public static void Subscribe<TArgs>(this object subscriber, Events eventSubscribed, Action<TArgs> callBack)
        {
            MessagingCenter.Subscribe<object, TArgs>(subscriber, eventSubscribed.ToString(), (e, a) => callBack(a));
        }

        public static void Notify<TArgs>(Events eventNotified, TArgs argument)
        {
            MessagingCenter.Send(cc, eventNotified.ToString(), argument);
        }

    }
}
