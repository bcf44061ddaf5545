/*
 * These tests drive a DataNavigator either inside the demo form Form1 or on a bare form they
 * build. They press its buttons by calling Control's protected handlers through reflection, then
 * check the record text, enabled states, table rows and painted pixels. Every test first calls
 * StartDemo or ShowCallerForm, which set form and dn. The helper properties and Dispose rely on
 * both fields being set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DataNavigatorControl;
using Xunit;

namespace DataNavigator.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose after it, so form and dn never
    /// carry over between tests.
    /// </summary>
    public class DataNavigatorTests : IDisposable
    {
        // Positions in the navigator's Controls once it has painted.
        const int First = 0, Previous = 1, New = 2, Delete = 3, Record = 4, Cancel = 5, OK = 6, Next = 7, Last = 8;

        Form form;
        DataNavigator dn;

        public void Dispose()
        {
            form.Dispose();
        }

        /// <summary>
        /// Refresh makes the navigator paint, which fills dn.Controls so the position constants can
        /// index it.
        /// </summary>
        void StartDemo()
        {
            form = new Form1();
            form.Show();
            dn = form.Controls.OfType<DataNavigator>().Single();
            dn.Refresh();
        }

        /// <summary>
        /// The navigator here is sized 224 by 16 like the demo's and stays unbound until the test
        /// calls SetDataBinding.
        /// </summary>
        void ShowCallerForm()
        {
            form = new Form();
            dn = new DataNavigator();
            dn.Size = new Size(224, 16);
            form.Controls.Add(dn);
            form.Show();
            dn.Refresh();
        }

        /// <summary>
        /// Single throws unless the form holds exactly one TextBox, so this only suits the demo
        /// form.
        /// </summary>
        TextBox Box
        {
            get { return form.Controls.OfType<TextBox>().Single(); }
        }

        /// <summary>
        /// The cast assumes the box's Text binding has a DataTable as its source, as in the demo
        /// form.
        /// </summary>
        DataTable Table
        {
            get { return (DataTable)Box.DataBindings["Text"].DataSource; }
        }

        string RecordText
        {
            get { return dn.Controls[Record].Text; }
        }

        /// <summary>
        /// The eight buttons in order without the Record label, so indices past Record shift down
        /// by one: Buttons[4] is Cancel, not Record.
        /// </summary>
        Control[] Buttons
        {
            get { return dn.Controls.Cast<Control>().Where((c, i) => i != Record).ToArray(); }
        }

        // Calls a protected handler of Control, where a real click or press ends.
        static void Call(Control control, string handler, EventArgs e)
        {
            // Invoke on this MethodInfo dispatches virtually, so the override in the button's own
            // type runs, not just Control's base handler.
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Buttons are pressed in the order given, each click finishing before the next starts.
        /// </summary>
        void Click(params int[] buttons)
        {
            foreach (int button in buttons)
                Call(dn.Controls[button], "OnClick", EventArgs.Empty);
        }

        [Fact]
        public void StartShowsFirstRowOfTwenty()
        {
            StartDemo();
            Assert.Equal("Data Navigator Demo", form.Text);
            Assert.Equal("Item 0", Box.Text);
            Assert.Equal("1 of 20", RecordText);
            Assert.Equal(8, Buttons.Length);

            // The same Image object before and after a repaint shows that painting reuses the
            // button image rather than building a new one.
            PropertyInfo image = Buttons[0].GetType().GetProperty("Image");
            object firstImage = image.GetValue(Buttons[0]);
            dn.Refresh();
            Assert.Same(firstImage, image.GetValue(Buttons[0]));
        }

        [Fact]
        public void MovesShareOnePositionWithTheTextBox()
        {
            StartDemo();
            // On the first row, First and Previous start disabled.
            Assert.False(dn.Controls[First].Enabled || dn.Controls[Previous].Enabled);
            Click(Next, Next, Next, Next, Next);
            Assert.Equal("Item 5", Box.Text);
            Assert.Equal("6 of 20", RecordText);

            Click(Last);
            Assert.Equal("Item 19", Box.Text);
            Assert.Equal("20 of 20", RecordText);
            Assert.False(dn.Controls[Next].Enabled || dn.Controls[Last].Enabled);
            Assert.True(dn.Controls[First].Enabled && dn.Controls[Previous].Enabled);

            Click(Previous);
            Assert.Equal("Item 18", Box.Text);
            Assert.Equal("19 of 20", RecordText);

            Click(First);
            Assert.Equal("Item 0", Box.Text);
            Assert.Equal("1 of 20", RecordText);
            Assert.True(dn.Controls[Next].Enabled && dn.Controls[Last].Enabled);
        }

        [Fact]
        public void EditIsKeptOnMoveAndUndoneByCancel()
        {
            StartDemo();
            // ValidateChildren pushes the typed text through the binding into row 0, leaving an
            // edit pending, which is what enables Cancel.
            Box.Text = "Typed";
            form.ValidateChildren();
            Assert.True(dn.Controls[Cancel].Enabled);
            Click(Cancel);
            Assert.Equal("Item 0", Box.Text);
            Assert.Equal("Item 0", Table.Rows[0]["item"]);

            Box.Text = "Hello";
            form.ValidateChildren();
            // Moving to another record commits the pending edit, so row 0 keeps "Hello" while the
            // box shows row 1.
            Click(Next);
            Assert.Equal("Item 1", Box.Text);
            Assert.Equal("Hello", Table.Rows[0]["item"]);
        }

        [Fact]
        public void FailedCommitAsksAndNoCancelsTheEdit()
        {
            StartDemo();
            // Forbidding nulls makes a newly added row with an empty item fail to commit.
            Table.Columns["item"].AllowDBNull = false;
            // A failed commit opens a modal dialog. The timer keeps ticking inside its message
            // loop and answers No on every open form but the test form. It keeps firing every 100
            // ms until it is disposed.
            Timer answer = new Timer { Interval = 100 };
            answer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray())
                    open.DialogResult = DialogResult.No;
            };
            answer.Start();
            // With OK, the commit fails and No drops the new row, so the count stays 20 and the
            // position falls back to 20 of 20.
            Click(New, OK);
            Assert.Equal(20, Table.Rows.Count);
            Assert.Equal("20 of 20", RecordText);

            // Previous also tries to commit first. Once No drops the row, the position stays at 20
            // of 20 instead of moving back.
            Click(New, Previous);
            Assert.Equal(20, Table.Rows.Count);
            Assert.Equal("20 of 20", RecordText);

            // First does move after the dropped row, so the position ends at 1 of 20.
            Click(New, First);
            answer.Dispose();
            Assert.Equal(20, Table.Rows.Count);
            Assert.Equal("1 of 20", RecordText);
        }

        [Fact]
        public void NewAppendsARowThatCommitKeepsAndCancelDrops()
        {
            StartDemo();
            // New appends at the end, giving 21 of 21, and stays disabled while that row is
            // pending.
            Click(New);
            Assert.Equal("21 of 21", RecordText);
            Assert.False(dn.Controls[New].Enabled);
            Click(OK);
            Assert.Equal(21, Table.Rows.Count);

            Click(New);
            Assert.Equal("22 of 22", RecordText);
            Click(Cancel);
            Assert.Equal(21, Table.Rows.Count);
            Assert.Equal("21 of 21", RecordText);

            // Deleting position 2 removes "Item 1", so "Item 2" slides into index 1 and the
            // position stays at 2 of 20.
            Click(First, Next, Delete);
            Assert.Equal(20, Table.Rows.Count);
            Assert.Equal("Item 2", Table.Rows[1]["item"]);
            Assert.Equal("Item 2", Box.Text);
            Assert.Equal("2 of 20", RecordText);
        }

        [Fact]
        public void HidingEditButtonsNarrowsAndCentresTheNavigator()
        {
            StartDemo();
            CheckBox check = form.Controls.OfType<CheckBox>().Single();
            int[] editButtons = { New, Delete, Cancel, OK };

            // Hiding four 20-pixel edit buttons narrows the navigator from 224 to 144. Left moves
            // by half the removed width, 8 + 40 = 48, so the centre stays put.
            Call(check, "OnClick", EventArgs.Empty);
            Assert.Equal(224 - 4 * 20, dn.Width);
            Assert.Equal(8 + 2 * 20, dn.Left);
            Assert.All(editButtons, i => Assert.False(dn.Controls[i].Visible));

            Call(check, "OnClick", EventArgs.Empty);
            Assert.Equal(224, dn.Width);
            Assert.Equal(8, dn.Left);
            Assert.All(editButtons, i => Assert.True(dn.Controls[i].Visible));
        }

        [Fact]
        public void PressedButtonPaintsInTheDownColours()
        {
            StartDemo();
            // The 20 by 16 bitmap matches the button size. While the button is held, the test
            // expects a Gray interior at (1,1) and an edge at (0,0) in ButtonForeDownColor. After
            // release it expects Gainsboro and Black.
            dn.ButtonForeDownColor = Color.Blue;
            dn.Refresh();
            Control button = dn.Controls[Next];
            MouseEventArgs mouse = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
            using (Bitmap bmp = new Bitmap(20, 16))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                PaintEventArgs paint = new PaintEventArgs(g, new Rectangle(0, 0, 20, 16));
                Call(button, "OnMouseDown", mouse);
                Call(button, "OnPaint", paint);
                Assert.Equal(Color.Gray.ToArgb(), bmp.GetPixel(1, 1).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(0, 0).ToArgb());

                Call(button, "OnMouseUp", mouse);
                Call(button, "OnPaint", paint);
                Assert.Equal(Color.Gainsboro.ToArgb(), bmp.GetPixel(1, 1).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(0, 0).ToArgb());
            }
        }

        [Fact]
        public void CallerBindsItsOwnListAndGetsEachButtonsEvent()
        {
            ShowCallerForm();
            DataTable table = new DataTable();
            table.Columns.Add("name");
            for (int i = 0; i < 3; i++)
                table.Rows.Add("Row " + i);
            dn.SetDataBinding(table);
            // ButtonWidth and ButtonBackColor reach every button once the navigator repaints.
            dn.ButtonWidth = 30;
            dn.ButtonBackColor = Color.Red;
            dn.Refresh();
            Assert.All(Buttons, c => { Assert.Equal(30, c.Width); Assert.Equal(Color.Red, c.BackColor); });

            // A second navigator on the same form keeps the default 20-pixel buttons and its own
            // controls, and dn still holds nine controls.
            DataNavigator other = new DataNavigator { Size = new Size(224, 16), Top = 20 };
            form.Controls.Add(other);
            other.SetDataBinding(new List<string> { "a", "b" });
            other.Refresh();
            Assert.Equal(9, dn.Controls.Count);
            Assert.Equal(20, other.Controls[First].Width);

            // Each handler records the record text or row count when its event fires. The expected
            // list shows events are raised after the action: for example, Next reports 2 of 3 and
            // Cancel reports the count after the new row is gone.
            List<string> raised = new List<string>();
            dn.FirstClicked += (s, e) => raised.Add("First " + RecordText);
            dn.PreviousClicked += (s, e) => raised.Add("Previous " + RecordText);
            dn.NewClicked += (s, e) => raised.Add("New " + RecordText);
            dn.DeleteClicked += (s, e) => raised.Add("Delete " + table.Rows.Count);
            dn.CancelClicked += (s, e) => raised.Add("Cancel " + table.Rows.Count);
            dn.CommitClicked += (s, e) => raised.Add("Commit " + table.Rows.Count);
            dn.NextClicked += (s, e) => raised.Add("Next " + RecordText);
            dn.LastClicked += (s, e) => raised.Add("Last " + RecordText);

            Click(Next, Last, Previous, First, New, Cancel, New, OK, Delete);
            Assert.Equal(new[] { "Next 2 of 3", "Last 3 of 3", "Previous 2 of 3", "First 1 of 3",
                "New 4 of 4", "Cancel 3", "New 4 of 4", "Commit 4", "Delete 3" }, raised);
            // Clicking dn leaves the other navigator's own binding at 1 of 2.
            Assert.Equal("1 of 2", other.Controls[Record].Text);
        }

        [Fact]
        public void EnabledButtonsFollowWhatIsBound()
        {
            ShowCallerForm();
            // With nothing bound, every button is disabled and the label reads 0 of 0.
            dn.SetDataBinding(null);
            Assert.All(Buttons, c => Assert.False(c.Enabled));
            Assert.Equal("0 of 0", RecordText);

            // An empty list enables only New, the third entry in Buttons.
            dn.SetDataBinding(new List<string>());
            Assert.Equal(new[] { false, false, true, false, false, false, false, false }, Buttons.Select(c => c.Enabled));
            Assert.Equal("0 of 0", RecordText);

            dn.SetDataBinding(new List<string> { "a", "b" });
            // Cancel and OK are enabled even without a pending edit once the list has rows.
            Assert.True(dn.Controls[Cancel].Enabled && dn.Controls[OK].Enabled);
            Assert.Equal("1 of 2", RecordText);
        }

        [Fact]
        public void RebindingUnhooksTheOldManager()
        {
            ShowCallerForm();
            List<string> old = new List<string> { "a", "b", "c" };
            dn.SetDataBinding(old);
            // The form's BindingContext gives the same manager the navigator listens to, so
            // setting its Position updates the label.
            form.BindingContext[old].Position = 1;
            Assert.Equal("2 of 3", RecordText);

            List<string> current = new List<string> { "x", "y" };
            dn.SetDataBinding(current);
            Assert.Equal("1 of 2", RecordText);
            // After rebinding, moving the old manager no longer changes the label, while moving
            // the current one does.
            form.BindingContext[old].Position = 2;
            Assert.Equal("1 of 2", RecordText);
            form.BindingContext[current].Position = 1;
            Assert.Equal("2 of 2", RecordText);
        }
    }
}
