/*
 * Demo form that binds a multiline text box and a DataNavigator to a 20-row, one-column table
 * built at load. Paging with the navigator shows "Item 0" to "Item 19" in the text box. A check
 * box toggles the navigator's edit buttons and resizes the bar to match.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace DataNavigatorControl
{
	public class Form1 : System.Windows.Forms.Form
	{
		private DataNavigator.DataNavigator dn;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.BindingManagerBase bmb;
		private System.Data.DataTable myTable;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label2;
		private System.Data.DataSet myDataSet;

		public Form1()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing)
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{ 
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.dn = new DataNavigator.DataNavigator();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            // 
            // dn
            // 
            this.dn.ButtonBackColor = System.Drawing.Color.Gainsboro;
            this.dn.ButtonBackDownColor = System.Drawing.Color.Gray;
            this.dn.ButtonForeColor = System.Drawing.Color.Black;
            this.dn.ButtonForeDownColor = System.Drawing.Color.Black;
            this.dn.ButtonWidth = 20;
            this.dn.Location = new System.Drawing.Point(8, 128);
            this.dn.ShowEditButtons = true;
            this.dn.Size = new System.Drawing.Size(224, 16);
            this.dn.Text = "dataNavigator1";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(8, 32);
            this.textBox1.Multiline = true;
            this.textBox1.Size = new System.Drawing.Size(224, 88);
            this.textBox1.Text = "Type here....";
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Size = new System.Drawing.Size(224, 16);
            this.label1.Text = "SytaLia.com";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // checkBox1
            // 
            this.checkBox1.Checked = true;
            this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox1.Location = new System.Drawing.Point(56, 152);
            this.checkBox1.Size = new System.Drawing.Size(136, 16);
            this.checkBox1.Text = "Show Edit Buttons";
            this.checkBox1.CheckStateChanged += new System.EventHandler(this.checkBox1_CheckStateChanged);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel1.Controls.Add(this.label2);
            this.panel1.Location = new System.Drawing.Point(8, 184);
            this.panel1.Size = new System.Drawing.Size(224, 64);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular);
            this.label2.ForeColor = System.Drawing.Color.Navy;
            this.label2.Location = new System.Drawing.Point(8, 8);
            this.label2.Size = new System.Drawing.Size(208, 48);
            this.label2.Text = "For full experience, please run this demo application on the mobile device. ";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // Form1
            // 
            this.BackColor = System.Drawing.Color.Thistle;
            this.ClientSize = new System.Drawing.Size(242, 270);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.dn);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Text = "Data Navigator Demo";
            this.Load += new System.EventHandler(this.Form1_Load);

		}

		static void Main() 
		{
			Application.Run(new Form1());
		}

		private void checkBox1_CheckStateChanged(object sender, System.EventArgs e)
		{
			dn.ShowEditButtons = this.checkBox1.Checked;
			// Four buttons are added or removed, so the width changes by 4 × ButtonWidth, 80
			// pixels at 20. The left edge moves by half of that, 40, so the bar stays centred.
			dn.Width += this.checkBox1.Checked ? dn.ButtonWidth * 4 : dn.ButtonWidth * 4 * -1;
			dn.Left  -= this.checkBox1.Checked ? dn.ButtonWidth * 2 : dn.ButtonWidth * 2 * -1;
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
			myTable = new DataTable("myTable");
			myTable.Columns.Add(new DataColumn("item", System.Type.GetType("System.String")));
			for (int i = 0; i < 20; i++)
			{
				DataRow dr = myTable.NewRow();
				dr["item"] = "Item " + i.ToString();
				myTable.Rows.Add(dr);
			}

			myDataSet = new DataSet();
			myDataSet.Tables.Add(myTable);

			// Both bindings use the same table with an empty member, so they share one binding
			// manager and the text box follows the navigator's position.
			textBox1.DataBindings.Add("Text", myTable, "item");

			bmb = textBox1.DataBindings["Text"].BindingManagerBase;
			dn.SetDataBinding(myDataSet.Tables["myTable"], "");
		}
	}
}
