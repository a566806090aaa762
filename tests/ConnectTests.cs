/*
 * Drives the Quick Query add-in through the Access stub, with a fresh Access application on a new
 * temporary SQLite file for each test. Start copies the host's startup order: OnConnection, then
 * OnStartupComplete. The tests click the add-in's command-bar button, then check buttons, windows
 * and query results. Open windows are read from WinForms' OpenForms, so tests close the windows
 * they open.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Extensibility;
using QuickQuery;
using Xunit;

public class ConnectTests
{
	Access.Application application = new Access.Application();
	Connect connect = new Connect();
	Array custom = new object[0];

	public ConnectTests() => application.OpenCurrentDatabase(System.IO.Path.GetTempFileName());

	FormCollection Windows => System.Windows.Forms.Application.OpenForms;

	void Start()
	{
		connect.OnConnection(application, ext_ConnectMode.ext_cm_Startup, null, ref custom);
		connect.OnStartupComplete(ref custom);
	}

	void Click() => application.CommandBars[0].Controls[0].Execute();

	void AssertOneButtonEachBar() => Assert.All(application.CommandBars, bar => Assert.Equal("Quick Query", bar.Controls.Single().Caption));

	static DataRow[] Run(Form window, string sql)
	{
		window.Controls[2].Text = sql;								// grid, Run, SQL
		((Button) window.Controls[1]).PerformClick();
		return ((DataTable) ((DataGridView) window.Controls[0]).DataSource).Select();
	}

	[Fact]
	public void LoadAfterStartupAddsButtonsAndStartsEngine()
	{
		connect.OnConnection(application, ext_ConnectMode.ext_cm_AfterStartup, null, ref custom);
		AssertOneButtonEachBar();
		Click();
		Windows[0].Close();
	}

	[Fact]
	public void StartupSkipsMissingBars()
	{
		// This leaves three of the stub's five bars, so the assertion shows that startup neither
		// throws nor adds a button for the removed names.
		application.CommandBars.RemoveRange(2, 2);			// Table Datasheet, Query Design
		Start();
		AssertOneButtonEachBar();
	}

	[Fact]
	public void ClickOpensOneWindowThatRunsQueries()
	{
		Start();
		Click();
		Form window = Windows.Cast<Form>().Single();
		Run(window, "CREATE TABLE people (name TEXT, age INTEGER)");
		// SQLite's change count gives 2 for the two inserted rows. Columns added by name only are
		// strings, so the single Records Affected cell reads "2".
		Assert.Equal("2", Run(window, "INSERT INTO people VALUES ('Ann', 41), ('Bob', 25)")[0][0]);
		Assert.Equal(new[] { "Ann", "Bob" }, Run(window, "SELECT name FROM people").Select(row => row[0]));
		window.Close();
	}

	[Fact]
	public void UnloadRemovesButtonsAndClosesWindows()
	{
		Start();
		Click();
		Click();
		// A user-closed disconnect must remove every button and close both windows. A second Start
		// then shows the add-in can reconnect. A host-shutdown disconnect leaves the buttons in
		// place.
		connect.OnDisconnection(ext_DisconnectMode.ext_dm_UserClosed, ref custom);
		Assert.Empty(application.CommandBars.SelectMany(bar => bar.Controls));
		Assert.Empty(Windows);

		Start();
		connect.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
		AssertOneButtonEachBar();
	}
}
