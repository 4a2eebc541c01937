/*
 * Delegate types for a list box's add and remove button clicks.
 */
using System;

namespace LstBoxMovableItems
{
    public delegate void AddButtonClickedEventHandler(object sender, EventArgs e);

    public delegate void RemoveButtonClickedEventHandler(object sender, EventArgs e);
}
