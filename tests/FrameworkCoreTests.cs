/*
 * Tests the framework's core helpers, mostly without a database or web server. The constructor
 * fixes the thread culture so the expected date and number strings hold. The session tests build
 * an HttpContext with an in-process session store and set it as the current context, then reset it
 * in finally. The surface state test round-trips view state through LosFormatter as a postback
 * would. The PDF test and the folder test clean up their temp folders. The error log test reads
 * pal_errorLog through the "db" connection string.
 */
using System;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;
using Npgsql;
using Xunit;

/// <summary>
/// The rules of the framework's core helpers: session checks, date, decimal, age, VAT and ID
/// number formatting, table conversion, CSS classes, the surface state kept over a postback, the
/// PDF report file and the error log.
/// </summary>
public class FrameworkCoreTests
{
    public FrameworkCoreTests()
    {
        // xUnit makes a new instance for each test, so every test runs with the invariant culture.
        // Strings such as "1,234.50" assume it.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
    }

    #region Session

    private static HttpContext ContextWithSession()
    {
        HttpContext context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
        // Arguments: session id, items, static objects, a 20-minute timeout, a new session, cookie
        // mode, in-process mode, not read-only.
        HttpSessionStateContainer session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(),
            20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
        SessionStateUtility.AddHttpSessionStateToContext(context, session);
        return context;
    }

    [Fact]
    public void VerifySession_is_true_only_for_a_non_null_value_and_disposeSession_removes_it()
    {
        // HttpContext.Current is ambient, so it is reset in finally to keep other tests from
        // seeing this session.
        HttpContext.Current = ContextWithSession();
        try
        {
            Assert.False(utils.verifySession("user"));
            HttpContext.Current.Session["user"] = new oUser { recId = 7 };
            HttpContext.Current.Session["empty"] = null;
            Assert.True(utils.verifySession("user"));
            // A key stored with null counts as absent.
            Assert.False(utils.verifySession("empty"));

            utils.disposeSession("user");
            Assert.False(utils.verifySession("user"));
            Assert.Null(HttpContext.Current.Session["user"]);
            // Disposing a key that was never set must not throw.
            utils.disposeSession("never-set");
        }
        finally
        {
            HttpContext.Current = null;
        }
    }

    [Fact]
    public void Without_a_request_there_is_no_session_value()
    {
        HttpContext.Current = null;
        Assert.False(utils.verifySession("user"));
        utils.disposeSession("user");
        // With no request there is no throw, and ReturnUser gives a user whose recId is 0.
        Assert.Equal(0, handler.ReturnUser().recId);
    }

    #endregion

    #region Dates and decimals

    [Fact]
    public void FormatStringToDate_reads_the_forms_date_formats()
    {
        // Accepted forms: day/month/year, year/month/day, month name and year, and a year alone.
        // Day and month default to 1 when missing.
        Assert.Equal(new DateTime(2021, 6, 5), utils.formatStringToDate("05/06/2021"));
        Assert.Equal(new DateTime(2020, 1, 1), utils.formatStringToDate("2020" + "/01/01"));
        Assert.Equal(new DateTime(2019, 3, 1), utils.formatStringToDate("March 2019"));
        Assert.Equal(new DateTime(2018, 1, 1), utils.formatStringToDate("2018"));
        // The extension form trims surrounding spaces before parsing.
        Assert.Equal(new DateTime(2021, 6, 5), " 05/06/2021 ".formatStringToDate());
        // Text that parses in none of the forms, or empty text, gives DateTime.MinValue.
        Assert.Equal(DateTime.MinValue, utils.formatStringToDate("not a date"));
        Assert.Equal(DateTime.MinValue, utils.formatStringToDate(""));
    }

    [Fact]
    public void Dates_are_written_day_month_year()
    {
        DateTime date = new DateTime(2021, 6, 5, 14, 7, 9);
        Assert.Equal("05/06/2021", utils.formatDateToString(date));
        Assert.Equal("05/06/2021 14:07", utils.fixDate(date));
        // Writing and reading back keeps the date and drops the time of day.
        Assert.Equal(date.Date, utils.formatStringToDate(utils.formatDateToString(date)));
    }

