/*
 * Lists the three itavio environments; an unset field defaults to Production, which has value
 * zero.
 */
using UnityEngine;

namespace itavio
{
    public enum itavioEnvironment
    {
        Production,
        Staging,
        Integration
    }
}
