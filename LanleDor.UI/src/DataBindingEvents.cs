using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LanleDor.UI
{
    public static class DataBindingEvents
    {
        /// <summary>
        /// Calls the handler each time the control's ItemsSource changes, such as when an
        /// asynchronous binding delivers its list.
        /// </summary>
        public static void AddDataBoundHandler(ItemsControl control, RoutedEventHandler handler)
        {
            DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ItemsControl))
                .AddValueChanged(control, (sender, e) => handler(sender, new RoutedEventArgs()));
        }
    }
}
