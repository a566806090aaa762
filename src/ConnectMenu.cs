using Microsoft.Office.Core;

namespace QuickQuery
{
	public partial class Connect
	{
		/// <summary>Adds a temporary Quick Query button to the host's command bar of that name, which must exist.</summary>
		private CommandBarButton SetupMenuItem(string menuBar)
		{
			object missing = System.Reflection.Missing.Value;
			dynamic application = pi_oAccessor.Application;
			CommandBar bar = application.CommandBars[menuBar];
			CommandBarButton button = (CommandBarButton) bar.Controls.Add(MsoControlType.msoControlButton, missing, missing, missing, true);

			button.Caption = MENU_CAPTION;
			button.Tag = MENU_ITEM + menuBar;				// Office clicks all buttons of a Tag
			try {
				button.Picture = ImageToPictureConverter.Convert(LoadImage(MENU_ITEM));
			} catch {
				// Mono has no COM pictures; the button keeps its caption.
			}
			button.Click += MenuItem_Click;
			return button;
		}
	}
}
