/*
 * A UI view that reports a background color.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.UI.Views
{
    public interface IBackgroundView
    {
        Color backgroundColor { get; }
    }
}
