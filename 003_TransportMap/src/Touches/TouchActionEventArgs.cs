/*
 * Event data for one touch action: the pointer ID, the action type, the location and whether the
 * pointer is in contact, all set once in the constructor.
 */
using System;
using Xamarin.Forms;

namespace TransportMap.Touches
{
    public class TouchActionEventArgs : EventArgs
    {
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        public long Id { private set; get; }

        public TouchActionType Type { private set; get; }

        public Point Location { private set; get; }

        public bool IsInContact { private set; get; }
    }
}
