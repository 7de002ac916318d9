/*
 * Lists the dialog length choices; an unset field defaults to Normal, which has value zero.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace WordsArePower
{
    public enum DialogLength { Normal, None, Short, Infinite }
}
