using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace QuickQueryApp
{
	/// <summary>The Quick Query engine: the Access application and its Quick Query windows.</summary>
	public class Accessor
	{
		public readonly object Application;
		private List<Form> pi_oWindows		= null;

		public Accessor(object application)
		{
			Application = application;
		}

		/// <summary>Starts the engine.</summary>
		public void Start()
		{
			pi_oWindows = new List<Form>();
		}

		/// <summary>Opens a new modeless Quick Query window.</summary>
		public void AddWindow()
		{
			TextBox sql = new TextBox { Multiline = true, Dock = DockStyle.Top, Height = 120 };
			DataGridView grid = new DataGridView { Dock = DockStyle.Fill };
			Button run = new Button { Text = "Run", Dock = DockStyle.Top };
			run.Click += (sender, e) => Run(sql.Text, grid);
			Form window = new Form { Text = "Quick Query" };
			window.Controls.AddRange(new Control[] { grid, run, sql });
			pi_oWindows.Add(window);
			window.Show();
		}

		/// <summary>Closes the windows still open and stops the engine.</summary>
		public void Close()
		{
			pi_oWindows.ForEach(window => window.Close());
			pi_oWindows = null;
		}

		/// <summary>Runs the SQL on Access's open database; the grid shows its rows or the records affected.</summary>
		private void Run(string sql, DataGridView grid)
		{
			try
			{
				dynamic database = ((dynamic) Application).CurrentDb();
				DataTable table = new DataTable();
				if ( sql.TrimStart().ToUpper().StartsWith("SELECT") )
				{
					dynamic recordset = database.OpenRecordset(sql);
					for ( int i = 0; i < recordset.Fields.Count; i++ )
						table.Columns.Add(recordset.Fields[i].Name);
					for ( ; !recordset.EOF; recordset.MoveNext() )
					{
						DataRow row = table.Rows.Add();
						for ( int i = 0; i < table.Columns.Count; i++ )
							row[i] = recordset.Fields[i].Value;
					}
					recordset.Close();
				}
				else
				{
					database.Execute(sql, 128);				// dbFailOnError
					table.Columns.Add("Records Affected");
					table.Rows.Add(database.RecordsAffected);
				}
				grid.DataSource = table;
			}
			catch ( Exception exc )
			{
				MessageBox.Show(exc.Message, "Query Exception", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
	}
}
