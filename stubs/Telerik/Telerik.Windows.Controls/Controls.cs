// Plain stand-in for Telerik UI for WPF: the input, tab and busy controls the client uses,
// each built on its WPF counterpart.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telerik.Windows
{
    public class RadRoutedEventArgs : RoutedEventArgs
    {
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Shows its content; while busy it shows the wait cursor over it.
    /// </summary>
    public class RadBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            "IsBusy", typeof(bool), typeof(RadBusyIndicator),
            new PropertyMetadata(false, (d, e) => ((RadBusyIndicator)d).Cursor = (bool)e.NewValue ? Cursors.Wait : null));

        /// <summary>
        /// BusyContent is only stored: this stub never shows it, whereas Telerik's indicator shows
        /// it over the content while busy.
        /// </summary>
        public static readonly DependencyProperty BusyContentProperty = DependencyProperty.Register(
            "BusyContent", typeof(object), typeof(RadBusyIndicator));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public object BusyContent
        {
            get { return GetValue(BusyContentProperty); }
            set { SetValue(BusyContentProperty, value); }
        }
    }

    public class RadSelectionChangedEventArgs : SelectionChangedEventArgs
    {
        public RadSelectionChangedEventArgs(IList removedItems, IList addedItems)
            : base(Selector.SelectionChangedEvent, removedItems, addedItems)
        {
        }
    }

    /// <summary>
    /// A TabControl that reports each selection change first through PreviewSelectionChanged.
    /// </summary>
    public class RadTabControl : TabControl
    {
        public event EventHandler<RadSelectionChangedEventArgs> PreviewSelectionChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Raised after the selection has already changed and with fresh arguments, so setting
            // Handled cannot cancel the change as it can with Telerik's PreviewSelectionChanged.
            PreviewSelectionChanged?.Invoke(this, new RadSelectionChangedEventArgs(e.RemovedItems, e.AddedItems));
            base.OnSelectionChanged(e);
        }
    }

    public class RadTabItem : TabItem
    {
    }

    public class RadDragCompletedEventArgs : RadRoutedEventArgs
    {
    }

    /// <summary>
    /// A Slider that also reports a finished thumb drag and a change of its selection range.
    /// </summary>
    public class RadSlider : Slider
    {
        public event EventHandler<RadRoutedEventArgs> SelectionChanged;

        public event EventHandler<RadDragCompletedEventArgs> DragCompleted;

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            DragCompleted?.Invoke(this, new RadDragCompletedEventArgs());
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == SelectionStartProperty || e.Property == SelectionEndProperty)
                SelectionChanged?.Invoke(this, new RadRoutedEventArgs());
        }
    }

    public class RadWatermarkTextBox : TextBox
    {
        /// <summary>
        /// Only stored: this stub shows no watermark, whereas Telerik's box shows it while the text
        /// is empty.
        /// </summary>
        public static readonly DependencyProperty WatermarkContentProperty = DependencyProperty.Register(
            "WatermarkContent", typeof(object), typeof(RadWatermarkTextBox));

        public object WatermarkContent
        {
            get { return GetValue(WatermarkContentProperty); }
            set { SetValue(WatermarkContentProperty, value); }
        }
    }

    /// <summary>
    /// A date and time typed into a watermark text box; leaving the box closes the "drop-down".
    /// </summary>
    public class RadDateTimePicker : ContentControl
    {
        public static readonly RoutedEvent DropDownClosedEvent = EventManager.RegisterRoutedEvent(
            "DropDownClosed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadDateTimePicker));

        private readonly RadWatermarkTextBox textBox = new RadWatermarkTextBox();

        public RadDateTimePicker()
        {
            Content = textBox;
            textBox.LostKeyboardFocus += (s, e) => RaiseEvent(new RoutedEventArgs(DropDownClosedEvent, this));
        }

        public event RoutedEventHandler DropDownClosed
        {
            add { AddHandler(DropDownClosedEvent, value); }
            remove { RemoveHandler(DropDownClosedEvent, value); }
        }

        public string DateTimeText
        {
            get { return textBox.Text; }
        }

        public TimeSpan? SelectedTime
        {
            get
            {
                DateTime value;
                return DateTime.TryParse(textBox.Text, out value) ? value.TimeOfDay : (TimeSpan?)null;
            }
            set
            {
                DateTime value2;
                DateTime day = DateTime.TryParse(textBox.Text, out value2) ? value2.Date : DateTime.Today;
                textBox.Text = value.HasValue ? day.Add(value.Value).ToString() : string.Empty;
            }
        }
    }
}
