/*
 * Drives a headless Chromium against the example site to check the grid's and group box's client
 * script. Browser is a class fixture, so every test in the class reuses one browser, while
 * ExampleSite is shared by the whole collection. Each test's constructor first deletes the
 * cookies, which starts a new server session. PostBack keeps the old Log element, runs the action,
 * and waits until that element can no longer be read, which means a new page has replaced it.
 * Alert polls until a JavaScript dialog is open.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.UI;
using Xunit;

namespace RentaVan.Web.Controls.Tests
{
    /// <summary>Debian's chromium, driven by /usr/bin/chromedriver for the whole class.</summary>
    public sealed class Browser : IDisposable
    {
        public readonly ChromeDriver Driver;

        public Browser()
        {
            var options = new ChromeOptions { BinaryLocation = "/usr/bin/chromium" };
            // The temporary user data directory gives each run its own fresh profile, and the
            // fixed window size keeps element positions the same for clicks and hovers.
            options.AddArguments("--headless=new", "--no-sandbox", "--disable-gpu", "--disable-dev-shm-usage",
                "--disable-quic", "--no-first-run", "--disable-background-networking", "--disable-component-update",
                "--disable-sync", "--window-size=1000,1000",
                "--user-data-dir=" + Directory.CreateTempSubdirectory("chromium").FullName);
            // With Ignore, the driver leaves confirm dialogs open, so tests can read their text
            // and then dismiss or accept them themselves.
            options.UnhandledPromptBehavior = UnhandledPromptBehavior.Ignore;
            Driver = new ChromeDriver(ChromeDriverService.CreateDefaultService("/usr/bin", "chromedriver"), options);
        }

        /// <summary>
        /// Quit closes the browser and ends the chromedriver process that the constructor started.
        /// </summary>
        public void Dispose() => Driver.Quit();
    }

    /// <summary>The grid's and the group box's client script, clicked as a person would.</summary>
    [Collection("Example site")]
    public class BrowserTests : IClassFixture<Browser>
    {
        readonly IWebDriver _driver;

        public BrowserTests(ExampleSite site, Browser browser)
        {
            _driver = browser.Driver;
            // A new session starts with the full list of vans.
            _driver.Navigate().GoToUrl(new Uri(site.BaseUri, "Default.aspx"));
            // Cookies can only be deleted for the domain that is loaded, which is why the page is
            // loaded first; the refresh then runs without a session cookie.
            _driver.Manage().Cookies.DeleteAllCookies();
            _driver.Navigate().Refresh();
        }

        IWebElement Find(string css) => _driver.FindElement(By.CssSelector(css));

        /// <summary>Acts, waits for the postback's new page and returns its event log.</summary>
        string PostBack(System.Action act)
        {
            var old = _driver.FindElement(By.Id("Log"));
            act();
            new WebDriverWait(_driver, TimeSpan.FromSeconds(30)).Until(d =>
            {
                // Reading a replaced element throws a stale element exception, which is a
                // WebDriverException, so the wait ends once the postback's page has loaded.
                try { return old.Text == null; }
                catch (WebDriverException) { return true; }
            });
            return _driver.FindElement(By.Id("Log")).Text;
        }

        /// <summary>
        /// Returning null keeps WebDriverWait polling; when no dialog opens within 5 seconds, the
        /// wait throws a timeout.
        /// </summary>
        IAlert Alert() => new WebDriverWait(_driver, TimeSpan.FromSeconds(5)).Until(d =>
        {
            try { return d.SwitchTo().Alert(); }
            catch (NoAlertPresentException) { return null; }
        });

        [Fact]
        public void Clicking_a_row_posts_its_index_and_key()
        {
            // The header is the first tr, so nth-child(4) is data row 2; on the first page the Ids
            // run 1..10, so that row's key is 3.
            Assert.Equal("RowClick: row 2, key 3", PostBack(() => Find("#Grid tr:nth-child(4) td:nth-child(4)").Click()));
        }

        [Fact]
        public void Clicking_a_rows_select_link_selects_it_and_does_not_click_the_row()
        {
            // A click on the select link must raise only SelectedIndexChanged and must not also
            // raise RowClick.
            Assert.Equal("SelectedIndexChanged: row 2, key 3", PostBack(() => Find("#Grid tr:nth-child(4) a").Click()));
        }

        [Fact]
        public void Hovered_row_carries_the_hover_class()
        {
            var row = Find("#Grid tr:nth-child(3)");
            new Actions(_driver).MoveToElement(row).Perform();
            // nth-child(3) is data row 1, an alternating row.
            Assert.Contains("gridRowHover", row.GetAttribute("class"));
            new Actions(_driver).MoveToElement(Find("#Log")).Perform();
            // Moving the pointer away must restore exactly the alternating-row class, with no
            // hover class left over.
            Assert.Equal("gridRowAlt_skyblue", row.GetAttribute("class"));
        }

        [Fact]
        public void Action_click_posts_the_action_and_not_the_row()
        {
            // The first cell of the action table is Edit; nth-child(3) is data row 1, whose Id is
            // 2.
            Assert.Equal("ActionClick: Edit, row 1, key 2", PostBack(() => Find("#Grid tr:nth-child(3) table.GPAction td:nth-child(1) table").Click()));
        }

        [Fact]
        public void Action_confirm_cancelled_posts_nothing_and_accepted_posts_the_action()
        {
            // The third action cell is Remove, whose client script asks for confirmation before it
            // posts.
            Find("#Grid tr:nth-child(2) table.GPAction td:nth-child(3) table").Click();
            var alert = Alert();
            Assert.Equal("Remove this van's record?", alert.Text);
            alert.Dismiss();
            // The action's own client script ran, and the cancelled click did not click the row.
            Thread.Sleep(1000);
            // The Remove action's onclick sets window.lastAction before it shows the confirm, so
            // this value shows that the action's script ran.
            Assert.Equal("Remove", ((IJavaScriptExecutor)_driver).ExecuteScript("return window.lastAction;"));
            Assert.Equal("", Find("#Log").Text);

            Assert.Equal("ActionClick: Remove, row 0, key 1", PostBack(() =>
            {
                Find("#Grid tr:nth-child(2) table.GPAction td:nth-child(3) table").Click();
                Alert().Accept();
            }));
        }

        [Fact]
        public void Header_checkbox_checks_and_unchecks_every_row()
        {
            // The header checkbox is named with index -1; the row boxes are named Grid_chk0
            // onward.
            var header = Find("input[name='Grid_chk-1']");
            header.Click();
            Assert.All(_driver.FindElements(By.CssSelector("#Grid td input[type=checkbox]")), box => Assert.True(box.Selected));
            header.Click();
            Assert.All(_driver.FindElements(By.CssSelector("#Grid td input[type=checkbox]")), box => Assert.False(box.Selected));
        }

        [Fact]
        public void Page_number_and_enter_moves_to_that_page()
        {
            // Grid_txt1 is the page box in the bottom toolbar; typing the one-based page 3 leads
            // to the zero-based page index 2.
            var box = Find("#Grid_txt1");
            box.Clear();
            Assert.Equal("PageIndexChanging: 2; PageIndexChanged: 2", PostBack(() => box.SendKeys("3" + Keys.Enter)));
            // The top box, Grid_txt0, must show the new page as well.
            Assert.Equal("3/3", Find("#Grid_txt0").GetAttribute("value"));
        }

        [Fact]
        public void Delete_asks_first_and_deletes_the_checked_vans_when_confirmed()
        {
            // Grid_chk1 is data row 1, Van Id 2, which explains both the "Delete: 2" log and the
            // drop from 25 to 24 records.
            Find("input[name='Grid_chk1']").Click();
            Find("td[title=Delete]").Click();
            var alert = Alert();
            Assert.Equal("Delete the selected vans? This can't be undone.", alert.Text);
            alert.Dismiss();
            Thread.Sleep(1000);
            Assert.Equal("", Find("#Log").Text);

            Assert.Equal("Delete: 2", PostBack(() =>
            {
                Find("td[title=Delete]").Click();
                Alert().Accept();
            }));
            Assert.Contains("24 records found.", _driver.PageSource);
        }

        [Fact]
        public void Modal_box_opens_through_its_behavior_and_closes_by_its_link()
        {
            var popup = Find("#Popup");
            // The server renders Popup with display:none, so it is hidden until its behavior shows
            // it.
            Assert.False(popup.Displayed);
            Find("#OpenPopup").Click();
            Assert.True(popup.Displayed);
            Find("#Popup .modalCloseImg").Click();
            Assert.False(popup.Displayed);
            // Closing the popup must not hide the in-place box, which is shown without any
            // behavior.
            Assert.True(Find("#InPlaceBox").Displayed);
        }

        [Fact]
        public void Toolbar_images_load()
        {
            // For each toolbar image the script returns its natural width, or false when the image
            // has not loaded.
            var sizes = ((IJavaScriptExecutor)_driver).ExecuteScript(
                "return Array.prototype.map.call(document.querySelectorAll('.gridPanel img'), function (i) { return i.complete && i.naturalWidth; });");
            Assert.Equal(14, ((IEnumerable<object>)sizes).Count());
            // Selenium returns JavaScript integers as long values, so the expected value is 16L.
            Assert.All((IEnumerable<object>)sizes, width => Assert.Equal(16L, width));
        }
    }
}
