namespace MilaBex.Client
{
	using System.Windows;
	using System.Windows.Controls;
	
	
	/// <summary>
	/// Interaction logic for ucActivityLevelTooltip.xaml
	/// </summary>
	public partial class ucActivityLevelTooltip : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// ucActivityLevelTooltip
		/// </summary>
		public ucActivityLevelTooltip()
		{
			// Builds the panel from its XAML; without this call the tooltip stays empty.
			this.InitializeComponent();
		}
	}
}
