using System;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Extensibility;
using Accessor = QuickQueryApp.Accessor;
using Microsoft.Office.Core;
using stdole;

namespace QuickQuery
{
	/// <summary>The object for implementing an Add-In.</summary>
	/// <seealso class='IDTExtensibility2' />
	[GuidAttribute("878CA801-8427-4638-8998-9875FB36390F"), ProgId("QuickQuery.Connect")]
	public partial class Connect : Object, Extensibility.IDTExtensibility2
	{
		/// <summary>Implements the constructor for the Add-In object.</summary>
		public Connect()
		{
		}

		/// <summary>Implements the OnConnection method of the IDTExtensibility2 interface. Receives notification that the Add-In is being loaded.</summary>
		public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
		{
			try
			{
				pi_oAccessor = new Accessor(application);				// grab the Access engine

				// When the add-in is loaded after the host has already started, the host will not
				// raise OnStartupComplete, so the menus and the engine are set up here instead.
				if (connectMode != ext_ConnectMode.ext_cm_Startup)
				{
					OnStartupComplete(ref custom);				// call the add-ins code
				}
			}
			catch ( Exception exc )
			{
				MessageBox.Show(exc.Message, "Connect Exception", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface. Receives notification that the Add-In is being unloaded.</summary>
		public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
		{
			// On host shutdown the host calls OnBeginShutdown itself, so it is called here only
			// for other unloads, which keeps the menus from being deleted twice.
			if ( disconnectMode != ext_DisconnectMode.ext_dm_HostShutdown )			// is Access not shutting down
			{
				OnBeginShutdown(ref custom);				// call the add-ins shutdown code
			}
			pi_oAccessor = null;
		}
		
		/// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification when the collection of Add-Ins has changed.</summary>
		public void OnAddInsUpdate(ref System.Array custom)
		{
		}

		/// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification that the host application has completed loading.</summary>
		public void OnStartupComplete(ref System.Array custom)
		{
			try
			{
				// Slot 0 is the Database menu and slots 1 to 4 are the table and query menus;
				// OnBeginShutdown walks all five and skips the null ones.
				pi_oMenuItem = new CommandBarButton[5];

				// This call is not wrapped, so a failure here skips the other menus and the engine
				// start and goes to the Startup Exception message.
				pi_oMenuItem[0] = SetupMenuItem(MENU_BAR);

				// Each optional menu is wrapped on its own, so a menu bar the host lacks leaves
				// only that slot null and the rest still load.
				try {
					pi_oMenuItem[1] = SetupMenuItem("Table Design");
				} catch {
					pi_oMenuItem[1] = null;
				}
				try {
					pi_oMenuItem[2] = SetupMenuItem("Table Datasheet");
				} catch {
					pi_oMenuItem[2] = null;
				}
				try {
					pi_oMenuItem[3] = SetupMenuItem("Query Design");
				} catch {
					pi_oMenuItem[3] = null;
				}
				try {
					pi_oMenuItem[4] = SetupMenuItem("Query Datasheet");
				} catch {
					pi_oMenuItem[4] = null;
				}

				// The engine starts only after the menus exist, so a menu failure leaves it
				// stopped.
				pi_oAccessor.Start();
			}
			catch ( Exception exc )
			{
				MessageBox.Show(exc.Message, "Startup Exception", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private System.Drawing.Bitmap LoadImage(string Filename)
		{
			try
			{
				System.Drawing.Bitmap bitmap = null;
				string strFile = string.Format("QuickQuery.Images.{0}.png", Filename);
				Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
				System.IO.Stream resourceFile = assembly.GetManifestResourceStream(strFile);

				using ( System.Drawing.Bitmap image = new System.Drawing.Bitmap(resourceFile) )
					bitmap = new System.Drawing.Bitmap(image);

				resourceFile.Close();

				return bitmap;
			}
			catch
			{
				// Any failure, including a missing resource, gives a null image instead of an
				// exception.
				return null;
			}
		}

		/// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface. Receives notification that the host application is being unloaded.</summary>
		public void OnBeginShutdown(ref System.Array custom)
		{
			object missing = System.Reflection.Missing.Value;

			for ( int i = 0; i < pi_oMenuItem.Length; i++ )
				if ( pi_oMenuItem[i] != null )
				{
					// The buttons are deleted before the engine is closed, so no click can reach a
					// closed engine.
					pi_oMenuItem[i].Delete(missing);
					pi_oMenuItem[i] = null;
				}

			pi_oMenuItem = null;

			pi_oAccessor.Close();
			
			GC.Collect();
		}

		private const string MENU_ITEM		= "QuickQuery";
		private const string MENU_CAPTION	= "Quick Query";
		private const string MENU_BAR		= "Database";

		private CommandBarButton[] pi_oMenuItem		= null;
		private Accessor pi_oAccessor				= null;

		private void MenuItem_Click(CommandBarButton cmdBarbutton, ref bool cancel)
		{
			pi_oAccessor.AddWindow();
		}

		private class ImageToPictureConverter : System.Windows.Forms.AxHost
		{
			/// <summary>
			/// The private constructor stops instances from being made; only the static Convert is
			/// used.
			/// </summary>
			private ImageToPictureConverter() : base(null) {}	// creation is disabled.

			internal static IPictureDisp Convert(System.Drawing.Image img)
			{
				return (IPictureDisp) System.Windows.Forms.AxHost.GetIPictureDispFromPicture(img);
			}
		}
	}
}
