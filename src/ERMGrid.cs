/*
 * Extends GridView with a toolbar menu, an optional row-number column, an optional checkbox column
 * for multi-selection, and client-side row clicks. The DataBind overloads store TotalRecords in
 * view state, and PageCount is derived from it rather than from the bound rows, so the caller can
 * supply one page of data at a time. During rendering, PrepareControlHierarchy adds the extra
 * cells and the menu tables, and a startup script registers the grid with the client library
 * served by ResHandler. Postbacks arrive in RaisePostBackEvent as string commands that raise the
 * grid's own events, while LoadPostData turns the posted checkbox fields into SelectedRowIndexs
 * and SelectedKeys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.HtmlControls;
using System.Collections;

namespace RentaVan.Web.Controls
{
    /// <summary>
    /// Implements IPostBackDataHandler so checkbox values are read on postback, and
    /// IPostBackEventHandler so toolbar, row and page commands posted with this control's UniqueID
    /// reach RaisePostBackEvent.
    /// </summary>
    public class ERMGrid : GridView, INamingContainer, IPostBackEventHandler,IPostBackDataHandler
    {
        /// <summary>
        /// Display options for the toolbar built by CreateMenu. The Visible flags decide which
        /// cells each menu table gets, and Position decides whether a menu goes above the grid
        /// table, below it, or both.
        /// </summary>
        public class GridPagingMenu
        {
            public enum Positions { Top, Bottom,Both }            
            /// <summary>
            /// Sets the same values the DefaultValue attributes declare, so a menu declared without
            /// attributes shows every part at the top.
            /// </summary>
            public GridPagingMenu()
            {
                Position = Positions.Top;
                Visible = true;
                VisibleTotalRecords = true;
                VisibleRefresh = true;
                VisibleAdd = true;
                VisibleDelete = true;
                VisibleNavigator = true;                
            }
            [DefaultValue(true)]
            public bool Visible { get; set; }                        
            [DefaultValue(Positions.Top)]
            public Positions Position { get; set; }      
            [DefaultValue(true)]
            public bool VisibleTotalRecords { get; set; }
            [DefaultValue(true)]
            public bool VisibleRefresh { get; set; }
            [DefaultValue(true)]
            public bool VisibleAdd { get; set; }
            [DefaultValue(true)]
            public bool VisibleDelete { get; set; }
            [DefaultValue(true)]
            public bool VisibleNavigator { get; set; }            
            public string CssClass { get; set; }
        } //end GridPagingMenu

        #region GridStyles
        /// <summary>
        /// Chooses the CSS class set applied in Render; Gray maps to the same unsuffixed classes
        /// used when no case matches.
        /// </summary>
        public enum GridStyles { Modern, SkyBlue, DHXBlue,Gray,DXR }
        [Browsable(true)]
        public GridStyles GridStyle { get; set; }
        #endregion

        #region SelectedKeys
        /// <summary>
        /// Data key values of the checked rows, kept in view state so selections made on other
        /// pages survive; LoadPostData adds or removes only the keys of the rows currently shown.
        /// </summary>
        [Browsable(false)]
        public List<object> SelectedKeys
        {
            get
            {
                // A missing or empty list is replaced by a new list stored back in view state, so
                // callers can add to or clear the returned list and the change persists.
                List<object> keys = ViewState["SelectedKeys"] as List<object>;
                if (Utilities.IsEmptyList(keys))
                    ViewState["SelectedKeys"] = keys = new List<object>();
                return keys;
            }
            set { ViewState["SelectedKeys"] = value; }
        }
        #endregion

        #region SelectedRowIndexs
        /// <summary>
        /// Row indexes on the current page whose checkboxes were posted. LoadPostData rebuilds it
        /// on each postback, and PrepareControlHierarchy uses it for checkbox state only when data
        /// keys or selected keys are missing.
        /// </summary>
        [Browsable(false)]
        public List<int> SelectedRowIndexs
        {
            get
            {
                List<int> indexs = ViewState["Selected"] as List<int>;
                if (Utilities.IsEmptyList(indexs))
                    ViewState["Selected"] =indexs= new List<int>();
                return indexs;
            }
            private set { ViewState["Selected"] = value; }
        }
        #endregion


        #region EnableMultiSelect
        /// <summary>
        /// get or set value incidate to display or not to display  multiple selection checkbox column
        /// </summary>
        /// <remarks>
        /// the multiple selection checkbox column if existed is first column and is formated  
        /// automatically by grid. so you may not want to declare it in Columns collection.
        /// </remarks>
        public bool EnableMultiSelect { get; set; }
        #endregion


        #region ShowRecordIndex
        /// <summary>
        /// get or set value to indicate being display sequential row index column.
        /// </summary>
        /// <remarks>
        /// the sequential row index column if existed is placed before the declared columns and is formated
        /// automatically by grid.
        /// </remarks>
        public bool ShowRecordIndex { get; set; }
        #endregion


        #region EnableRowHover
        /// <summary>
        /// Sent to the client registration script as its fifth argument.
        /// </summary>
        [DefaultValue(false)]
        public bool EnableRowHover { get; set; }
        #endregion
 

        #region EnableRowClick
        /// <summary>
        /// get or set value to indicate the clicking on row will call 
        /// client script causes postback every time on that control.
        /// </summary>
        public bool EnableRowClick { get; set; }
        #endregion

        #region Menu
        /// <summary>
        /// get or set the object providing info about the display option for menu
        /// </summary>
        [Category("Appearance")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridPagingMenu Menu { get; set; }
        #endregion


        #region TotalRecords
        /// <summary>
        /// get or set the total number of records for the grid
        /// </summary>
        [Browsable(false)]        
        public int TotalRecords { get { return (int)(ViewState["TotalRecords"] ?? 0); } set { ViewState["TotalRecords"] = value; } }
        #endregion


        #region Overrides
        /// <summary>
        /// get the number of pages required to display record.
        /// </summary>
        public override int PageCount { get { return TotalRecords / PageSize + (TotalRecords % PageSize > 0 ? 1 : 0); } }
        #endregion                


        #region DeleteConfirmMessage
        /// <summary>
        /// Confirmation text for the Delete button; when it is null, CreateImage uses a built-in
        /// question instead.
        /// </summary>
        public string DeleteConfirmMessage { get; set; }
        #endregion


        #region Events
        public delegate void AddNewHandler(object sender, EventArgs e);
        /// <summary>
        /// fired when the Add image is clicked.
        /// </summary>
        [Description("Fired when Add Image is clicked")]
        public event AddNewHandler AddNew { add { Events.AddHandler(_AddNewKey, value); } remove { Events.RemoveHandler(_AddNewKey, value); } }
        /// <summary>
        /// Each event keeps its handlers in the control's Events list under its own static key
        /// object, so the key is shared by all instances while the handlers stay per instance.
        /// </summary>
        private static object _AddNewKey = new object();       
        protected void OnAddNew()
        {
            AddNewHandler handler = Events[_AddNewKey] as AddNewHandler;
            if (handler != null)
                handler(this, new EventArgs());
        }


        public delegate void DeleteHandler(object sender, GridViewDeleteRowsEventArgs e);
        /// <summary>
        /// fired when the Delete image is clicked.
        /// </summary>
        [Description("Fired when Delete Image is clicked")]
        public event DeleteHandler Delete { add { Events.AddHandler(_DeleteKey, value); } remove { Events.RemoveHandler(_DeleteKey, value); } }
        private static object _DeleteKey = new object();
        
        /// <summary>
        /// When the selection is not empty, handlers receive the same list object as SelectedKeys,
        /// so changes a handler makes to e.Keys change the grid's selection.
        /// </summary>
        protected void OnDelete()
        {
            DeleteHandler handler = Events[_DeleteKey] as DeleteHandler;
            if (handler != null)
                handler(this, new GridViewDeleteRowsEventArgs(SelectedKeys));
        }


        /// <summary>
        /// fired when the user click on the navigator image indicated or change page index via text box indicated.
        /// </summary>
        /// <param name="newPageIndex"></param>
        protected void OnPageNavigate(int newPageIndex)
        {            
            // Clamps to a valid page. With 3 pages, 7 becomes 2 and -1 becomes 0; with no pages
            // the upper bound is -1, so the result is 0.
            newPageIndex = Math.Max(0, Math.Min(newPageIndex, PageCount - 1));
            GridViewPageEventArgs e = new GridViewPageEventArgs(newPageIndex);

            // Any HttpException thrown while the changing event is raised is ignored, so
            // navigation continues even when the base class objects to it.
            try
            {
                OnPageIndexChanging(e);
            }
            catch (HttpException)
            {
            } 
            // A PageIndexChanging handler can set Cancel to keep the current page; otherwise
            // PageIndex changes and PageIndexChanged follows.
            if (!e.Cancel)
            {
                PageIndex = newPageIndex;
                OnPageIndexChanged(new EventArgs());
            }            
        }
        



        public delegate void RefreshHandler(object sender,EventArgs e);
        [Description("Fired when Refresh Image is clicked")]
        public event RefreshHandler Refresh { add { Events.AddHandler(_RefreshKey, value); } remove { Events.RemoveHandler(_RefreshKey, value); } }
        private static object _RefreshKey = new object();
        protected void OnRefresh()
        {
          RefreshHandler handler=Events[_RefreshKey] as RefreshHandler;
          if (handler != null)
              handler(this, new EventArgs());  
        }

        public delegate void DataGridRowClickHandler(object sender, GridViewRowClickArgs e);
        [Description("Fired when Click On the Row. This Event cause Postback to Server if Property AutoPostback is set true")]
        public event DataGridRowClickHandler RowClick {add{Events.AddHandler(_RowClickKey,value);} remove{Events.RemoveHandler(_RowClickKey,value);}}
        private static object _RowClickKey = new object();
        protected void OnRowClick(int rowIndex)
        {
            DataGridRowClickHandler handler = Events[_RowClickKey] as DataGridRowClickHandler;
            if (handler != null)
            {
                // The key is null when the grid has no data keys or the posted index falls outside
                // them, such as -1.
                DataKey key = Utilities.IsEmptyList(DataKeys) || rowIndex < 0 || rowIndex >= DataKeys.Count ? null : DataKeys[rowIndex];

                handler(this, new GridViewRowClickArgs(rowIndex,key));
            }
        }


        public delegate void DataGridActionClickHandler(object sender, GridViewActionClickArgs e);
        [Description("Fired Action Click.")]
        public event DataGridActionClickHandler ActionClick { add { Events.AddHandler(_ActionKey, value); } remove { Events.RemoveHandler(_ActionKey, value); } }
        private static object _ActionKey = new object();
        protected void OnActionClick(int rowIndex,string actionName)
        {
            DataGridActionClickHandler handler = Events[_ActionKey] as DataGridActionClickHandler;
            if (handler != null)
            {
                // Same key lookup as OnRowClick; the action name is whatever the client posted
                // after ACT$.
                DataKey key = Utilities.IsEmptyList(DataKeys) || rowIndex < 0 || rowIndex >= DataKeys.Count ? null : DataKeys[rowIndex];
                handler(this, new GridViewActionClickArgs(rowIndex,key,actionName));
            }
        }

        /// <summary>
        /// Internal event raised after the base row-data-bound handling for each row, so code in
        /// this assembly can see rows without using the public RowDataBound event.
        /// </summary>
        internal delegate void DataBoundedHandler(GridViewRowEventArgs e);
        internal event DataBoundedHandler DataBounded { add { Events.AddHandler(_DataBounded, value); } remove { Events.RemoveHandler(_DataBounded, value); } }
        private static object _DataBounded = new object();
        protected void OnDataBounded(GridViewRowEventArgs e)
        {
            DataBoundedHandler handler = Events[_DataBounded] as DataBoundedHandler;
            if (handler != null)
                handler(e);
        }
        #endregion


        #region fields
        /// <summary>
        /// Page-number text boxes created by CreateText. The list's count gives each new box a
        /// distinct ID, so a menu shown both above and below gets txt0 and txt1.
        /// </summary>
        private List<TextBox> _TextPageIndicators = new List<TextBox>();
        #endregion                


        #region OnPreRender
        /// <summary>
        /// Adds the extra leading cells to every row of the grid table, then places the menu tables
        /// around it. Render calls this just before writing the children.
        /// </summary>
        protected override void PrepareControlHierarchy()
        {
            base.PrepareControlHierarchy();

            // The first child is the table built by GridView or by Render; it has to be looked up
            // before any menu is inserted at position 0.
            Table mainTable =  Controls[0] as Table;
            for(int index=0; index < mainTable.Rows.Count;index++)
            {
                TableRow row=mainTable.Rows[index];
                // Rows that are not GridViewRows count as both header and footer here, with
                // rowIndex -1, so they get header cells and a checkbox.
                bool isHeader = !(row is GridViewRow) || ((GridViewRow)row).RowType == DataControlRowType.Header;
                bool isFooter = !(row is GridViewRow) || ((GridViewRow)row).RowType == DataControlRowType.Footer;
                bool isDataRow = row is GridViewRow && ((GridViewRow)row).RowType == DataControlRowType.DataRow;
                int rowIndex = row is GridViewRow ? ((GridViewRow)row).RowIndex : -1;
                
                // insert sequential index cell?
                if (ShowRecordIndex)
                {
                    TableCell cell = isHeader || isFooter ? new TableHeaderCell() : new TableCell();
                    cell.Width = 10;
                    // Numbers continue across pages: on PageIndex 2 with PageSize 10, row 3 shows
                    // 24. Other GridViewRow types, such as pager rows, get an empty cell.
                    cell.Text = isHeader || isFooter ? "#" : isDataRow ? (PageIndex * PageSize + rowIndex + 1).ToString() : ""; 
                    row.Cells.AddAt(0, cell);                    
                }
                
                
                // This cell is also inserted at position 0, after the index cell, so the checkbox
                // column ends up first and the row number second.
                if (EnableMultiSelect)
                {
                    // insert checkbox cell?
                    TableCell cell = isHeader || isFooter ? new TableHeaderCell() : new TableCell();
                    row.Cells.AddAt(0, cell);
                    cell.Width = 10;

                    if (isHeader || isFooter || isDataRow)
                    {
                        // The name joins UniqueID, "_chk" and the row index, which LoadPostData
                        // parses back. Header and footer boxes get -1, which LoadPostData skips.
                        ERMCheckbox chk = new ERMCheckbox(UniqueID + "_chk" + rowIndex.ToString());
                        cell.Controls.Add(chk);

                        if (isDataRow)
                        {
                            // Checked state comes from SelectedKeys when both data keys and a
                            // selection exist; otherwise it comes from the posted row indexes.
                            if (!Utilities.IsEmptyList(DataKeys) && !Utilities.IsEmptyList(SelectedKeys))
                            {
                                chk.Checked = SelectedKeys.IndexOf(DataKeys[rowIndex].Value) > -1;
                            }
                            else if (!Utilities.IsEmptyList(SelectedRowIndexs))
                            {
                                chk.Checked = SelectedRowIndexs.IndexOf(rowIndex) > -1;
                            }                            
                        }
                    }                    
                }
            }
            // Top inserts the menu before the grid table and Bottom appends it after; Both builds
            // two separate menus.
            if (Menu != null && Menu.Visible)
            {
                if (Menu.Position == GridPagingMenu.Positions.Top || Menu.Position == GridPagingMenu.Positions.Both)                
                    Controls.AddAt(0, CreateMenu());

                if (Menu.Position == GridPagingMenu.Positions.Bottom || Menu.Position== GridPagingMenu.Positions.Both)            
                    Controls.Add(CreateMenu());
            }
        }

        protected override void OnPreRender(EventArgs e)
        {            
            base.OnPreRender(e);

            // Makes LoadPostData run on each postback even though no posted field is named exactly
            // UniqueID.
            Page.RegisterRequiresPostBack(this);
            // Called for its side effect: it makes the page emit the __doPostBack function used by
            // the toolbar onclick handlers.
            Page.ClientScript.GetPostBackEventReference(this, string.Empty);
            
            #region Register Client Script & Css
            // The script and stylesheet are registered under keys tied to this control type, so
            // several grids on one page share one copy.
            if (!Page.ClientScript.IsClientScriptBlockRegistered("ERMGrid"))
            {
                string src = ResolveClientUrl(ResHandler.ResourceUrl("ERMGrid.js", true));
                ScriptManager.RegisterClientScriptBlock(this, GetType(), "ERMGrid.js", "<script type='text/javascript' src='" + src + "'></script>", false);

                src = ResolveClientUrl(ResHandler.ResourceUrl("ERMGrid.css", true));
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "ERMGrid.css", "<link rel='stylesheet' type='text/css' href='" + src + "'/>", false);
            }            
            #endregion
            
            #region Register Client Script for Grid
            // For a grid named grid1 with row click on, multi-select off, no row in edit mode and
            // hover off, this produces _ERMGridReg('grid1', true, false, -1,false);
            string fmt = "_ERMGridReg('{0}', {1}, {2}, {3},{4});";
            string script = string.Format(fmt, UniqueID, EnableRowClick.ToString().ToLower(), 
                EnableMultiSelect.ToString().ToLower(), EditIndex,EnableRowHover.ToString().ToLower());

            // Keyed by UniqueID, so each grid instance registers itself once.
            ScriptManager.RegisterStartupScript(this, GetType(), UniqueID, script, true);
            #endregion
        }


        /// <summary>
        /// Writes a div holding the menu tables and the grid table instead of calling the base
        /// Render.
        /// </summary>
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            string defaultGridHeaderStyle = "gridHeader";
            string defaultGridRowStyle="gridRow";
            string defaultGridRowAltStyle="gridRowAlt";            

            switch (GridStyle)
            {
                case GridStyles.SkyBlue:
                    defaultGridHeaderStyle = "gridHeader_skyblue";
                    defaultGridRowStyle = "gridRow_skyblue";
                    defaultGridRowAltStyle = "gridRowAlt_skyblue";                    
                    break;
                case GridStyles.DHXBlue:
                    defaultGridHeaderStyle = "gridHeader_dhxblue";
                    defaultGridRowStyle = "gridRow_dhxblue";
                    defaultGridRowAltStyle = "gridRowAlt_dhxblue";                    
                    break;
                case GridStyles.Modern:
                    defaultGridHeaderStyle = "gridHeader_modern";
                    defaultGridRowStyle = "gridRow_modern";
                    defaultGridRowAltStyle = "gridRowAlt_modern";                    
                    break;
                case GridStyles.Gray:
                    defaultGridHeaderStyle = "gridHeader";
                    defaultGridRowStyle = "gridRow";
                    defaultGridRowAltStyle = "gridRowAlt";                    
                    break;
                case GridStyles.DXR:
                    defaultGridHeaderStyle = "gridHeader_dxr";
                    defaultGridRowStyle = "gridRow_dxr";
                    defaultGridRowAltStyle = "gridRowAlt_dxr";
                    break;
            }
            // Classes are only filled in when the page left them empty or blank, so an explicit
            // CssClass wins over GridStyle.
            if (Utilities.IsEmptyString(HeaderStyle.CssClass))
                HeaderStyle.CssClass=defaultGridHeaderStyle;
            if (Utilities.IsEmptyString(RowStyle.CssClass))
                RowStyle.CssClass=defaultGridRowStyle;
            if (Utilities.IsEmptyString(AlternatingRowStyle.CssClass))
                AlternatingRowStyle.CssClass=defaultGridRowAltStyle;

            Style.Add(HtmlTextWriterStyle.BorderColor, "#D6D6D6");


            
            // if the data is bound & the resulting rows is empty, we render it manually            
            if (Rows.Count == 0)
            {
                // With no data rows, a table holding just the header and footer is built from the
                // declared Columns, so the column headings still show.
                Table table=new Table();
                table.ID=ID;
                DataControlField[] fields = new DataControlField[Columns.Count];
                Columns.CopyTo(fields, 0);

                if (ShowHeader)
                {
                    // CreateRow and InitializeRow are GridView's row builders; the -1 indexes mark
                    // a row that is not tied to any data item.
                    GridViewRow headerRow = CreateRow(-1, -1, DataControlRowType.Header, DataControlRowState.Normal);
                    InitializeRow(headerRow, fields);
                    table.Rows.Add(headerRow);
                }
                
                
                if (ShowFooter)
                {
                    GridViewRow footerRow = CreateRow(-1, -1, DataControlRowType.Footer, DataControlRowState.Normal);
                    InitializeRow(footerRow, fields);
                    table.Rows.Add(footerRow);
                }
                Controls.Add(table);
            }                        
            // GridView.Render may write only its own table (Mono's does), so the hierarchy is
            // prepared once here and every child, menus and table alike, is written in order.
            PrepareControlHierarchy();
            // The wrapping div holds the top menu, the grid table and the bottom menu, in child
            // order.
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            RenderChildren(writer);
            writer.RenderEndTag();
        }



        /// <summary>
        /// Keeps the base RowDataBound event, then raises the internal DataBounded event for the
        /// same row.
        /// </summary>
        protected override void OnRowDataBound(GridViewRowEventArgs e)
        {
            base.OnRowDataBound(e);

            OnDataBounded(e);
        }
        #endregion
        

        #region Menu
        /// <summary>
        /// Builds one toolbar: an outer one-row table with the record count on the left and, on the
        /// right, a nested table of button cells and the page box.
        /// </summary>
        protected virtual Table CreateMenu()
        {
            // construct outer table
            Table menuTable = new Table();
            menuTable.CssClass = Menu.CssClass;
            menuTable.Width = Width;            
            menuTable.CellPadding = 0;
            menuTable.CellSpacing = 0;
            menuTable.BorderWidth = 0;
            TableRow row = new TableRow();
            menuTable.Rows.Add(row);
            row.Attributes["style"] = "height:26px";            
            row.Cells.Clear();

            // add total records info in table
            TableCell cell = null;
            if (Menu.VisibleTotalRecords)
            {
                cell = new TableCell();
                cell.Attributes["align"] = "left";
                cell.Text = GetTotalRecordFound(TotalRecords);
                row.Cells.Add(cell);
            }


            // construct menu table & add it into the outer table
            cell = new TableCell();
            cell.Attributes["align"] = "right";
            row.Cells.Add(cell);
            Table menu = new Table();
            menu.CssClass = "gridPanel";
            cell.Controls.Add(menu);

            // add menu item
            row = new TableRow();
            menu.Rows.Add(row);

            if (Menu.VisibleRefresh)
                row.Cells.Add(CreateImage("icon_refresh.png", "Refresh"));
            if (Menu.VisibleAdd)
                row.Cells.Add(CreateImage("icon_add.png", "Add"));
            // Delete is clickable only when there is at least one page, which means TotalRecords
            // is above zero.
            if (Menu.VisibleDelete)
                row.Cells.Add(CreateImage("icon_delete.gif", "Delete",PageCount>0));            
            
            // First and Previous need a page before the current one, and Next and Last need one
            // after it; with PageIndex 0 and PageCount 1, all four are shown but inert. PageCount
            // is TotalRecords divided by PageSize and rounded up, so 25 records at 10 per page
            // give 3 pages.
            if (Menu.VisibleNavigator)
            {
                row.Cells.Add(CreateImage("icon_page_first2.gif", "First", PageIndex > 0));
                row.Cells.Add(CreateImage("icon_page_prev2.gif", "Previous", PageIndex > 0));
                row.Cells.Add(CreateText());
                row.Cells.Add(CreateImage("icon_page_next2.gif", "Next", PageIndex < PageCount - 1));
                row.Cells.Add(CreateImage("icon_page_last2.gif", "Last", PageIndex < PageCount - 1));
            }                
            
            return menuTable;
        } // end CreateMenu


        TableCell CreateImage(string imageFile, string toolTip)
        {
            return CreateImage(imageFile, toolTip, true);
        }
        /// <summary>
        /// Makes a toolbar cell with an image served by ResHandler; the tooltip doubles as the
        /// postback argument. A disabled cell keeps its image and tooltip but gets no onclick and
        /// no pointer cursor.
        /// </summary>
        TableCell CreateImage(string imageFile, string toolTip, bool enable)
        {
            TableCell cell = new TableCell();

            // add image
            HtmlImage image = new HtmlImage();
            image.Src = ResHandler.ResourceUrl(imageFile, true);
            cell.Controls.Add(image);


            // attach click event handler
            cell.ToolTip = toolTip;

            if (enable)
            {
                cell.Style.Add(HtmlTextWriterStyle.Cursor, "pointer");
                string fn = "__doPostBack";
                // Delete goes through the client _ERMGridDelete function together with the
                // confirmation text. Other buttons post back directly, as in __doPostBack('grid1',
                // 'Next'), which RaisePostBackEvent matches without regard to case.
                if (toolTip.ToUpper() == "DELETE")
                {
                    fn = "_ERMGridDelete";
                    cell.Attributes.Add("onclick", string.Format("{0}('{1}', '{2}','{3}');", fn, UniqueID, toolTip, HttpUtility.JavaScriptStringEncode(DeleteConfirmMessage ?? "Are you sure to delete?")));
                }
                else
                    cell.Attributes.Add("onclick", string.Format("{0}('{1}', '{2}');", fn, UniqueID, toolTip));
            }            

            return cell;
        } // end CreateImage


        /// <summary>
        /// Builds the page box shown between the arrow buttons and records it in
        /// _TextPageIndicators.
        /// </summary>
        TableCell CreateText()
        {
            TableCell cell = new TableCell();

            // create and attach text box
            TextBox text = new TextBox();
            // Editable only when there is more than one page to choose from.
            text.Enabled = PageCount > 1;
            text.ID = "txt" + _TextPageIndicators.Count.ToString();
            // Shows the 1-based page and the page count: PageIndex 1 of 5 gives 2/5, and with no
            // pages it shows 0/0.
            text.Text = string.Format("{0}/{1}", PageCount > 0 ? PageIndex + 1 : 0, PageCount);
            text.BorderWidth = 1;
            text.Style.Add(HtmlTextWriterStyle.TextAlign, "center");
            // Width is nine pixels per character plus five, with a minimum of 20: 2/5 gives 32 and
            // 12/150 gives 59.
            text.Width = Math.Max(text.Text.Length * 9 + 5, 20);
            text.Style.Add(HtmlTextWriterStyle.Cursor, "pointer");
            text.CssClass = Menu.CssClass;
            cell.Controls.Add(text);

            // register it for client script & callback
            _TextPageIndicators.Add(text);

            return cell;
        } // end CreateText
#endregion
                

        #region DataBind..
        /// <summary>
        /// Binds the supplied items while TotalRecords carries a separate count of all records, so
        /// PageCount and the menu reflect the full set. For example, 95 records at PageSize 10 give
        /// 10 pages.
        /// </summary>
        public void DataBind(ICollection dataSource,int totalRecords)
        {
            // PageSize is raised to the number of items supplied so the base grid shows all of
            // them. With PageSize 10 and 20 items, PageSize becomes 20, which also halves
            // PageCount.
            if (!Utilities.IsEmptyList(dataSource) && PageSize < dataSource.Count)
                PageSize = dataSource.Count;
                        
            DataSource = dataSource;
            
            TotalRecords = totalRecords;

            base.DataBind();                       
        }


        /// <summary>
        /// The whole collection is bound, so TotalRecords becomes its count and PageCount becomes
        /// 1. A null or empty collection gives TotalRecords 0.
        /// </summary>
        public void DataBind(ICollection dataSource)
        {
            TotalRecords = dataSource == null ? 0 : dataSource.Count;
            if (!Utilities.IsEmptyList(dataSource))
            {
                if (PageSize < dataSource.Count)
                    PageSize = dataSource.Count;
            }                

            DataSource = dataSource;
            base.DataBind();
        }

        #endregion

        #region methods 
        /// <summary>
        /// Empties both selection lists in view state, so checkboxes rendered afterwards come out
        /// unchecked.
        /// </summary>
        public void ClearSelectedKeys()
        {
            SelectedKeys.Clear();
            SelectedRowIndexs.Clear();
        }

        #endregion


        #region helpers

        /// <summary>
        /// Text for the left cell of the menu, with singular wording for exactly one record.
        /// </summary>
        private string GetTotalRecordFound(int totalRecord)
        {
            switch (totalRecord)
            {
                case 0:
                    return ("0 record found.");                    
                case 1:
                    return ("1 record found.");                    
                default:
                    return string.Format("{0} records found.", totalRecord);                    
            }
        }
        #endregion

        #region IPostBackEventHandler Members

        /// <summary>
        /// Accepted arguments are "CLIC$row", "ACT$name$row", "MOVE$page" (1-based), the toolbar
        /// names and GridView's own "command$argument" forms. The prefixes are case-sensitive, while
        /// the toolbar names are not.
        /// </summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            int rowIndex;
            // The prefixes are tested in order, so MOVE$ and the others are caught before the
            // general $ branch passes an argument to GridView. Each prefixed argument also reaches
            // the switch below, but it cannot match there because it contains a $.
            if (eventArgument.StartsWith("CLIC$"))
            {
                // CLIC$5 clicks row 5; a number that does not parse falls back to row 0.
                rowIndex = int.TryParse(eventArgument.Substring("CLIC$".Length), out rowIndex) ? rowIndex : 0;
                OnRowClick(rowIndex);                
            }else if(eventArgument.StartsWith("ACT$"))
            {
                string[] vs=eventArgument.Split('$');
                string actionName = vs.Length > 1 ? vs[1] : "";
                // ACT$edit$3 gives action edit on row 3. Without a valid third part the row is -1,
                // so the event gets a null key.
                int idex = vs.Length > 2 && int.TryParse(vs[2], out idex) ? idex : -1;                
                OnActionClick(idex, actionName);                
            }else if (eventArgument.StartsWith("MOVE$"))
            {
                // The posted page is 1-based: MOVE$3 asks for PageIndex 2, and an unreadable
                // number keeps the current page. OnPageNavigate then clamps the result.
                int pageIndex = int.TryParse(eventArgument.Substring("MOVE$".Length), out pageIndex) ? pageIndex - 1 : PageIndex;
                OnPageNavigate(pageIndex);
            }else if (eventArgument.Contains("$"))
            {
                // GridView's own commands, such as "Select$2", "Edit$2", "Sort$Name" or
                // "Page$Next", go to the base handler.
                base.RaisePostBackEvent(eventArgument);
            }
            
            // Toolbar arguments from CreateImage are matched case-insensitively; Previous and Next
            // rely on OnPageNavigate to stay in range.
            switch (eventArgument.ToUpper())
            {
                case "ADD":
                    OnAddNew();
                    break;
                case "DELETE":
                    OnDelete();
                    break;
                    
                case "REFRESH":
                    OnRefresh();
                    break;
                case "FIRST":
                    OnPageNavigate(0);
                    break;
                case "PREVIOUS":
                    OnPageNavigate(PageIndex - 1);
                    break;
                case "NEXT":
                    OnPageNavigate(PageIndex + 1);
                    break;
                case "LAST":
                    OnPageNavigate(PageCount - 1);
                    break;
            }
        }

        #endregion

        #region IPostBackDataHandler Members

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            // EnableMultiSelect is a plain property, not kept in view state, so it must already be
            // set when post data loads; otherwise the selection is left unchanged.
            if (EnableMultiSelect)
            {
                Hashtable hashChecked = new Hashtable();
                SelectedRowIndexs = new List<int>();
                // postDataKey is the UniqueID used in the checkbox names, so a posted key such as
                // grid1_chk4 yields row 4.
                string prefix = postDataKey + "_chk";
                int idx;
                foreach (string key in postCollection.Keys)
                {
                    if (!Utilities.IsEmptyString(key) && key.StartsWith(prefix))
                    {
                        idx = -1;
                        // Header and footer boxes carry -1, and any suffix that does not parse is
                        // ignored.
                        if (int.TryParse(key.Substring(prefix.Length), out idx) && idx > -1)
                        {
                            SelectedRowIndexs.Add(idx);
                            hashChecked[idx] = true;
                        }

                    }
                }// end foreach

                // Data key i belongs to the row with index i. Each checked row's key is added once
                // and each unchecked row's key is removed, while keys of rows on other pages are
                // left alone.
                if (!Utilities.IsEmptyList(DataKeys))
                {
                    List<object> keys = SelectedKeys;
                    for (int i = 0; i < DataKeys.Count; i++)
                    {
                        DataKey key = DataKeys[i];
                        if (hashChecked[i] != null)
                        {
                            // selected
                            if (keys.IndexOf(key.Value) < 0)
                                keys.Add(key.Value);
                        }
                        else
                        {
                            // unselected
                            keys.Remove(key.Value);
                        }// end else
                    }// end for
                }            
            }
            // Returning false means RaisePostDataChangedEvent is never called for this control.
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        #endregion

    } // end class ERMGrid
}
