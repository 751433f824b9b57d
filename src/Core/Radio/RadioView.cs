/*
 * Draws a scrollable broadcast timetable. Hours run down a fixed time bar on the left, visible
 * stations run across a fixed header bar, and program and schedule blocks fill an inner
 * double-buffered panel. Listings are fetched per station on thread-pool work items through the
 * current IRadioProgramGeter, then appended on the UI thread through Invoke to the lists held in
 * _programDictionary. List changes, property setters, a one-minute timer and mouse events all end
 * in UpdateView, which repaints both surfaces. Mouse events on the panel are re-raised on the
 * outer control in its own coordinates, so hit testing, resizing and selection run in one place.
 * The same two drawing routines also render printed pages, one slice of stations per page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using DorteRa.Controls;

namespace DorteRa.Core.Radio
{
    public class RadioView : UserControl
    {
        private IContainer components;
        private DoubleBufferPanel doubleBufferPanel1;
        private ToolTip toolTip1;
        /// <summary>
        /// Ticks every 60 seconds once enabled in InitializeComponent; it repaints only while
        /// AutoUpdate is true, which moves the current-time line and the on-air highlight.
        /// </summary>
        private System.Windows.Forms.Timer timer1;

        /// <summary>
        /// Top edge of the grid. It is always a whole hour: the constructor sets 05:00 and the
        /// ViewDateTime setter drops minutes and seconds.
        /// </summary>
        private DateTime _viewDateTime;
        private IRadioProgramGeter _radioProgramGeter;
        /// <summary>
        /// Hover state is recomputed by UpdateMouseItem on each mouse event and is written only
        /// through the private setters, which raise the Mouse*Changed events.
        /// </summary>
        private RadioStation _mouseStation;
        private RadioProgram _mouseItem;
        private RadioSchedule _mouseSchedule;
        /// <summary>
        /// Selection is copied from the hover state on mouse down; the public setters raise the
        /// Selcted*Changed events.
        /// </summary>
        private RadioStation _selectStation;
        private RadioProgram _selectItem;
        private RadioSchedule _selectSchedule;
        /// <summary>
        /// Holds the count of all stations, hidden ones included, and sets the width of the panel's
        /// scroll area.
        /// </summary>
        private int _stationCount;
        /// <summary>
        /// Set by MouseDown when the press lands on a resize handle and cleared by MouseUp; while
        /// either flag is set, MouseMove resizes instead of only changing the cursor.
        /// </summary>
        private bool _isWidthDraging;
        private bool _isHeightDraging;

        /// <summary>
        /// These starting values match the DefaultValue attributes on ItemWidth, ItemHeight,
        /// ViewHour, AutoUpdate and EnableSelectDateDialog.
        /// </summary>
        private int _itemWidth = 80;
        private int _itemHeight = 50;
        private int _viewHour = 24;
        private bool _autoUpdate = true;
        private bool _enableSelectDateDialog = true;

        private BindingListEx<RadioSchedule> _schedules = new BindingListEx<RadioSchedule>(false, false);
        private BindingListEx<RadioStation> _stations = new BindingListEx<RadioStation>(false, false);

        /// <summary>
        /// One key per station in Stations. A null value means the listings must be fetched; an
        /// empty or filled list means a fetch has been queued. UpdateStations and
        /// doubleBufferPanelDraw index this directly, so every station in Stations needs a key,
        /// added by the ItemAdded handler.
        /// </summary>
        private Dictionary<RadioStation, List<RadioProgram>> _programDictionary = new Dictionary<RadioStation, List<RadioProgram>>();

        public RadioView()
        {
            this.InitializeComponent();
            // Double buffering with full user painting keeps the frame bars from flickering, since
            // they are redrawn on every hover change.
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            // MouseWheel is hooked in code rather than in InitializeComponent; the panel's wheel
            // is forwarded so the outer handler sees both.
            this.MouseWheel += new MouseEventHandler(this.RadioView_MouseWheel);
            this.doubleBufferPanel1.MouseWheel += new MouseEventHandler(this.doubleBufferPanel1_MouseWheel);
            // The starting view is 05:00 of the current day, or of the previous day before 05:00.
            // For example, at 03:30 the view starts at 05:00 of the day before; at 06:00 it starts
            // at 05:00 the same day.
            var dt = DateTime.Now;
            {
                var date = dt.Date;
                if (DateTime.Now.Hour < 5)
                {
                    date = date.AddDays(-1);
                }
                date = date.AddHours(5);
                // Writing the field directly skips the ViewDateTime setter, so no lists are
                // cleared, no fetch is attempted and no event is raised during construction.
                _viewDateTime = date;
            }

            this.Stations.ListChangedEx += Stations_ListChangedEx;
            this.Schedules.ListChanged += Schedules_ListChanged;
        }

        /// <summary>
        /// The panel is placed at (20, 20), leaving a 20-pixel strip to its left and above it.
        /// Those strips match TimeBarWidth and StationBarHeight, and the outer control paints the
        /// time bar and the station headers there.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.doubleBufferPanel1 = new DorteRa.Controls.DoubleBufferPanel();
            this.SuspendLayout();

            this.timer1.Enabled = true;
            this.timer1.Interval = 60000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);

            this.doubleBufferPanel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.doubleBufferPanel1.BackColor = System.Drawing.SystemColors.Control;
            this.doubleBufferPanel1.Location = new System.Drawing.Point(20, 20);
            this.doubleBufferPanel1.Name = "doubleBufferPanel1";
            this.doubleBufferPanel1.Size = new System.Drawing.Size(242, 214);
            this.doubleBufferPanel1.TabIndex = 0;
            this.doubleBufferPanel1.DoubleClick += new System.EventHandler(this.doubleBufferPanel1_DoubleClick);
            this.doubleBufferPanel1.MouseLeave += new System.EventHandler(this.doubleBufferPanel1_MouseLeave);
            this.doubleBufferPanel1.Paint += new System.Windows.Forms.PaintEventHandler(this.doubleBufferPanel1_Paint);
            this.doubleBufferPanel1.Click += new System.EventHandler(this.doubleBufferPanel1_Click);
            this.doubleBufferPanel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.doubleBufferPanel1_MouseMove);
            this.doubleBufferPanel1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.doubleBufferPanel1_MouseDoubleClick);
            this.doubleBufferPanel1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.doubleBufferPanel1_Scroll);
            this.doubleBufferPanel1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.doubleBufferPanel1_MouseClick);
            this.doubleBufferPanel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.doubleBufferPanel1_MouseDown);
            this.doubleBufferPanel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.doubleBufferPanel1_MouseUp);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Gray;
            this.Controls.Add(this.doubleBufferPanel1);
            this.MinimumSize = new System.Drawing.Size(20, 20);
            this.Name = "RadioView";
            this.Size = new System.Drawing.Size(262, 234);
            this.Load += new System.EventHandler(this.RadioView_Load);
            this.MouseLeave += new System.EventHandler(this.RadioView_MouseLeave);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.RadioView_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.RadioView_MouseMove);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.RadioView_MouseDoubleClick);
            this.Scroll += new System.Windows.Forms.ScrollEventHandler(this.RadioView_Scroll);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.RadioView_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RadioView_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.RadioView_MouseUp);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Load is the first point where the handle exists. UpdateStations only creates lists and
        /// queues fetches when IsHandleCreated is true, so calls made earlier leave every list null
        /// until this call.
        /// </summary>
        private void RadioView_Load(object sender, EventArgs e)
        {
            this.UpdateStations();
        }

        protected override void Dispose(bool disposing)
        {
            // Both lists are emptied before the child components and the base control are
            // disposed.
            this.OnDispose(disposing);
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void OnDispose(bool disposing)
        {
            if (disposing)
            {
                _stations.Clear();
                _schedules.Clear();
            }
        }

        /// <summary>
        /// Schedule changes only repaint; they never trigger a listing fetch. A change to a single
        /// item repaints only when the changed property alters a block's position, its column match
        /// or its colour, or when no descriptor is given. A Title change does not repaint, because
        /// titles appear only in tooltips.
        /// </summary>
        private void Schedules_ListChanged(object sender, ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.Reset:
                case ListChangedType.ItemAdded:
                case ListChangedType.ItemDeleted:
                    this.UpdateView();
                    break;

                case ListChangedType.ItemChanged:
                    if (e.PropertyDescriptor == null ||
                        e.PropertyDescriptor.Name == "Mode" ||
                        e.PropertyDescriptor.Name == "Freq" ||
                        e.PropertyDescriptor.Name == "Begin" ||
                        e.PropertyDescriptor.Name == "Time" ||
                        e.PropertyDescriptor.Name == "Color")
                    {
                        this.UpdateView();
                    }
                    break;

                case ListChangedType.ItemMoved:
                    break;

                case ListChangedType.PropertyDescriptorAdded:
                    break;

                case ListChangedType.PropertyDescriptorChanged:
                    break;

                case ListChangedType.PropertyDescriptorDeleted:
                    break;
            }
        }

        /// <summary>
        /// Keeps _programDictionary and the per-station option subscriptions in step with the
        /// Stations list. Additions and deletions also refetch listings and resize the scroll area.
        /// </summary>
        private void Stations_ListChangedEx(object sender, ListChangedExEventArgs<RadioStation> e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    // Registers the new station with a null list so the following UpdateStations
                    // queues its fetch. Dictionary.Add throws ArgumentException if the same
                    // station instance is added a second time.
                    _programDictionary.Add(this.Stations[e.NewIndex], null);
                    // Editing a station's option entries fires Option_DictionaryChanged, which
                    // refetches that station's listings.
                    this.Stations[e.NewIndex].Option.DictionaryChanged += new HookDictionary<Guid, String>.DictionaryChangedEventHandler(Option_DictionaryChanged);
                    this.UpdateStations();
                    break;

                case ListChangedType.ItemChanged:
                    {
                        // A null descriptor means the item was replaced, so the old instance is
                        // unhooked and dropped from the dictionary, and the new one is registered
                        // as an added station.
                        if (e.PropertyDescriptor == null)
                        {
                            this.RemoveRadioStation(e.OldItem);
                            goto case ListChangedType.ItemAdded;
                        }
                        else if (e.PropertyDescriptor.Name == "Title" ||
                                 e.PropertyDescriptor.Name == "Freq" ||
                                 e.PropertyDescriptor.Name == "Mode" ||
                                 e.PropertyDescriptor.Name == "Visible")
                        {
                            // These properties change a header label, which schedules fall into
                            // the column, or which columns are shown, so only a repaint is needed.
                            this.UpdateView();
                        }
                    }
                    break;

                case ListChangedType.ItemDeleted:
                    {
                        // e.Item carries the instance that was removed, so its handler can be
                        // detached and its key dropped.
                        this.RemoveRadioStation(e.Item);
                        this.UpdateStations();
                    }
                    break;

                case ListChangedType.ItemMoved:
                    break;

                case ListChangedType.PropertyDescriptorAdded:
                    break;

                case ListChangedType.PropertyDescriptorChanged:
                    break;

                case ListChangedType.PropertyDescriptorDeleted:
                    break;

                case ListChangedType.Reset:
                    {
                        // The keys are copied first because RemoveRadioStation removes entries
                        // from the dictionary; enumerating it directly while doing so would throw
                        // InvalidOperationException.
                        foreach (RadioStation r in new List<RadioStation>(_programDictionary.Keys))
                        {
                            this.RemoveRadioStation(r);
                        }
                        this.UpdateStations();
                    }
                    break;
            }
        }

        /// <summary>
        /// Refetches a station only when the changed key is Guid.Empty or the GUID of the current
        /// getter's type. Changes to entries for other getter types are ignored. The sender is the
        /// option dictionary itself, and its Station property leads back to the station.
        /// </summary>
        private void Option_DictionaryChanged(object sender, HookDictionary<Guid, string>.DictionaryChangedEventArgs e)
        {
            if (e.Key == Guid.Empty || (this.RadioProgramGeter != null && e.Key == this.RadioProgramGeter.GetType().GUID))
            {
                var op = (RadioStationOption)sender;
                this.ClearRadioProgram(op.Station);
                this.UpdateStations();
            }
        }

        private void RemoveRadioStation(RadioStation st)
        {
            // A new delegate for the same target and method compares equal to the one added
            // earlier, so this removal detaches the original subscription.
            st.Option.DictionaryChanged -= new HookDictionary<Guid, String>.DictionaryChangedEventHandler(Option_DictionaryChanged);
            _programDictionary.Remove(st);
        }
        #region Drawin

        /// <summary>
        /// Paints the fixed frame on the outer control: hour labels, station headers, schedules
        /// that match no visible station (placed in the time-bar column), and the corner cell.
        /// hOffset moves the headers and vOffset moves the hour rows, so both follow the panel's
        /// scroll position, which is zero or negative on screen. printer switches to black on white
        /// and drops schedules and hover marks. index and count pick a window of visible stations
        /// for paging; -1 means all of them.
        /// </summary>
        private void RadioViewDraw(Graphics g,
            int hOffset, int vOffset,
            bool printer, int index, int count)
        {
            var stationc = Brushes.Gray;
            var stationt = Brushes.White;

            if (printer)
            {
                stationc = Brushes.White;
                stationt = Brushes.Black;
            }

            using (var format = new StringFormat(StringFormat.GenericDefault))
            {
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                format.FormatFlags |= StringFormatFlags.NoWrap;

                #region TimeBar

                // Each row is one hour, labelled modulo 24. For example, with ViewBeginHour 5 the
                // row at i = 20 reads 1.
                for (int i = 0; i != this.ViewHour; i++)
                {
                    var rect = new Rectangle(0, vOffset + this.StationBarHeight + i * this.ItemHeight, this.TimeBarWidth, this.ItemHeight);
                    g.FillRectangle(stationc, rect);
                    g.DrawRectangle(Pens.Black, rect);
                    int t = (i + this.ViewBeginHour) % 24;
                    g.DrawString(t.ToString(), this.Font, stationt, rect, format);
                }

                #endregion TimeBar

                #region StationBar

                // j counts the visible stations passed over, including those skipped before index;
                // jj counts only those drawn and sets the column position. For example, with index
                // 4 and count 3, visible stations 0 to 3 are skipped and stations 4 to 6 are drawn
                // in columns 0 to 2 beside the time bar.
                int j = 0, jj = 0;
                foreach (var station in this.Stations)
                {
                    if (station.Visible == false)
                        continue;

                    if (count >= 0 && jj >= count)
                        break;

                    if (index >= 0 && j < index)
                    {
                        j++;
                        continue;
                    }

                    {
                        var rect = new Rectangle(hOffset + this.TimeBarWidth + jj * this.ItemWidth, 0, this.ItemWidth, this.StationBarHeight);
                        g.FillRectangle(stationc, rect);
                        g.DrawRectangle(Pens.Black, rect);
                        g.DrawString(station.ToString(), this.Font, stationt, rect, format);
                    }

                    j++;
                    jj++;
                }

                #endregion StationBar

                if (!printer)
                {
                    foreach (var s in this.GetNonStationScheduleList())
                    {
                        var x = 0f;
                        // Minutes since the view start are turned into hours and scaled by
                        // ItemHeight. For example, with ItemHeight 50, a schedule 2.5 hours after
                        // ViewDateTime starts 125 pixels below the header bar, plus vOffset.
                        var y = (float)(this.StationBarHeight + vOffset) + (float)(this.ItemHeight * ((s.Begin - this.ViewDateTime).TotalMinutes / 60));
                        var h = (float)(this.ItemHeight * (s.Time.TotalMinutes / 60));
                        var rect = new Rectangle((int)x, (int)y, this.TimeBarWidth, (int)h);

                        this.DrawSchedule(g, rect, s);
                    }
                }

                {
                    // The corner cell opens the calendar on click. Its hover outline is decided at
                    // paint time from the cursor, so it only appears or clears when something
                    // triggers a repaint.
                    var rect = new Rectangle(0, 0, this.TimeBarWidth, this.StationBarHeight);
                    g.FillRectangle(stationc, rect);
                    g.DrawRectangle(Pens.Black, rect);

                    if (this.EnableSelectDateDialog)
                    {
                        if (rect.Contains(this.PointToClient(Cursor.Position)))
                        {
                            using (var p = new Pen(Color.Blue, 3))
                            g.DrawRectangle(p, rect);
                        }
                    }
                }
            }
        }

        private void RadioView_Paint(object sender, PaintEventArgs e)
        {
            var g = e.Graphics;
            // AutoScrollPosition reads back as zero or negative, so adding it moves the drawing up
            // and left as the panel scrolls.
            int hOffset = this.doubleBufferPanel1.AutoScrollPosition.X;
            int vOffset = this.doubleBufferPanel1.AutoScrollPosition.Y;

            RadioViewDraw(g,
                hOffset, vOffset,
                false, -1, -1);
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (this.AutoUpdate)
            {
                this.UpdateView();
            }
        }

        private void RadioView_Scroll(object sender, ScrollEventArgs e)
        {

        }

        /// <summary>
        /// While no drag is active, this only swaps the cursor shape over a resize handle. While
        /// dragging, the new size is the distance from the start of the first column or row to the
        /// cursor. For example, with hOffset 0, TimeBarWidth 20 and the cursor at X 120, ItemWidth
        /// becomes 100. Sizes below 1 are skipped, so the setters' range checks never throw from
        /// here.
        /// </summary>
        private void RadioView_MouseMove(object sender, MouseEventArgs e)
        {
            var mp = this.PointToClient(Cursor.Position);
            int hOffset = this.doubleBufferPanel1.AutoScrollPosition.X;
            int vOffset = this.doubleBufferPanel1.AutoScrollPosition.Y;

            if (!_isWidthDraging && !_isHeightDraging)
            {
                if (this.IsWidthDraging())
                {
                    Cursor.Current = Cursors.SizeWE;
                }
                else if (this.IsHeightDraging())
                {
                    Cursor.Current = Cursors.SizeNS;
                }
            }
            else if (_isWidthDraging)
            {
                Cursor.Current = Cursors.SizeWE;
                var w = mp.X - (hOffset + this.TimeBarWidth);
                if (w > 0)
                {
                    this.ItemWidth = w;
                }
            }
            else if (_isHeightDraging)
            {
                Cursor.Current = Cursors.SizeNS;
                var h = mp.Y - (vOffset + this.StationBarHeight);
                if (h > 0)
                {
                    this.ItemHeight = h;
                }
            }

            // Passing true repaints only when the hovered schedule or program actually changes.
            this.UpdateMouseItem(true);
        }

        private void RadioView_MouseLeave(object sender, EventArgs e)
        {
            this.UpdateMouseItem(false);
            this.UpdateView();
        }

        /// <summary>
        /// While EnableSelectDateDialog is true, a click on the corner cell opens the calendar and
        /// ViewMouseClick is not raised anywhere on the view. ViewMouseClick is raised only while
        /// the dialog is disabled.
        /// </summary>
        private void RadioView_MouseClick(object sender, MouseEventArgs e)
        {
            if (this.EnableSelectDateDialog)
            {
                var rect = new Rectangle(0, 0, this.TimeBarWidth, this.StationBarHeight);
                if (rect.Contains(this.PointToClient(Cursor.Position)))
                    this.ShowCalendar();
            }
            else
            {
                if (ViewMouseClick != null)
                    ViewMouseClick(this, e);
            }

        }

        private void RadioView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.ViewMouseDoubleClick != null)
                this.ViewMouseDoubleClick(this, e);
        }

        private void RadioView_MouseDown(object sender, MouseEventArgs e)
        {
            // A drag can start only from idle, and the press must land on one of the handle strips
            // tested by IsWidthDraging or IsHeightDraging.
            if (!_isWidthDraging && !_isHeightDraging)
            {
                if (this.IsWidthDraging())
                {
                    Cursor.Current = Cursors.SizeWE;
                    _isWidthDraging = true;
                }
                else if (this.IsHeightDraging())
                {
                    Cursor.Current = Cursors.SizeNS;
                    _isHeightDraging = true;
                }
            }

            // Hover is refreshed without a repaint, because the selection setters below repaint
            // when they change.
            this.UpdateMouseItem(false);

            this.SelectedStation = this.MouseStation;
            this.SelectedSchedule = this.MouseSchedule;
            // A schedule under the cursor takes priority: in that case the program selection is
            // cleared even if a program block lies beneath it.
            this.SelectedItem = this.MouseSchedule != null ? null : this.MouseItem;

        }

        private void RadioView_MouseUp(object sender, MouseEventArgs e)
        {
            // Both flags are cleared on any button release, which ends whichever resize was
            // running.
            _isWidthDraging = false;
            _isHeightDraging = false;
        }

        private void RadioView_MouseWheel(object sender, MouseEventArgs e)
        {
            this.UpdateMouseItem(false);
            this.UpdateView();
        }

        /// <summary>
        /// The width handle is a 3-pixel strip straddling the right edge of the first station
        /// header. For example, with hOffset 0, TimeBarWidth 20 and ItemWidth 80, it covers X 99 to
        /// 101 and Y 0 to 19. It moves with horizontal scrolling.
        /// </summary>
        private bool IsWidthDraging()
        {
            var mp = this.PointToClient(Cursor.Position);
            int hOffset = this.doubleBufferPanel1.AutoScrollPosition.X;
            int vOffset = this.doubleBufferPanel1.AutoScrollPosition.Y;
            if (this.ClientRectangle.Contains(mp))
            {
                var rect = new Rectangle(hOffset + this.TimeBarWidth + this.ItemWidth - 1, 0, 3, this.StationBarHeight);
                if (rect.Contains(mp))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The height handle is a 3-pixel strip straddling the bottom edge of the first hour row in
        /// the time bar. For example, with vOffset 0, StationBarHeight 20 and ItemHeight 50, it
        /// covers Y 69 to 71 and X 0 to 19.
        /// </summary>
        private bool IsHeightDraging()
        {
            var mp = this.PointToClient(Cursor.Position);
            int hOffset = this.doubleBufferPanel1.AutoScrollPosition.X;
            int vOffset = this.doubleBufferPanel1.AutoScrollPosition.Y;
            if (this.ClientRectangle.Contains(mp))
            {
                var rect = new Rectangle(0, vOffset + this.StationBarHeight + this.ItemHeight - 1, this.TimeBarWidth, 3);
                if (rect.Contains(mp))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Paints program blocks, schedule halves, hour lines and the current-time line in the
        /// panel's coordinates. Column j starts at hOffset + j * ItemWidth, and visible stations
        /// are windowed by index and count exactly as in RadioViewDraw. For printing, the offsets
        /// are TimeBarWidth and StationBarHeight so the content sits beside the frame, and the
        /// on-air, selection, hover, schedule and current-time marks are left out.
        /// </summary>
        private void doubleBufferPanelDraw(Graphics g, int hOffset, int vOffset, bool printer, int index, int count)
        {
            using (var format = new StringFormat(StringFormat.GenericDefault))
            {
                format.Alignment = StringAlignment.Near;
                format.LineAlignment = StringAlignment.Near;
                format.Trimming = StringTrimming.EllipsisCharacter;

                Point? mp = this.doubleBufferPanel1.PointToClient(Cursor.Position);

                if (!doubleBufferPanel1.Bounds.Contains(mp.Value))
                    mp = null;

                int i = 0, j = 0;

                #region Items

                foreach (var station in this.Stations)
                {
                    if (station.Visible == false)
                        continue;

                    if (count >= 0 && j >= count)
                        break;

                    if (index >= 0 && i < index)
                    {
                        i++;
                        continue;
                    }


                    {
                        var x = (float)(hOffset + j * this.ItemWidth);

                        // The indexer throws KeyNotFoundException for a station without a key. A
                        // null list means the listings have not been fetched yet, and the column
                        // is then left blank.
                        var list = _programDictionary[station];
                        if (list != null)
                        {
                            foreach (var p in list)
                            {
                                if (!this.IsShowProgram(p))
                                    continue;

                                var brush = Brushes.White;
                                var forebrush = Brushes.Black;
                                // A program is on air when Begin <= now < End. The selection
                                // colours are assigned after the on-air colours, so a selected
                                // program shows as selected even while it is on air.
                                var dt = DateTime.Now;
                                if (!printer)
                                {

                                    if (p.Begin <= dt && p.End > dt)
                                    {
                                        brush = Brushes.Orange;
                                        forebrush = Brushes.White;
                                    }
                                    if (this.SelectedItem == p)
                                    {
                                        brush = SystemBrushes.Highlight;
                                        forebrush = SystemBrushes.HighlightText;
                                    }
                                }

                                // The vertical mapping matches the time bar's but has no
                                // StationBarHeight term, because the panel's origin already lies
                                // below the header bar.
                                var y = (float)(vOffset + this.ItemHeight * ((p.Begin - this.ViewDateTime).TotalMinutes / 60));
                                var h = (float)(this.ItemHeight * (p.Time.TotalMinutes / 60));
                                var rect = new RectangleF(x, y, this.ItemWidth, h);
                                g.FillRectangle(brush, rect);
                                g.DrawRectangle(Pens.Black, rect.X, rect.Y, rect.Width, rect.Height);

                                // The two-digit start minute sits at the top left. The title
                                // rectangle is narrowed by 5 pixels on each side and then shifted
                                // 10 pixels right, so the title starts 16 pixels from the block's
                                // left edge, past the minute.
                                var trect = RectangleF.Inflate(rect, -1, -1);
                                g.DrawString(p.Begin.Minute.ToString("00"), this.Font, forebrush, trect);
                                trect.Inflate(-5f, 0);
                                trect.Offset(10f, 0);
                                g.DrawString(p.Title, this.Font, forebrush, trect, format);

                                // The measured height of the title pushes the remaining area down.
                                // Personality and comment are drawn in grey only if some height is
                                // left after the title.
                                var tsize = g.MeasureString(p.Title, this.Font, trect.Size, format);
                                trect.Y += tsize.Height;
                                trect.Height -= tsize.Height;

                                if (trect.Height > 0)
                                {
                                    g.DrawString(p.Personality + "\r\n" + p.Comment, this.Font, Brushes.Gray, trect, format);
                                }

                                // The hover outline goes on a program only when no schedule is
                                // hovered, matching the priority used on mouse down.
                                if (this.MouseSchedule == null && p == this.MouseItem && !printer)
                                {
                                    this.DrawSelctRect(g, Rectangle.Round(rect));
                                }
                            }
                        }

                        #region Schedule

                        // Schedules matching this station's Mode and Freq are drawn over the right
                        // half of the column. For example, with ItemWidth 80 and the column at x
                        // 160, the block spans x 200 to 240.
                        if (!printer)
                        {

                            foreach (var s in this.Schedules)
                            {
                                if (s.Mode != station.Mode)
                                    continue;
                                if (s.Freq != station.Freq)
                                    continue;

                                var sx = (int)x + this.ItemWidth / 2;
                                var y = (int)(vOffset + this.ItemHeight * ((s.Begin - this.ViewDateTime).TotalMinutes / 60));
                                var w = this.ItemWidth / 2;
                                var h = (int)(this.ItemHeight * (s.Time.TotalMinutes / 60));
                                var rect = new Rectangle(sx, y, w, h);

                                this.DrawSchedule(g, rect, s);
                            }
                        }

                        #endregion Schedule
                    }
                    i++;
                    j++;
                }

                #endregion Items

                #region Lines


                // c is the number of columns the hour lines cover. For example, on screen (count
                // -1) it is Stations.Count. When printing 10 stations with index 4 and count 3, it
                // is 3, the smaller of 3 and 10 - 4 = 6.
                var c = count < 0 ? this.Stations.Count :
                        count < this.Stations.Count - index ? count :
                        this.Stations.Count - index;
                // When printing, the content is shifted by TimeBarWidth, so the lines start there
                // as well; on screen they start at the panel's left edge.
                int lineLeft = (printer ? this.TimeBarWidth : 0);
                int lineWidth = (this.ItemWidth * c);

                using (Pen pen = new Pen(Color.FromArgb(128, Color.LightGray)))
                {
                    for (int s = 0; s != this.ViewHour; s++)
                    {
                        int y = vOffset + s * this.ItemHeight;
                        g.DrawLine(pen, new Point(lineLeft, y), new Point(lineLeft + lineWidth, y));
                    }
                }

                if (!printer)
                {
                    using (Pen pen = new Pen(Color.FromArgb(128, Color.Red)))
                    {
                        // The red line's y is the time elapsed since the view start, scaled the
                        // same way as the blocks. When now falls outside the shown hours, the line
                        // lands outside the visible area.
                        int s = vOffset;
                        s += (int)(this.ItemHeight * ((DateTime.Now - ViewDateTime).TotalMinutes / 60));
                        g.DrawLine(pen, new Point(lineLeft, s), new Point(lineLeft + lineWidth, s));
                    }
                }

                #endregion Lines
            }
        }

        private void doubleBufferPanel1_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int hOffset = this.doubleBufferPanel1.AutoScrollPosition.X;
            int vOffset = this.doubleBufferPanel1.AutoScrollPosition.Y;

            doubleBufferPanelDraw(g, hOffset, vOffset, false, -1, -1);
        }

        /// <summary>
        /// Scrolling moves the content under a still cursor, so hover is recomputed. Both surfaces
        /// are repainted because the frame bars follow the scroll offsets.
        /// </summary>
        private void doubleBufferPanel1_Scroll(object sender, ScrollEventArgs e)
        {
            this.UpdateMouseItem(false);
            this.UpdateView();
        }

        /// <summary>
        /// Each panel mouse event is converted from panel to screen to outer-client coordinates and
        /// raised again on the control. The outer handlers and external subscribers therefore see
        /// one coordinate system whichever surface was under the cursor.
        /// </summary>
        private void doubleBufferPanel1_MouseClick(object sender, MouseEventArgs e)
        {
            var p = this.PointToClient(doubleBufferPanel1.PointToScreen(e.Location));
            this.OnMouseClick(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));
        }

        private void doubleBufferPanel1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var p = this.PointToClient(doubleBufferPanel1.PointToScreen(e.Location));
            this.OnMouseDoubleClick(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));
        }

        private void doubleBufferPanel1_MouseDown(object sender, MouseEventArgs e)
        {
            var p = this.PointToClient(doubleBufferPanel1.PointToScreen(e.Location));
            this.OnMouseDown(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));
        }

        private void doubleBufferPanel1_MouseUp(object sender, MouseEventArgs e)
        {
            var p = this.PointToClient(doubleBufferPanel1.PointToScreen(e.Location));
            this.OnMouseUp(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));
        }

        /// <summary>
        /// Click and DoubleClick carry no position, so they are forwarded with empty arguments.
        /// </summary>
        private void doubleBufferPanel1_Click(object sender, EventArgs e)
        {
            this.OnClick(new EventArgs());
        }

        private void doubleBufferPanel1_DoubleClick(object sender, EventArgs e)
        {
            this.OnDoubleClick(new EventArgs());
        }

        private void doubleBufferPanel1_MouseLeave(object sender, EventArgs e)
        {
            this.UpdateMouseItem(false);
            this.UpdateView();
        }

        private void doubleBufferPanel1_MouseMove(object sender, MouseEventArgs e)
        {
            var p = this.PointToClient(doubleBufferPanel1.PointToScreen(e.Location));
            this.OnMouseMove(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));
        }

        /// <summary>
        /// The forwarded wheel reaches RadioView_MouseWheel, which recomputes hover after the panel
        /// has scrolled.
        /// </summary>
        private void doubleBufferPanel1_MouseWheel(object sender, MouseEventArgs e)
        {
            var p = this.PointToClient(doubleBufferPanel1.PointToScreen(e.Location));
            this.OnMouseWheel(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));
        }

        /// <summary>
        /// The fill is a hatch at alpha 128 of the schedule's colour against a fully transparent
        /// version of it. For the selected schedule the two hatch colours are swapped, which
        /// inverts the stripes. A half-transparent border is drawn in the same colour, with the
        /// hover outline on top when this schedule is hovered.
        /// </summary>
        private void DrawSchedule(Graphics g, Rectangle rect, RadioSchedule schedule)
        {
            using (Brush bs1 = new HatchBrush(HatchStyle.BackwardDiagonal,
                                             Color.FromArgb(128, schedule.Color),
                                             Color.FromArgb(0, schedule.Color)))
            using (Brush bs2 = new HatchBrush(HatchStyle.BackwardDiagonal,
                                              Color.FromArgb(0, schedule.Color),
                                              Color.FromArgb(128, schedule.Color)))
            using (Pen p = new Pen(Color.FromArgb(128, schedule.Color), 1))
            {
                g.FillRectangle(schedule == this.SelectedSchedule ? bs2 : bs1,
                                rect.X, rect.Y, rect.Width, rect.Height);
                g.DrawRectangle(p,
                                rect.X, rect.Y, rect.Width, rect.Height);
            }


            if (this.MouseSchedule == schedule)
            {
                this.DrawSelctRect(g, Rectangle.Round(rect));
            }
        }

        private void DrawSelctRect(Graphics g, Rectangle rect)
        {
            // The outline is inset by 2 pixels on every side so the 3-pixel pen stays inside the
            // block. For example, (0, 0, 80, 50) becomes (2, 2, 76, 46).
            rect = new Rectangle(rect.X + 2, rect.Y + 2, rect.Width - 4, rect.Height - 4);
            using (Pen s = new Pen(Color.FromArgb(128, Color.Blue), 3))
            {
                g.DrawRectangle(s, rect.X, rect.Y, rect.Width, rect.Height);
            }
        }

        /// <summary>
        /// Returns a copy of Schedules without the entries whose Mode and Freq match a visible
        /// station. What remains is drawn and hit-tested in the time-bar column. A schedule that
        /// matches only a hidden station stays in the list.
        /// </summary>
        private List<RadioSchedule> GetNonStationScheduleList()
        {
            var l = this.Schedules.ToList();
            l.RemoveAll((s) =>
            {
                foreach (var c in this.Stations)
                {
                    if (!c.Visible)
                        continue;

                    if (s.Freq == c.Freq &&
                        s.Mode == c.Mode)
                        return true;
                }
                return false;
            });

            return l;
        }

        #endregion Drawin

        #region Update

        /// <summary>
        /// Hit-tests the cursor against the grid. Cursor panel coordinates minus the scroll
        /// position give content coordinates: the column is mxp / ItemWidth counted over visible
        /// stations, and the time is ViewDateTime plus the row's hours plus the remainder scaled to
        /// minutes. For example, with ItemHeight 50, myp 135 gives 2 hours and 35 * 60 / 50 = 42
        /// minutes. Intervals are half-open, so Begin &lt;= dt &lt; End matches.
        /// </summary>
        private void UpdateMouseItem(bool draw)
        {
            var mp = doubleBufferPanel1.PointToClient(Cursor.Position);
            var mxp = mp.X - doubleBufferPanel1.AutoScrollPosition.X;
            var myp = mp.Y - doubleBufferPanel1.AutoScrollPosition.Y;

            {
                RadioStation st = null;
                bool part = false;
                // A negative panel X means the cursor is over the time bar. The station stays
                // null, and the time-bar schedules are searched instead.
                if (mp.X >= 0 && mxp >= 0)
                {
                    // part is true in the right half of a column, the only area where station
                    // schedules are drawn. For example, with ItemWidth 80, an offset of 41 within
                    // the column is in that half and 40 is not.
                    part = (mxp % this.ItemWidth) > this.ItemWidth / 2;
                    int i = mxp / this.ItemWidth;
                    int j = 0;
                    foreach (var s in Stations)
                    {
                        if (!s.Visible)
                            continue;

                        if (j == i)
                        {
                            st = s;
                        }
                        j++;
                    }
                }

                int hc = myp / this.ItemHeight; //時間軸の区切り数
                var mim = (int)(((double)(myp % this.ItemHeight) / this.ItemHeight) * 60);//マウスの位置を分に
                var dt = this.ViewDateTime;
                dt = dt.AddHours(hc);
                dt = dt.AddMinutes(mim);

                RadioSchedule md = null;
                if (st != null)
                {
                    // In the right half, the first schedule in list order that matches the station
                    // and covers dt wins.
                    if (part)
                    {
                        foreach (var sc in this.Schedules)
                        {
                            if (sc.Mode != st.Mode)
                                continue;

                            if (sc.Freq != st.Freq)
                                continue;

                            if (sc.Begin > dt)
                                continue;

                            if (sc.End <= dt)
                                continue;

                            md = sc;
                            break;
                        }
                    }
                }
                else
                {
                    foreach (var sc in this.GetNonStationScheduleList())
                    {
                        if (sc.Begin > dt)
                            continue;

                        if (sc.End <= dt)
                            continue;

                        md = sc;
                        break;
                    }
                }

                RadioProgram mi = null;
                if (st != null)
                {
                    List<RadioProgram> programs = null;
                    // The first program in list order covering dt wins; the lists are filled one
                    // fetched day after another, not sorted.
                    if (_programDictionary.TryGetValue(st, out programs))
                    {
                        foreach (var p in programs)
                        {
                            if (p.Begin > dt)
                                continue;

                            if (p.End <= dt)
                                continue;

                            mi = p;
                            break;
                        }
                    }
                }

                // The tooltip is rebuilt only when the hovered schedule or program changes, and
                // schedule text takes priority over program text. Deactivating and then
                // reactivating the tooltip restarts its display. The tip is attached to whichever
                // surface holds the cursor, and an empty tip leaves the tooltip inactive.
                if (this.MouseSchedule != md ||
                   this.MouseItem != mi)
                {
                    string mdtip = MouseScheduleToolTipText(md);
                    string mitip = MouseProgramToolTipText(mi, st);

                    var tip = !string.IsNullOrEmpty(mdtip) ? mdtip : mitip;
                    if (this.toolTip1.Active)
                        this.toolTip1.Active = false;

                    this.toolTip1.SetToolTip((doubleBufferPanel1.Bounds.Contains(this.PointToClient(Cursor.Position))) ? doubleBufferPanel1 : this, tip);
                    if (!string.IsNullOrEmpty(tip))
                        this.toolTip1.Active = true;

                    this.MouseSchedule = md;
                    this.MouseItem = mi;

                    if (draw)
                        this.UpdateView();
                }

                // The station is tracked separately, so MouseStationChanged fires when moving
                // between columns over empty space too.
                if (this.MouseStation != st)
                {
                    this.MouseStation = st;
                }
            }
        }

        /// <summary>
        /// Returns null for no schedule so the caller falls back to the program text. Otherwise it
        /// builds a heading line, the quoted title if present, and the begin, end and duration
        /// lines. Trim drops the final line break.
        /// </summary>
        private string MouseScheduleToolTipText(RadioSchedule sc)
        {
            if (sc == null)
                return null;

            var sb = new StringBuilder();
            sb.AppendLine(string.Format("スケジュール"));

            if (!string.IsNullOrEmpty(sc.Title))
            {
                sb.AppendLine(string.Format("「{0}」", sc.Title));
            }
            sb.Append("開始:");
            sb.AppendLine(sc.Begin.ToString("yyyy年MM月dd日(ddd)HH:mm"));
            sb.Append("終了:");
            sb.AppendLine(sc.End.ToString("yyyy年MM月dd日(ddd)HH:mm"));
            sb.Append("時間:");
            sb.AppendLine(sc.Time.ToString());

            return sb.ToString().Trim();
        }

        /// <summary>
        /// The title line is always written, even when empty; genre, personality, comment and
        /// station title are added only when present, followed by the begin, end and duration
        /// lines.
        /// </summary>
        private string MouseProgramToolTipText(RadioProgram program, RadioStation station)
        {
            if (program == null)
                return null;

            var sb = new StringBuilder();
            sb.AppendLine(string.Format("「{0}」", program.Title));

            if (!string.IsNullOrEmpty(program.Genre))
            {
                sb.AppendLine(program.Genre);
            }

            if (!string.IsNullOrEmpty(program.Personality))
            {
                sb.AppendLine(program.Personality);
            }

            if (!string.IsNullOrEmpty(program.Comment))
            {
                sb.AppendLine(program.Comment);
            }

            if (station != null)
            {
                sb.AppendLine(station.Title);
            }
            sb.Append("開始:");
            sb.AppendLine(program.Begin.ToString("yyyy年MM月dd日(ddd)HH:mm"));
            sb.Append("終了:");
            sb.AppendLine(program.End.ToString("yyyy年MM月dd日(ddd)HH:mm"));
            sb.Append("時間:");
            sb.AppendLine(program.Time.ToString());

            return sb.ToString().Trim();
        }

        /// <summary>
        /// Tests overlap with the window from ViewDateTime to ViewHour hours later, in three cases:
        /// fully inside, straddling the start, or straddling the end. For example, with a 05:00
        /// start and 24 hours, 04:00 to 06:00 passes the second test, while 04:00 to 05:00 fails
        /// all three because it ends exactly at the start.
        /// </summary>
        private bool IsShowProgram(RadioProgram p)
        {
            var v0 = this.ViewDateTime;
            var v1 = v0.AddHours(this.ViewHour);
            var p0 = p.Begin;
            var p1 = p.End;
            if (v0 <= p0 && v1 >= p1)
            {
                return true;
            }
            else if (v0 > p0 && v0 < p1)
            {
                return true;
            }
            else if (v1 > p0 && v1 < p1)
            {
                return true;
            }
            return false;
        }

        #region Clear

        /// <summary>
        /// Resetting the value to null makes the next UpdateStations refetch this station. A
        /// station without a key is ignored. Because the list is replaced, not emptied, a fetch
        /// still running appends to the detached old list, not to the new one.
        /// </summary>
        private void ClearRadioProgram(RadioStation station)
        {
            if (station == null)
                throw new ArgumentNullException("staton");
            if (_programDictionary.ContainsKey(station))
                _programDictionary[station] = null;
        }

        private void ClearRadioProgram()
        {
            foreach (var s in this.Stations)
            {
                // The indexer setter adds a key for a station that has none, so after this every
                // station in Stations has an entry.
                _programDictionary[s] = null;
            }
        }

        #endregion Clear

        /// <summary>
        /// Every station with a null list gets a new empty list before its fetch is queued, so a
        /// repeat call does not queue that station again. Before the handle exists the lists stay
        /// null, as the fetched listings are handed over through Invoke; Load fetches them.
        /// </summary>
        private void UpdateStations()
        {
            foreach (var st in this.Stations)
            {
                var list = _programDictionary[st];
                if (list == null && this.IsHandleCreated)
                {
                    _programDictionary[st] = list = new List<RadioProgram>();
                    // The state array's order must match the casts in GetRadioProgramThread:
                    // option string for the getter, view start, target list, getter. These values
                    // are captured when the work is queued, so later changes to ViewDateTime or
                    // the getter do not affect a running fetch. Without a getter the new list
                    // stays empty, and the station is not fetched again until it is cleared.
                    if (this.RadioProgramGeter != null)
                        ThreadPool.QueueUserWorkItem(new WaitCallback(GetRadioProgramThread), new object[] { st.Option[this.RadioProgramGeter], this.ViewDateTime, list, this.RadioProgramGeter });

                }
            }

            // The scroll size is refreshed even when no list was created, such as before the
            // handle exists.
            UpdateItemSize();

        }

        /// <summary>
        /// The scroll area is ItemWidth times the station count wide and ItemHeight times ViewHour
        /// tall. For example, 10 stations at 80 by 50 with 24 hours give 800 by 1200.
        /// </summary>
        private void UpdateItemSize()
        {
            _stationCount = this.Stations.Count;

            this.doubleBufferPanel1.AutoScroll = true;
            this.doubleBufferPanel1.AutoScrollMinSize = new Size(
                this.ItemWidth * _stationCount,
                this.ItemHeight * this.ViewHour);

            this.UpdateView();
        }

        private void UpdateView()
        {
            // Both surfaces are invalidated because the outer frame depends on the scroll offsets
            // and hover state as much as the panel does.
            this.Invalidate();
            this.doubleBufferPanel1.Invalidate();
        }
        #endregion Update

        /// <summary>
        /// Runs on a pool thread and fetches the view day, then the next day, then the previous
        /// day. Each call appends and repaints on its own, so listings appear in stages.
        /// </summary>
        private void GetRadioProgramThread(object state)
        {
            var arg = (string)((object[])state)[0];
            var date = (DateTime)((object[])state)[1];
            var list = (List<RadioProgram>)((object[])state)[2];
            var geter = (IRadioProgramGeter)((object[])state)[3];

            this.GetRadioProgram(arg, date, list, geter);
            this.GetRadioProgram(arg, date.AddDays(1), list, geter);
            this.GetRadioProgram(arg, date.AddDays(-1), list, geter);
        }

        private void GetRadioProgram(string arg, DateTime date, List<RadioProgram> list, IRadioProgramGeter geter)
        {
            RadioProgram[] items;
            try
            {
                // The getter runs on the pool thread. Only RadioProgramGeterException is turned
                // into displayable data.
                items = geter.GetPrograms(arg, date);
            }
            catch (RadioProgramGeterException e)
            {
                // The failure becomes a single block showing the message, running from the
                // requested time to the following midnight. For example, a request for 05:00
                // yields a block from 05:00 to 00:00 of the next day.
                items = new RadioProgram[] 
                    { 
                        new RadioProgram() 
                        { 
                            Title = e.Message, 
                            Begin = date, 
                            End = date.Date.AddDays(1)
                        } 
                    };
            }

            try
            {
                // The append runs on the UI thread through Invoke, so the list is changed only on
                // the thread that paints and hit-tests it.
                MethodInvoker itemadd = delegate
                {
                    list.AddRange(items);
                    this.UpdateView();
                };

                this.Invoke(itemadd);
            }
            catch (InvalidOperationException)
            {
                //フォーム終了中
            }
        }

        #region Public

        /// <summary>
        /// 指定したラジオ局の番組情報を更新します
        /// </summary>
        /// <param name="station"></param>
        public void UpdateProgramData(RadioStation station)
        {
            // A null station throws ArgumentNullException from ClearRadioProgram.
            this.ClearRadioProgram(station);
            this.UpdateStations();
        }

        /// <summary>
        /// 全ラジオ局の番組情報を更新します
        /// </summary>
        public void UpdateProgramData()
        {
            this.ClearRadioProgram();
            this.UpdateStations();
        }

        /// <summary>
        /// 指定した日時までスクロールします
        /// </summary>
        /// <param name="date"></param>
        public void ScrollToDateTime(DateTime date)
        {
            // A date outside the shown window leaves the scroll position unchanged.
            if (date < this.ViewDateTime)
                return;

            if (date >= this.ViewDateTime.AddHours(this.ViewHour))
                return;

            var point = doubleBufferPanel1.AutoScrollPosition;
            // The getter reads back negative offsets, and the setter takes positive ones.
            point.X = -point.X;
            // Only whole hours count, so the view scrolls to the start of that hour's row. For
            // example, 3 hours 40 minutes after the start with ItemHeight 50 gives 150.
            point.Y = (date - ViewDateTime).Hours * this.ItemHeight;
            doubleBufferPanel1.AutoScrollPosition = point;
        }

        public void ShowCalendar()
        {
            // The calendar is shown modeless at the cursor. Picking a date sets ViewDate, which
            // keeps the current start hour, and the ViewDateTime setter clears and refetches the
            // listings when the day changes.
            var dlg = new MonthCalendarDialog();
            dlg.StartPosition = FormStartPosition.Manual;
            dlg.Location = Cursor.Position;
            dlg.Date = this.ViewDate;
            dlg.DateSelected += new EventHandler((sender_, e_) =>
                {
                    this.ViewDate = ((MonthCalendarDialog)sender_).Date;
                });
            dlg.Show(this);
        }

        public PrintDocument GetPrintDocument()
        {
            // Each call creates a document with its own PrintCount starting at 0, so every print
            // job begins with the first visible station.
            var pd = new MyPrintDocument();
            pd.PrintPage += new PrintPageEventHandler(this.printDocument_PrintPage);
            return pd;
        }

        private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            var doc = (MyPrintDocument)sender;
            // pcx is how many columns fit beside the time bar on the page. For example, a page 850
            // wide with TimeBarWidth 20 and ItemWidth 80 gives 830 / 80 = 10. When not even one
            // fits, the job is cancelled.
            int pcx = (e.PageBounds.Width - this.TimeBarWidth) / this.ItemWidth;
            if (pcx == 0)
            {
                e.Cancel = true;
                return;
            }

            // The content is drawn first, shifted past the frame, and the frame is then drawn with
            // zero offsets so it sits at the page's top-left edge.
            doubleBufferPanelDraw(e.Graphics,
                this.TimeBarWidth, this.StationBarHeight,
                true, doc.PrintCount, pcx);

            RadioViewDraw(e.Graphics,
                0, 0,
                true, doc.PrintCount, pcx);


            // PrintCount is advanced to the first visible station of the next page. Printing stops
            // once it reaches the count of visible stations.
            doc.PrintCount += pcx;
            e.HasMorePages = doc.PrintCount < this.Stations.Count(s => s.Visible);
        }


        #region 表示の定数


        [Browsable(false)]
        public int TimeBarWidth
        {
            get
            {
                // The fixed 20-pixel size matches the panel's offset set in InitializeComponent.
                return 20;
            }
        }

        [Browsable(false)]
        public int StationBarHeight
        {
            get
            {
                return 20;
            }
        }
        #endregion 表示の定数


        [DefaultValue(80)]
        [Category("RadioView")]
        public int ItemWidth
        {
            get
            {
                return _itemWidth;
            }
            set
            {
                // Setting the same value does nothing; any other value below 1 throws. A valid
                // change resizes the scroll area and repaints.
                if (value != _itemWidth)
                {
                    if (value < 1)
                        throw new ArgumentOutOfRangeException("ShowHour");
                    _itemWidth = value;
                    this.UpdateItemSize();
                }
            }
        }

        [DefaultValue(50)]
        [Category("RadioView")]
        public int ItemHeight
        {
            get
            {
                return _itemHeight;
            }
            set
            {
                // The same rules as ItemWidth apply, and the height handle drag feeds this setter.
                if (value != _itemHeight)
                {
                    if (value < 1)
                        throw new ArgumentOutOfRangeException("ShowHour");
                    _itemHeight = value;
                    this.UpdateItemSize();
                }
            }
        }

        [Category("RadioView")]
        [DefaultValue(24)]
        public int ViewHour
        {
            get
            {
                return _viewHour;
            }
            set
            {
                // The range 1 to 24 is checked before comparing with the current value, so an
                // out-of-range value always throws. A change resizes the scroll area but does not
                // refetch listings.
                if (value > 24 || value < 1)
                    throw new ArgumentOutOfRangeException("ShowHour");

                if (value != _viewHour)
                {
                    _viewHour = value;
                    this.UpdateItemSize();
                    if (this.ViewHourChanged != null)
                        this.ViewHourChanged(this, new EventArgs());
                }
            }
        }

        [ReadOnly(true)]
        [Category("RadioView")]
        [Browsable(false)]
        public DateTime ViewDateTime
        {
            get
            {
                return _viewDateTime;
            }
            set
            {
                // Listings are cleared only when the calendar day changes; changing only the hour
                // keeps them, since each fetch also covered the next and previous days. The stored
                // value is cut to the whole hour, so 07:45 becomes 07:00, and UpdateStations then
                // refetches whatever was cleared.
                if (_viewDateTime != value)
                {
                    if (_viewDateTime.Date != value.Date)
                    {
                        this.ClearRadioProgram();
                    }
                    _viewDateTime = value.Date.AddHours(value.Hour);
                    this.UpdateStations();
                    if (this.ViewDateTimeChanged != null)
                        this.ViewDateTimeChanged(this, new EventArgs());
                }
            }
        }

        [Browsable(false)]
        [ReadOnly(true)]
        [Category("RadioView")]
        public DateTime ViewDate
        {
            get
            {
                return _viewDateTime.Date;
            }
            set
            {
                // The date part comes from value and the hour from the current view, so a time in
                // value is ignored.
                this.ViewDateTime = value.Date.AddHours(this.ViewDateTime.Hour);
            }
        }

        [Browsable(false)]
        [DefaultValue(null)]
        public IRadioProgramGeter RadioProgramGeter
        {
            get
            {
                return _radioProgramGeter;
            }
            set
            {
                // A new getter clears every list and refetches through it. Station options are
                // looked up by the getter's type GUID, so each getter type reads its own
                // per-station argument.
                if (value != _radioProgramGeter)
                {
                    _radioProgramGeter = value;
                    this.ClearRadioProgram();
                    this.UpdateStations();
                    if (this.RadioProgramGeterChanged != null)
                        this.RadioProgramGeterChanged(this, new EventArgs());
                }
            }
        }


        /// <summary>
        /// Each of these events is raised by its matching setter, and only when the value actually
        /// changes.
        /// </summary>
        [Category("RadioView")]
        public event EventHandler SelctedStationChanged;

        [Category("RadioView")]
        public event EventHandler SelctedItemChanged;

        [Category("RadioView")]
        public event EventHandler SelctedScheduleChanged;

        [Category("RadioView")]
        public event EventHandler MouseStationChanged;

        [Category("RadioView")]
        public event EventHandler MouseItemChanged;

        [Category("RadioView")]
        public event EventHandler MouseScheduleChanged;

        [Category("RadioView")]
        public event EventHandler RadioProgramGeterChanged;

        [Category("RadioView")]
        public event EventHandler ViewDateTimeChanged;

        [Category("RadioView")]
        public event System.EventHandler ViewHourChanged;

        [Category("RadioView")]
        public event MouseEventHandler ViewMouseClick;

        [Category("RadioView")]
        public event MouseEventHandler ViewMouseDoubleClick;

        [DefaultValue(true)]
        [Category("RadioView")]
        public bool AutoUpdate
        {
            get
            {
                return _autoUpdate;
            }
            set
            {
                // Read only by the timer tick; the timer keeps running while this is false.
                if (value != _autoUpdate)
                {
                    _autoUpdate = value;
                }
            }
        }

        [DefaultValue(true)]
        [Category("RadioView")]
        public bool EnableSelectDateDialog
        {
            get
            {
                return _enableSelectDateDialog;
            }
            set
            {
                // This switch controls the corner cell's hover outline, opening the calendar on
                // click, and whether ViewMouseClick is raised.
                if (value != _enableSelectDateDialog)
                {
                    _enableSelectDateDialog = value;
                }
            }
        }

        [Browsable(false)]
        public BindingListEx<RadioStation> Stations
        {
            // There is no setter; the list object lasts as long as the control, so the handlers
            // attached in the constructor stay attached.
            get
            {
                return _stations;
            }
        }

        [Browsable(false)]
        public BindingListEx<RadioSchedule> Schedules
        {
            get
            {
                return _schedules;
            }
        }

        [Browsable(false)]
        public RadioStation SelectedStation
        {
            get
            {
                return _selectStation;
            }
            // No repaint follows, because no selected-station mark is drawn.
            set
            {
                if (value != _selectStation)
                {
                    _selectStation = value;
                    if (this.SelctedStationChanged != null)
                        this.SelctedStationChanged(this, new EventArgs());
                }
            }
        }

        [Browsable(false)]
        public RadioProgram SelectedItem
        {
            get
            {
                return _selectItem;
            }
            // A repaint follows because the selected program is drawn in highlight colours.
            set
            {
                if (value != _selectItem)
                {
                    _selectItem = value;
                    this.UpdateView();
                    if (this.SelctedItemChanged != null)
                        this.SelctedItemChanged(this, new EventArgs());
                }
            }
        }

        [Browsable(false)]
        public RadioSchedule SelectedSchedule
        {
            get
            {
                return _selectSchedule;
            }
            set
            {
                if (value != _selectSchedule)
                {
                    _selectSchedule = value;
                    this.UpdateView();
                    if (this.SelctedScheduleChanged != null)
                        this.SelctedScheduleChanged(this, new EventArgs());
                }
            }
        }

        [Browsable(false)]
        public int ViewBeginHour
        {
            get
            {
                // This is the first label in the time bar.
                return this.ViewDateTime.Hour;
            }
        }

        [Browsable(false)]
        public DayOfWeek ViewWeek
        {
            get
            {
                return this.ViewDateTime.DayOfWeek;
            }
        }

        [Browsable(false)]
        public RadioStation MouseStation
        {
            get
            {
                return _mouseStation;
            }
            // Written only by UpdateMouseItem.
            private set
            {
                if (value != _mouseStation)
                {
                    _mouseStation = value;
                    if (this.MouseStationChanged != null)
                        this.MouseStationChanged(this, new EventArgs());
                }
            }
        }

        [Browsable(false)]
        public RadioProgram MouseItem
        {
            get
            {
                return _mouseItem;
            }
            private set
            {
                if (value != _mouseItem)
                {
                    _mouseItem = value;
                    if (this.MouseItemChanged != null)
                        this.MouseItemChanged(this, new EventArgs());
                }
            }
        }

        [Browsable(false)]
        public RadioSchedule MouseSchedule
        {
            get
            {
                return _mouseSchedule;
            }
            private set
            {
                if (value != _mouseSchedule)
                {
                    _mouseSchedule = value;
                    if (this.MouseScheduleChanged != null)
                        this.MouseScheduleChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Each enumeration constructs new station instances, so filling Stations from it twice
        /// does not hit the duplicate-key check in the ItemAdded handler. Frequencies are in Hz, as
        /// ToString divides them for its kHz and MHz labels.
        /// </summary>
        public static IEnumerable<RadioStation> BeldevelRadioStation
        {
            get
            {
                yield return new RadioStation("ラジオ関西", RadioMode.AM, 558000, "RADIO-KANSAI", 558);
                yield return new RadioStation("TBSラジオ", RadioMode.AM, 954000, "TBS-RADIO", 54);
                yield return new RadioStation("ABCラジオ", RadioMode.AM, 1008000, "ABC-RADIO", 555);
                yield return new RadioStation("文化放送", RadioMode.AM, 1134000, "BUNCAHOUSOU", 55);
                yield return new RadioStation("KBS京都", RadioMode.AM, 1143000, "KBSKYOTO", 559);
                yield return new RadioStation("MBSラジオ", RadioMode.AM, 1179000, "MBS-RADIO", 556);
                yield return new RadioStation("ニッポン放送", RadioMode.AM, 1242000, "NIPPONHOUSOU", 56);
                yield return new RadioStation("ラジオ大阪", RadioMode.AM, 1314000, "RADIO-OSAKA", 557);
                yield return new RadioStation("ラジオ日本", RadioMode.AM, 1422000, "RADIO-NIPPON", 60);
                yield return new RadioStation("Inter-FM", RadioMode.FM, 76100000.0m, "INTERFM", 78);
                yield return new RadioStation("FM-COCOLO", RadioMode.FM, 76500000.0m, "COCOLO", 567);
                yield return new RadioStation("BayFM", RadioMode.FM, 78000000, "BAY-FM", 76);
                yield return new RadioStation("NACK5", RadioMode.FM, 79500000.0m, "NACK5", 75);
                yield return new RadioStation("TOKYO FM", RadioMode.FM, 80000000, "TFM", 58);
                yield return new RadioStation("FM802", RadioMode.FM, 80200000.0m, "FM802", 563);
                yield return new RadioStation("J-WAVE", RadioMode.FM, 81300000.0m, "JWAVE", 73);
                yield return new RadioStation("FMヨコハマ", RadioMode.FM, 84700000.0m, "FMYOKOHAMA", 68);
                yield return new RadioStation("FM-OOSAKA", RadioMode.FM, 85100000.0m, "OOSAKA", 554);
                yield return new RadioStation("α-STATION", RadioMode.FM, 89400000.0m, "ALPHA", 565);
                yield return new RadioStation("Kiss-FM KOBE", RadioMode.FM, 89900000.0m, "Kiss-fm", 566);
            }
        }

        public static IEnumerable<RadioStation> MyRadioStation
        {
            get
            {
                // Entries without a listing ID pass an empty string. The entry built with the
                // visibility constructor starts hidden and gets no option entries.
                yield return new RadioStation("NHK第1", RadioMode.AM, 594000, "", 51);
                yield return new RadioStation("NHK第2", RadioMode.AM, 693000, "", 52);
                yield return new RadioStation("AFN", RadioMode.AM, 810000, false);
                yield return new RadioStation("TBSラジオ", RadioMode.AM, 954000, "TBS-RADIO", 54);
                yield return new RadioStation("文化放送", RadioMode.AM, 1134000, "BUNCAHOUSOU", 55);
                yield return new RadioStation("ニッポン放送", RadioMode.AM, 1242000, "NIPPONHOUSOU", 56);
                yield return new RadioStation("ラジオ日本", RadioMode.AM, 1422000, "RADIO-NIPPON", 60);
                yield return new RadioStation("Inter-FM", RadioMode.FM, 76100000.0m, "INTERFM", 78);
                yield return new RadioStation("放送大学", RadioMode.FM, 77100000.0m, "", 63);
                yield return new RadioStation("BayFM", RadioMode.FM, 78000000, "BAY-FM", 76);
                yield return new RadioStation("NACK5", RadioMode.FM, 79500000.0m, "NACK5", 75);
                yield return new RadioStation("TOKYO FM", RadioMode.FM, 80000000, "TFM", 58);
                yield return new RadioStation("J-WAVE", RadioMode.FM, 81300000.0m, "JWAVE", 73);
                yield return new RadioStation("NHK-FM", RadioMode.FM, 82500000.0m, "", 53);
                yield return new RadioStation("FMヨコハマ", RadioMode.FM, 84700000.0m, "FMYOKOHAMA", 68);
            }
        }

        #endregion Public

        #region PrintDocument

        private class MyPrintDocument : PrintDocument
        {
            /// <summary>
            /// Index among visible stations of the first column on the next page; printPage
            /// advances it by the columns that fit.
            /// </summary>
            public int PrintCount { get; set; }

            public MyPrintDocument()
            {
                PrintCount = 0;
            }
        }

        #endregion PrintDocument

        /// <summary>
        /// Unknown is 0, the default for a new station or schedule.
        /// </summary>
        public enum RadioMode : uint
        {
            Unknown,
            AM,
            FM,
            TV
        }

        /// <summary>
        /// Setters raise PropertyChanged only on a real change. Begin also announces DayOfWeek and
        /// End, and Time announces End, because those values are derived from them.
        /// </summary>
        public class RadioSchedule : INotifyPropertyChanged
        {
            private string _title;
            private RadioMode _mode;
            private decimal _freq;
            private Color _color;
            private DateTime _begin;
            private TimeSpan _time;

            public string Title
            {
                get
                {
                    return _title;
                }
                set
                {
                    if (_title != value)
                    {
                        _title = value;
                        OnPropertyChanged("Title");
                    }
                }
            }

            public RadioMode Mode
            {
                get
                {
                    return _mode;
                }
                set
                {
                    if (_mode != value)
                    {
                        _mode = value;
                        OnPropertyChanged("Mode");
                    }
                }
            }

            public decimal Freq
            {
                get
                {
                    return _freq;
                }
                set
                {
                    if (_freq != value)
                    {
                        _freq = value;
                        OnPropertyChanged("Freq");
                    }
                }
            }

            public DateTime Begin
            {
                get
                {
                    return _begin;
                }
                set
                {
                    if (_begin != value)
                    {
                        _begin = value;
                        OnPropertyChanged("Begin");
                        OnPropertyChanged("DayOfWeek");
                        OnPropertyChanged("End");
                    }
                }
            }

            public TimeSpan Time
            {
                get
                {
                    return _time;
                }
                set
                {
                    if (_time != value)
                    {
                        _time = value;
                        OnPropertyChanged("Time");
                        OnPropertyChanged("End");
                    }
                }
            }

            public DateTime End
            {
                get
                {
                    return this.Begin + this.Time;
                }
            }

            public DayOfWeek DayOfWeek
            {
                get
                {
                    return this.Begin.DayOfWeek;
                }
            }

            public Color Color
            {
                get
                {
                    return _color;
                }
                set
                {
                    if (_color != value)
                    {
                        _color = value;
                        OnPropertyChanged("Color");
                    }
                }
            }

            public object Tag { get; set; }

            public RadioSchedule(DateTime begin, TimeSpan span)
            {
                // A negative span throws before any field is set. Colour starts as red, and in the
                // first two constructors Mode stays Unknown and Freq 0, so such schedules go to
                // the time-bar column unless a visible station has that same mode and frequency.
                if (span.TotalMilliseconds < 0)
                    throw new ArgumentOutOfRangeException("span");

                this.Color = Color.Red;
                this.Begin = begin;
                this.Time = span;
            }

            public RadioSchedule(string title, DateTime begin, TimeSpan span)
            {
                if (span.TotalMilliseconds < 0)
                    throw new ArgumentOutOfRangeException("span");

                this.Color = Color.Red;
                this.Title = title;
                this.Begin = begin;
                this.Time = span;
            }

            public RadioSchedule(string title, RadioMode mode, decimal freq, DateTime begin, TimeSpan span)
            {
                if (span.TotalMilliseconds < 0)
                    throw new ArgumentOutOfRangeException("span");

                this.Color = Color.Red;
                this.Title = title;
                this.Begin = begin;
                this.Time = span;
                this.Mode = mode;
                this.Freq = freq;
            }

            public override string ToString()
            {
                // An empty title is replaced by fixed placeholder text.
                return String.Format("{0}:{1}～{2}", string.IsNullOrEmpty(this.Title) ? "タイトル無し" : this.Title, this.Begin, this.End);
            }

            #region PropertyChanged

            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string name)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }

            #endregion PropertyChanged
        }

        public delegate void RadioStationOptionChangedEventHandler(object sender, RadioStationOptionChangedEventArgs e);
        public class RadioStationOptionChangedEventArgs : EventArgs
        {
            public Guid GeterGuid { get; private set; }

            public RadioStationOptionChangedEventArgs(Guid guid)
            {
                this.GeterGuid = guid;
            }
        }

        /// <summary>
        /// Maps getter type GUIDs to per-station argument strings. Station points back to the owner
        /// so Option_DictionaryChanged can find which station to refetch.
        /// </summary>
        public class RadioStationOption : HookDictionary<Guid, string>
        {
            public RadioStation Station { get; private set; }

            public RadioStationOption(RadioStation station)
            {
                if (station == null)
                    throw new ArgumentNullException("station");
                this.Station = station;
            }

            public string this[IRadioProgramGeter key]
            {
                get
                {
                    // Only the getter's type matters for the key, not the instance.
                    if (key == null)
                        throw new ArgumentNullException("key");
                    return this[key.GetType().GUID];
                }
                set
                {
                    this[key.GetType().GUID] = value;
                }
            }

            public override string this[Guid key]
            {
                get
                {
                    // A missing key returns null instead of throwing, so a station without an
                    // entry hands null as the argument to the getter.
                    if (!ContainsKey(key))
                        return null;
                    return base[key];
                }
                set
                {
                    base[key] = value;
                }
            }

            public bool Remove(IRadioProgramGeter key)
            {
                if (key == null)
                    throw new ArgumentNullException("key");
                return this.OnRemove(key.GetType().GUID);
            }
        }

        /// <summary>
        /// Dictionary keys and the == comparisons in the view use reference identity, since this
        /// class overrides neither Equals nor GetHashCode.
        /// </summary>
        public class RadioStation : INotifyPropertyChanged
        {
            private string _title;
            private RadioMode _mode;
            private decimal _freq;

            private bool _visible = true;

            public string Title
            {
                get
                {
                    return _title;
                }
                set
                {
                    if (_title != value)
                    {
                        _title = value;
                        OnPropertyChanged("Title");
                    }
                }
            }

            public RadioMode Mode
            {
                get
                {
                    return _mode;
                }
                set
                {
                    if (_mode != value)
                    {
                        _mode = value;
                        OnPropertyChanged("Mode");
                    }
                }
            }

            public decimal Freq
            {
                get
                {
                    return _freq;
                }
                set
                {
                    if (_freq != value)
                    {
                        _freq = value;
                        OnPropertyChanged("Freq");
                    }
                }
            }

            public bool Visible
            {
                get
                {
                    return _visible;
                }
                set
                {
                    if (_visible != value)
                    {
                        _visible = value;
                        OnPropertyChanged("Visible");
                    }
                }
            }

            public RadioStationOption Option { get; private set; }

            public object Tag { get; set; }

            public RadioStation()
            {
                // Every station owns its option dictionary from construction, so Option is never
                // null for the subscriptions in the view.
                this.Option = new RadioStationOption(this);
            }

            public RadioStation(string title)
                : this()
            {
                this.Title = title;
            }

            public RadioStation(string title, RadioMode mode, decimal freq)
                : this(title)
            {
                this.Freq = freq;
                this.Mode = mode;
            }

            public RadioStation(string title, RadioMode mode, decimal freq, bool visible)
                : this(title, mode, freq)
            {
                this.Visible = visible;
            }

            internal RadioStation(string title, RadioMode mode, decimal freq, string beldevelID, int nikkanID) : this(title, mode, freq)
            {
                // The numeric ID is padded to at least four digits, so 54 becomes "0054".
                this.Option[typeof(NikkanSportsProgramGeterPlugin).GUID] = nikkanID.ToString("0000");
                this.Option[typeof(BeldevelProgramGeterPlugin).GUID] = beldevelID;
                this.Option[typeof(BeldevelMusicProgramGeterPlugin).GUID] = beldevelID;
            }

            public override string ToString()
            {
                // The label depends on the mode: 1134000 AM reads "1134kHz:", 80000000 FM reads
                // "80MHz:", and TV shows the raw value as a channel. A frequency of 0 or less
                // gives "?:" followed by the title.
                if (this.Freq > 0)
                {
                    switch (this.Mode)
                    {
                        case RadioMode.AM:
                            return string.Format("{0}kHz:{1}", this.Freq / 1000, this.Title);
                        case RadioMode.FM:
                            return string.Format("{0}MHz:{1}", this.Freq / 1000000, this.Title);
                        case RadioMode.TV:
                            return string.Format("{0}Ch:{1}", this.Freq, this.Title);
                        default:
                            return string.Format("{0}:{1}", this.Freq, this.Title);
                    }
                }
                return string.Format("?:{0}", this.Title);
            }


            #region PropertyChanged

            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string name)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }

            #endregion PropertyChanged
        }
    } // RadioView

} // Namespace
