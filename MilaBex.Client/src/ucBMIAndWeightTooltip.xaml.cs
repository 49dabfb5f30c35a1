namespace MilaBex.Client
{
	using System.Windows;
	using System.Windows.Controls;
	
	
	/// <summary>
	/// Interaction logic for ucBMIAndWeightTooltip.xaml
	/// </summary>
	public partial class ucBMIAndWeightTooltip : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// ucBMIAndWeightTooltip
		/// </summary>
		public ucBMIAndWeightTooltip()
		{
			// Builds this tooltip from its XAML markup; without it nothing would display.
			this.InitializeComponent();
		}
	}
}
