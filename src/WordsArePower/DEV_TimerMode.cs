/*
 * Lists the three timer kinds; Subscription has value zero, so an unset field defaults to it.
 */
using UnityEngine.Purchasing.Extension;

namespace WordsArePower
{
    public enum DEV_TimerMode
    {
        Subscription,
        LimitedTime,
        SpecialOffer
    }
}