    [Fact]
    public void ReturnFormattedDecimal_gives_two_decimals_with_or_without_grouping()
    {
        Assert.Equal("1,234.50", utils.returnFormattedDecimal("1234.5"));
        Assert.Equal("1234.50", utils.returnFormattedDecimal("1234.5", false));
        Assert.Equal("0.33", utils.returnFormattedDecimal((1m / 3m).ToString(CultureInfo.InvariantCulture), false));
        Assert.Equal("-2.00", utils.returnFormattedDecimal("-2", false));
        decimal readBack;
        Assert.True(decimal.TryParse(utils.returnFormattedDecimal("9876.125", false), out readBack));
        // 9876.125 becomes 9876.13, so the midpoint rounds up rather than to the even 9876.12.
        Assert.Equal(9876.13m, readBack);
        // Text that is not a number comes back as it was given.
        Assert.Equal("n/a", utils.returnFormattedDecimal("n/a"));
    }

    #endregion

    #region Age, VAT and ID numbers

    [Fact]
    public void FormatAge_counts_whole_years_a_birthday_not_yet_reached_does_not_count()
    {
        DateTime birth = new DateTime(2000, 6, 15);
        // For a 15 June birthday, 14 June of the 21st year gives 20, and the day itself gives 21.
        Assert.Equal(20, utils.FormatAge(birth, new DateTime(2021, 6, 14)).years);
        Assert.Equal(21, utils.FormatAge(birth, new DateTime(2021, 6, 15)).years);
        Assert.Equal(0, utils.FormatAge(birth, new DateTime(2001, 5, 1)).years);
        // A date before the birth gives 0, not a negative age.
        Assert.Equal(0, utils.FormatAge(birth, new DateTime(1999, 1, 1)).years);
    }

    [Fact]
    public void CalculateAge_comes_from_the_date_of_birth_or_else_the_ID_number()
    {
        DateTime birth = DateTime.Today.AddYears(-30);
        Assert.Equal(30, utils.CalculateAge(birth));
        // One day later as birth date means the birthday is not yet reached this year, so 29.
        Assert.Equal(29, utils.CalculateAge(birth.AddDays(1), null));
        // The ID starts with the birth date as yyMMdd followed by seven more digits, 13 characters
        // in all.
        string id = birth.ToString("yyMMdd") + "5009087";
        Assert.Equal(30, utils.CalculateAge(null, id));
        Assert.Equal(30, utils.CalculateAge(idNumber: id));
        // An ID that does not begin with a date gives 0.
        Assert.Equal(0, utils.CalculateAge(null, "abc"));
    }

    [Fact]
    public void FormatBirthdayFromID_reads_YYMMDD_with_the_century_by_the_current_year()
    {
        int nextYear = (DateTime.Today.Year + 1) % 100;
        Assert.Equal(new DateTime(1985, 4, 23), utils.FormatBirthdayFromID("8504235009087"));
        Assert.Equal(new DateTime(2001, 12, 1), utils.FormatBirthdayFromID("0112010009087"));
        // A two-digit year greater than the current year's two digits is placed in the 1900s.
        Assert.Equal(1900 + nextYear, utils.FormatBirthdayFromID(nextYear.ToString("00") + "0101").Year);
        // Month 13 is invalid and gives MinValue.
        Assert.Equal(DateTime.MinValue, utils.FormatBirthdayFromID("8513235009087"));
        Assert.Equal(DateTime.MinValue, utils.FormatBirthdayFromID(""));
    }

    [Fact]
    public void FormatGenderFromID_reads_digits_7_to_10_below_5000_female()
    {
        // Digits 7 to 10: 5009 reads Male, 4999 and 0000 read Female.
        Assert.Equal("Male", utils.formatGenderFromID("8504235009087"));
        Assert.Equal("Female", utils.formatGenderFromID("8504234999087"));
        Assert.Equal("Female", utils.formatGenderFromID("8504230000087"));
        // Too short to hold those digits, so an empty string is returned.
        Assert.Equal(string.Empty, utils.formatGenderFromID("850423"));
    }

    [Fact]
    public void CalculateVAT_is_rate_percent_of_the_amount_or_the_VAT_part_of_an_inclusive_amount()
    {
        // Exclusive: 15% of 100 is 15, and exclusive is the default when the flag is omitted.
        Assert.Equal(15.00m, utils.CalculateVAT(15m, 100m, false));
        Assert.Equal(15.00m, utils.CalculateVAT(15m, 100m));
        // Inclusive: 115 − 115 / 1.15 = 15.
        Assert.Equal(15.00m, utils.CalculateVAT(15m, 115m, true));
        // 15% of 12.34 is 1.851, rounded to 1.85.
        Assert.Equal(1.85m, utils.CalculateVAT(15m, 12.34m));
    }

    #endregion

    #region Tables, lists and CSS classes

