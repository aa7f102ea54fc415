/*
 * Declares two delegate types; only the first also receives a sender alongside the EventArgs.
 */
using System;

namespace SMCommon.SystemEvents
{
    public delegate void SystemEventHandler(object sender, EventArgs e);
    public delegate void EventsEngineDelegate(EventArgs e);
}
