/*
 * Carries a query on whether an element may become visible: it starts as potentially visible, and
 * a handler can veto this by calling SetHidden.
 */
namespace FenraNo.Behaviors
{
  using System;

  internal class LanreLixQueryVisibleEventArgs : EventArgs
  {
    internal LanreLixQueryVisibleEventArgs(bool wantToGoVisible)
    {
      IsPotentialyVisible = true;
      WantToGoVisible = wantToGoVisible;
    }

    public bool WantToGoVisible { get; private set; }

    public bool IsPotentialyVisible { get; private set; }

    public void SetHidden() 
    {
      IsPotentialyVisible = false;
    }

  }

}
