/*
 * Record navigator bar that binds to a data source through the control's BindingContext. It drives
 * that binding manager's position and edits from eight ColorButtons and shows the position in a
 * record-count label. SetDataBinding stores the source and member and moves the PositionChanged
 * subscription to the matching manager. Every position change, button click and paint then calls
 * UpdateControls, which sets the enabled states and writes "n of m". OnPaint lays out the children
 * on every paint, and OnButtonClick performs each action before raising the matching public event.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

namespace DataNavigator
{
    public class DataNavigator : System.Windows.Forms.Control
    {
        /// <summary>
        /// Raised by OnButtonClick after the binding manager has carried out the matching action.
        /// None is raised while no binding manager is found.
        /// </summary>
        public event EventHandler FirstClicked;
        public event EventHandler PreviousClicked;
        public event EventHandler NewClicked;
        public event EventHandler DeleteClicked;
        public event EventHandler CancelClicked;
        public event EventHandler CommitClicked;
        public event EventHandler NextClicked;
        public event EventHandler LastClicked;

        /// <summary>
        /// Each navigator has its own buttons, label, colours and widths.
        /// </summary>
        private ColorButton m_btnFirst = new ColorButton();
        private ColorButton m_btnPrevious = new ColorButton();
        private ColorButton m_btnNext = new ColorButton();
        private ColorButton m_btnLast = new ColorButton();
        private ColorButton m_btnDelete = new ColorButton();
        private ColorButton m_btnNew = new ColorButton();
        private ColorButton m_btnCancel = new ColorButton();
        private ColorButton m_btnOK = new ColorButton();
        private Label m_lblRecord = new Label();

        /// <summary>
        /// Source and member passed to SetDataBinding. Together they form the BindingContext key,
        /// and the member is kept non-null.
        /// </summary>
        private object m_dataSource;
        private string m_dataMember;
        /// <summary>
        /// These colours and the width below are copied onto every button by SetButtonAttributes at
        /// each paint.
        /// </summary>
        private bool m_editVisible = true;
        private Color m_btnBackColor = Color.Gainsboro;
        private Color m_btnForeColor = Color.Black;
        private Color m_btnForeDownColor = Color.Black;
        private Color m_btnBackDownColor = Color.Gray;

        /// <summary>
        /// Width in pixels of each button, and the unit for every x position used in OnPaint.
        /// </summary>
        private int m_buttonWidth = 20;

        /// <summary>
        /// Hides or shows the four edit buttons, New, Delete, Cancel and OK, together. OnPaint
        /// moves and resizes the label using the same flag.
        /// </summary>
        public bool ShowEditButtons
        {
            get
            {
                return m_editVisible;
            }
            set
            {
                m_editVisible = value;
                m_btnOK.Visible = m_editVisible;
                m_btnCancel.Visible = m_editVisible;
                m_btnNew.Visible = m_editVisible;
                m_btnDelete.Visible = m_editVisible;
                Invalidate();
            }
        }

        public int ButtonWidth
        {
            get
            {
                return m_buttonWidth;
            }
            set
            {
                m_buttonWidth = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set button fore color. Default value is Color.Black.
        /// </summary>
        public Color ButtonForeColor
        {
            get 
            {  
                return m_btnForeColor; 
            }
            set 
            {  
                m_btnForeColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Set button back color. Default value is Color.Gainsboro.
        /// </summary>
        public Color ButtonBackColor
        {
            get 
            {
                return m_btnBackColor; 
            }
            set 
            {
                m_btnBackColor = value; 
                Invalidate();
            }
        }

        /// <summary>
        /// Set button fore color for down state. Default value is Color.Black.
        /// </summary>
        public Color ButtonForeDownColor
        {
            get 
            {  
                return m_btnForeDownColor; 
            }
            set 
            {  
                m_btnForeDownColor = value; 
                Invalidate();
            }
        }

        /// <summary>
        /// Set button back color for down state. Default value is Color.Gray.
        /// </summary>
        public Color ButtonBackDownColor
        {
            get 
            {  
                return m_btnBackDownColor; 
            }
            set 
            {  
                m_btnBackDownColor = value; 
                Invalidate();
            }
        }

        public DataNavigator()
        {
        }

        /// <summary>
        /// Unhooks PositionChanged from the current manager before the source is replaced, so a
        /// rebind leaves no handler on the old manager, then hooks the new one and refreshes. With
        /// a null source or no BindingContext, both lookups return null and only the refresh runs,
        /// showing "0 of 0" with New disabled.
        /// </summary>
        public void SetDataBinding(object dataSource, string dataMember)
        {
            BindingManagerBase bmb = GetBindingManager();
            if (bmb != null)
            {
                bmb.PositionChanged -= new EventHandler(OnBindingContextPositionChanged);
            }

            m_dataSource = dataSource;
            // A null member becomes empty, which binds to the source's own list.
            m_dataMember = (dataMember == null) ? "" : dataMember;

            bmb = GetBindingManager();
            if (bmb != null)
            {
                bmb.PositionChanged += new EventHandler(OnBindingContextPositionChanged);
            }

            UpdateControls();
        }

        public void SetDataBinding(object dataSource)
        {
            SetDataBinding(dataSource, "");
        }

        private BindingManagerBase GetBindingManager()
        {
            // BindingContext returns one manager for each source-and-member pair. Later calls
            // therefore get the same object the handler was attached to.
            if (m_dataSource != null && BindingContext != null)            
                return BindingContext[m_dataSource, m_dataMember];
            return null;
        }

        private void OnBindingContextPositionChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// With no manager or an empty list, every button is disabled except New. New stays usable
        /// whenever a manager exists, so a first row can be added.
        /// </summary>
        private void UpdateControls()
        {
            BindingManagerBase bmb = GetBindingManager();
            if (bmb == null || bmb.Count == 0)
            {
                m_btnFirst.Enabled = m_btnPrevious.Enabled = m_btnLast.Enabled = m_btnNext.Enabled = m_btnDelete.Enabled = m_btnCancel.Enabled = m_btnOK.Enabled = false;
                m_btnNew.Enabled = bmb != null;
                m_lblRecord.Text = "0 of 0";
                return;
            }

            // For a DataRowView, New is off while the current row is itself new, and Cancel and OK
            // are on only during an edit. Other item types leave all three on.
            DataRowView drv = bmb.Current as DataRowView;
            if (drv != null)
            {
                m_btnNew.Enabled = !drv.IsNew;
                m_btnCancel.Enabled = m_btnOK.Enabled = drv.IsEdit;
            }
            else
            {
                m_btnNew.Enabled = true;
                m_btnCancel.Enabled = m_btnOK.Enabled = true;
            }

            // Navigation limits come from the position. At Position 0 of Count 20, First and
            // Previous are off; at Position 19, Next and Last are off. The label is 1-based,
            // giving "1 of 20" and "20 of 20".
            m_btnFirst.Enabled = m_btnPrevious.Enabled = (bmb.Position > 0);
            m_btnNext.Enabled = m_btnLast.Enabled = (bmb.Position < bmb.Count - 1);
            m_btnDelete.Enabled = true;
            m_lblRecord.Text = String.Format("{0} of {1}", bmb.Position + 1, bmb.Count);
        }

        /// <summary>
        /// Each paint adds the controls again, reads each image once and re-lays out everything
        /// from the current width. Click is detached before it is attached so the handler stays
        /// registered only once.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Assembly myAssembly = Assembly.GetExecutingAssembly();

            this.Controls.Add(m_btnFirst);
            SetButtonAttributes(m_btnFirst);
            // Left group at x = 0, w, 2w and 3w, where w is ButtonWidth.
            m_btnFirst.Location = new Point(0, 0);
            // Each image is loaded only while the button has none, so later paints reuse the first
            // bitmap.
            if (m_btnFirst.Image == null)
                m_btnFirst.Image = new Bitmap(myAssembly.GetManifestResourceStream(myAssembly.GetName().Name + ".resources.first.gif"));
            m_btnFirst.Click -= new EventHandler(OnButtonClick);
            m_btnFirst.Click += new EventHandler(OnButtonClick);

            this.Controls.Add(m_btnPrevious);
            SetButtonAttributes(m_btnPrevious);
            m_btnPrevious.Location = new Point(m_buttonWidth, 0);
            if (m_btnPrevious.Image == null)
                m_btnPrevious.Image = new Bitmap(myAssembly.GetManifestResourceStream(myAssembly.GetName().Name + ".resources.prev.gif"));
            m_btnPrevious.Click -= new EventHandler(OnButtonClick);
            m_btnPrevious.Click += new EventHandler(OnButtonClick);

            this.Controls.Add(m_btnNew);
            SetButtonAttributes(m_btnNew);
            m_btnNew.Location = new Point(m_buttonWidth * 2, 0);
            if (m_btnNew.Image == null)
                m_btnNew.Image = new Bitmap(myAssembly.GetManifestResourceStream(myAssembly.GetName().Name + ".resources.new.gif"));
            m_btnNew.Click -= new EventHandler(OnButtonClick);
            m_btnNew.Click += new EventHandler(OnButtonClick);

            this.Controls.Add(m_btnDelete);
            SetButtonAttributes(m_btnDelete);
            m_btnDelete.Location = new Point(m_buttonWidth * 3, 0);
            if (m_btnDelete.Image == null)
                m_btnDelete.Image = new Bitmap(myAssembly.GetManifestResourceStream(myAssembly.GetName().Name + ".resources.delete.gif"));
            m_btnDelete.Click -= new EventHandler(OnButtonClick);
            m_btnDelete.Click += new EventHandler(OnButtonClick);

            this.Controls.Add(m_lblRecord);
            m_lblRecord.TextAlign = ContentAlignment.TopCenter;
            // The label starts after four slots, or after two when the edit buttons are hidden,
            // and loses the same width on each side. With Width 224 and ButtonWidth 20, shown edit
            // buttons give x 80 and width 64; hidden ones give x 40 and width 144.
            m_lblRecord.Location = m_editVisible ? new Point(m_buttonWidth * 4, 0) : new Point(m_buttonWidth * 2, 0);
            m_lblRecord.Width = m_editVisible ? this.Width - (m_buttonWidth * 4 * 2) : this.Width - (m_buttonWidth * 2 * 2);
            m_lblRecord.Height = this.Height;
            
            this.Controls.Add(m_btnCancel);
            SetButtonAttributes(m_btnCancel);
            // The right group is measured back from the right edge: Cancel at Width-4w, OK at
            // Width-3w, Next at Width-2w and Last at Width-w. With Width 224 and w 20 that is 144,
            // 164, 184 and 204.
            m_btnCancel.Location = new Point(this.Width - m_buttonWidth * 4, 0);
            if (m_btnCancel.Image == null)
                m_btnCancel.Image = new Bitmap(myAssembly.GetManifestResourceStream(myAssembly.GetName().Name + ".resources.cancel.gif"));
            m_btnCancel.Click -= new EventHandler(OnButtonClick);
            m_btnCancel.Click += new EventHandler(OnButtonClick);

            this.Controls.Add(m_btnOK);
            SetButtonAttributes(m_btnOK);
            m_btnOK.Location = new Point(this.Width - (m_buttonWidth * 3), 0);
            if (m_btnOK.Image == null)
                m_btnOK.Image = new Bitmap(myAssembly.GetManifestResourceStream(myAssembly.GetName().Name + ".resources.ok.gif"));
            m_btnOK.Click -= new EventHandler(OnButtonClick);
            m_btnOK.Click += new EventHandler(OnButtonClick);

            this.Controls.Add(m_btnNext);
            SetButtonAttributes(m_btnNext);
            m_btnNext.Location = new Point(this.Width - m_buttonWidth * 2, 0);
            if (m_btnNext.Image == null)
                m_btnNext.Image = new Bitmap(myAssembly.GetManifestResourceStream(myAssembly.GetName().Name + ".resources.next.gif"));
            m_btnNext.Click -= new EventHandler(OnButtonClick);
            m_btnNext.Click += new EventHandler(OnButtonClick);

            this.Controls.Add(m_btnLast);
            SetButtonAttributes(m_btnLast);
            m_btnLast.Location = new Point(this.Width - m_buttonWidth, 0);
            if (m_btnLast.Image == null)
                m_btnLast.Image = new Bitmap(myAssembly.GetManifestResourceStream(myAssembly.GetName().Name + ".resources.last.gif"));
            m_btnLast.Click -= new EventHandler(OnButtonClick);
            m_btnLast.Click += new EventHandler(OnButtonClick);

            // Brings enabled states and the label in line with the binding after layout.
            UpdateControls();
        }

        /// <summary>
        /// Cancel and Delete act at once and return. Commit ends the edit. Every other button first
        /// commits the pending edit, and moves only if that commit succeeds. A failed commit asks
        /// whether to correct the value, and cancels the edit if not.
        /// </summary>
        private void OnButtonClick(object sender, EventArgs e)
        {
            // Without a manager nothing happens and no event is raised.
            BindingManagerBase bmb = GetBindingManager();
            if (bmb != null)
            {
                if (sender.Equals(m_btnCancel))
                {
                    bmb.CancelCurrentEdit();
                    if (CancelClicked != null)
                        CancelClicked(this, e);
                    UpdateControls();
                    return;
                }

                if (sender.Equals(m_btnDelete))
                {
                    // Removes the row at the current position. No pending edit is ended first.
                    bmb.RemoveAt(bmb.Position);
                    if (DeleteClicked != null)
                        DeleteClicked(this, e);
                    UpdateControls();
                    return;
                }

                // EndCurrentEdit pushes the pending values to the source. On failure, Yes keeps
                // the edit open for correction and No discards it; CommitClicked is not raised in
                // either case.
                if (sender.Equals(m_btnOK))
                {
                    try
                    {
                        bmb.EndCurrentEdit();
                    }
                    catch (Exception ex)
                    {
                        string msg = ex.Message + " Do you want to correct value?";
                        DialogResult dlgResult = MessageBox.Show(msg, "Error when commiting the row to the original data store.", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                        if (dlgResult != DialogResult.Yes)
                            bmb.CancelCurrentEdit();
                        UpdateControls();
                        return;
                    }
                    if (CommitClicked != null)
                        CommitClicked(this, e);
                }
                else
                {
                    // New and the navigation buttons also end the current edit first, so the move
                    // happens only from a committed row. Failures get the same Yes/No choice as
                    // OK.
                    try
                    {
                        bmb.EndCurrentEdit();
                    }
                    catch (Exception ex)
                    {
                        string msg = ex.Message + " Do you want to correct value?";
                        DialogResult dlgResult = MessageBox.Show(msg, "Error when commiting the row to the original data store.", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                        if (dlgResult != DialogResult.Yes)
                        {
                            bmb.CancelCurrentEdit();
                            // When a failed edit is discarded after First was pressed, the move to
                            // row 0 still happens, but FirstClicked is not raised.
                            if (sender.Equals(m_btnFirst))
                            {
                                bmb.Position = 0;
                            }
                        }
                        UpdateControls();
                        return;
                    }

                    if (sender.Equals(m_btnNew))
                    {
                        // Appends a new row through the manager. UpdateControls then disables New
                        // while the current row is a new DataRowView.
                        bmb.AddNew();
                        if (NewClicked != null)
                            NewClicked(this, e);
                    }
                    else if (sender.Equals(m_btnFirst))
                    {
                        bmb.Position = 0;
                        if (FirstClicked != null)
                            FirstClicked(this, e);
                    }
                    else if (sender.Equals(m_btnPrevious))
                    {
                        // UpdateControls disables Previous at the first row and Next at the last,
                        // which keeps these steps inside 0..Count-1.
                        bmb.Position--;
                        if (PreviousClicked != null)
                            PreviousClicked(this, e);
                    }
                    else if (sender.Equals(m_btnNext))
                    {
                        bmb.Position++;
                        if (NextClicked != null)
                            NextClicked(this, e);
                    }
                    else if (sender.Equals(m_btnLast))
                    {
                        bmb.Position = bmb.Count - 1;
                        if (LastClicked != null)
                            LastClicked(this, e);
                    }
                }
                // Final refresh for the OK and navigation paths. It also runs when the position
                // did not change and no PositionChanged was raised.
                UpdateControls();
            }
        }

        /// <summary>
        /// Sizes the button to one slot, ButtonWidth wide and as tall as the navigator.
        /// Transparency keys each image on its top-left pixel.
        /// </summary>
        private void SetButtonAttributes(ColorButton btn)
        {
            btn.ForeColor = m_btnForeColor;
            btn.BackColor = m_btnBackColor;
            btn.ForeDownColor = m_btnForeDownColor;
            btn.BackDownColor = m_btnBackDownColor;
            btn.Size = new Size(m_buttonWidth, this.Height);
            btn.ImageTransparency = true;
        }

        /// <summary>
        /// Caps the height at 16 pixels. Setting Height here raises OnResize again, which then
        /// finds 16 and only invalidates.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (this.Height > 16)
                this.Height = 16;
            Invalidate();
        }
    }
}
