/*
 * Adds a grid column that shows a row of clickable actions, each drawn as a small table with an
 * icon cell and a text cell. When a data cell is initialized, the column builds one such table per
 * Action and keeps references to its parts in that Action's fields. The owning ERMGrid's
 * DataBounded event then fills those parts with text, image, tooltip and an onclick handler that
 * passes the action name and row index to _ERMGridAction. Each Action holds only the controls from
 * its latest CreateControl call, so the handler works on the controls of the row initialized most
 * recently.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.ComponentModel;

namespace RentaVan.Web.Controls
{
    [Bindable(true)]
    public class Action
    {
        /// <summary>
        /// Set by CreateControl and read by ActionColumn_DataBounded; each call replaces them, so
        /// they point at the controls of the last row built.
        /// </summary>
        internal HtmlTable _Table = null;
        internal HtmlTableCell _CellText = null;
        internal HtmlImage _Image = null;
        
        /// <summary>
        /// Auto-properties default to false, so actions start visible unless markup sets Visible to
        /// false.
        /// </summary>
        public Action()
        {
            Visible = true;
        }

        #region PROPERTY
        [Bindable(true)]
        public bool Visible { get; set; }

        public string Name { get; set; }

        public string Text { get; set; }

        [Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Web.UI.Design.ImageUrlEditor))]
        [DefaultValue("")]
        public string ImageUrl { get; set; }

        public string ToolTip { get; set; }

        [DefaultValue(typeof(Unit), "")]
        public Unit Width { get; set; }
        #endregion

        public string OnClientClick { get; set; }
      
        public string ConfirmMessage { get; set; }

        #region UTILITIES
        /// <summary>
        /// Builds a one-row table with the image cell first and the text cell second, both left
        /// empty here; they are filled when the grid raises DataBounded.
        /// </summary>
        internal HtmlTable CreateControl()
        {
            _Table = new HtmlTable();
            _CellText = new HtmlTableCell();
            _Image = new HtmlImage();

            HtmlTableRow tr = new HtmlTableRow();
            HtmlTableCell tdImage = new HtmlTableCell();
            tdImage.Controls.Add(_Image);
            tr.Cells.Add(tdImage);
            tr.Cells.Add(_CellText);
            _Table.Rows.Add(tr);

            return _Table;
        }
        #endregion
    }

    public class ActionColumn : DataControlField
    {
        public ActionColumn()
        {
            Actions = new List<Action>();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<Action> Actions { get; set; }

        protected override DataControlField CreateField()
        {
            return new ActionColumn();
        }

        /// <summary>
        /// Subscribes to the owning grid's DataBounded event before base initialization; the owner
        /// must be an ERMGrid, otherwise the cast throws InvalidCastException.
        /// </summary>
        public override bool Initialize(bool sortingEnabled, Control control)
        {
            ((ERMGrid)control).DataBounded
                        += new ERMGrid.DataBoundedHandler(ActionColumn_DataBounded);
            return base.Initialize(sortingEnabled, control);
        }

        public override void InitializeCell(DataControlFieldCell cell, 
            DataControlCellType cellType, DataControlRowState rowState, 
            int rowIndex)
        {
            base.InitializeCell(cell, cellType, rowState, rowIndex);

            // Header, footer and other non-data cells keep only what the base class put in them,
            // as does every cell when Utilities.IsEmptyList reports no actions.
            if (Utilities.IsEmptyList(Actions) || cellType != DataControlCellType.DataCell)
            {
                return;
            }

            var tbAction = new HtmlTable();
            tbAction.Attributes.Add("class", "GPAction");

            var tbRow = new HtmlTableRow();
            tbAction.Rows.Add(tbRow);
            
            cell.Controls.Add(tbAction);

            HtmlTableCell td, space;
            foreach (var action in Actions)
            {
                // A 5px spacer cell goes before every action except the first, so three actions
                // give five cells: action, spacer, action, spacer, action.
                if (tbRow.Cells.Count > 0)
                {
                    space = new HtmlTableCell();
                    space.Width = "5px";
                    tbRow.Cells.Add(space);
                }

                td = new HtmlTableCell();
                td.Controls.Add(action.CreateControl());
                tbRow.Cells.Add(td);
            }
        }

        #region EVENT
        void ActionColumn_DataBounded(GridViewRowEventArgs e)
        {
            // Only data rows get their action controls filled, matching the cells InitializeCell
            // populated.
            if (!Utilities.IsEmptyList(Actions)
                            && e.Row.RowType == DataControlRowType.DataRow
                            )
            {
                foreach (var action in Actions)
                {
                    // A null table means CreateControl has not run for this action, so there is
                    // nothing to fill.
                    if (action._Table != null)
                    {
                        if (!action.Width.IsEmpty)
                        {
                            // A Width of 80 gives "80px", and 50% stays "50%".
                            action._Table.Width = action.Width.ToString();
                        }

                        action._CellText.InnerText = action.Text;

                        // Hiding the image and text cell leaves the empty table in place, and a
                        // hidden action gets no tooltip or onclick.
                        action._Image.Visible = action._CellText.Visible = action.Visible;

                        if (action.Visible)
                        {
                            if (!Utilities.IsEmptyList(action.ToolTip))
                            {
                                action._Table.Attributes.Add("title", action.ToolTip);
                            }

                            // Without an ImageUrl the icon is hidden so only the text shows.
                            if (!Utilities.IsEmptyString(action.ImageUrl))
                            {
                                action._Image.Src = action.ImageUrl;
                            }
                            else
                            {
                                action._Image.Visible = false;
                            }

                            // Example: grid UniqueID grid1, Name Edit, row 3, no OnClientClick and
                            // ConfirmMessage Sure? gives " if(confirm('Sure?'))
                            // _ERMGridAction(event, 'grid1', 'ACT$Edit$3');", so the confirm
                            // guards the call; OnClientClick is placed raw before it, while the
                            // name and message are JavaScript-encoded.
                            action._Table.Attributes.Add("onclick",
                                string.Format("{4} {5} _ERMGridAction(event, '{0}', '{1}${2}${3}');"
                                                , Control.UniqueID
                                                , "ACT"
                                                , HttpUtility.JavaScriptStringEncode(action.Name)
                                                , e.Row.RowIndex
                                                , action.OnClientClick
                                                , (action.ConfirmMessage == null || action.ConfirmMessage.Length == 0 ? "" : string.Format("if(confirm('{0}'))", HttpUtility.JavaScriptStringEncode(action.ConfirmMessage)))));
                            
                        }
                    }
                }
            }
        }
        #endregion
    }
}
