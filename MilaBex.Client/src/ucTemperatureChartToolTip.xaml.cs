/*
 * A WPF user control that serves as tooltip content for a temperature chart. Callers assign a list
 * of measurements to currentItem. When the control loads, it shows the first item's date and binds
 * the whole list to the grid.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MilaBex.Core.Entity;
using MilaBex.Core;
namespace MilaBex.Client
{
   public partial class ucTemperatureChartToolTip : UserControl
   {
      public ucTemperatureChartToolTip()
      {
         InitializeComponent();
         this.Loaded += new RoutedEventHandler(ucTemperatureChartToolTip_Loaded);
      }

      List<TemperatureMeasurement> sq ;
      /// <summary>
      /// Set this before Loaded fires, because a later assignment does not refresh the shown date
      /// or grid.
      /// </summary>
      public List<TemperatureMeasurement> currentItem
      {
         get
         { return sq; }
         set
         {
            sq= value;
         }
      }

      private void ucTemperatureChartToolTip_Loaded(object sender, RoutedEventArgs e)
      {
         try
         {
             // A null list leaves the fields blank. An empty list throws at index 0, and
             // HandleError catches it.
             if (currentItem == null) return;   
            // Only the first measurement's date is shown, so the list is expected to cover a
            // single day.
            txtTooltipDateValue.Text = currentItem[0].MeasurementDate.ToShortDateString();
            dgDataArea.ItemsSource = currentItem;
         }
         catch (Exception ex)
         {
            GeneralMethods.HandleError(ex);
         }
      }
   }
}
