/*
 * Contract whose implementers raise HitTestRequired with LanreLixHitTestEventArgs.
 */
using System;

namespace FenraNo
{
    public interface SiIHitTestCallback
    {
        event EventHandler<LanreLixHitTestEventArgs> HitTestRequired;
    }
}
