// Stand-ins for Microsoft Access (the host, its DAO database on SQLite) and Office's command bars: only what is called.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Mono.Data.Sqlite;

namespace Access
{
	public class Application
	{
		public CommandBars CommandBars = new CommandBars { "Database", "Table Design", "Table Datasheet", "Query Design", "Query Datasheet" };
		private SqliteConnection pi_oConnection;

		public void OpenCurrentDatabase(string path)
		{
			pi_oConnection = new SqliteConnection("Data Source=" + path);
			pi_oConnection.Open();
		}

		public Database CurrentDb() => new Database { Connection = pi_oConnection };

		/// <summary>Access.exe DATABASE: loads the add-in; unloads it when the window closes.</summary>
		static void Main(string[] args)
		{
			Application application = new Application();
			application.OpenCurrentDatabase(args[0]);
			IDTExtensibility2 addIn = (IDTExtensibility2) Assembly.LoadFrom(AppDomain.CurrentDomain.BaseDirectory + "QuickQuery.dll").CreateInstance("QuickQuery.Connect");	// its ProgId
			Array custom = new object[0];
			addIn.OnConnection(application, ext_ConnectMode.ext_cm_Startup, null, ref custom);
			addIn.OnStartupComplete(ref custom);

			MenuStrip menus = new MenuStrip();
			foreach (CommandBar bar in application.CommandBars)
				menus.Items.Add(new ToolStripMenuItem(bar.Name, null, bar.Select(button => new ToolStripMenuItem(button.Caption, null, (sender, e) => button.Execute())).ToArray()));
			Form main = new Form { Text = "Access - " + args[0], Width = 640 };
			main.Controls.Add(menus);
			System.Windows.Forms.Application.Run(main);
			addIn.OnBeginShutdown(ref custom);
			addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
		}
	}

	public class Database
	{
		internal SqliteConnection Connection;
		public long RecordsAffected;

		public Recordset OpenRecordset(string sql)
		{
			Recordset recordset = new Recordset { Reader = new SqliteCommand(sql, Connection).ExecuteReader() };
			recordset.MoveNext();
			return recordset;
		}

		/// <summary>
		/// The options argument is ignored in this stub, whereas DAO's Execute acts on the option
		/// flags it is given.
		/// </summary>
		public void Execute(string sql, object options)
		{
			RecordsAffected = -TotalChanges();
			new SqliteCommand(sql, Connection).ExecuteNonQuery();
			RecordsAffected += TotalChanges();		// SQLite's count is stale after DDL
		}

		private long TotalChanges() => (long) new SqliteCommand("SELECT total_changes()", Connection).ExecuteScalar();
	}

	public class Recordset
	{
		internal SqliteDataReader Reader;
		public bool EOF;
		public List<Field> Fields;

		public void MoveNext()
		{
			EOF = !Reader.Read();
			Fields = Enumerable.Range(0, Reader.FieldCount).Select(i => new Field { Name = Reader.GetName(i), Value = EOF ? null : Reader.GetValue(i) }).ToList();
		}

		public void Close() => Reader.Close();
	}

	public class Field { public string Name; public object Value; }
}

namespace Microsoft.Office.Core
{
	public enum MsoControlType { msoControlButton }

	public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

	public class CommandBars : List<CommandBar>
	{
		public CommandBar this[string name] => Find(bar => bar.Name == name) ?? throw new ArgumentException(name);

		public void Add(string name) => Add(new CommandBar { Name = name, Bars = this });
	}

	public class CommandBar : List<CommandBarButton>
	{
		public string Name;
		internal CommandBars Bars;
		public CommandBar Controls => this;

		/// <summary>
		/// Type, Id, Parameter, Before and Temporary are all ignored in this stub. In Office,
		/// Before sets the control's position and Temporary marks it for removal when the host
		/// closes.
		/// </summary>
		public CommandBarButton Add(object Type, object Id, object Parameter, object Before, object Temporary)
		{
			Add(new CommandBarButton { Bar = this });
			return this[Count - 1];
		}
	}

	public class CommandBarButton
	{
		public string Caption, Tag;
		public stdole.IPictureDisp Picture;
		public event _CommandBarButtonEvents_ClickEventHandler Click;
		internal CommandBar Bar;

		public void Delete(object Temporary) => Bar.Remove(this);

		/// <summary>A click: as in Office, every button with this Tag raises Click.</summary>
		public void Execute()
		{
			bool cancel = false;
			foreach (CommandBar bar in Bar.Bars)
				foreach (CommandBarButton button in bar.ToArray())
					if (button.Tag == Tag)
						button.Click?.Invoke(button, ref cancel);
		}
	}
}
