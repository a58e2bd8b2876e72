/*
 * Exercises the example page's server-side behavior over plain HTTP through Visitor. xUnit creates
 * a new GridTests instance for each test, so each test gets a new Visitor with its own cookie
 * container, and so a new session holding the full set of 25 vans. Tests post event arguments to
 * the grid, such as Next, MOVE$n, CLIC$n, ACT$name$row and Delete, with checkboxes posted as
 * checked by name. They then read the event log and the "record number:Id" pairs that Visitor
 * extracts from the rendered rows.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace RentaVan.Web.Controls.Tests
{
    /// <summary>The example page's server-side jobs, through HTTP GETs and postbacks.</summary>
    [Collection("Example site")]
    public class GridTests : IDisposable
    {
        readonly Visitor _visitor;

        public GridTests(ExampleSite site)
        {
            _visitor = new Visitor(site);
        }

        public void Dispose() => _visitor.Dispose();

        /// <summary>
        /// A toolbar button counts as enabled when its cell carries an onclick straight after its
        /// title; cells without an onclick count as disabled.
        /// </summary>
        static bool Enabled(string page, string button) =>
            Regex.IsMatch(page, "<td title=\"" + button + "\" onclick=");

        [Fact]
        public void Shows_first_page_of_bound_data_in_the_chosen_style()
        {
            string page = _visitor.Page;
            // The first page holds records 1 to 10, and before any delete each record number
            // equals its Id, for example "1:1".
            Assert.Equal(Enumerable.Range(1, 10).Select(i => i + ":" + i), _visitor.Rows);
            Assert.Contains("<tr class=\"gridHeader_skyblue\">", page);
            Assert.Contains("<tr class=\"gridRowAlt_skyblue\">", page);
            Assert.Contains("<th scope=\"col\">Name</th>", page);
        }

        [Fact]
        public void Toolbar_shows_count_buttons_and_page_box_at_top_and_bottom()
        {
            string page = _visitor.Page;
            // The toolbar is rendered above and below the grid, so the count appears twice; 25
            // records at 10 per page make "1/3".
            Assert.Equal(2, Regex.Matches(page, "25 records found\\.").Count);
            Assert.Contains("id=\"Grid_txt0\"", page);
            Assert.Contains("id=\"Grid_txt1\"", page);
            Assert.Contains("value=\"1/3\"", page);
            Assert.Contains("_ERMGridDelete(&#39;Grid&#39;, &#39;Delete&#39;,&#39;Delete the selected vans? This can\\u0027t be undone.&#39;);", page);
            Assert.True(Enabled(page, "Refresh") && Enabled(page, "Add") && Enabled(page, "Next") && Enabled(page, "Last"));
            // Nowhere to go back to from the first page.
            Assert.False(Enabled(page, "First") || Enabled(page, "Previous"));
        }

        [Fact]
        public void Navigator_and_page_number_move_pages_with_record_numbers_running_on()
        {
            string page = _visitor.PostBack("Next");
            // The log reports the zero-based page index, while record numbers keep counting across
            // pages, so the second page starts at record 11.
            Assert.Equal("PageIndexChanging: 1; PageIndexChanged: 1", _visitor.Log);
            Assert.Equal("11:11", _visitor.Rows[0]);
            Assert.Contains("value=\"2/3\"", page);
            Assert.True(Enabled(page, "First") && Enabled(page, "Previous"));

            // MOVE takes a one-based page number, so 3 leads to index 2, the last page, which
            // holds only the five records 21 to 25.
            page = _visitor.PostBack("MOVE$3");
            Assert.Equal(new[] { "21:21", "22:22", "23:23", "24:24", "25:25" }, _visitor.Rows);
            Assert.False(Enabled(page, "Next") || Enabled(page, "Last"));

            _visitor.PostBack("Previous");
            Assert.Equal("11:11", _visitor.Rows[0]);
            _visitor.PostBack("First");
            Assert.Equal("1:1", _visitor.Rows[0]);
            _visitor.PostBack("Last");
            Assert.Equal("21:21", _visitor.Rows[0]);
        }

        [Fact]
        public void Page_numbers_out_of_range_are_clamped_and_unreadable_ones_stay()
        {
            // 99 is clamped to the last index, 2, and 0 is clamped to index 0.
            _visitor.PostBack("MOVE$99");
            Assert.Equal("PageIndexChanging: 2; PageIndexChanged: 2", _visitor.Log);
            _visitor.PostBack("MOVE$0");
            Assert.Equal("PageIndexChanging: 0; PageIndexChanged: 0", _visitor.Log);
            _visitor.PostBack("Next");
            // An argument that cannot be read as a number leaves the page where it was: after Next
            // that is index 1, which the log reports.
            _visitor.PostBack("MOVE$x");
            Assert.Equal("PageIndexChanging: 1; PageIndexChanged: 1", _visitor.Log);
        }

        [Fact]
        public void Add_and_refresh_raise_their_events()
        {
            _visitor.PostBack("Add");
            // Add appends a van named from the new count, which makes 26 records.
            Assert.Equal("AddNew: Van 26", _visitor.Log);
            Assert.Contains("26 records found.", _visitor.Page);
            // The lowercase argument still raises the Refresh event.
            _visitor.PostBack("refresh");
            Assert.Equal("Refresh", _visitor.Log);
        }

        [Fact]
        public void Delete_removes_the_selected_vans_and_an_empty_grid_keeps_its_titles()
        {
            // Boxes 0 and 2 on the first page are Vans 1 and 3. Afterwards the record numbers
            // close up while the Ids keep their gaps, so the first rows are "1:2" and "2:4".
            _visitor.PostBack("Delete", "Grid_chk0", "Grid_chk2");
            Assert.Equal("Delete: 1,3", _visitor.Log);
            Assert.Contains("23 records found.", _visitor.Page);
            Assert.Equal(new[] { "1:2", "2:4" }, _visitor.Rows.Take(2));

            // Three deletes with all ten boxes checked are enough to remove the 23 vans that
            // remain.
            for (int page = 0; page < 3; page++)
                _visitor.PostBack("Delete", Enumerable.Range(0, 10).Select(i => "Grid_chk" + i).ToArray());
            string empty = _visitor.Page;
            Assert.Contains("0 record found.", empty);
            Assert.Empty(_visitor.Rows);
            // The empty grid still renders its header row with the column titles.
            Assert.Contains("<th scope=\"col\">Id</th><th scope=\"col\">Name</th><th scope=\"col\">Actions</th>", empty);
            // With no records, the page box shows 0 of 0 pages, and Delete and the navigator
            // buttons are disabled.
            Assert.Contains("value=\"0/0\"", empty);
            Assert.False(Enabled(empty, "Delete") || Enabled(empty, "First") || Enabled(empty, "Last"));
        }

        [Fact]
        public void Selection_survives_postbacks_and_paging_and_deletes_across_pages()
        {
            // Boxes 0 and 1, Vans 1 and 2, are stored as the selection before the page changes;
            // box 0 on the new page is Van 11, which is not selected.
            _visitor.PostBack("Next", "Grid_chk0", "Grid_chk1");
            Assert.DoesNotContain("checked", Regex.Match(_visitor.Page, "name=\"Grid_chk0\"[^>]*>").Value);
            _visitor.PostBack("Previous");
            // Going back to the first page checks the stored vans again, and every other box stays
            // unchecked.
            Assert.Contains("<input type=\"checkbox\" name=\"Grid_chk0\" checked=\"checked\" />", _visitor.Page);
            Assert.Contains("<input type=\"checkbox\" name=\"Grid_chk1\" checked=\"checked\" />", _visitor.Page);
            Assert.Contains("<input type=\"checkbox\" name=\"Grid_chk2\" />", _visitor.Page);

            // Unchecking Van 2 on its page drops it; Van 11 is added on page 2.
            _visitor.PostBack("Next", "Grid_chk0");
            _visitor.PostBack("Delete", "Grid_chk0");
            // The selection now holds Van 1 from the first page and Van 11 from the second page.
            Assert.Equal("Delete: 1,11", _visitor.Log);
        }

        [Fact]
        public void Row_click_reports_row_and_key_and_no_key_outside_the_page()
        {
            _visitor.PostBack("Next");
            // On the second page the Ids start at 11, so row 2 is key 13.
            _visitor.PostBack("CLIC$2");
            Assert.Equal("RowClick: row 2, key 13", _visitor.Log);
            // Row 10 is outside the ten rows on the page, so the grid reports no key.
            _visitor.PostBack("CLIC$10");
            Assert.Equal("RowClick: row 10, key none", _visitor.Log);
            // An index that cannot be read is taken as row 0, which is key 11 on this page.
            _visitor.PostBack("CLIC$x");
            Assert.Equal("RowClick: row 0, key 11", _visitor.Log);
        }

        [Fact]
        public void Action_column_renders_each_action_and_reports_its_clicks()
        {
            string page = _visitor.Page;
            // Each action renders as a titled table whose onclick posts ACT$name$row through
            // _ERMGridAction.
            Assert.Contains("<table width=\"60px\" title=\"Edit this van\" onclick=\"  _ERMGridAction(event, &#39;Grid&#39;, &#39;ACT$Edit$3&#39;);\"><tr><td><img src=\"res.aspx?Res=icon_add.png\" /></td><td>Edit</td>", page);
            // Remove's own script runs first, and its confirm decides whether the action is
            // posted.
            Assert.Contains("onclick=\"window.lastAction = &#39;Remove&#39;; if(confirm(&#39;Remove this van\\u0027s record?&#39;)) _ERMGridAction(event, &#39;Grid&#39;, &#39;ACT$Remove$3&#39;);\"", page);

            _visitor.PostBack("ACT$Edit$1");
            Assert.Equal("ActionClick: Edit, row 1, key 2", _visitor.Log);
            // Without a row part, the row is -1 and no key is reported.
            _visitor.PostBack("ACT$Remove");
            Assert.Equal("ActionClick: Remove, row -1, key none", _visitor.Log);
        }

        [Fact]
        public void Group_boxes_frame_the_grid_and_render_modal_boxes()
        {
            string page = _visitor.Page;
            Assert.Contains("<div id='GridBox' style=\"width:700px;\"><div class=\"base-grad second-cap\">", page);
            // Removing the carriage returns makes the comparison work whatever line endings the
            // server uses.
            Assert.Contains("<h2>\nVans <small>(server-side paging)</small></h2>", page.Replace("\r", ""));
            // The group box's stylesheet is linked through the resource handler.
            Assert.Contains("href='/res.aspx?Res=ERMGB.css'", page);

            Assert.Contains("<div Id=\"InPlaceBox\" class=\"modalContainer\" style=\"width:300px; ;\">", page);
            Assert.Contains("<div Id=\"Popup\" class=\"modalContainer\" style=\"width:500px; display:none;;\">", page);
            Assert.Contains("class=\"modalCloseImg\" onclick=\"$find('VanPopup').hide();\"", page);
            // Only one modalCloseImg appears on the page: the Popup's close link, which hides the
            // box through its behavior.
            Assert.Single(Regex.Matches(page, "modalCloseImg"));
        }
    }
}
