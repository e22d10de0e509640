/*
 * Event data with no values; raising it carries only the fact of the event.
 */
using System;

namespace LogicLayer
{
    public class MyCloudSearchFinishedEventArgs : EventArgs
    {
        public MyCloudSearchFinishedEventArgs() { }
    }
}
