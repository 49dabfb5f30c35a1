/*
 * Subscribes the user form's text boxes, radio buttons, date picker, borders and buttons to their
 * handler methods in one place, so none of those handlers runs until ConnectEventHandlers has been
 * called. Each call adds another subscription, so calling it twice makes every handler fire twice
 * per event.
 */
namespace MilaBex.Client
{
	#region System
    using System.Windows;
	using System.Windows.Controls;
	#endregion
	
    /// <summary>
	/// Interaktionslogik für User.xaml
	/// </summary>
	public partial class ucUser : UserControl
	{
		#region Event wiring
		/// <summary>
		/// Every control field must already be set when this runs, since each += on a null field
		/// throws.
		/// </summary>
		private void ConnectEventHandlers()
		{
			txtFirstName.LostFocus += txtFirstName_LostFocus;
			txtLastName.LostFocus += txtLastName_LostFocus;

			txtFeetOrCm.TextChanged += txtFeetOrCm_TextChanged;
			txtFeetOrCm.KeyDown += txtHeight_KeyDown;
			txtFeetOrCm.PreviewTextInput += txtFeetOrCm_PreviewTextInput;

			txtInch.TextChanged += txtInch_TextChanged;
			txtInch.KeyDown += txtFeet_KeyDown;
			txtInch.PreviewTextInput += txtInch_PreviewTextInput;

			rdbAutomaticSync.Click += rdbAutomaticSync_Click;
			rdbManualSync.Click += rdbManualSync_Click;
			rdHealthVault.Click += rdHealthVault_Click;

			// A date can arrive by picking or by typing, so four separate handlers cover both
			// paths.
			dpDOB.SelectedDateChanged += dpDOB_SelectedDateChanged;
			dpDOB.KeyUp += dpDOB_KeyUp;
			dpDOB.LostFocus += dpDOB_LostFocus;
			dpDOB.KeyDown += dpDOB_KeyDown;

			txtAge.KeyDown += txtAge_KeyDown;

			// The text background and the border share one handler, so clicking either runs the
			// same action.
			SecurityTextBG.MouseLeftButtonDown += btnUserSecurity_Click;
			brdUserSecurity.MouseLeftButtonDown += btnUserSecurity_Click;
			brdRemoveUserSecurity.MouseLeftButtonDown += btnRemoveUserSecurity_Click;

			brdNoUserImage.MouseLeftButtonDown += Border_MouseLeftButtonDown;
			brdUserImage.MouseLeftButtonDown += brdUserImage_MouseLeftButtonDown;
			brdRemoveUserImage.MouseLeftButtonDown += brdRemoveUserImage_MouseLeftButtonDown;

			btnAdd.Click += btnAdd_Click;
			btnSave.Click += btnSave_Click;
			btnFinish.Click += btnFinish_Click;
			btnCancel.Click += btnCancel_Click;
			btnRemove.Click += btnRemove_Click;
			btnSynchronization.Click += btnSynchronization_Click;
			btnSignUpToCloud.Click += btnSignUpToCloud_Click;
		}
		#endregion
	}
}
