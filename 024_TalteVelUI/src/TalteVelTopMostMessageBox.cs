/*
 * Shows a message box owned by a 1x1 DJUIForm moved beyond the virtual screen's edges and set
 * topmost, so the dialog has a topmost owner. Once the user answers, that form is closed and the
 * chosen button is returned. The shorter overloads default to an empty title, an OK button and no
 * icon.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TalteVelUI
{
	static public class TalteVelTopMostMessageBox
	{
		static public DialogResult Show( string message )
		{
			return Show( message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None );
		}
		
		static public DialogResult Show( string message, string title )
		{
			return Show( message, title, MessageBoxButtons.OK, MessageBoxIcon.None );
		}
		
		static public DialogResult Show( string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon )
		{
			DJUIForm dummyForm = new DJUIForm();
			dummyForm.Size = new System.Drawing.Size( 1, 1 );
			dummyForm.StartPosition = FormStartPosition.Manual;
			System.Drawing.Rectangle dummyScreen = System.Windows.Forms.SystemInformation.VirtualScreen;
			dummyForm.Location = new System.Drawing.Point( dummyScreen.Bottom + 10, dummyScreen.Right + 10 );
			dummyForm.Show();
			dummyForm.Focus();
			dummyForm.BringToFront();
			dummyForm.TopMost = true;
			
			DialogResult result = System.Windows.Forms.MessageBox.Show( dummyForm, message, title, buttons, icon );
			
			// Close runs through Invoke on the owner form's thread and is skipped if the form has
			// already closed.
			DJUIForm.DJUIFormClosedInvoke closeDelegate = new DJUIForm.DJUIFormClosedInvoke( dummyForm.DJUIFormClosed );
			dummyForm.Invoke( closeDelegate );
			
			return result;
		}
	}
}
