namespace MilaBex.Client
{
	using System.Windows;
	using System.Windows.Controls;
	
	
	/// <summary>
	/// Interaction logic for ucAMRTooltip.xaml
	/// </summary>
	public partial class ucAMRTooltip : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// ucAMRTooltip
		/// </summary>
		public ucAMRTooltip()
		{
			// Loads the XAML layout; skipping it leaves the tooltip with no content.
			this.InitializeComponent();
		}
	}
}