    public class Row
    {
        public int recId { get; set; }
        /// <summary>
        /// The "unset" default shows that a DBNull cell leaves the property untouched.
        /// </summary>
        public string surfaceFieldName { get; set; } = "unset";
        public bool isActive { get; set; }
        public decimal amount { get; set; }
        public DateTime saved { get; set; }
    }

    [Fact]
    public void ConvertDataTableToList_sets_properties_by_column_name_in_row_order()
    {
        DataTable table = new DataTable();
        table.Columns.Add("recid", typeof(int));
        table.Columns.Add("surfacefieldname", typeof(string));
        // Lower-case column names must match mixed-case properties. An int column fills a bool (1
        // true, 0 false), and a double column fills a decimal. "unknown" has no property and
        // "saved" has no column.
        table.Columns.Add("isactive", typeof(int));
        table.Columns.Add("amount", typeof(double));
        table.Columns.Add("unknown", typeof(string));
        // Fifty rows give the parallel conversion enough work to test that it keeps row order.
        for (int i = 1; i <= 50; i++) table.Rows.Add(i, "f" + i, i % 2, i * 1.5, "x");
        table.Rows[1]["surfacefieldname"] = DBNull.Value;

        // All three conversions must give the same list in row order.
        foreach (var list in new[] { utils.ConvertDataTableToList(table, typeof(Row)), utils.ConvertDataTableToListParallel(table, typeof(Row)), table.ConvertDataTableToList(typeof(Row)) })
        {
            Assert.Equal(50, list.Count);
            for (int i = 0; i < 50; i++) Assert.Equal(i + 1, ((Row)list[i]).recId);
            Row first = (Row)list[0], second = (Row)list[1];
            Assert.Equal("f1", first.surfaceFieldName);
            Assert.True(first.isActive);
            Assert.False(second.isActive);
            Assert.Equal(1.5m, first.amount);
            Assert.Equal("unset", second.surfaceFieldName);
        }
        Assert.True(utils.TableIsValid(table));
        // A clone has the columns but no rows, so it is not valid, and neither is null.
        Assert.False(utils.TableIsValid(table.Clone()));
        Assert.False(utils.TableIsValid(null));
    }

    [Fact]
    public void Css_classes_are_added_once_and_removed_alone()
    {
        Button button = new Button { CssClass = "btn btn-success" };
        button.AddCssClass("noShow");
        // Adding a class twice keeps one copy.
        button.AddCssClass("noShow");
        Assert.Equal("btn btn-success noShow", button.CssClass);
        // Only the exact token goes, so "btn" stays although "btn-success" begins with it.
        // Removing an absent class changes nothing.
        button.RemoveCssClass("btn-success");
        Assert.Equal("btn noShow", button.CssClass);
        button.RemoveCssClass("absent");
        Assert.Equal("btn noShow", button.CssClass);
    }

