<%@ Page Language="C#" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="RentaVan.Web.Controls" %>
<script runat="server">
    public class Van
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    // The vans live in the session, so each visitor pages and deletes on a fresh list of 25.
    List<Van> Vans
    {
        get
        {
            List<Van> vans = Session["Vans"] as List<Van>;
            if (vans == null)
            {
                vans = Enumerable.Range(1, 25).Select(i => new Van { Id = i, Name = "Van " + i }).ToList();
                Session["Vans"] = vans;
            }
            return vans;
        }
    }

    // Server-side paging: only the current page's vans are bound, with the total count.
    void Bind()
    {
        Grid.PageIndex = Math.Min(Grid.PageIndex, Math.Max(0, (Vans.Count - 1) / Grid.PageSize));
        Grid.DataBind(Vans.Skip(Grid.PageIndex * Grid.PageSize).Take(Grid.PageSize).ToList(), Vans.Count);
    }

    void Page_Load(object sender, EventArgs e)
    {
        // One-shot session image, served once by res.aspx?Res=VanPhoto.dbi (a 1x1 PNG).
        Session["VanPhoto"] = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
        if (!IsPostBack)
            Bind();
    }

    void Grid_AddNew(object sender, EventArgs e)
    {
        int id = Vans.Count == 0 ? 1 : Vans.Max(v => v.Id) + 1;
        Vans.Add(new Van { Id = id, Name = "Van " + id });
        Bind();
        Log.Text = "AddNew: Van " + id;
    }

    void Grid_Refresh(object sender, EventArgs e)
    {
        Bind();
        Log.Text = "Refresh";
    }

    void Grid_Delete(object sender, GridViewDeleteRowsEventArgs e)
    {
        // e.Keys is the grid's own selection list, so it is read before ClearSelectedKeys empties it.
        Log.Text = "Delete: " + string.Join(",", e.Keys);
        Vans.RemoveAll(v => e.Keys.Contains(v.Id));
        Grid.ClearSelectedKeys();
        Bind();
    }

    void Grid_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        Log.Text = "PageIndexChanging: " + e.NewPageIndex;
    }

    void Grid_PageIndexChanged(object sender, EventArgs e)
    {
        Bind();
        Log.Text += "; PageIndexChanged: " + Grid.PageIndex;
    }

    void Grid_RowClick(object sender, GridViewRowClickArgs e)
    {
        Log.Text = "RowClick: row " + e.RowIndex + ", key " + (e.Key == null ? "none" : e.Key.Value);
    }

    void Grid_SelectedIndexChanged(object sender, EventArgs e)
    {
        Log.Text = "SelectedIndexChanged: row " + Grid.SelectedIndex + ", key " + Grid.SelectedDataKey.Value;
    }

    void Grid_ActionClick(object sender, GridViewActionClickArgs e)
    {
        Log.Text = "ActionClick: " + e.ActionName + ", row " + e.RowIndex + ", key " + (e.Key == null ? "none" : e.Key.Value);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>RentaVan.Web.Controls example</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="Scripts" runat="server" />
        <!-- Stand-in for the toolkit's modal popup extender: see stubs/ModalPopup.js -->
        <script type="text/javascript" src="stubs/ModalPopup.js"></script>
        <script type="text/javascript">
            Sys.Application.add_init(function () {
                $create(Stubs.ModalPopup, { id: 'VanPopup' }, null, null, $get('Popup'));
            });
        </script>

        <p>Last event: <asp:Label ID="Log" runat="server" EnableViewState="false" /></p>

        <erm:ErmGroupBox ID="GridBox" runat="server" HeaderText="Vans" HeaderBackground="Silver" Width="700px">
            <HeaderTemplate> <small>(server-side paging)</small></HeaderTemplate>
            <ContentTemplate>
                <erm:ERMGrid ID="Grid" runat="server" AutoGenerateColumns="false" DataKeyNames="Id" PageSize="10"
                    GridStyle="SkyBlue" ShowRecordIndex="true" EnableMultiSelect="true" EnableRowClick="true"
                    EnableRowHover="true" DeleteConfirmMessage="Delete the selected vans? This can't be undone." Width="680px"
                    OnAddNew="Grid_AddNew" OnRefresh="Grid_Refresh" OnDelete="Grid_Delete"
                    OnPageIndexChanging="Grid_PageIndexChanging" OnPageIndexChanged="Grid_PageIndexChanged"
                    OnRowClick="Grid_RowClick" OnActionClick="Grid_ActionClick" OnSelectedIndexChanged="Grid_SelectedIndexChanged">
                    <Menu Position="Both" />
                    <Columns>
                        <asp:BoundField DataField="Id" HeaderText="Id" />
                        <asp:BoundField DataField="Name" HeaderText="Name" />
                        <erm:ActionColumn HeaderText="Actions">
                            <Actions>
                                <erm:Action Name="Edit" Text="Edit" ImageUrl="res.aspx?Res=icon_add.png" ToolTip="Edit this van" Width="60" />
                                <erm:Action Name="Remove" Text="Remove" ConfirmMessage="Remove this van's record?" OnClientClick="window.lastAction = 'Remove';" />
                            </Actions>
                        </erm:ActionColumn>
                        <asp:CommandField ShowSelectButton="true" />
                    </Columns>
                </erm:ERMGrid>
            </ContentTemplate>
        </erm:ErmGroupBox>

        <erm:ErmGroupBox ID="InPlaceBox" runat="server" IsModal="true" HeaderText="Modal in place" Width="300px">
            <ContentTemplate>Shown where it stands.</ContentTemplate>
        </erm:ErmGroupBox>

        <a id="OpenPopup" href="javascript:void(0);" onclick="$find('VanPopup').show();">Open popup</a>
        <erm:ErmGroupBox ID="Popup" runat="server" ModalBehaviorId="VanPopup" HeaderText="Popup">
            <ContentTemplate>Opened through the behavior, closed by its close link.</ContentTemplate>
        </erm:ErmGroupBox>

        <p><img id="VanPhoto" src="res.aspx?Res=VanPhoto.dbi" alt="van photo" /></p>
    </form>
</body>
</html>
