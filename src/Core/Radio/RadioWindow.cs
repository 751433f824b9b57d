/*
 * Hosts a RadioView program grid and wires the window's menus, context menu and status bar to it.
 * A bound list of mode entries, each pairing a label with a program getter, decides which getter
 * the view can switch to. The list's change handler keeps the view on a listed getter while
 * entries exist, and the index and Guid properties read or set the view's getter by searching that
 * list. View events refresh the date, mode and program-under-mouse labels. The context menu is
 * rebuilt on each opening from the selected item, the stations and the mode list, and station
 * options are edited through the current getter's own dialog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

namespace DorteRa.Core.Radio
{
    public partial class RadioWindow : Form
    {
        /// <summary>
        /// Selects what radioView1_ViewMouseDoubleClick runs: nothing, opening the selected item's
        /// page, copying its title, or editing the selected station's option with the current
        /// getter.
        /// </summary>
        public enum EnumDoubleClickAction
        {
            Non,
            PageOpen,
            TitleCopy,
            GeterOption,
        }
        

        /// <summary>
        /// One entry of the mode submenu: the label shown in the context menu and the getter the
        /// view switches to when it is clicked. Both are checked on construction, so menu building
        /// and index lookup never meet an empty label or a null Getter.
        /// </summary>
        public class RadioViewModeMenuItem
        {
            private string _text;
            private IRadioProgramGeter _getter;
            

            /// <summary>
            /// The setter rejects null or empty with ArgumentNullException, so every entry has text
            /// to add as a menu item.
            /// </summary>
            public string Text
            {
                get { return _text; }
                set
                { 
                    if( string.IsNullOrEmpty( value ) )
                    {
                        throw new ArgumentNullException( "Text" );
                    }
                    _text = value;
                }
            }

            public IRadioProgramGeter Getter
            {
                get { return _getter; }
                // Private setter: the getter is fixed once constructed, so an entry keeps matching
                // the same view getter by reference.
                private set
                {
                    if( value == null )
                    {
                        throw new ArgumentNullException( "Geter" );
                    }
                    _getter = value;
                }
            }

            /// <summary>
            /// The null check must come before GetType() is called on the argument; if the plugin
            /// title is null or empty, the Text setter throws instead.
            /// </summary>
            public RadioViewModeMenuItem( IRadioProgramGeter geter )
            {
                if( geter == null ) { throw new ArgumentNullException( "geter" ); }
                Text = PluginAttribute.GetPluginTitle( geter.GetType() );
                Getter = geter;
            }
            
            public RadioViewModeMenuItem( string text, IRadioProgramGeter geter )
            {
                if( string.IsNullOrEmpty( text ) ) { throw new ArgumentNullException( "text" ); }
                if( geter == null ) { throw new ArgumentNullException( "geter" ); }
                Text = text;
                Getter = geter;
            }
        }

        /// <summary>
        /// Backing list for the mode entries; its ListChanged event is hooked in the constructor so
        /// adds and removals keep the view's getter in step.
        /// </summary>
        private BindingList<RadioViewModeMenuItem> _radioViewModeMenuItems = new BindingList<RadioViewModeMenuItem>();

        /// <summary>
        /// RadioView
        /// </summary>
        public RadioView RadioView
        {
            // Exposes the hosted view so callers can reach its own settings and data directly.
            get { return radioView1; }
        }

        /// <summary>
        /// ダブルクリック動作
        /// </summary>
        [DefaultValue( EnumDoubleClickAction.Non )]
        public EnumDoubleClickAction DoubleClickAction { get; set; }

        /// <summary>
        /// 表示(RadioModeメニュー)個数
        /// </summary>
        public BindingList<RadioViewModeMenuItem> RadioViewModeMenuItems
        {
            get { return _radioViewModeMenuItems; }
        }

        /// <summary>
        /// 表示メニューのIndex
        /// </summary>
        public int SelectedRadioViewModeMenuItemIndex
        {
            // Linear search comparing the view's getter with each entry's Getter by reference;
            // returns the first match, or -1 when the view has no getter or it is not listed.
            // Example: entries [A, B] with view getter B gives 1.
            get
            {
                for( int i = 0 ; RadioViewModeMenuItems.Count != i ; i++ )
                {
                    if( radioView1.RadioProgramGeter == RadioViewModeMenuItems[i].Getter )
                    {
                        return i;
                    }
                }
                return -1;
            }

            set
            {
                // Any negative value clears the view's getter, mirroring the -1 the getter returns
                // for no match.
                if( value < 0 )
                {
                    radioView1.RadioProgramGeter = null;
                    return;
                }

                // Values past the end throw rather than being clamped, e.g. 2 with only two
                // entries.
                if( value >= this.RadioViewModeMenuItems.Count )
                {
                    throw new ArgumentOutOfRangeException( "SelectedRadioViewModeMenuItemIndex" );
                }
                radioView1.RadioProgramGeter = RadioViewModeMenuItems[value].Getter;
            }
        }

        /// <summary>
        /// 表示メニューのGuid
        /// </summary>
        public Guid SelectedRadioViewModeMenuItemGuid
        {
            // Uses the GUID of the current getter's runtime type, or Guid.Empty when the view has
            // none.
            get
            {
                if( radioView1.RadioProgramGeter != null )
                {
                    return radioView1.RadioProgramGeter.GetType().GUID;
                }
                return Guid.Empty;
            }

            set
            {
                // Takes the first entry whose getter type has this GUID, so entries holding
                // getters of the same type cannot be told apart here. With no match, including
                // Guid.Empty, the view's getter is cleared.
                foreach( RadioViewModeMenuItem item in RadioViewModeMenuItems )
                {
                    if( item.Getter.GetType().GUID == value )
                    {
                        radioView1.RadioProgramGeter = item.Getter;
                        return;
                    }
                }
                radioView1.RadioProgramGeter = null;
            }
        }



        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RadioWindow()
        {
            // Double click opens the related page unless a caller changes this afterwards.
            this.DoubleClickAction = EnumDoubleClickAction.PageOpen;
            // The handler dereferences radioView1, which exists only after InitializeComponent;
            // the list is still empty here, so no event can fire before the view is created.
            this._radioViewModeMenuItems.ListChanged += new System.ComponentModel.ListChangedEventHandler( _radioViewModeMenuItems_ListChanged );
            InitializeComponent();
        }

        /// <summary>
        /// ロード
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioWindow_Load( object sender, EventArgs e )
        {
            // Both handlers ignore their arguments, so passing null fills the date and mode labels
            // from the view's current state when the form loads.
            radioView1_ViewDateTimeChanged( null, null );
            radioView1_RadioProgramGeterChanged( null, null );
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        private void OnDispose( bool disposing )
        {
            // Runs from Dispose before components and the base form are disposed; Clear raises a
            // Reset change, whose handler sets the index to -1 and so clears the view's getter.
            if( disposing )
            {
                _radioViewModeMenuItems.Clear();
            }
        }

        /// <summary>
        /// 表示メニュー変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _radioViewModeMenuItems_ListChanged( object sender, System.ComponentModel.ListChangedEventArgs e )
        {
            // Keeps the view on a listed getter while any entry exists. On Reset or delete, an
            // empty list clears the getter, and a list that no longer contains the current getter
            // falls back to entry 0. Example: removing selected B from [A, B] makes the index -1,
            // so the view switches to A. Other change types leave the getter alone.
            switch( e.ListChangedType )
            {
            case ListChangedType.Reset:
            case ListChangedType.ItemDeleted:
                if( this.RadioViewModeMenuItems.Count == 0 )
                {
                    this.SelectedRadioViewModeMenuItemIndex = -1;
                }
                else
                {
                    if( this.SelectedRadioViewModeMenuItemIndex < 0 )
                    {
                        // Sets the getter directly, with the same effect as assigning index 0.
                        radioView1.RadioProgramGeter = _radioViewModeMenuItems[0].Getter;
                    }
                }
                break;

            case ListChangedType.ItemAdded:
                // Only the first addition selects an entry; later additions keep whatever getter
                // the view already uses.
                if( this.RadioViewModeMenuItems.Count == 1 )
                {
                    this.SelectedRadioViewModeMenuItemIndex = 0;
                }
                break;
            }
        }

        /// <summary>
        /// 番組表更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioView1_RadioProgramGeterChanged( object sender, EventArgs e )
        {
            // The label is the plugin title of the getter's runtime type followed by 表, so a title
            // X番組 shows as X番組表.
            if( radioView1.RadioProgramGeter != null )
            {
                toolStripStatusLabel_Mode.Text = PluginAttribute.GetPluginTitle( radioView1.RadioProgramGeter.GetType() ) + "表";
            }
            else
            {
                toolStripStatusLabel_Mode.Text = "番組表無し";
            }
        }

        /// <summary>
        /// 表示番組表ダブルクリック時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioView1_ViewMouseDoubleClick( object sender, MouseEventArgs e )
        {
            switch( DoubleClickAction )
            {
            case EnumDoubleClickAction.Non:
                break;
            case EnumDoubleClickAction.PageOpen:
                toolStripMenuItem_Page_Click( null, null );
                break;
            case EnumDoubleClickAction.TitleCopy:
                toolStripMenuItem_TitleCopy_Click( null, null );
                break;
            // Only this action needs a selected station, because ShowGeterOption throws on a null
            // station.
            case EnumDoubleClickAction.GeterOption:
                if( radioView1.SelectedStation != null )
                {
                    ShowGeterOption( radioView1.SelectedStation );
                }
                break;
            }
        }
        
        /// <summary>
        /// マウスカーソル下アイテム更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioView1_MouseItemChanged( object sender, EventArgs e )
        {
            // Both events refresh the same status label, so the item handler reuses the schedule
            // handler.
            radioView1_MouseScheduleChanged( sender, e );
        }

        /// <summary>
        /// マウスカーソル下番組更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioView1_MouseScheduleChanged( object sender, EventArgs e )
        {
            // A schedule under the cursor takes precedence over an item; with neither, the label
            // is emptied.
            if( radioView1.MouseSchedule != null )
            {
                toolStripStatusLabel_ProgramName.Text = radioView1.MouseSchedule.Title;
            }
            else if( radioView1.MouseItem != null )
            {
                toolStripStatusLabel_ProgramName.Text = radioView1.MouseItem.Title;
            }
            else
            {
                toolStripStatusLabel_ProgramName.Text = null;
            }
        }

        /// <summary>
        /// 更新日時更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioView1_ViewDateTimeChanged( object sender, EventArgs e )
        {
            // Year, then two-digit month and day, in the same form as the designer's placeholder
            // text.
            toolStripStatusLabel_ShowDate.Text = radioView1.ViewDateTime.ToString( "yyyy年MM月dd日" );
        }

        /// <summary>
        /// 印刷
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem_Print_Click( object sender, EventArgs e )
        {
            // GetPrintDocument is called per click; the document and dialog are disposed after the
            // dialog closes, whether or not printing ran.
            PrintDialog printDialog = new PrintDialog();
            printDialog.Document = radioView1.GetPrintDocument();
            if( printDialog.ShowDialog() == DialogResult.OK )
            {
                printDialog.Document.Print();
            }
            printDialog.Document.Dispose();
            printDialog.Dispose();
        }

        /// <summary>
        /// 印刷プレビュー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem_PrintPreview_Click( object sender, EventArgs e )
        {
            // The preview opens over the window's own bounds and is modal to it; its document is
            // disposed once the dialog returns.
            PrintPreviewDialog printPreviewDialog = new PrintPreviewDialog();
            printPreviewDialog.Document = radioView1.GetPrintDocument();
            printPreviewDialog.Bounds = this.Bounds;
            printPreviewDialog.ShowDialog( this );
            printPreviewDialog.Document.Dispose();
            printPreviewDialog.Dispose();
        }

        /// <summary>
        /// 終了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem_Close_Click( object sender, EventArgs e )
        {
            this.Close();
        }


        /// <summary>
        /// 表示局の編集
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem_Edit_Click( object sender, EventArgs e )
        {
        }

        /// <summary>
        /// コンテキストメニュー表示前
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contextMenuStrip1_Opening( object sender, System.ComponentModel.CancelEventArgs e )
        {
            // Each page or copy item is enabled only when the selected item has the field its
            // click handler uses, matching those handlers' own empty checks; the
            // title-and-personality item depends on Title alone.
            if( radioView1.SelectedItem != null )
            {
                toolStripMenuItem_Page.Enabled = !string.IsNullOrEmpty( radioView1.SelectedItem.URL );
                toolStripMenuItem_TitleCopy.Enabled = !string.IsNullOrEmpty( radioView1.SelectedItem.Title );
                toolStripMenuItem_PersonalityCopy.Enabled = !string.IsNullOrEmpty( radioView1.SelectedItem.Personality );
                toolStripMenuItem_CommentCopy.Enabled = !string.IsNullOrEmpty( radioView1.SelectedItem.Comment );
                // The click handler copies the title, with the personality if there is one.
                toolStripMenuItem_TitlePersonalityCopy.Enabled = !string.IsNullOrEmpty( radioView1.SelectedItem.Title );
                toolStripMenuItem_GenreCopy.Enabled = !string.IsNullOrEmpty( radioView1.SelectedItem.Genre );
            }
            else
            {
                toolStripMenuItem_Page.Enabled = false;
                toolStripMenuItem_TitleCopy.Enabled = false;
                toolStripMenuItem_PersonalityCopy.Enabled = false;
                toolStripMenuItem_CommentCopy.Enabled = false;
                toolStripMenuItem_GenreCopy.Enabled = false;
                toolStripMenuItem_TitlePersonalityCopy.Enabled = false;
            }

            // Option editing needs both stations to list and a current getter, since each option
            // is stored under the getter.
            toolStripMenuItem_GeterOption.Enabled = radioView1.Stations.Count > 0 && radioView1.RadioProgramGeter != null;

            // Both submenus are cleared and refilled on every opening so they follow the current
            // stations and mode entries; each new item keeps its station or entry in Tag for the
            // click handler to read back.
            toolStripMenuItem_GeterOption.DropDownItems.Clear();
            foreach( RadioView.RadioStation station in radioView1.Stations )
            {
                ToolStripItem item =  toolStripMenuItem_GeterOption.DropDownItems.Add( station.Title );
                item.Tag = station;
                item.Click += new EventHandler( toolStripMenuItem_GeterOption_DropDownItem_Click );
            }
            
            // Clearing acts on the selected station only and does not depend on a getter being
            // set.
            toolStripMenuItem_GeterOption_Clear.Enabled = radioView1.SelectedStation != null;

            this.toolStripMenuItem_Mode.DropDownItems.Clear();
            this.toolStripMenuItem_Mode.Enabled = RadioViewModeMenuItems.Count > 0;
            foreach( RadioViewModeMenuItem item in RadioViewModeMenuItems )
            {
                // The cast below relies on the drop-down creating a ToolStripMenuItem for plain
                // text; the check mark marks the entry whose getter the view uses, compared by
                // reference.
                ToolStripItem menuItem = toolStripMenuItem_Mode.DropDownItems.Add( item.Text );
                menuItem.Tag = item;
                menuItem.Click += new EventHandler( toolStripMenuItem_Mode_DropDownItem_Click );
                ( ( ToolStripMenuItem )menuItem ).Checked = ( radioView1.RadioProgramGeter == item.Getter );
            }
        }

        /// <summary>
        /// 番組表モードをクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void toolStripMenuItem_Mode_DropDownItem_Click( object sender, EventArgs e )
        {
            // Tag holds the RadioViewModeMenuItem stored when the context menu opened.
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            radioView1.RadioProgramGeter = ( (RadioViewModeMenuItem)item.Tag ).Getter;
        }

        /// <summary>
        /// ページを開く
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem_Page_Click( object sender, EventArgs e )
        {
            try
            {
                // Only absolute http or https URLs are passed on to Process.Start; relative,
                // malformed or other-scheme URLs are ignored without a message, while any
                // exception, from Process.Start or elsewhere in the block, is shown in an error
                // box.
                if( radioView1.SelectedItem != null )
                {
                    Uri uri;
                    if( !string.IsNullOrEmpty( radioView1.SelectedItem.URL )
                        && Uri.TryCreate( radioView1.SelectedItem.URL, UriKind.Absolute, out uri )
                        && ( uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps ) )
                    {
                        System.Diagnostics.Process.Start( uri.AbsoluteUri );
                    }
                }
            }
            catch( Exception ex )
            {
				MessageBox.Show( ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
        }

        /// <summary>
        /// タイトルをコピー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem_TitleCopy_Click( object sender, EventArgs e )
        {
            // Each copy handler skips a null or empty value, since Clipboard.SetText throws on
            // either.
            if( radioView1.SelectedItem != null )
            {
                if( !string.IsNullOrEmpty( radioView1.SelectedItem.Title ) )
                {
                    Clipboard.SetText( radioView1.SelectedItem.Title );
                }
            }
        }

        /// <summary>
        /// パーソナリティをコピー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem_PersonalityCopy_Click( object sender, EventArgs e )
        {
            if( radioView1.SelectedItem != null )
            {
                if( !string.IsNullOrEmpty( radioView1.SelectedItem.Personality ) )
                {
                    Clipboard.SetText( radioView1.SelectedItem.Personality );
                }
            }
        }


        /// <summary>
        /// 番組とパーソナリティをコピー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem_TitlePersonalityCopy_Click( object sender, EventArgs e )
        {
            if( radioView1.SelectedItem != null )
            {
                if( !string.IsNullOrEmpty( radioView1.SelectedItem.Title ) )
                {
                    // Example: Title A with Personality B copies A:B; with no personality only A
                    // is copied.
                    StringBuilder sb = new StringBuilder();
                    sb.Append( radioView1.SelectedItem.Title );
                    if( !string.IsNullOrEmpty( radioView1.SelectedItem.Personality ) )
                    {
                        sb.Append( ":" );
                        sb.Append( radioView1.SelectedItem.Personality );
                    }
                    Clipboard.SetText( sb.ToString() );
                }
            }
        }
        /// <summary>
        /// ジャンルをコピー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem_GenreCopy_Click( object sender, EventArgs e )
        {
            if( radioView1.SelectedItem != null )
            {
                if( !string.IsNullOrEmpty( radioView1.SelectedItem.Genre ) )
                {
                    Clipboard.SetText( radioView1.SelectedItem.Genre );
                }
            }
        }
        /// <summary>
        /// コメントのコピー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem_CommentCopy_Click( object sender, EventArgs e )
        {
            if( radioView1.SelectedItem != null )
            {
                if( !string.IsNullOrEmpty( radioView1.SelectedItem.Comment ) )
                {
                    Clipboard.SetText( radioView1.SelectedItem.Comment );
                }
            }
        }

        /// <summary>
        /// この局の番組データ再取得
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem_SelectStationRefresh_Click( object sender, EventArgs e )
        {
            // Reloads the selected station only; the all-stations command calls the parameterless
            // overload.
            if( radioView1.SelectedStation != null )
            {
                radioView1.UpdateProgramData( radioView1.SelectedStation );
            }
        }

        /// <summary>
        /// すべての局の番組データ再取得
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem_Refresh_Click( object sender, EventArgs e )
        {
            radioView1.UpdateProgramData();
        }

        /// <summary>
        /// カレンダー表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem_SelectDate_Click( object sender, EventArgs e )
        {
            this.radioView1.ShowCalendar();
        }

        /// <summary>
        /// ユーザー番組表編集
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem_GeterOption_DropDownItem_Click( object sender, EventArgs e )
        {
            // Tag is the station captured when the menu was built, which need not be the selected
            // station.
            RadioView.RadioStation station = (RadioView.RadioStation)( (ToolStripMenuItem)sender).Tag;
            ShowGeterOption( station );
        }

        /// <summary>
        /// ユーザー番組表編集をクリア
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem_GeterOption_Clear_Click( object sender, EventArgs e )
        {
            if( radioView1.SelectedStation != null )
            {
                // Clears the station's whole Option collection, whereas ShowGeterOption removes
                // only the current getter's entry.
                radioView1.SelectedStation.Option.Clear();
            }
        }

        /// <summary>
        /// Reads the station's option stored under the current getter and passes it by ref to that
        /// getter's edit dialog. On OK a non-empty result is stored under the getter and an empty
        /// one removes the entry; any other result leaves the option unchanged, and without a
        /// getter nothing happens.
        /// </summary>
        private void ShowGeterOption( RadioView.RadioStation station )
        {
            if( station == null ) { throw new ArgumentNullException( "station" ); }
            IRadioProgramGeter geter = this.radioView1.RadioProgramGeter;
            if( geter != null && station != null )
            {
                String option = station.Option[geter];
                if( DialogResult.OK == geter.EditRadioStation( this, ref option ) )
                {
                    if( !string.IsNullOrEmpty( option ) )
                    {
                        station.Option[geter] = option;
                    }
                    else
                    {
                        station.Option.Remove( geter );
                    }
                }
            }
        }

    }
}
