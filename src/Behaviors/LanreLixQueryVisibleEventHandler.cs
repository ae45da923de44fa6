/*
 * Assembly-internal handler signature taking a sender and LanreLixQueryVisibleEventArgs.
 */
using FenraNo.Attached;
using FenraNo.Behaviors;

namespace FenraNo.Behaviors
{
    internal delegate void LanreLixQueryVisibleEventHandler(object sender, LanreLixQueryVisibleEventArgs e);
}