    [Fact]
    public void GetSelectedItems_lists_the_selected_items()
    {
        CheckBoxList list = new CheckBoxList();
        list.Items.Add(new ListItem("a") { Selected = true });
        list.Items.Add(new ListItem("b"));
        list.Items.Add(new ListItem("c") { Selected = true });
        // The selected items come back in list order.
        Assert.Equal(new[] { "a", "c" }, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(list.Items.GetSelectedItems(), i => i.Text)));
    }

    #endregion

    #region Surface state

    /// <summary>
    /// Exposes the view state methods of ISurfaceBase so the test can save and load state as a page
    /// does.
    /// </summary>
    private class Surface : ISurfaceBase
    {
        public void Track() { TrackViewState(); }
        public object Save() { return SaveViewState(); }
        public void Load(object state) { LoadViewState(state); }
    }

    [Fact]
    public void Surface_state_set_before_and_after_the_control_joins_the_page_survives_a_postback()
    {
        Surface loaded = new Surface();
        // A parent sets these right after LoadControl, before the control is in the page.
        loaded.SurfaceApp = new oSurface { recId = 12, name = "ExaminationDocumentPack" };
        loaded.ParentSurfaceItemId = 40;
        loaded.IsChildSurface = true;
        loaded.Track();
        // Set after tracking starts.
        loaded.SurfaceAppItem = new oSurfaceItem { recId = 41, surfaceId = 12 };
        loaded.SurfaceAppItemId = 41;
        loaded.ActiveTabPanel = "ExternalModeration";
        loaded.Entity = new oExaminationDocumentPack { recId = 3, DocumentPackInformation_Revision = 2 };

        // The postback: state written and read back through the page's view-state serializer.
        System.Web.UI.LosFormatter formatter = new System.Web.UI.LosFormatter();
        StringWriter writer = new StringWriter();
        // Serializes to a string and reads it back into a fresh, tracked instance, as a postback
        // does.
        formatter.Serialize(writer, loaded.Save());
        Surface posted = new Surface();
        posted.Track();
        posted.Load(formatter.Deserialize(writer.ToString()));

        Assert.Equal(12, posted.SurfaceApp.recId);
        Assert.Equal("ExaminationDocumentPack", posted.SurfaceApp.name);
        Assert.Equal(40, posted.ParentSurfaceItemId);
        Assert.True(posted.IsChildSurface);
        Assert.Equal(41, posted.SurfaceAppItem.recId);
        Assert.Equal(41, posted.SurfaceAppItemId);
        Assert.Equal("ExternalModeration", posted.ActiveTabPanel);
        Assert.Equal(2, ((oExaminationDocumentPack)posted.Entity).DocumentPackInformation_Revision);
        // Values never set come back as their defaults.
        Assert.Equal(0, posted.ChildParentSurfaceId);
        Assert.False(posted.IsClone);
        Assert.Null(posted.ChildAppItem);
    }

    #endregion

    #region Files

    [Fact]
    public void ConvertHTMLToPDFFile_writes_a_PDF_of_the_HTML_text()
    {
        string folder = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));
        string file = Path.Combine(folder, "report.pdf");
        string html = "<html><head><style>p{color:red}</style></head><body><h1>Profile (SBF)</h1><table><tr><td>Name</td><td>Th&eacute;o</td></tr></table>"
            + "<p>" + new string('x', 300) + "</p>" + string.Concat(System.Linq.Enumerable.Repeat("<br>line", 80)) + "</body></html>";
        try
        {
            Assert.True(utils.ConvertHTMLToPDFFile(html, file, true, "", "", false, ""));
            // ISO-8859-1 maps each byte to one character, so é can be searched for in the PDF
            // text.
            string pdf = Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(file));
            Assert.StartsWith("%PDF-1.4", pdf);
            Assert.EndsWith("%%EOF\n", pdf);
            // Parentheses inside a PDF string are escaped with a backslash.
            Assert.Contains("(Profile \\(SBF\\)) Tj", pdf);
            // Table cells are joined with " | ", and the entity is decoded to é.
            Assert.Contains("(Name | Th\u00e9o) Tj", pdf);
            // The style block does not reach the PDF text.
            Assert.DoesNotContain("color:red", pdf);
            Assert.Contains("/Count 2", pdf);
            Assert.False(utils.ConvertHTMLToPDFFile(html, file, false));
        }
        finally
        {
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void ValidateFolder_creates_a_missing_folder()
    {
        // A nested folder under a temp folder of its own. Its parent is deleted in finally.
        string folder = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"), "image");
        try
        {
            utils.validateFolder(folder);
            Assert.True(Directory.Exists(folder));
            // A second call on an existing folder must not throw.
            utils.validateFolder(folder);
        }
        finally
        {
            Directory.Delete(Path.GetDirectoryName(folder), true);
        }
    }

    #endregion

    #region Error log

    [Fact]
    public void HandleException_records_the_failure_in_pal_errorLog()
    {
        // A unique method name lets the query find only this test's row.
        string method = "HandleExceptionTest" + Guid.NewGuid().ToString("N");
        try
        {
            throw new InvalidOperationException("the save failed");
        }
        catch (Exception ex)
        {
            // The exception is recorded with the area "surface:" and user 5.
            exception.HandleException("surface:", method, ex, new oUser { recId = 5 }, true);
        }

        using (NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["db"].ConnectionString))
        using (NpgsqlCommand command = new NpgsqlCommand("SELECT area, message, stackTrace, userId FROM pal_errorLog WHERE method = @method", connection))
        {
            command.Parameters.AddWithValue("method", method);
            connection.Open();
            using (NpgsqlDataReader reader = command.ExecuteReader())
            {
                Assert.True(reader.Read());
                Assert.Equal("surface:", reader.GetString(0));
                // The message is stored as the exception type, a colon and the message.
                Assert.Equal("InvalidOperationException: the save failed", reader.GetString(1));
                // The stack trace names this test, since the exception was thrown here.
                Assert.Contains("HandleException_records_the_failure_in_pal_errorLog", reader.GetString(2));
                Assert.Equal(5, reader.GetInt32(3));
                // Exactly one row is written for the call.
                Assert.False(reader.Read());
            }
        }
    }

    #endregion
}
