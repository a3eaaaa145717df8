/*
 * Carries one touch report: finger id, action kind, location as a Xamarin.Forms Point and contact
 * state, all fixed at construction.
 */
using System;
using Xamarin.Forms;

namespace ColorDetector.Models.Touch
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
